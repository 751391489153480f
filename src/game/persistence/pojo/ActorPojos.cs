/*
 * Serializes a list of actors as a count followed, for each element, by its runtime type name and
 * its own exported body. On import, Pojo.CreatePojo rebuilds the exact subclass, such as BeingPojo
 * or GlowstickPojo, from that name before the body is read. Both methods must keep this count,
 * name, body order.
 */
using game.logger;
using System.Collections.Generic;

namespace game.persistence.pojo {

  [System.Serializable]
  public class ActorPojos : List<ActorPojo>, ISerializable {

    private static readonly Logger Logger = LogManager.GetLogger(typeof(ActorPojos));

    public void Export(BinarySerializer serializer) {
      serializer.Write(Count);
      for (int i = 0; i < Count; i++) {
        ActorPojo pojo = this[i];
        serializer.Write(pojo.GetType().ToString());
        pojo.Export(serializer);
      }
    }

    public void Import(BinaryDeserializer deserializer) {
      int count = deserializer.ReadInt32();
      for (int i = 0; i < count; i++) {
        ActorPojo pojo = Pojo.CreatePojo(deserializer.ReadString()) as ActorPojo;
        pojo.Import(deserializer);
        Add(pojo);
      }
    }
  }
}

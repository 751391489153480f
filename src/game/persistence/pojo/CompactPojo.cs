/*
 * A save slot that appends three pre-serialized blobs (actors, items, variables) after the base
 * SavePojo fields. Export writes each blob as an int length followed by the bytes, and Import
 * reads the same three pairs in the same order. All three arrays must be non-null before Export;
 * CompactPersistenceManager resets them to empty arrays after saving.
 */
using game.logger;
using static System.Net.Mime.MediaTypeNames;

namespace game.persistence.pojo {
  [System.Serializable]
  public class CompactPojo : SavePojo {

    private static readonly Logger Logger = LogManager.GetLogger(typeof(CompactPojo));


    public byte[] ActorsData {
      get;
      set;
    }


    public byte[] ItemsData {
      get;
      set;
    }

    public byte[] VariablesData {
      get;
      set;
    }

    public override void Export(BinarySerializer serializer) {
      base.Export(serializer);
      // Each length precedes its bytes. For example, a 3-byte ActorsData is written as the int 3
      // followed by those 3 bytes.
      serializer.Write(ActorsData.Length);
      serializer.Write(ActorsData);
      serializer.Write(ItemsData.Length);
      serializer.Write(ItemsData);
      serializer.Write(VariablesData.Length);
      serializer.Write(VariablesData);
    }

    public override void Import(BinaryDeserializer deserializer) {
      base.Import(deserializer);
      // The fields must be read in export order: actors, then items, then variables.
      int length = deserializer.ReadInt32();
      ActorsData = deserializer.ReadBytes(length);
      length = deserializer.ReadInt32();
      ItemsData = deserializer.ReadBytes(length);
      length = deserializer.ReadInt32();
      VariablesData = deserializer.ReadBytes(length);
    }
  }
}

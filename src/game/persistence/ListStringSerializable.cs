using System.Collections.Generic;

namespace game.persistence
{
    /// <summary>
    /// A plain list of strings (for example the unlocked achievement codes) in the binary form:
    /// count, then each string.
    /// </summary>
    public class ListStringSerializable : ISerializable
    {
        public List<string> Data { get; set; } = new List<string>();

        public void Export(BinarySerializer serializer)
        {
            serializer.Write(Data.Count);
            foreach (string value in Data)
            {
                serializer.Write(value);
            }
        }

        public void Import(BinaryDeserializer deserializer)
        {
            int count = deserializer.ReadInt32();
            Data = new List<string>(count);
            for (int i = 0; i < count; i++)
            {
                Data.Add(deserializer.ReadString());
            }
        }
    }
}

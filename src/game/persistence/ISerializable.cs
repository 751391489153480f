/*
 * Pairs Export to a BinarySerializer with Import from a BinaryDeserializer.
 */
namespace game.persistence
{
    public interface ISerializable
    {
        public void Export(BinarySerializer serializer);

        public void Import(BinaryDeserializer deserializer);
    }

}

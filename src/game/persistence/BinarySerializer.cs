using System.IO;
using System.Text;

namespace game.persistence
{
    /// <summary>
    /// Writes the persistence records to a stream in a compact binary form: ints as 4 little-endian
    /// bytes, strings as a 7-bit encoded (UTF-8 length + 1) followed by the UTF-8 bytes, where a
    /// length of 0 marks a null string, and byte arrays as they are. BinaryDeserializer reads it back.
    /// </summary>
    public class BinarySerializer
    {
        private readonly BinaryWriter _writer;

        /// <summary>
        /// The stream is left open; the caller owns it.
        /// </summary>
        public BinarySerializer(Stream stream)
        {
            _writer = new BinaryWriter(stream, Encoding.UTF8, true);
        }

        public void Write(int value)
        {
            _writer.Write(value);
        }

        public void Write(string value)
        {
            if (value == null)
            {
                _writer.Write7BitEncodedInt(0);
                return;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(value);
            _writer.Write7BitEncodedInt(bytes.Length + 1);
            _writer.Write(bytes);
        }

        /// <summary>
        /// Raw bytes, without their length: the caller writes the length first when it needs it.
        /// </summary>
        public void Write(byte[] value)
        {
            if (value != null)
            {
                _writer.Write(value);
            }
        }

        public void Flush()
        {
            _writer.Flush();
        }
    }
}

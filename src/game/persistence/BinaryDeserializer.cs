using System.IO;
using System.Text;

namespace game.persistence
{
    /// <summary>
    /// Reads what BinarySerializer wrote. A stream that ends too early throws an
    /// EndOfStreamException, so a truncated save fails to load instead of loading half a record.
    /// </summary>
    public class BinaryDeserializer
    {
        private readonly BinaryReader _reader;

        /// <summary>
        /// The stream is left open; the caller owns it.
        /// </summary>
        public BinaryDeserializer(Stream stream)
        {
            _reader = new BinaryReader(stream, Encoding.UTF8, true);
        }

        public int ReadInt32()
        {
            return _reader.ReadInt32();
        }

        /// <summary>
        /// Returns null for the null marker written by BinarySerializer.Write(null).
        /// </summary>
        public string ReadString()
        {
            int length = _reader.Read7BitEncodedInt();
            if (length == 0)
            {
                return null;
            }

            return Encoding.UTF8.GetString(ReadBytes(length - 1));
        }

        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new InvalidDataException("Negative byte count : " + count);
            }

            Stream stream = _reader.BaseStream;
            if (stream.CanSeek && count > stream.Length - stream.Position)
            {
                throw new EndOfStreamException(string.Format("Expected {0} bytes, {1} left", count, stream.Length - stream.Position));
            }

            byte[] bytes = _reader.ReadBytes(count);
            if (bytes.Length != count)
            {
                throw new EndOfStreamException(string.Format("Expected {0} bytes, found {1}", count, bytes.Length));
            }

            return bytes;
        }
    }
}

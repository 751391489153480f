// Part of the audio engine stand-in (ChaiFoxes.FMODAudio): reads what the engine would learn when
// opening a sound file - its format, channels, sample rate and length - from the file's headers.
// Nothing is decoded.
using System;
using System.IO;
using System.Text;

namespace ChaiFoxes.FMODAudio
{
    /// <summary>
    /// Header facts of an audio file. Understands Ogg (Vorbis or Opus) and RIFF WAVE files.
    /// </summary>
    internal sealed class AudioFileInfo
    {
        /// <summary>
        /// Bytes read from the end of an Ogg file to find its last page; a page is at most 65,307
        /// bytes long, so the last page header always lies within this tail.
        /// </summary>
        private const int OggTailLength = 65536 + 512;

        public string Format { get; private set; }
        public int Channels { get; private set; }
        public int SampleRate { get; private set; }
        public uint LengthMilliseconds { get; private set; }

        public static AudioFileInfo Read(Stream stream)
        {
            byte[] head = ReadAt(stream, 0, (int)Math.Min(stream.Length, 4096));
            if (head.Length >= 4 && Ascii(head, 0, 4) == "OggS")
            {
                return ReadOgg(stream, head);
            }
            if (head.Length >= 12 && Ascii(head, 0, 4) == "RIFF" && Ascii(head, 8, 4) == "WAVE")
            {
                return ReadWave(stream);
            }
            throw new AudioEngineException(FMOD.RESULT.ERR_FORMAT, "Unsupported or unknown audio format");
        }

        /// <summary>
        /// Length = granule position of the stream's last page (samples per channel) divided by the
        /// sample rate of the identification header. Opus counts at 48 kHz, less its pre-skip.
        /// </summary>
        private static AudioFileInfo ReadOgg(Stream stream, byte[] head)
        {
            if (head.Length < 28)
            {
                throw new AudioEngineException(FMOD.RESULT.ERR_FILE_BAD, "Truncated Ogg page");
            }
            uint serial = BitConverter.ToUInt32(head, 14);
            int segments = head[26];
            int packet = 27 + segments;
            if (head.Length < packet + 19)
            {
                throw new AudioEngineException(FMOD.RESULT.ERR_FILE_BAD, "Truncated Ogg identification header");
            }

            var info = new AudioFileInfo();
            long preSkip = 0;
            int granuleRate;
            if (head[packet] == 1 && Ascii(head, packet + 1, 6) == "vorbis")
            {
                info.Format = "vorbis";
                info.Channels = head[packet + 11];
                info.SampleRate = (int)BitConverter.ToUInt32(head, packet + 12);
                granuleRate = info.SampleRate;
            }
            else if (Ascii(head, packet, 8) == "OpusHead")
            {
                info.Format = "opus";
                info.Channels = head[packet + 9];
                preSkip = BitConverter.ToUInt16(head, packet + 10);
                info.SampleRate = (int)BitConverter.ToUInt32(head, packet + 12);
                granuleRate = 48000;
            }
            else
            {
                throw new AudioEngineException(FMOD.RESULT.ERR_FORMAT, "Ogg stream is neither Vorbis nor Opus");
            }
            if (granuleRate <= 0)
            {
                throw new AudioEngineException(FMOD.RESULT.ERR_FILE_BAD, "Ogg sample rate is 0");
            }

            long tailStart = Math.Max(0, stream.Length - OggTailLength);
            byte[] tail = ReadAt(stream, tailStart, (int)(stream.Length - tailStart));
            long granule = -1;
            for (int i = tail.Length - 27; i >= 0 && granule < 0; i--)
            {
                if (tail[i] == (byte)'O' && tail[i + 1] == (byte)'g' && tail[i + 2] == (byte)'g' && tail[i + 3] == (byte)'S'
                    && tail[i + 4] == 0 && BitConverter.ToUInt32(tail, i + 14) == serial)
                {
                    // -1 marks a page on which no packet ends; an earlier page then holds the answer.
                    granule = BitConverter.ToInt64(tail, i + 6);
                }
            }
            if (granule < 0)
            {
                granule = 0;
            }
            granule = Math.Max(0, granule - preSkip);
            info.LengthMilliseconds = (uint)(granule * 1000 / granuleRate);
            return info;
        }

        /// <summary>
        /// Length = size of the data chunk divided by the byte rate of the fmt chunk.
        /// </summary>
        private static AudioFileInfo ReadWave(Stream stream)
        {
            var info = new AudioFileInfo { Format = "wav" };
            uint byteRate = 0;
            long dataSize = -1;
            long offset = 12;
            while (offset + 8 <= stream.Length && (byteRate == 0 || dataSize < 0))
            {
                byte[] chunk = ReadAt(stream, offset, 8);
                string id = Ascii(chunk, 0, 4);
                long size = BitConverter.ToUInt32(chunk, 4);
                if (id == "fmt ")
                {
                    byte[] fmt = ReadAt(stream, offset + 8, 16);
                    if (fmt.Length < 16)
                    {
                        break;
                    }
                    info.Channels = BitConverter.ToUInt16(fmt, 2);
                    info.SampleRate = (int)BitConverter.ToUInt32(fmt, 4);
                    byteRate = BitConverter.ToUInt32(fmt, 8);
                }
                else if (id == "data")
                {
                    // A streamed writer may leave the size unset; the rest of the file is the data then.
                    dataSize = Math.Min(size, stream.Length - offset - 8);
                }
                // Chunks are padded to an even size.
                offset += 8 + size + (size & 1);
            }
            if (byteRate == 0 || dataSize < 0)
            {
                throw new AudioEngineException(FMOD.RESULT.ERR_FILE_BAD, "WAVE file without fmt or data chunk");
            }
            info.LengthMilliseconds = (uint)(dataSize * 1000 / byteRate);
            return info;
        }

        private static byte[] ReadAt(Stream stream, long offset, int count)
        {
            var buffer = new byte[Math.Max(0, count)];
            stream.Seek(offset, SeekOrigin.Begin);
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    Array.Resize(ref buffer, read);
                    break;
                }
                read += n;
            }
            return buffer;
        }

        private static string Ascii(byte[] data, int offset, int count)
        {
            if (offset < 0 || offset + count > data.Length)
            {
                return "";
            }
            return Encoding.ASCII.GetString(data, offset, count);
        }
    }
}

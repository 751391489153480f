using System.Buffers.Binary;
using System.Text;

namespace ContentTool;

/// <summary>
/// A video (.mp4) becomes MonoGame's Video XNB, written beside a copy of the file: the file's name (relative to
/// the XNB), duration in ms, width, height, frames per second and soundtrack type, each value an object read by
/// its own reader. Duration, size and frame rate come from the movie's headers (mvhd; the video track's tkhd,
/// mdhd and first stts entry).
/// </summary>
static class VideoPacker
{
    public const string ReaderName = "Microsoft.Xna.Framework.Content.VideoReader";

    // Readers 2, 3 and 4 of the XNB, after the video's.
    public static readonly string[] ValueReaders =
    {
        "Microsoft.Xna.Framework.Content.StringReader", "Microsoft.Xna.Framework.Content.Int32Reader",
        "Microsoft.Xna.Framework.Content.SingleReader"
    };

    const int MusicAndDialog = 2;

    public static void Write(BinaryWriter w, string videoPath)
    {
        var info = new Info();
        var data = File.ReadAllBytes(videoPath);
        ReadBoxes(data, 0, data.Length, info);
        if (info.Duration <= 0) throw new InvalidDataException($"{videoPath}: no movie header (mvhd)");
        w.Write7BitEncodedInt(2);
        w.Write(Path.GetFileName(videoPath));
        foreach (var value in new[] { info.Duration, info.Width, info.Height })
        {
            w.Write7BitEncodedInt(3);
            w.Write(value);
        }
        w.Write7BitEncodedInt(4);
        w.Write(info.Delta > 0 ? (float)info.TrackScale / info.Delta : 0f);
        w.Write7BitEncodedInt(3);
        w.Write(MusicAndDialog);
    }

    class Info
    {
        public int Duration, Width, Height, TrackScale, Delta;
        public bool InVideoTrack;
    }

    static void ReadBoxes(byte[] d, int start, int end, Info info)
    {
        for (int at = start; at + 8 <= end;)
        {
            int size = (int)BinaryPrimitives.ReadUInt32BigEndian(d.AsSpan(at));
            var type = Encoding.ASCII.GetString(d, at + 4, 4);
            if (size < 8 || at + size > end) return;
            int body = at + 8;
            bool v1 = d[body] == 1;
            switch (type)
            {
                case "moov" or "mdia" or "minf" or "stbl":
                    ReadBoxes(d, body, at + size, info);
                    break;
                case "trak":
                    if (info.Width == 0) ReadBoxes(d, body, at + size, info);
                    info.InVideoTrack = false;
                    break;
                case "mvhd":
                    long scale = BinaryPrimitives.ReadUInt32BigEndian(d.AsSpan(body + (v1 ? 20 : 12)));
                    long length = v1 ? (long)BinaryPrimitives.ReadUInt64BigEndian(d.AsSpan(body + 24)) : BinaryPrimitives.ReadUInt32BigEndian(d.AsSpan(body + 16));
                    if (scale > 0) info.Duration = (int)(length * 1000 / scale);
                    break;
                case "tkhd":
                    int sizeAt = body + (v1 ? 88 : 76);
                    info.Width = (int)(BinaryPrimitives.ReadUInt32BigEndian(d.AsSpan(sizeAt)) >> 16);
                    info.Height = (int)(BinaryPrimitives.ReadUInt32BigEndian(d.AsSpan(sizeAt + 4)) >> 16);
                    info.InVideoTrack = info.Width > 0;
                    break;
                case "mdhd" when info.InVideoTrack:
                    info.TrackScale = (int)BinaryPrimitives.ReadUInt32BigEndian(d.AsSpan(body + (v1 ? 20 : 12)));
                    break;
                case "stts" when info.InVideoTrack && BinaryPrimitives.ReadUInt32BigEndian(d.AsSpan(body + 4)) > 0:
                    info.Delta = (int)BinaryPrimitives.ReadUInt32BigEndian(d.AsSpan(body + 12));
                    break;
            }
            at += size;
        }
    }
}

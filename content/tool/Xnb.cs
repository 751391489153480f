using System.Text;

namespace ContentTool;

/// <summary>
/// The XNB envelope MonoGame's ContentManager reads: the root object's reader (and those of the values it reads
/// as objects), no shared resources, uncompressed.
/// </summary>
static class Xnb
{
    public static byte[] Build(string readerName, Action<BinaryWriter> writePayload, params string[] valueReaders)
    {
        using var body = new MemoryStream();
        using (var w = new BinaryWriter(body, Encoding.UTF8, leaveOpen: true))
        {
            w.Write7BitEncodedInt(1 + valueReaders.Length);   // reader count
            foreach (var name in valueReaders.Prepend(readerName))
            {
                w.Write(name);          // matched as a raw string against AddTypeCreator keys, else via Type.GetType
                w.Write(0);             // reader version
            }
            w.Write7BitEncodedInt(0);   // shared resource count
            w.Write7BitEncodedInt(1);   // 1-based reader index of the root object
            writePayload(w);
        }

        const int headerSize = 10;
        using var file = new MemoryStream();
        using (var w = new BinaryWriter(file))
        {
            w.Write("XNB"u8);
            w.Write((byte)'d');         // DesktopGL
            w.Write((byte)5);           // format version
            w.Write((byte)0);           // flags: not compressed, HiDef unset
            w.Write(headerSize + (int)body.Length);
            w.Write(body.GetBuffer(), 0, (int)body.Length);
        }
        return file.ToArray();
    }
}

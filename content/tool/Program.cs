// ContentTool: builds the game's content folder.
//
//   dotnet run --project content/tool -c Release -- <srcDir> <outDir>
//
// Walks <srcDir> (plain sources laid out like the runtime paths) and writes <outDir>:
//   *.xml           -> *.xnb  Xmlnode tree for the game's reader game.xml.XmlContentReader (but under media/,
//                             where subtitle files are read as text, copied as they are)
//   *.mp4           -> *.xnb  MonoGame Video pointing at the file, copied beside it, see VideoPacker.cs
//   *.vert + *.frag -> *.xnb  OpenGL MGFX effect (MonoGame 3.8.1 EffectReader), see EffectPacker.cs
//   *.png           -> *.xnb  Texture2D, built by MonoGame's content builder (dotnet-mgcb, a local dotnet tool)
//   anything else   -> copied as it is (.properties text bundles, .ogg sounds, ...)
// Files in <outDir> that no source produced any more are deleted. The mgcb cache lives beside
// <outDir> in "<outDir>-mgcb" (a name ending in ".mgcb" would be taken by mgcb for a response file).

using ContentTool;

if (args.Length != 2)
{
    Console.Error.WriteLine("usage: ContentTool <srcDir> <outDir>");
    return 2;
}

var srcDir = Path.GetFullPath(args[0]);
var outDir = Path.GetFullPath(args[1]);
Directory.CreateDirectory(outDir);

var produced = new HashSet<string>(StringComparer.Ordinal);
var pngs = new List<string>();

try
{
    foreach (var src in Directory.EnumerateFiles(srcDir, "*", SearchOption.AllDirectories).Order(StringComparer.Ordinal))
    {
        var rel = Path.GetRelativePath(srcDir, src);
        var xnb = Path.Combine(outDir, Path.ChangeExtension(rel, ".xnb"));
        switch (Path.GetExtension(src).ToLowerInvariant())
        {
            case ".xml" when !rel.StartsWith("media" + Path.DirectorySeparatorChar):
                Write(xnb, Xnb.Build(XmlPacker.ReaderName, w => XmlPacker.Write(w, src)));
                break;
            case ".vert":
                var frag = Path.ChangeExtension(src, ".frag");
                if (!File.Exists(frag)) throw new InvalidDataException($"{rel}: no matching .frag file");
                var mgfx = EffectPacker.Pack(Path.GetFileNameWithoutExtension(src), File.ReadAllText(src), File.ReadAllText(frag));
                Write(xnb, Xnb.Build(EffectPacker.ReaderName, w => { w.Write(mgfx.Length); w.Write(mgfx); }));
                break;
            case ".mp4":
                Write(xnb, Xnb.Build(VideoPacker.ReaderName, w => VideoPacker.Write(w, src), VideoPacker.ValueReaders));
                Write(Path.Combine(outDir, rel), File.ReadAllBytes(src));
                break;
            case ".frag":
                if (!File.Exists(Path.ChangeExtension(src, ".vert"))) throw new InvalidDataException($"{rel}: no matching .vert file");
                break;
            case ".png":
                pngs.Add(rel);
                produced.Add(xnb);
                break;
            default:
                var copy = Path.Combine(outDir, rel);
                Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
                File.Copy(src, copy, overwrite: true);
                produced.Add(copy);
                break;
        }
    }

    if (pngs.Count > 0) Mgcb.BuildTextures(srcDir, outDir, outDir.TrimEnd(Path.DirectorySeparatorChar) + "-mgcb", pngs);
}
catch (Exception e) when (e is InvalidDataException or System.Xml.XmlException or IOException)
{
    Console.Error.WriteLine($"ContentTool: error: {e.Message}");
    return 1;
}

foreach (var stale in Directory.EnumerateFiles(outDir, "*", SearchOption.AllDirectories).Where(f => !produced.Contains(f)).ToList())
{
    File.Delete(stale);
    Console.WriteLine($"removed {Path.GetRelativePath(outDir, stale)}");
}

Console.WriteLine($"ContentTool: {produced.Count} files in {outDir}");
return 0;

void Write(string path, byte[] data)
{
    Directory.CreateDirectory(Path.GetDirectoryName(path)!);
    File.WriteAllBytes(path, data);
    produced.Add(path);
}

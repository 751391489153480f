using System.Diagnostics;

namespace ContentTool;

/// <summary>
/// Builds PNG files into Texture2D XNBs with MonoGame's content builder, run as the local dotnet tool
/// "mgcb" (dotnet-mgcb 3.8.1.303 in .config/dotnet-tools.json; `dotnet tool restore` installs it).
/// Default TextureProcessor settings: Color format, premultiplied alpha, no mipmaps. mgcb skips
/// textures whose source did not change since its last build (cache in intermediateDir).
/// </summary>
static class Mgcb
{
    public static void BuildTextures(string srcDir, string outDir, string intermediateDir, IEnumerable<string> relativePngs)
    {
        var arguments = new List<string>
        {
            "tool", "run", "mgcb",
            "/quiet",
            "/platform:DesktopGL",
            $"/outputDir:{outDir}",
            $"/intermediateDir:{intermediateDir}",
            $"/workingDir:{srcDir}",
            "/importer:TextureImporter",
            "/processor:TextureProcessor",
        };
        arguments.AddRange(relativePngs.Select(p => $"/build:{p.Replace('\\', '/')}"));

        // Run from the repository root (srcDir is content/Content/), so that dotnet finds its tool manifest.
        var dotnet = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") is { Length: > 0 } host ? host : "dotnet";
        var start = new ProcessStartInfo(dotnet) { WorkingDirectory = Path.GetFullPath(Path.Combine(srcDir, "..", "..")) };
        foreach (var arg in arguments) start.ArgumentList.Add(arg);

        using var process = Process.Start(start) ?? throw new IOException("cannot start dotnet");
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new IOException($"mgcb failed with exit code {process.ExitCode} (run `dotnet tool restore` in the repository root if it is missing)");
    }
}

namespace game.util;

/// <summary>
/// Version and build of the running game, set at start from the package.
/// </summary>
public static class VersionUtil
{
    public static string Version { get; set; } = "0";

    public static string Build { get; set; } = "0";

    /// <summary>
    /// Whether this build is the demo (some content is locked); the full game here.
    /// </summary>
    public static bool IsDemoVersion() => false;
}

using System;
using game.logger;

namespace game.util;

/// <summary>
/// Memory budget of the device and garbage collections at chosen points of the game.
/// </summary>
public static class MemUtil
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(MemUtil));

    /// <summary>
    /// Memory available to the game, in MB.
    /// </summary>
    public static int TotalMemory { get; set; }

    /// <summary>
    /// Managed memory in use, in MB, above which a collection runs when one is asked for.
    /// </summary>
    public static int CollectThreshold { get; set; } = 512;

    /// <summary>
    /// Memory in use at the last collection asked for.
    /// </summary>
    public static string LastMemoryReport { get; private set; } = "";

    /// <summary>
    /// What the last collection freed.
    /// </summary>
    public static string CollectReport { get; private set; } = "";

    public static double ConvertBytesToMegabytes(long bytes)
    {
        return bytes / 1024.0 / 1024.0;
    }

    /// <summary>
    /// Collects when forced, or when the memory in use reaches the threshold.
    /// </summary>
    public static void Collect(bool force)
    {
        var usedMb = (int) ConvertBytesToMegabytes(GC.GetTotalMemory(false));
        LastMemoryReport = string.Format("{0}MB", usedMb);
        if (force || usedMb >= CollectThreshold)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            CollectReport = string.Format("{0}MB -> {1}MB", usedMb, (int) ConvertBytesToMegabytes(GC.GetTotalMemory(false)));
            Logger.Debug("Memory collected : {0}", CollectReport);
        }
    }
}

/*
 * Tells whether a path can be read, trying the file system as given, then relative to the
 * application directory, then the title container, and optionally logging a warning when none of
 * them has it.
 */
using System;
using System.IO;
using game.logger;
using Microsoft.Xna.Framework;

namespace game.util;

/// <summary>
/// File checks for save paths and for content paths opened through the title container.
/// </summary>
public static class FileUtil
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(FileUtil));

    public static bool FileExists(string path, bool logNotExisting)
    {
        if (File.Exists(path) || File.Exists(Path.Combine(AppContext.BaseDirectory, path)))
        {
            return true;
        }
        try
        {
            // Opening a stream is how the title container is checked; the stream is disposed at
            // once, and any exception counts as not found.
            using (TitleContainer.OpenStream(path))
            {
                return true;
            }
        }
        catch (Exception)
        {
            if (logNotExisting)
            {
                Logger.Warn("File not found : {0}", path);
            }
            return false;
        }
    }
}

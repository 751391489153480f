using System;
using System.IO;
using game.logger;

namespace game.storage
{
    /// <summary>
    /// Keeps the saves in the "saves" folder of the working directory; the storage used when no
    /// platform storage was set.
    /// </summary>
    public class DesktopStorageManager : AbstractStorageManager
    {
        public DesktopStorageManager()
        {
            Logger = LogManager.GetLogger(typeof(DesktopStorageManager));
        }

        /// <summary>
        /// Creates the saves folder, which nothing else creates.
        /// </summary>
        public override bool Init()
        {
            try
            {
                Directory.CreateDirectory(SavePath);
                Logger.Info("Saves folder : {0}", Path.GetFullPath(SavePath));
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while creating the saves folder {0}", SavePath);
                return false;
            }
        }
    }
}

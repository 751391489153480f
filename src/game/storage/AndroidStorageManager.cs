using System;
using System.IO;
using game.logger;

namespace game.storage
{
    /// <summary>
    /// Keeps the saves in a "saves" folder of the app's private files folder.
    /// </summary>
    public class AndroidStorageManager : AbstractStorageManager
    {
        public AndroidStorageManager()
        {
            Logger = LogManager.GetLogger(typeof(AndroidStorageManager));
            SavePath = Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "saves");
        }

        /// <summary>
        /// Creates the saves folder, which nothing else creates: listing or writing saves fails
        /// without it.
        /// </summary>
        public override bool Init()
        {
            try
            {
                Directory.CreateDirectory(SavePath);
                Logger.Info("Saves folder : {0}", SavePath);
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

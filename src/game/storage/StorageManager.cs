using System;
using System.IO;
using game.logger;

namespace game.storage
{
    /// <summary>
    /// Forwards file access for saves and settings to the platform implementation set in
    /// StorageImpl. Reads are decompressed by default, as most files are written compressed.
    /// </summary>
    public class StorageManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(StorageManager));
        private static readonly Lazy<StorageManager> Lazy = new Lazy<StorageManager>(() => new StorageManager());
        public static StorageManager Instance => Lazy.Value;

        private StorageManager()
        {
        }

        public IStorageManager StorageImpl { get; set; }

        public bool Init()
        {
            bool initialized = StorageImpl.Init();
            Logger.Info("Storage Manager {0} initialized : {1}", StorageImpl.GetType().Name, initialized);
            return initialized;
        }

        public bool FileExists(string path, out bool exists, string extraInfo = null)
        {
            return StorageImpl.FileExists(path, out exists, extraInfo);
        }

        /// <summary>
        /// Item1 is null when the file does not exist; Item2, when not null, must be invoked once the
        /// stream is read.
        /// </summary>
        public Tuple<Stream, Action> Read(string path, bool compressed = true, string extraInfo = null)
        {
            return StorageImpl.Read(path, compressed, extraInfo);
        }

        public bool WriteBytes(string path, byte[] data, bool compressed, string extraInfo = null)
        {
            return StorageImpl.WriteBytes(path, data, compressed, extraInfo);
        }

        public bool Delete(string path, string extraInfo = null)
        {
            return StorageImpl.Delete(path, extraInfo);
        }

        public string[] ListFiles(string path)
        {
            return StorageImpl.ListFiles(path);
        }
    }
}

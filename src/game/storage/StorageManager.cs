using System;
using System.Collections.Generic;
using System.IO;
using game.logger;

namespace game.storage
{
    /// <summary>
    /// Forwards file access for saves and settings to the platform implementation set in
    /// StorageImpl. Without one, Init uses a DesktopStorageManager (a "saves" folder in the working
    /// directory). Reads are decompressed by default, as most files are written compressed.
    /// </summary>
    public class StorageManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(StorageManager));
        private static readonly Lazy<StorageManager> Lazy = new Lazy<StorageManager>(() => new StorageManager());
        public static StorageManager Instance => Lazy.Value;

        private IStorageManager _storageImpl;

        private StorageManager()
        {
        }

        public IStorageManager StorageImpl
        {
            get => _storageImpl;
            set => _storageImpl = value;
        }

        private IStorageManager Impl
        {
            get
            {
                if (_storageImpl == null)
                {
                    Init();
                }

                return _storageImpl;
            }
        }

        public bool Init()
        {
            if (_storageImpl == null)
            {
                Logger.Info("No storage implementation set, using the desktop one");
                _storageImpl = new DesktopStorageManager();
            }

            bool initialized = _storageImpl.Init();
            Logger.Info("Storage Manager {0} initialized : {1}", _storageImpl.GetType().Name, initialized);
            return initialized;
        }

        public bool FileExists(string path, out bool exists, string extraInfo = null)
        {
            return Impl.FileExists(path, out exists, extraInfo);
        }

        public bool FileExists(List<string> pathsToCheck, out List<string> pathsExisting, out List<string> pathsNotExisting,
            string extraInfo = null)
        {
            return Impl.FileExists(pathsToCheck, out pathsExisting, out pathsNotExisting, extraInfo);
        }

        /// <summary>
        /// Item1 is null when the file does not exist; Item2, when not null, must be invoked once the
        /// stream is read.
        /// </summary>
        public Tuple<Stream, Action> Read(string path, bool compressed = true, string extraInfo = null)
        {
            return Impl.Read(path, compressed, extraInfo);
        }

        public byte[] ReadBytes(string path, bool compressed = true, string extraInfo = null)
        {
            return Impl.ReadBytes(path, compressed, extraInfo);
        }

        public bool WriteBytes(string path, byte[] data, bool compressed, string extraInfo = null)
        {
            return Impl.WriteBytes(path, data, compressed, extraInfo);
        }

        public bool Delete(string path, string extraInfo = null)
        {
            return Impl.Delete(path, extraInfo);
        }

        public string[] ListFiles(string path)
        {
            return Impl.ListFiles(path);
        }
    }
}

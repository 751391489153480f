using System;
using System.IO;
using game.logger;
using game.storage;

namespace game.persistence.pojo.datasource
{
    /// <summary>
    /// Loads and saves one serializable record set as a file of the StorageManager (compressed by
    /// default), in the project's binary form.
    /// </summary>
    public static class StorageDataSource
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(StorageDataSource));

        /// <summary>
        /// Null when the file does not exist or cannot be read; read errors are logged.
        /// </summary>
        public static T Load<T>(string path, bool compressed = true) where T : class, ISerializable, new()
        {
            Tuple<Stream, Action> readResult = null;
            try
            {
                readResult = StorageManager.Instance.Read(path, compressed);
                using (Stream stream = readResult.Item1)
                {
                    if (stream == null)
                    {
                        Logger.Info("No data at {0}", path);
                        return null;
                    }

                    return PersistenceManager.Deserialize<T>(stream);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading {0}", path);
                return null;
            }
            finally
            {
                readResult?.Item2?.Invoke();
            }
        }

        /// <summary>
        /// False when writing failed; errors are logged.
        /// </summary>
        public static bool Save(string path, ISerializable data, bool compressed = true)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    PersistenceManager.Serialize(stream, data);
                    return StorageManager.Instance.WriteBytes(path, stream.ToArray(), compressed);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while saving {0}", path);
                return false;
            }
        }
    }
}

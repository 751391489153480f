/*
 * Maps storage names onto files under a save folder and checks, reads, writes, deletes and lists
 * them, with optional compression through CompressionHelper. Single-path methods send the name
 * through GetPath, so a leading slash bypasses the save folder. The existence checks and Delete
 * catch exceptions, log them and report failure through their bool result. Read, ReadBytes,
 * WriteBytes and ListFiles let I/O exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using game.compress;
using game.logger;
using game.util;

namespace game.storage
{
    public abstract class AbstractStorageManager : IStorageManager
    {
        protected static Logger Logger;
        
        /// <summary>
        /// Default root for relative names; GetPath joins every name without a leading slash onto
        /// it.
        /// </summary>
        protected string SavePath = "saves";

        protected AbstractStorageManager()
        {
            
        }

        /// <summary>
        /// Base implementation reports no initialisation by returning false; subclasses may
        /// override it.
        /// </summary>
        public virtual bool Init()
        {
            return false;
        }

        /// <summary>
        /// A leading slash strips the slash and ignores SavePath, so "/config.xml" becomes
        /// "config.xml" relative to the working directory, while "slot1.sav" becomes "saves" plus
        /// the platform separator plus "slot1.sav".
        /// </summary>
        private string GetPath(string path)
        {
            if (path.StartsWith("/"))
            {
                return path.Substring(1);
            }
            else
            {
                return System.IO.Path.Combine(SavePath, path);
            }
        }

        /// <summary>
        /// The return value says whether the check itself succeeded; the answer is in exists, which
        /// stays false when an exception is caught and logged.
        /// </summary>
        public bool FileExists(string path, out bool exists, string extraInfo = null)
        {
            exists = false;
            try
            {
                path = GetPath(path);
                
                exists = FileUtil.FileExists(path, false);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while checking if file exists : {0}", path);
                return false;
            }
        }
        
        /// <summary>
        /// Each name is combined with SavePath directly rather than through GetPath, and the
        /// combined paths, not the input names, are what land in the two output lists. The first
        /// exception stops the loop, logs the path being checked and returns false, leaving the
        /// lists partly filled.
        /// </summary>
        public bool FileExists(List<string> pathsToCheck, out List<string> pathsExisting, out List<String> pathsNotExisting,
            string extraInfo = null)
        {
            pathsExisting = new List<string>(pathsToCheck.Count);
            pathsNotExisting = new List<String>();
            
            String path = null;
            
            try
            {
                for (int i = 0; i < pathsToCheck.Count; i++)
                {
                    path = Path.Combine(SavePath, pathsToCheck[i]);
                    
                    if (FileUtil.FileExists(path, false))
                    {
                        pathsExisting.Add(path);
                    }
                    else
                    {
                        pathsNotExisting.Add(path);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while checking if file exists : {0}", path);
                return false;
            }
        }

        /// <summary>
        /// A missing file gives a tuple of two nulls rather than an exception. An existing file is
        /// read whole into memory, decompressed first when requested, and wrapped in a
        /// MemoryStream. The second item is always null here.
        /// </summary>
        public Tuple<Stream, Action> Read(string path, bool compressed, string extraInfo = null)
        {
            path = GetPath(path);
            
            if (FileUtil.FileExists(path, false))
            {
                byte[] savedBytes = System.IO.File.ReadAllBytes(path);

                return new Tuple<Stream, Action>(
                    new MemoryStream(compressed ? CompressionHelper.Decompress(savedBytes) : savedBytes),
                    null);
            }

            return new Tuple<Stream, Action>(null, null);
        }

        /// <summary>
        /// Returns null when the file is absent, otherwise the raw bytes or their decompressed
        /// form.
        /// </summary>
        public byte[] ReadBytes(string path, bool compressed, string extraInfo = null)
        {
            path = GetPath(path);
            
            if (FileUtil.FileExists(path, false))
            {
                byte[] savedBytes = System.IO.File.ReadAllBytes(path);

                if (!compressed)
                {
                    return savedBytes;
                }
                else
                {
                    return CompressionHelper.Decompress(savedBytes);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true whenever it completes; a failing compression or write throws instead of
        /// returning false. An existing file is overwritten.
        /// </summary>
        public bool WriteBytes(string path, byte[] data, bool compressed, string extraInfo = null)
        {
            path = GetPath(path);
            
            Logger.Debug("Writing data bytes to path {0}", path);

            byte[] dataToSave = compressed ? CompressionHelper.Compress(data) : data;

            System.IO.File.WriteAllBytes(path, dataToSave);

            return true;
        }

        /// <summary>
        /// True only when the file existed and was deleted; an absent file or a caught exception
        /// both give false.
        /// </summary>
        public bool Delete(string path, string extraInfo = null)
        {
            path = GetPath(path);
            
            try
            {
                if (FileUtil.FileExists(path, false))
                {
                    System.IO.File.Delete(path);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while deleting file at path {0}", path);
            }

            return false;
        }
        
        /// <summary>
        /// Directory.GetFiles returns paths that include the resolved directory prefix, not bare
        /// file names.
        /// </summary>
        public string[] ListFiles(string path)
        {
            path = GetPath(path);
            
            return Directory.GetFiles(path);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;

namespace game.storage
{

    /// <summary>
    /// File access for saves and assets. An optional extraInfo string is passed through on each
    /// call.
    /// </summary>
    public interface IStorageManager
    {
        /// <summary>
        /// Init the manager
        /// </summary>
        public bool Init();

        /// <summary>
        /// Test if file exists
        /// </summary>
        /// <param name="path">the file path</param>
        public bool FileExists(string path, out bool exists, string extraInfo = null);


        /// <summary>
        /// Test if at least one of the files exists
        /// </summary>
        /// <param name="pathsToCheck">the file paths</param>
        public bool FileExists(List<string> pathsToCheck, out List<string> pathsExisting, out List<string> pathsNotExisting, string extraInfo = null);

        /// <summary>
        /// Read a file
        /// </summary>
        /// <param name="path">the file path to read</param>
        /// <param name="compressed">if compression is to be used</param>
        public Tuple<Stream, Action> Read(string path, bool compressed, string extraInfo = null);

        /// <summary>
        /// Read a file and returns it as a byte[]
        /// </summary>
        /// <param name="path">the file path to read</param>
        /// <param name="compressed">if compression is to be used</param>
        public byte[] ReadBytes(string path, bool compressed, string extraInfo = null);

        /// <summary>
        /// Write a file
        /// </summary>
        /// <param name="path">the file path to write</param>
        /// <param name="data">the data to save</param>
        /// <param name="compressed">if compression is to be used</param>
        public bool WriteBytes(string path, byte[] data, bool compressed, string extraInfo = null);

        /// <summary>
        /// Delete a file
        /// </summary>
        /// <param name="path">the file path to delete</param>
        public bool Delete(string path, string extraInfo = null);

        /// <summary>
        /// List files of a path
        /// </summary>
        /// <param name="path">the path to list</param>
        public string[] ListFiles(string path);

    }
}

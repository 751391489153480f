// Stands in for ChaiFoxes.FMODAudio's CoreSystem: creates sounds from files. The file's
// headers are read for its length; the audio itself is never decoded (there is no sound device).
using System.IO;

namespace ChaiFoxes.FMODAudio
{
    public static class CoreSystem
    {
        /// <summary>
        /// A sound held in memory, for short effects played often. A relative path is read from
        /// FMODManager.RootDirectory (or else from the working directory).
        /// </summary>
        public static Sound LoadSound(string path)
        {
            return Load(path, false);
        }

        /// <summary>
        /// A sound read from its file while it plays, for music and long loops. Such a sound plays on
        /// one channel at a time: playing it again stops the channel it had.
        /// </summary>
        public static Sound LoadStreamedSound(string path)
        {
            return Load(path, true);
        }

        private static Sound Load(string path, bool streamed)
        {
            FMODManager.CheckInitialized();
            if (string.IsNullOrEmpty(path))
            {
                throw new AudioEngineException(FMOD.RESULT.ERR_INVALID_PARAM, "No sound path given");
            }
            string file = FMODManager.ResolvePath(path);
            if (!File.Exists(file))
            {
                throw new AudioEngineException(FMOD.RESULT.ERR_FILE_NOTFOUND, path);
            }
            AudioFileInfo info;
            using (FileStream stream = File.OpenRead(file))
            {
                info = AudioFileInfo.Read(stream);
            }
            return new Sound(path, info, streamed);
        }
    }
}

// Part of the audio engine stand-in (namespace ChaiFoxes.FMODAudio): the error raised when an
// engine call does not answer FMOD.RESULT.OK.
using System;

namespace ChaiFoxes.FMODAudio
{
    public class AudioEngineException : Exception
    {
        public FMOD.RESULT Result { get; }

        public AudioEngineException(FMOD.RESULT result, string message) : base(string.Format("{0}: {1}", result, message))
        {
            Result = result;
        }
    }
}

// Stands in for the part of the audio engine's C# wrapper (namespace FMOD) that src/FMOD/FMOD.cs
// uses but does not hold: VECTOR, RESULT, DEBUG_FLAGS and FILE_ASYNCDONE_FUNC. No native library
// is behind them on this host.
using System;
using System.Runtime.InteropServices;

namespace FMOD
{
    /// <summary>
    /// A 3D vector as the native engine lays it out (x, y, z floats, in this order).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;

        public VECTOR(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", x, y, z);
        }
    }

    /// <summary>
    /// Result code of every engine call. OK is the only success.
    /// </summary>
    public enum RESULT : int
    {
        OK,
        ERR_BADCOMMAND,
        ERR_CHANNEL_STOLEN,
        ERR_FILE_BAD,
        ERR_FILE_COULDNOTSEEK,
        ERR_FILE_EOF,
        ERR_FILE_NOTFOUND,
        ERR_FORMAT,
        ERR_INTERNAL,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
        ERR_MEMORY,
        ERR_NOTREADY,
        ERR_OUTPUT_INIT,
        ERR_UNINITIALIZED,
        ERR_UNSUPPORTED,
    }

    /// <summary>
    /// What the engine's debug output reports: a level, the kinds of messages and how they are shown.
    /// </summary>
    [Flags]
    public enum DEBUG_FLAGS : uint
    {
        NONE                = 0x00000000,
        ERROR               = 0x00000001,
        WARNING             = 0x00000002,
        LOG                 = 0x00000004,

        TYPE_MEMORY         = 0x00000100,
        TYPE_FILE           = 0x00000200,
        TYPE_CODEC          = 0x00000400,
        TYPE_TRACE          = 0x00000800,

        DISPLAY_TIMESTAMPS  = 0x00010000,
        DISPLAY_LINENUMBERS = 0x00020000,
        DISPLAY_THREAD      = 0x00040000,
    }

    /// <summary>
    /// Called by a user file system when an asynchronous read (an ASYNCREADINFO) has completed.
    /// </summary>
    public delegate void FILE_ASYNCDONE_FUNC(IntPtr info, RESULT result);
}

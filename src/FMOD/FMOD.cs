using System;
using System.Runtime.InteropServices;

namespace FMOD
{
    /// <summary>
    /// The layout is sequential, so field order and types must match the native struct FMOD reads
    /// and writes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ASYNCREADINFO
    {
        public IntPtr handle;
        public uint offset;
        public uint sizebytes;
        public int priority;

        public IntPtr userdata;
        public IntPtr buffer;
        public uint bytesread;
        /// <summary>
        /// The delegate is marshalled as a native function pointer.
        /// </summary>
        public FILE_ASYNCDONE_FUNC done;
    }

    /// <summary>
    /// Fields must stay in this order (position, velocity, forward, up) to match the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }

    public delegate float CB_3D_ROLLOFF_CALLBACK(IntPtr channelcontrol, float distance);
    public enum CHANNELCONTROL_CALLBACK_TYPE
    {
        END,
        VIRTUALVOICE,
        SYNCPOINT,
        OCCLUSION,

        /// <summary>
        /// MAX counts the real callback types and is not one itself. New types go before it.
        /// </summary>
        MAX,      /* Maximum number of callback types supported. */
    }
    /// <summary>
    /// These negative values name positions in the DSP chain rather than numeric indexes.
    /// </summary>
    public struct CHANNELCONTROL_DSP_INDEX
    {
        public const int HEAD = -1;
        public const int FADER = -2;
        public const int TAIL = -3;
    };
    public enum CHANNELCONTROL_TYPE
    {
        CHANNEL,
        CHANNELGROUP,

        /// <summary>
        /// MAX counts the real control types and is not one itself.
        /// </summary>
        MAX,      /* Maximum number of channel control types supported. */
    }

    public delegate RESULT CHANNELCONTROL_CALLBACK(
        IntPtr channelcontrol,
        CHANNELCONTROL_TYPE controltype, CHANNELCONTROL_CALLBACK_TYPE callbacktype,
        IntPtr commanddata1, IntPtr commanddata2);

    public enum CHANNELORDER
    {
        DEFAULT,               /* Left, Right, Center, LFE, Surround Left, Surround Right, Back Left, Back Right */
        WAVEFORMAT,            /* Left, Right, Center, LFE, Back Left, Back Right, Surround Left, Surround Right (as per Microsoft .wav WAVEFORMAT structure master order) */
        PROTOOLS,              /* Left, Center, Right, Surround Left, Surround Right, LFE */
        ALLMONO,               /* Mono, Mono, Mono, Mono, Mono, Mono, ... (plugins must support this) */
        ALLSTEREO,             /* Left, Right, Left, Right, Left, Right, ...  where Left = Front Left, Right = Front Right in,  another example, Left = Back Left, Right = Back Right. (plugins must support this) */
        ALSA,                  /* Left, Right, Surround Left, Surround Right, Center, LFE */

        /// <summary>
        /// MAX counts the real orders and is not one itself.
        /// </summary>
        MAX,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct COMPLEX
    {
        public float real;
        public float imag;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CPU_USAGE
    {
        public float dsp;
        public float stream;
        public float geometry;
        public float update;
        public float convolution1;
        public float convolution2;
    }

    /// <summary>
    /// File, function and message arrive as native pointers, and the handler must marshal them to
    /// strings.
    /// </summary>
    public delegate RESULT DEBUG_CALLBACK(DEBUG_FLAGS flags, IntPtr file, int line, IntPtr func, IntPtr message);
}

/*
 * Wraps the Windows 7 gesture API: the structures that SetGestureConfig and GetGestureInfo
 * exchange, their marshalled sizes, and the decoding of a rotate gesture's angle.
 */
using System;
using System.Runtime.InteropServices;

namespace MeldeRix.Util
{
    /// <summary>
    /// The WM_GESTURE calls and structures of Windows 7.
    /// </summary>
    public static class LegacyGestureData
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct GestureConfig
        {
            public int Id;
            public int Want;
            public int Block;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ShortPoint
        {
            public short X;
            public short Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct GestureInfo
        {
            public int Size;
            public int Flags;
            public int Id;
            public IntPtr HwndTarget;
            public ShortPoint Location;
            public int InstanceId;
            public int SequenceId;
            public ulong Arguments;
            public int ExtraArgs;
        }

        /// <summary>
        /// Computed once from the marshalled layouts and passed as the size arguments, which have
        /// to agree with the structures' native sizes.
        /// </summary>
        public static readonly int GestureConfigSize = Marshal.SizeOf(typeof(GestureConfig));
        public static readonly int GestureInfoSize = Marshal.SizeOf(typeof(GestureInfo));

        /// <summary>
        /// A rotate gesture's argument maps 0 to 65535 onto -2 pi to 2 pi.
        /// </summary>
        public static double ArgToRadians(ulong argument)
        {
            // Traced through: 0 gives -2π, 65535 gives 2π, and 16384 gives about -π.
            return argument / 65535.0 * 4.0 * Math.PI - 2.0 * Math.PI;
        }

        /// <summary>
        /// ids is the number of GestureConfig entries passed in config.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetGestureConfig(IntPtr hWnd, int reserved, int ids, ref GestureConfig config, int size);

        /// <summary>
        /// The Size field of gestureInfo has to hold GestureInfoSize before the call.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetGestureInfo(IntPtr gestureInfoHandle, ref GestureInfo gestureInfo);

        [DllImport("user32.dll")]
        public static extern bool CloseGestureInfoHandle(IntPtr gestureInfoHandle);
    }
}

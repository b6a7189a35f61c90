/*
 * Declares the Win32 pointer and gesture messages, the flags and structures that go with them, and
 * the user32 and gdi32 entry points the viewer calls to read pointer data and query a device
 * context. Every member is static, so nothing is kept between calls.
 */
using System;
using System.Runtime.InteropServices;

namespace MeldeRix.Util
{
    /// <summary>
    /// The Win32 touch and pointer calls, messages and flags that the viewer uses.
    /// </summary>
    public static class GestureInterop
    {
        /// <summary>
        /// Window message numbers, compared against the message id that a window procedure
        /// receives.
        /// </summary>
        public const int WM_GESTURE = 0x0119;
        public const int WM_POINTERUPDATE = 0x0245;
        public const int WM_POINTERDOWN = 0x0246;
        public const int WM_POINTERUP = 0x0247;

        /// <summary>
        /// GID_ values name gesture kinds, GC_ values are bits in a gesture configuration and
        /// GF_BEGIN is a flag of a gesture message, so several names share a number; converting 1
        /// to this type and back to a string may give any of its names.
        /// </summary>
        public enum Flag : int
        {
            GID_BEGIN = 1,
            GID_END = 2,
            GID_ZOOM = 3,
            GID_PAN = 4,
            GID_ROTATE = 5,
            GID_TWOFINGERTAP = 6,
            GID_PRESSANDTAP = 7,
            GC_ZOOM = 1,
            GC_PAN = 1,
            GC_PAN_WITH_SINGLE_FINGER_VERTICALLY = 2,
            GC_PAN_WITH_SINGLE_FINGER_HORIZONTALLY = 4,
            GC_PAN_WITH_GUTTER = 8,
            GC_PAN_WITH_INERTIA = 16,
            GC_ROTATE = 1,
            GF_BEGIN = 1
        }

        public enum PointerInputType : int
        {
            Pointer = 1,
            Touch = 2,
            Pen = 3,
            Mouse = 4,
            TouchPad = 5
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NativePoint
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Sequential layout makes field order and size the native layout that GetPointerInfo
        /// fills, so moving or resizing one field shifts every later one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PointerInfo
        {
            public PointerInputType PointerType;
            public uint PointerId;
            public uint FrameId;
            public int PointerFlags;
            public IntPtr SourceDevice;
            public IntPtr HwndTarget;
            public NativePoint PixelLocation;
            public NativePoint HimetricLocation;
            public NativePoint PixelLocationRaw;
            public NativePoint HimetricLocationRaw;
            public uint Time;
            public uint HistoryCount;
            public int InputData;
            public uint KeyStates;
            public ulong PerformanceCount;
            public int ButtonChangeType;
        }

        /// <summary>
        /// The pointer id is the low word of the message's wParam.
        /// </summary>
        public static uint GetPointerIdFromWParam(int wParam)
        {
            // Masking keeps only the low 16 bits; a wParam of 0x00030005 gives pointer id 5, and a
            // negative wParam still yields a value from 0 to 65535.
            return (uint)(wParam & 0xFFFF);
        }

        [DllImport("user32.dll")]
        public static extern bool GetPointerInfo(uint pointerId, ref PointerInfo pointerInfo);

        /// <summary>
        /// A device context taken here is given back with ReleaseDC for the same window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int index);
    }
}

/*
 * Supplies the Windows drawing surface: it builds GL contexts on the control's window handle and
 * reports whether any message waits in the thread's queue.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK {

	/// <summary>
	/// The Windows surface: the control's own window handle.
	/// </summary>
	class WinGLControl : IGLControl {

		readonly GraphicsMode mode;
		readonly Control control;
		IWindowInfo windowInfo;

		public WinGLControl(GraphicsMode mode, Control control) {
			this.mode = mode;
			this.control = control;
		}

		public IGraphicsContext CreateContext(int major, int minor, GraphicsContextFlags flags) {
			return new GraphicsContext(mode, WindowInfo, major, minor, flags);
		}

		/// <summary>
		/// With no window, a zero filter range and remove set to 0, PeekMessage looks at every
		/// message of the thread without taking it, so idle means the queue is empty.
		/// </summary>
		public bool IsIdle {
			get {
				NativeMessage message;
				return !PeekMessage(out message, IntPtr.Zero, 0, 0, 0);
			}
		}

		public IWindowInfo WindowInfo {
			get {
				if (windowInfo == null) {
					// Reading Handle creates the window if it does not exist yet; the info is then
					// kept for every later context.
					windowInfo = Utilities.CreateWindowsWindowInfo(control.Handle);
				}
				return windowInfo;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		struct NativeMessage {
			public IntPtr HWnd;
			public int Message;
			public IntPtr WParam;
			public IntPtr LParam;
			public int Time;
			public int X;
			public int Y;
		}

		[DllImport("user32.dll")]
		static extern bool PeekMessage(out NativeMessage message, IntPtr window, int filterMin, int filterMax, int remove);
	}
}

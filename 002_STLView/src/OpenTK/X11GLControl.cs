/*
 * Prepares the X11 surface under Mono. The constructor reads the display, root window and screen
 * from Mono's X11 driver by reflection, chooses a GLX visual matching the requested mode and
 * writes that visual and a colormap for it into the driver's static fields, so the window the
 * control creates next uses them. It therefore has to run before the control's handle exists.
 * WindowInfo later wraps that window with the same display, screen and visual, and IsIdle reports
 * whether X events are waiting.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK {

	/// <summary>
	/// The X11 surface under Mono's Windows Forms: it chooses a GLX visual and makes Mono create
	/// the control's window with it.
	/// </summary>
	class X11GLControl : IGLControl {

		/// <summary>
		/// GLX attribute tokens; RGBA and DOUBLEBUFFER stand alone, while each size token is
		/// followed by its value.
		/// </summary>
		const int GLX_RGBA = 4;
		const int GLX_DOUBLEBUFFER = 5;
		const int GLX_RED_SIZE = 8;
		const int GLX_GREEN_SIZE = 9;
		const int GLX_BLUE_SIZE = 10;
		const int GLX_ALPHA_SIZE = 11;
		const int GLX_DEPTH_SIZE = 12;
		const int GLX_STENCIL_SIZE = 13;

		readonly GraphicsMode mode;
		readonly Control control;
		readonly IntPtr display;
		readonly IntPtr rootWindow;
		readonly int screen;
		readonly IntPtr visualInfo;
		IWindowInfo windowInfo;

		public X11GLControl(GraphicsMode mode, Control control) {
			this.mode = mode;
			this.control = control;

			// Type.GetType returns null when the runtime's Windows Forms has no such driver type.
			Type xplatui = Type.GetType("System.Windows.Forms.XplatUIX11, System.Windows.Forms");
			if (xplatui == null) {
				throw new PlatformNotSupportedException("System.Windows.Forms.XplatUIX11 not found");
			}
			// Should a field be missing, GetField returns null and the read throws a
			// NullReferenceException.
			display = (IntPtr)GetStaticField(xplatui, "DisplayHandle");
			rootWindow = (IntPtr)GetStaticField(xplatui, "RootWindow");
			screen = (int)GetStaticField(xplatui, "ScreenNo");

			// The list alternates token and value and ends with 0; a mode with 24-bit depth
			// contributes GLX_DEPTH_SIZE followed by 24.
			int[] attributes = {
				GLX_RGBA, GLX_DOUBLEBUFFER,
				GLX_RED_SIZE, mode.ColorFormat.Red, GLX_GREEN_SIZE, mode.ColorFormat.Green,
				GLX_BLUE_SIZE, mode.ColorFormat.Blue, GLX_ALPHA_SIZE, mode.ColorFormat.Alpha,
				GLX_DEPTH_SIZE, mode.Depth, GLX_STENCIL_SIZE, mode.Stencil,
				0
			};
			// glXChooseVisual returns null when no visual satisfies every attribute.
			visualInfo = glXChooseVisual(display, screen, attributes);
			if (visualInfo == IntPtr.Zero) {
				throw new GraphicsModeException("No GLX visual for " + mode);
			}
			// The first member of XVisualInfo is the Visual pointer.
			IntPtr visual = Marshal.ReadIntPtr(visualInfo);
			// The driver's static fields apply to windows it creates after this, not to existing
			// ones.
			xplatui.GetField("CustomVisual", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, visual);
			// An alloc of 0 is AllocNone, so the colormap starts with no entries reserved.
			xplatui.GetField("CustomColormap", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
				.SetValue(null, XCreateColormap(display, rootWindow, visual, 0));
		}

		public IGraphicsContext CreateContext(int major, int minor, GraphicsContextFlags flags) {
			return new GraphicsContext(mode, WindowInfo, major, minor, flags);
		}

		public bool IsIdle {
			// XPending gives the number of events already queued for the display.
			get { return XPending(display) == 0; }
		}

		public IWindowInfo WindowInfo {
			get {
				if (windowInfo == null) {
					// The visual info chosen in the constructor goes with the window so that the
					// context matches the window's visual.
					windowInfo = Utilities.CreateX11WindowInfo(display, screen, control.Handle, rootWindow, visualInfo);
				}
				return windowInfo;
			}
		}

		static object GetStaticField(Type type, string name) {
			return type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);
		}

		[DllImport("libGL.so.1")]
		static extern IntPtr glXChooseVisual(IntPtr display, int screen, int[] attributes);

		[DllImport("libX11")]
		static extern IntPtr XCreateColormap(IntPtr display, IntPtr window, IntPtr visual, int alloc);

		[DllImport("libX11")]
		static extern int XPending(IntPtr display);
	}
}

using System;
using System.Windows.Forms;
using OpenTK.Graphics;

namespace OpenTK {

	/// <summary>
	/// A Windows Forms control that renders with OpenGL. The platform surface comes from
	/// GLControlFactory before the handle is made; the context is made once the handle exists.
	/// </summary>
	public class GLControl : UserControl {

		static bool entryPointsLoaded;

		readonly GraphicsMode format;
		IGLControl implementation;
		IGraphicsContext context;
		bool vsync;

		public GLControl(GraphicsMode mode) {
			// The platform flags that GLControlFactory reads are set by the toolkit's start.
			Toolkit.Init(new ToolkitOptions { Backend = PlatformBackend.PreferNative });
			format = mode;
			SetStyle(ControlStyles.Opaque, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			DoubleBuffered = false;
		}

		/// <summary>
		/// Swaps every frame with the monitor's refresh when true.
		/// </summary>
		public bool VSync {
			get { return vsync; }
			set {
				vsync = value;
				if (context != null) {
					MakeCurrent();
					context.SwapInterval = value ? 1 : 0;
				}
			}
		}

		protected override void CreateHandle() {
			// The X11 surface has to choose its visual before the window exists.
			implementation = new GLControlFactory().CreateGLControl(format, this);
			base.CreateHandle();
		}

		protected override void OnHandleCreated(EventArgs e) {
			if (context != null) {
				context.Dispose();
			}
			context = implementation.CreateContext(1, 0, GraphicsContextFlags.Default);
			MakeCurrent();
			if (!entryPointsLoaded) {
				((IGraphicsContextInternal)context).LoadAll();
				entryPointsLoaded = true;
			}
			context.SwapInterval = vsync ? 1 : 0;
			base.OnHandleCreated(e);
		}

		protected override void OnHandleDestroyed(EventArgs e) {
			if (context != null) {
				context.Dispose();
				context = null;
			}
			base.OnHandleDestroyed(e);
		}

		protected override void OnResize(EventArgs e) {
			if (context != null) {
				context.Update(implementation.WindowInfo);
			}
			base.OnResize(e);
		}

		protected override void OnPaintBackground(PaintEventArgs e) {
		}

		public void MakeCurrent() {
			context.MakeCurrent(implementation.WindowInfo);
		}

		public void SwapBuffers() {
			context.SwapBuffers();
		}
	}
}

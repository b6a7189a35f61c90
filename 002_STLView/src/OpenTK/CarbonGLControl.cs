using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK {

	/// <summary>
	/// The macOS surface: the control's Carbon view.
	/// </summary>
	class CarbonGLControl : IGLControl {

		readonly GraphicsMode mode;
		readonly Control control;
		IWindowInfo windowInfo;

		public CarbonGLControl(GraphicsMode mode, Control control) {
			this.mode = mode;
			this.control = control;
		}

		public IGraphicsContext CreateContext(int major, int minor, GraphicsContextFlags flags) {
			return new GraphicsContext(mode, WindowInfo, major, minor, flags);
		}

		// Carbon hands events to the control itself, so nothing waits outside it.
		public bool IsIdle {
			get { return true; }
		}

		public IWindowInfo WindowInfo {
			get {
				if (windowInfo == null) {
					windowInfo = Utilities.CreateMacOSCarbonWindowInfo(control.Handle, false, true);
				}
				return windowInfo;
			}
		}
	}
}

/*
 * Returns a platform-specific GL control for a WinForms control. Both arguments must be non-null.
 * Windows, macOS and X11 are checked in that order, and any other platform throws
 * PlatformNotSupportedException.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK {

	class GLControlFactory {

		[ComVisible(true)]
		public IGLControl CreateGLControl(GraphicsMode mode,
		                                  Control control) {
			if (mode == null) {
				throw new ArgumentNullException("mode");
			}
			if (control == null) {
				throw new ArgumentNullException("control");
			}
			if (Configuration.RunningOnWindows) {
				return new WinGLControl(mode, control);
			}
			if (Configuration.RunningOnMacOS) {
				return new CarbonGLControl(mode, control);
			}
			if (Configuration.RunningOnX11) {
				return new X11GLControl(mode, control);
			}
			throw new PlatformNotSupportedException();
		}
	}
}

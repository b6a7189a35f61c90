/*
 * Contract for a platform GL control: creating a context, idle state and window info.
 */
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK {

	interface IGLControl {

		IGraphicsContext CreateContext(int major, int minor,
		                               GraphicsContextFlags flags);

		bool IsIdle { get; }

		IWindowInfo WindowInfo { get; }
	}
}

using System;
using System.Runtime.InteropServices;

namespace OpenTK {

	/// <summary>
	/// Describes the window that is created.
	/// </summary>
	[Flags]
	[ComVisible(true)]
	public enum GameWindowFlags {
		/// <summary>
		/// A default window.
		/// </summary>
		[ComVisible(true)]
		Default = 0,
		/// <summary>
		/// A fullscreen window.
		/// </summary>
		[ComVisible(true)]
		Fullscreen = 1
	}
}

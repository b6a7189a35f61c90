using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TDx.TDxInput;

namespace TDx.TDxInput {
	/// <summary>
	/// The class that implements the COM interface for the _IKeyboardEvents
	/// events. This is the class that calls the delegate. 
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _IKeyboardEvents_SinkHelper : _IKeyboardEvents {

		#region Implementation
		/// <summary>
		/// Calls the delegate corresponding to the event that was issued. The
		/// delegate handles the event.
		/// </summary>
		[ComVisible(true)]
		public void KeyDown(int dwIdentity) {
			// A sink made for KeyUp leaves this delegate null, so any KeyDown call it receives is
			// dropped.
			if (m_KeyDownDelegate != null) {
				m_KeyDownDelegate(dwIdentity);
			}
		}

		/// <summary>
		/// KeyDown and KeyUp sinks are advised on the same connection point, so every sink receives
		/// both calls and forwards only the one it was made for.
		/// </summary>
		[ComVisible(true)]
		public void KeyUp(int dwIdentity) {
			if (m_KeyUpDelegate != null) {
				m_KeyUpDelegate(dwIdentity);
			}
		}
		#endregion

		#region Construction
		/// <summary>
		/// A constructor to initialize the values of the class. 
		/// </summary>
		internal _IKeyboardEvents_SinkHelper() {
			// Cookie and delegates are filled in by the provider after Advise; exactly one of the
			// two delegates is ever set.
			m_dwCookie = 0;
			m_KeyDownDelegate = null;
			m_KeyUpDelegate = null;
		}
		#endregion

		#region Property
		/// <summary>
		/// A member to store the cookie associated with the event sink.
		/// </summary>
		[ComVisible( true )]
		public int m_dwCookie;
		/// <summary>
		/// A member to store the delegate for the KeyDown event.
		/// </summary>
		[ComVisible(true)]
		public _IKeyboardEvents_KeyDownEventHandler m_KeyDownDelegate;
		/// <summary>
		/// A member to store the delegate for the KeyUp event.
		/// </summary>
		[ComVisible(true)]
		public _IKeyboardEvents_KeyUpEventHandler m_KeyUpDelegate;
		#endregion
	}
}

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TDx.TDxInput;

namespace TDx.TDxInput {
	/// <summary>
	/// The class that implements the COM interface for the _ISimpleDeviceEvents events. This is the class that calls the delegate. 
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _ISimpleDeviceEvents_SinkHelper : _ISimpleDeviceEvents {

		#region Implementation

		/// <summary>
		/// Calls the delegate corresponding to the event that was issued. The delegate handles the event.
		/// </summary>
		/// <param name="dwIdentity"></param>
		[ComVisible(true)]
		public void DeviceChange(int dwIdentity) {
			// The delegate is copied to a local so that the null check and the call both use the
			// same value, even if the field is reset in between.
			_ISimpleDeviceEvents_DeviceChangeEventHandler d = m_DeviceChangeDelegate;
			if (d != null) {
				d(dwIdentity);
			}
		}
		#endregion

		#region Constrution
		/// <summary>
		/// A constructor to initialize the values of the class. 
		/// </summary>
		internal _ISimpleDeviceEvents_SinkHelper() {
			// The cookie stays 0 and the delegate stays null until the provider's add accessor
			// stores the cookie returned by Advise and then the handler.
			m_dwCookie = 0;
			m_DeviceChangeDelegate = null;
		}
		#endregion

		#region Property
		/// <summary>
		/// A member to store the cookie associated with the event sink.
		/// </summary>
		[ComVisible( true )]
		public int m_dwCookie;
		/// <summary>
		/// A member to store the delegate for the DeviceChange event.
		/// </summary>
		[ComVisible(true)]
		public _ISimpleDeviceEvents_DeviceChangeEventHandler
			m_DeviceChangeDelegate;
		#endregion

	}
}

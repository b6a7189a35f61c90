using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenTK;
using TDx.TDxInput;

namespace TDx.TDxInput {
	/// <summary>
	/// The class that implements the COM interface for the _ISensorEvents events. This is the class that calls the delegate. 
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _ISensorEvents_SinkHelper : _ISensorEvents {

		#region Implementation
 
		/// <summary>
		/// Calls the delegate corresponding to the event that was issued. 
		/// The delegate handles the event.
		/// </summary>
		[ComVisible(true)]
		public void SensorInput() {
			// The event carries no data; with no delegate assigned, it is ignored.
			if (m_SensorInputDelegate != null) {
				m_SensorInputDelegate();
			}
		}

		#endregion

		#region Construction
		/// <summary>
		/// A constructor to initialize the values of the class. 
		/// </summary>
		internal _ISensorEvents_SinkHelper() {
			// Each sink serves exactly one handler. Its cookie and delegate are filled in by the
			// provider's add accessor after Advise.
			m_dwCookie = 0;
			m_SensorInputDelegate = null;
		}
		#endregion

		#region Property
		/// <summary>
		/// A member to store the cookie associated with the event sink.
		/// </summary>
		[ComVisible(true)]
		public int m_dwCookie;
		/// <summary>
		/// A member to store the delegate for the SensorInput event.
		/// </summary>
		[ComVisible(true)]
		public _ISensorEvents_SensorInputEventHandler m_SensorInputDelegate;
		#endregion

	}
}

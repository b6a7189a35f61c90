using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using TDx.TDxInput;
using System.Diagnostics.CodeAnalysis;

namespace TDx.TDxInput {
	/// <summary>
	/// The class that implements the _ISimpleDeviceEvents_Event interface and provides the code to add and remove the delegates for the events.
	/// </summary>
	internal sealed class _ISimpleDeviceEvents_EventProvider :
		_ISimpleDeviceEvents_Event, IDisposable {

		private IConnectionPointContainer m_ConnectionPointContainer;
		private ArrayList m_aEventSinkHelpers;
		private IConnectionPoint m_ConnectionPoint;

		#region Initialization
		/// <summary>
		/// Finds the connection point for the events and creates the list of sink helpers. 
		/// </summary>
		private void Init() {
			IConnectionPoint cp = null;
			Guid g;
			g = new Guid(new byte[16]
				 {
					 0x16,0xa2,0xe3,0x8f,0x35,0xe2,0xa6,0x49,0x91,
					 0x36,0xf9,0xd8,0x1f,0xda,0xde,0xf5
				 });
			m_ConnectionPointContainer.FindConnectionPoint(ref g, out cp);
			m_ConnectionPoint = (IConnectionPoint)cp;
			m_aEventSinkHelpers = new ArrayList();
		}
		#endregion

		#region Adding and removing DeviceChange event handler
		/// <summary>
		/// Adds delegates to and removes them from the DeviceChange event chain.
		/// </summary>
		public event _ISimpleDeviceEvents_DeviceChangeEventHandler DeviceChange {
			[ComVisible(true)]
			add {
				// The connection point is found lazily on the first add. Each handler gets its own
				// sink and cookie, so adding the same delegate twice advises twice.
				lock(this) {
					if (m_ConnectionPoint == null) {
						Init();
					}
					_ISimpleDeviceEvents_SinkHelper key =
					new _ISimpleDeviceEvents_SinkHelper();
					int cookie;
					m_ConnectionPoint.Advise(key, out cookie);
					// The cookie is kept on the sink so that remove can Unadvise exactly this
					// subscription.
					key.m_dwCookie = cookie;
					key.m_DeviceChangeDelegate =
						value;
					m_aEventSinkHelpers.Add((Object)key);
				}
			}
			[ComVisible(true)]
			remove {
				lock(this)
				if (m_aEventSinkHelpers != null) {
					int numListeners = m_aEventSinkHelpers.Count;
					for (int i = 0; i < numListeners; i++) {
						_ISimpleDeviceEvents_SinkHelper s =
							(_ISimpleDeviceEvents_SinkHelper)
							m_aEventSinkHelpers[i];

						// Only the first sink whose delegate equals value is removed; a null or
						// unknown value changes nothing.
						if (s.m_DeviceChangeDelegate != null 
							 && s.m_DeviceChangeDelegate.Equals((Object)
							 value))
						  {
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(s.m_dwCookie);

							// numListeners is the count before RemoveAt, so 1 means the list is
							// now empty. The connection point is then released, and the next add
							// runs Init again.
							if (numListeners <= 1) {
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Disconnects the sinks still advised, releases the connection point and suppresses
		/// finalization of this instance.
		/// </summary>
		[ComVisible( true )]
		public void Dispose() {
			lock(this)
			if (m_ConnectionPoint != null) {
				foreach (_ISimpleDeviceEvents_SinkHelper s in m_aEventSinkHelpers) {
					m_ConnectionPoint.Unadvise(s.m_dwCookie);
				}
				Marshal.ReleaseComObject(m_ConnectionPoint);
				m_ConnectionPoint = null;
				m_aEventSinkHelpers = null;
			}
			GC.SuppressFinalize(this);
		}
		#endregion

		public _ISimpleDeviceEvents_EventProvider( Object ConnectionPointContainer ) 
			=> m_ConnectionPointContainer = (IConnectionPointContainer) ConnectionPointContainer;
	}
}

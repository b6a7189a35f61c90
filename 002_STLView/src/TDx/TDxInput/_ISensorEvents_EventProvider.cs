using OpenTK;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using TDx.TDxInput;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;

namespace TDx.TDxInput {
	/// <summary>
	/// The class that implements the _ISensorEvents_Event interface and provides the code to add and remove the delegates for the events.
	/// </summary>
	internal sealed class _ISensorEvents_EventProvider :
		_ISensorEvents_Event, IDisposable {

		private IConnectionPointContainer m_ConnectionPointContainer;
		private ArrayList m_aEventSinkHelpers;
		private IConnectionPoint m_ConnectionPoint;
	
		#region Initialization
		/// <summary>
		/// Finds the connection point for the events and creates the list of sink helpers. 
		/// </summary>
		void Init() {
			IConnectionPoint cp = null;
			Guid g;
			g = new Guid(new byte[16]
				{
				 0x4a,0x9a,0x92,0xe6,0x41,0x6f,0xc6,0x46,0x92,0x52,0xa8,0xcc,
				 0x53,0x47,0x2c,0xb1});
			// With the interop signature, a failing HRESULT surfaces as a COMException.
			// m_ConnectionPoint then stays null, and the next add retries Init.
			m_ConnectionPointContainer.FindConnectionPoint(ref g, out cp);
			m_ConnectionPoint = (IConnectionPoint)cp;
			m_aEventSinkHelpers = new ArrayList();
		}	   
		#endregion

		#region Adding and removing SensorInput event handler
		/// <summary>
		/// Adds delegates to and removes them from the SensorInput event chain.
		/// </summary>
		public event _ISensorEvents_SensorInputEventHandler SensorInput {
			[ComVisible(true)]
			add {
				// The connection is set up lazily on the first add. Every handler, including a
				// repeated one, gets its own sink and cookie.
				lock(this) {
					if (m_ConnectionPoint == null) {
						Init();
					}
					_ISensorEvents_SinkHelper key =
					new _ISensorEvents_SinkHelper();
					int cookie;
					m_ConnectionPoint.Advise(key, out cookie);
					// The cookie is stored on the sink so that remove can Unadvise just this
					// subscription.
					key.m_dwCookie = cookie;
					key.m_SensorInputDelegate = value;
					m_aEventSinkHelpers.Add(key);
				}
			}
			[ComVisible(true)]
			remove {
				lock(this)
				if (m_aEventSinkHelpers != null) {
					int numListeners = m_aEventSinkHelpers.Count;
					for (int i = 0; i < numListeners; i++) {
						_ISensorEvents_SinkHelper s =
						(_ISensorEvents_SinkHelper)
						m_aEventSinkHelpers[i];
						// Only the first matching sink is removed, so a handler added twice must
						// be removed twice.
						if (s.m_SensorInputDelegate != null && s.m_SensorInputDelegate.Equals((Object)value)) {
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(s.m_dwCookie);
						
							// numListeners was taken before RemoveAt, so 1 means no sinks remain.
							// The connection point is released, and a later add finds it again.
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
		[ComVisible(true)]
		public void Dispose() {
			lock(this)
			if (m_ConnectionPoint != null) {
				foreach (_ISensorEvents_SinkHelper s in m_aEventSinkHelpers) {
					m_ConnectionPoint.Unadvise(s.m_dwCookie);
				}
				Marshal.ReleaseComObject(m_ConnectionPoint);
				m_ConnectionPoint = null;
				m_aEventSinkHelpers = null;
			}
			GC.SuppressFinalize(this);
		}
	   #endregion
	
		#region Constructor
		public _ISensorEvents_EventProvider( Object ConnectionPointContainer )
			=> m_ConnectionPointContainer = (IConnectionPointContainer)ConnectionPointContainer;
		#endregion
	
	}
}

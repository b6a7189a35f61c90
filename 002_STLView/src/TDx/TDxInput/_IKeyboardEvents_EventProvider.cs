/*
 * Bridges COM connection-point events to .NET KeyDown and KeyUp handlers. The constructor only
 * stores the container, and the first add calls Init to find the connection point and create the
 * sink list. Each added handler gets its own sink helper, advised separately, with its cookie kept
 * for Unadvise. Both events share one list and one connection point, which are released when the
 * last sink is removed or on Dispose.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using TDx.TDxInput;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;

namespace TDx.TDxInput {
	/// <summary>
	/// The class that implements the _IKeyboardEvents_Event interface and provides the
	/// code to add and remove the delegates for the events.
	/// </summary>
	internal sealed class _IKeyboardEvents_EventProvider :
		_IKeyboardEvents_Event, IDisposable {

		/// <summary>
		/// Init asks this object for the connection point.
		/// </summary>
		private IConnectionPointContainer m_ConnectionPointContainer;
		/// <summary>
		/// Holds one sink helper per added handler of either event. It is null before the first add
		/// and again after the last removal or Dispose.
		/// </summary>
		private ArrayList m_aEventSinkHelpers;
		/// <summary>
		/// Null here means not initialized, so each add calls Init when this is null.
		/// </summary>
		private IConnectionPoint m_ConnectionPoint;
	
		#region Initialization

		/// <summary>
		/// Finds the connection point for the events and creates the list of sink helpers. 
		/// </summary>
		private void Init() {
			IConnectionPoint cp = null;
			Guid g;
			// Interface identifier of the event interface whose connection point is requested.
			g = new Guid(new byte[16]
				 {
					 0xa8,0xb0,0x6b,0x6b,0x91,0x44,0xcf,0x40,0xb1,
					 0xa9,0xc1,0x5a,0x80,0x1f,0xe1,0x51
				 });
			m_ConnectionPointContainer.FindConnectionPoint(ref g, out cp);
			m_ConnectionPoint = (IConnectionPoint)cp;
			m_aEventSinkHelpers = new ArrayList();
		}
		#endregion

		#region Adding and removing KeyDown and KeyUp event handlers
		/// <summary>
		/// Adds delegates to and removes them from the KeyDown event chain.
		/// </summary>
		public event _IKeyboardEvents_KeyDownEventHandler KeyDown {
			[ComVisible(true)]
			add {
				// Locking on this serializes add, remove and Dispose, so Init and list changes
				// don't interleave.
				lock(this) {
					if (m_ConnectionPoint == null) {
						Init();
					}
					_IKeyboardEvents_SinkHelper key =
						new _IKeyboardEvents_SinkHelper();
					int cookie;
					// The cookie returned by Advise is the only key Unadvise accepts later.
					m_ConnectionPoint.Advise(key, out cookie);
					key.m_dwCookie = cookie;
					// This sink carries only the KeyDown delegate, so its KeyUp callback does
					// nothing.
					key.m_KeyDownDelegate =
						value;
					m_aEventSinkHelpers.Add((Object)key);
				}
			}
			[ComVisible(true)]
			remove {
				lock(this)
				if (m_aEventSinkHelpers != null) {
					// Count is read once, and that holds because the loop breaks right after its
					// single RemoveAt.
					int numListeners = m_aEventSinkHelpers.Count;
					for (int i = 0; i < numListeners; i++) {
						_IKeyboardEvents_SinkHelper s =
							(_IKeyboardEvents_SinkHelper)
							m_aEventSinkHelpers[i];

						// Only the first sink whose delegate equals value is removed. KeyUp sinks
						// have a null KeyDown delegate and are skipped. No match leaves everything
						// unchanged.
						if (s.m_KeyDownDelegate != null 
							 && s.m_KeyDownDelegate.Equals((Object)value))
						  {
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(s.m_dwCookie);

							// numListeners counts the list before removal, so 1 means the list is
							// now empty. Example: one KeyDown and one KeyUp handler give 2, so
							// removing the KeyDown handler keeps the connection point for KeyUp.
							if (numListeners <= 1) {
								Marshal.
									ReleaseComObject(m_ConnectionPoint);
								// Clearing both fields makes a later add call Init again.
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds delegates to and removes them from the KeyUp event chain.
		/// </summary>
		public event _IKeyboardEvents_KeyUpEventHandler KeyUp {
			[ComVisible(true)]
			add {
				lock(this) {
					if (m_ConnectionPoint == null) {
						Init();
					}
					_IKeyboardEvents_SinkHelper key =
						new _IKeyboardEvents_SinkHelper();
					int cookie;
					m_ConnectionPoint.Advise(key, out cookie);
					key.m_dwCookie = cookie;
					// As with KeyDown, this sink carries only the KeyUp delegate.
					key.m_KeyUpDelegate =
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
						_IKeyboardEvents_SinkHelper s =
							(_IKeyboardEvents_SinkHelper)
							m_aEventSinkHelpers[i];

						if (s.m_KeyUpDelegate != null 
							 && s.m_KeyUpDelegate.Equals((Object)value))
						  {
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(s.m_dwCookie);

							if (numListeners <= 1) {
								Marshal.
									ReleaseComObject(m_ConnectionPoint);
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
				// Every remaining sink of both events is unadvised before the shared connection
				// point is released.
				foreach (_IKeyboardEvents_SinkHelper s in m_aEventSinkHelpers) {
					m_ConnectionPoint.Unadvise(s.m_dwCookie);
				}
				Marshal.ReleaseComObject(m_ConnectionPoint);
				m_ConnectionPoint = null;
				m_aEventSinkHelpers = null;
			}
			// This runs even when nothing was connected, so a second Dispose only repeats this
			// call.
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// No COM calls happen until the first handler is added.
		/// </summary>
		public _IKeyboardEvents_EventProvider( Object ConnectionPointContainer )
			=> m_ConnectionPointContainer =
				(IConnectionPointContainer) ConnectionPointContainer;
		
	}
}

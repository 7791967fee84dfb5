/*
 * Watchdog polled every 100 ms: communicationNow resets the idle clock, and once that clock is too
 * old the loop calls closeAllAsync and ends, with a client first pinging after the shorter idle
 * limit.
 */
using System;

using IXRIRIO.BaseInterfaces;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.allSbcModules{
	/// <summary> 
    /// wird vom CFramer betrieben, pingt die Gegenseite an wenn Sie nicht antwortet schliesst sie die Verbindung
    /// </summary>
    internal class CPingThread : CMyBaseWorkerThread
    {
		private static TimeSpan MAX_IDLE_TIME = new TimeSpan( 0, 0, 0, 15, 0 );
		private static TimeSpan MAX_PING_TIME = new TimeSpan( 0, 0, 0, 30, 0 );
		private DateTime m_lastCommunicationTime = DateTime.Now;
		/// <summary>
		/// Set while a client ping is outstanding so only one is sent; communicationNow clears it.
		/// </summary>
		private volatile bool m_bPingWaiting;
		private IfSbc m_IfSbc;

		internal void communicationNow() {
			m_lastCommunicationTime = DateTime.Now;
			m_bPingWaiting = false;
		}

		/// <summary>
		/// Must be set before the thread starts, since the loop reads it on its first pass.
		/// </summary>
		internal IfSbc ifsbc {
			set { m_IfSbc = value; }
		}

		protected override int workerMain() {
			while ( !m_bTerminate ) {
				System.Threading.Thread.Sleep(100);
				if ( m_IfSbc.isServer ) {		// CFramer im Server-Modus
					if ( DateTime.Now - m_lastCommunicationTime > MAX_PING_TIME ) {
						((CFramer)m_IfSbc).closeAllAsync();
						return 0;
					}
				}
				else {							// CFramer im Client-Modus
					// Example: last traffic at 0 s, a ping goes out after 15 s; with no reply the
					// check below closes after 30 s.
					if ( DateTime.Now - m_lastCommunicationTime > MAX_IDLE_TIME && !m_bPingWaiting ) {
						try {
							m_bPingWaiting = m_IfSbc.ping();
						}
						catch {
							((CFramer)m_IfSbc).closeAllAsync();
							return 0;
						}
					}
					if ( DateTime.Now - m_lastCommunicationTime > MAX_PING_TIME ) {
						((CFramer)m_IfSbc).closeAllAsync();
						return 0;
					}
					if ( !m_IfSbc.isConnected )
						return 0;
				}
			}
			return 0;
		}
	}
}

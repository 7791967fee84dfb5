/*
 * Wraps the socket wrapper so that writes are tracked, and runs a background thread that sends an
 * empty ping after 15 seconds without a write. If that ping fails, the thread disconnects the
 * connection. The loop ends on Dispose, on a failed ping or when the connection reports it is no
 * longer connected.
 */
using System;
using System.Threading;

namespace IXRIRIO.SbcSCSClient {
	// We add a thread, which does nothing else but sending
	// ping packages to the server, when the connection is idle

	internal class CPingSbcWrapper : IXRIRIO.CommunicationTools.CSbcWrapper,
		IDisposable {
		internal CPingSbcWrapper( CTCPClientConnection a_TCPClientConnection ) :
			base( 0 ) {
			m_TCPClientConnection = a_TCPClientConnection;

			m_IdleThread = new Thread( checkIdle );
			m_IdleThread.Start();
			m_IdleThread.IsBackground = true;
		}

		/// <summary>
		/// m_nLocked stays above zero while a write is in progress, so checkIdle does not ping in
		/// the middle of it, and each finished write resets the idle clock.
		/// </summary>
		public override void writeBuffer() {
			Interlocked.Increment( ref m_nLocked );
			base.writeBuffer();
			Interlocked.Decrement( ref m_nLocked );
			m_lastCommunication = DateTime.Now;
		}

		DateTime m_lastCommunication = DateTime.Now;
		private CTCPClientConnection m_TCPClientConnection;
		private Thread m_IdleThread;
		private int m_nLocked;
		private volatile bool m_bTerminate;

		public void Dispose() {
			m_bTerminate = true;
		}

		[MTAThread]
		internal void checkIdle() {
			while ( !m_bTerminate ) {
				// Checking once per second means Dispose takes effect within about a second.
				Thread.Sleep( 1000 );
				if ( m_TCPClientConnection.isServerConnecting() )
					continue;
				if ( m_nLocked > 0 )
					continue;
				// Reading isServerConnected can itself tear down a lost connection before this
				// loop exits.
				if ( !m_TCPClientConnection.isServerConnected )
					break;
				if ( ( DateTime.Now - m_lastCommunication ).TotalSeconds < 15 )
					continue;
				try {
					if ( m_bTerminate )
						break;
					// If the ping fails, the connection is closed and the thread stops; errors
					// during that disconnect are ignored.
					m_TCPClientConnection.ping( 0, 0 );
				} catch ( Exception ) {
					try {
						m_TCPClientConnection.disconnectFromServer();
					} catch ( Exception ) {
					}
					break;
				}
			}
		}

	}
}

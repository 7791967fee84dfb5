/*
 * Grants sending to one of three stream slots, numbered 0 to 2, at a time. A sender calls
 * sendData, which logs its size, queues a waiting entry and blocks until the manager thread grants
 * its slot; it must then call dataSended before the next grant can happen. Among open streams with
 * a waiting entry, the manager picks the one whose bytes sent in the last five seconds, divided by
 * its priority, are lowest.
 */
using System;
using System.Collections;
using System.Threading;

using IXRIRIO.CommunicationUtils.Exceptions;

namespace IXRIRIO.allSbcModules{
	public class CQoSManager
	{
		/// <summary>
		/// Only slot indices 0 to 2 are valid in every method, as the per-stream arrays hold three
		/// entries.
		/// </summary>
		public CQoSManager()
		{
			for ( int i = 0; i < 3; i++) {
				m_CanSendEvent[i] = new AutoResetEvent(false);
				m_bCanSend[i] = false;
				m_bOpend[i] = false;
			}
			m_ManageThread = new Thread(new ThreadStart(manageThread));
		}

		/// <summary>
		/// The thread is created once in the constructor, so this can be called only once per
		/// instance; a second Thread.Start throws.
		/// </summary>
		public void startQoSThread() {
			m_bTerminate = false;
			m_ManageThread.Start();
		}

		public void stopQoSThread() {
			m_bTerminate = true;
		}

		public void openStream( int a_nStream, int a_nPriority ) {
            // Any failure here, including a non-positive priority or a stream already in the
            // table, surfaces as CStreamAlreadyOpenException.
            try {
                if ( a_nPriority <= 0 )
				    throw new ArgumentOutOfRangeException( "a_nPriority", a_nPriority, "Es sind nur Werte >0 erlaubt." );
				TStreamDesc streamDesc;
				streamDesc.nPriority = a_nPriority;
				streamDesc.times  = new ArrayList();
				streamDesc.sizes = new ArrayList();
				lock(m_StreamDesc) {
					m_StreamDesc.Add( a_nStream, streamDesc );
				}
				m_bOpend[a_nStream] = true;
			}
			catch {
                throw new CStreamAlreadyOpenException(this);
            }
		}

		public void closeStream( int a_nStream ) {
			lock( m_StreamDesc ) {
				// Clearing the open flag first makes a sender blocked in sendData throw
				// CStreamNotOpenException within about 100 ms.
				m_bOpend[a_nStream] = false;
				removeFromWaitingStreams(a_nStream);
                if ( !m_StreamDesc.ContainsKey( a_nStream ) )
                    throw new CStreamNotOpenException(this); 
 				m_StreamDesc.Remove(a_nStream);
			}
		}

		public void sendData( int a_nStream, int a_nSize )  {
			lock ( m_StreamDesc ) {		// the sizes feed the 5 s statistics that weigh the priorities
				if ( m_StreamDesc.ContainsKey( a_nStream ) ) {
					TStreamDesc streamDesc = (TStreamDesc)m_StreamDesc[a_nStream];
					streamDesc.times.Add( DateTime.Now );
					streamDesc.sizes.Add( a_nSize );
				}
			}
			lock ( m_waitingStreams ) {
				TWaitingStream waitingStream;
				waitingStream.nStream = a_nStream;
				waitingStream.waitBegin = DateTime.Now;
                m_waitingStreams.Add(waitingStream);
			}
			m_SendingEvent.Set();
			// Polls every 100 ms rather than only waiting on the event so that a closed stream is
			// noticed; the grant flag is consumed so each grant lets one send through.
			while ( !m_bCanSend[a_nStream] ) {
				m_CanSendEvent[a_nStream].WaitOne(100, false);
				if ( !m_bOpend[a_nStream] )
					throw new CStreamNotOpenException(this);
			}
			m_bCanSend[a_nStream] = false;
			// Blocks further grants until dataSended clears it.
			m_bSending = true;
		}

		public void dataSended( int a_nStream ) {
			m_bSending = false;
			m_SendingEvent.Set();
		}

		private void removeFromWaitingStreams( int a_nStream ) {
            lock(m_waitingStreams) {
                for(int i=0 ; i < m_waitingStreams.Count; i++)
					if ( ((TWaitingStream)m_waitingStreams[i]).nStream == a_nStream) {
                        m_waitingStreams.RemoveAt(i);
						return;
					}
            }
        }

		private int[] makeStatistic() {
			int[] statistics = new int[3];
			for ( int i = 0; i < statistics.Length; i++)
				statistics[i] = 0;
			lock ( m_StreamDesc )
			foreach(DictionaryEntry de in m_StreamDesc) {
				TStreamDesc streamDesc = (TStreamDesc)de.Value;
				int nStream = (int)de.Key;
				statistics[nStream] = 0;
				// Drops samples older than five seconds. Example: priority 2 with 1000 and 600
				// bytes in the window gives 1600 / 2 = 800; a lower value is preferred.
				while ( streamDesc.times.Count > 0 && (DateTime.Now - (DateTime)streamDesc.times[0]).TotalSeconds >= 5 ) {
					streamDesc.times.RemoveAt(0);
					streamDesc.sizes.RemoveAt(0);
				}
				for ( int i = 0; i < streamDesc.times.Count; i++ )
					statistics[nStream] += (int)streamDesc.sizes[i];
				statistics[nStream] = statistics[nStream] / streamDesc.nPriority;
			}
			return statistics;
		}

		private void manageThread() {
			while(!m_bTerminate) {
				m_SendingEvent.WaitOne(100, false);
				if ( !m_bSending ) {
					lock ( m_waitingStreams ) {
						if ( m_waitingStreams.Count == 0 )
							continue;
					}
					int[] statistics = makeStatistic();
					int maxStream = -1;
					int maxTime = Int32.MaxValue;
					for(int i = 0; i < statistics.Length; i++ ) {
						if ( m_bOpend[i] ) {
							bool bFoundOpenStream = false;
							lock(m_waitingStreams) {
								foreach( TWaitingStream waitingStream in m_waitingStreams) {
									if ( waitingStream.nStream == i ) {
										bFoundOpenStream = true;
										// A waiter older than two seconds makes this stream the
										// choice even if an earlier stream had a lower load,
										// though a later stream with a lower load can still
										// replace it.
										if ( (DateTime.Now - waitingStream.waitBegin ).TotalMilliseconds > 2000 ) {
											maxStream = i;
											break;
										}
									}
								}
							}
							if (bFoundOpenStream)
								if( maxTime > statistics[i] ) {
									maxTime = statistics[i];
									maxStream = i;
								}
						}
					}
					// The winner loses one waiting entry and its event wakes the sender blocked in
					// sendData.
					if ( maxStream >= 0 ) {
						removeFromWaitingStreams(maxStream);
						m_bCanSend[maxStream] = true;
						m_CanSendEvent[maxStream].Set();
					}
				}
			}
		}


		private volatile bool m_bSending;
		private volatile bool m_bTerminate;
		private Thread m_ManageThread;
		private volatile bool[] m_bCanSend = new bool[3];
		private volatile bool[] m_bOpend = new bool[3];
		private AutoResetEvent[] m_CanSendEvent = new AutoResetEvent[3];
		private AutoResetEvent m_SendingEvent = new AutoResetEvent(false);
		private ArrayList m_waitingStreams = new ArrayList();
		private Hashtable m_StreamDesc = new Hashtable();

		private struct TWaitingStream {
			public int nStream;
			public DateTime waitBegin;
		}

		private struct TStreamDesc {
			public int nPriority;
			public ArrayList times;
			public ArrayList sizes;
		}
	}
}

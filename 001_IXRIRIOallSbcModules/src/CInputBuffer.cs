using System;
using System.Collections;
using System.Threading;

using IXRIRIO.CommunicationUtils.Exceptions;

namespace IXRIRIO.allSbcModules {
	/// <summary>
	/// Per-stream queue of received node collections, read node by node. A collection counts as one
	/// package for the ack manager once it is fully read or dropped.
	/// </summary>
	public class CInputBuffer:IDisposable
	{
        /// <summary> Queue mit Datenknoten-Sammlungen. </summary>
		private Queue m_Queue = new Queue();
		private CDataNodeCollection m_currentDataCollection;

		private int m_nCurrentPos;
		private AutoResetEvent m_inputEvent = new AutoResetEvent(false);
		private CAckManager m_ackManager;
		private int m_nStream;

		private volatile string m_strSharedSecret;
		private volatile byte[] m_SharedSecretBytes;

		/// <summary> 
		/// Konstruktor, legt ein Objekt vom Typ CInnputBuffer an.
		/// </summary>
		public CInputBuffer(CAckManager a_ackManager,int a_nStream) {
			m_nStream = a_nStream;
			m_ackManager = a_ackManager;
			m_strSharedSecret = "";
		}

        /// <summary>
        /// Eigenschaft für das Geheimnis für die Hashfunktion
        /// </summary>
        public string sharedSecret {
			get {
				return m_strSharedSecret;
			}
			// Setting an empty secret keeps the previous bytes in sharedSecretBytes, because they
			// are only replaced for a non-empty value.
			set {
				m_strSharedSecret = value;
				if ( m_strSharedSecret != "" ) {
					m_SharedSecretBytes = System.Text.UTF8Encoding.UTF8.GetBytes(m_strSharedSecret);
				}
			}
		}

        /// <summary>
        /// als ByteArray 
        /// </summary>
        public byte[] sharedSecretBytes {
			get {
				return m_SharedSecretBytes;
			}
		}

					
		/// <summary>
		/// weist einen DatenknotenBaum dem Puffer zu
		/// </summary>
		public void addCollection(CDataNodeCollection a_Collection)
		{
			lock ( this ) {
                m_Queue.Enqueue( a_Collection );
				m_inputEvent.Set();
			}
		}

		/// <summary> Nettolast </summary>
		public CDataNode readNode() {
			try {
				lock ( this ) {
					checkNextBlock();
					CDataNode node = m_currentDataCollection[m_nCurrentPos++];
					// The package is reported exactly once, when its last node is read. A null ack
					// manager disables reporting.
					if ( m_nCurrentPos == m_currentDataCollection.Count && m_ackManager != null )
						m_ackManager.readPackage(m_nStream);
					return node;
				}
			}
			finally {

			}
		}

		/// <summary>
		/// Returns the next node without advancing, so no package is reported.
		/// </summary>
		public CDataNode peekNode() {
			lock ( this ) {
				checkNextBlock();
				return m_currentDataCollection[m_nCurrentPos];
			}
		}

		/// <summary>
		/// holt gegebenenfalls einen neuen Block aus der Queue und macht ihn zum aktuellen Block
		/// </summary>
		private void checkNextBlock() {
			// Stays on the current collection while it has unread nodes, otherwise takes the next
			// queued one. Throws CNotEnoughDataException when nothing is queued. Callers hold the
			// lock.
			if ( m_currentDataCollection != null && m_currentDataCollection.Count > m_nCurrentPos )
				return;
			if ( m_Queue.Count == 0 )
				throw new CNotEnoughDataException(this);
            m_currentDataCollection = (CDataNodeCollection)m_Queue.Dequeue();
			m_nCurrentPos = 0;
		}

		public void dropCurrentBlock() {
			lock ( this ) {
				// Throws when nothing is current or queued. Returns unchanged when the current
				// collection is exhausted and nothing waits. A partly read collection is reported
				// here, because readNode would never reach its last node.
				if ( m_currentDataCollection == null && m_Queue.Count == 0 )
					throw new CNotEnoughDataException(this);
				if ( m_currentDataCollection != null && m_currentDataCollection.Count == m_nCurrentPos && m_Queue.Count == 0 )
					return;
				if ( m_currentDataCollection != null && m_nCurrentPos < m_currentDataCollection.Count && m_ackManager != null )
					m_ackManager.readPackage(m_nStream);
				m_currentDataCollection = null;
				m_nCurrentPos = 0;
				if ( m_Queue.Count > 0 )
                    m_currentDataCollection = (CDataNodeCollection)m_Queue.Dequeue();
			}
		}

		/// <summary>
		/// prüft ob weiterer Inhalt im Input-Buffer vorhanden ist
		/// </summary>
		private bool isDataAvailable() {
			try {
				lock ( this ) {
					if ( ( m_currentDataCollection != null && m_nCurrentPos < m_currentDataCollection.Count ) || m_Queue.Count > 0 )
						return true;
					else
						return false;
				}
			}
			finally {
			}
		}

        /// <summary>
        /// prüft ob weiterer Inhalt im Input-Buffer vorhanden ist
        /// </summary>
        /// <param name="a_nTimeout"> Timeout in Millisekunden</param>
		public bool isDataAvailable( int a_nTimeout ) {
			if ( isDataAvailable() )
				return true;
			if ( a_nTimeout > 0 ) {
				DateTime now = DateTime.Now;
				// One tick is 100 ns, so 1500 ms becomes 15,000,000 ticks. The 500 ms wait bounds
				// the delay of a missed signal. A timeout of zero or less checks only once.
				TimeSpan timeout = new TimeSpan(a_nTimeout * 10000L);
				while ( DateTime.Now - now < timeout ) {
					m_inputEvent.WaitOne(500, false);
					if ( isDataAvailable() )
						return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Queued and partly read collections are discarded without being reported to the ack
		/// manager.
		/// </summary>
		public void clear() {
			lock ( this ) {
				m_nCurrentPos = 0;
                m_currentDataCollection = null;
				m_Queue.Clear();
			}
		}

        /// <summary> Anzahl der Objekte im aktuellen Frame. </summary>
		public int getObjectCountInFrame() {
			lock ( this ) {
				checkNextBlock();
				return m_currentDataCollection.Count;
			}
		}

		#region IDisposable

		public void Dispose() {
			m_inputEvent.Close();
		}

		#endregion
	}
}

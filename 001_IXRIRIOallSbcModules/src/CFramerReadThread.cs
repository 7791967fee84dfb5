using System;
using System.Diagnostics;

using IXRIRIO.CommunicationUtils.Exceptions;
using IXRIRIO.PureBaseTools;
using System.Security.Cryptography;
using System.Text;


namespace IXRIRIO.allSbcModules {
	public class CFramerReadThread:CMyBaseWorkerThread
	{
		private CFramer m_Framer;

		private string m_strConnectionName;
		private MD5 m_md5Hash = MD5.Create();

		/// <summary> 
		/// Konstruktor, legt ein Objekt vom Typ CFramerReadThread an.
		/// </summary>
		internal CFramerReadThread(CFramer a_Framer, string a_strConnectionName) {
			m_strConnectionName = a_strConnectionName;
			m_Framer = a_Framer;
		}

		/// <summary>
		/// Loops until terminated and dispatches one frame per pass. Any exception leaves the
		/// thread after a trace line, and the thread then returns 0.
		/// </summary>
		protected override int workerMain() {
			try {
				while ( !m_bTerminate )		// die Hauptschleife des Threads
				{
					if ( m_Framer.readNextFrame() ) {
						// Every frame, including acks and pongs, counts as traffic for the ping
						// thread. The idle timers therefore restart before the frame type is
						// examined.
						m_Framer.pingThread.communicationNow();
						CFormatter readFormatter = m_Framer.readFormatter;

						// Verarbeiten der Bestätigungen
						foreach ( CAck ack in readFormatter.ack )
							m_Framer.ackManager.ackRecv(ack.stream, ack.unsendCount);

						// Verarbeiten des Frames (nicht Ack)
						if ( readFormatter.streamType.StartsWith("Open") ) {			// ist es ein Open-Befehl ?
							// OpenAck has to be tested inside the Open branch because it also
							// starts with "Open". The stream number follows the 7-character
							// prefix, so "OpenAck2" gives stream 2.
							if ( readFormatter.streamType.StartsWith("OpenAck") ) {         // ist es ein Open-Bestätigung
								int nStream = int.Parse(readFormatter.streamType.Substring(7));
								// Nodes still queued for the stream are discarded before the open
								// acknowledgement is reported.
								m_Framer.inputBuffer[nStream].clear();
								m_Framer.openAckReceived(nStream);
								lock ( m_Framer.stati )
									m_Framer.stati[nStream] |= CFramer.TStatus.ack;
							}
							else {					// sonst ist es ein Open-Befehl
								// Open frames carry semicolon-separated fields: index 1 is the
								// stream, 2 the data-correct flag, 3 the hash type and 4 the time
								// base. Index 0 is not read.
								string[] aArgs = readFormatter.streamType.Split(';');
								int nStream = int.Parse(aArgs[1]);
								bool bDataCorrect = bool.Parse(aArgs[2]);
								int nHashType = int.Parse(aArgs[3]);
								int nTimeBase = int.Parse(aArgs[4]);
								m_Framer.inputBuffer[nStream].clear();
								m_Framer.openReceived(nStream, bDataCorrect, nHashType, nTimeBase);
								lock ( m_Framer.stati )
									m_Framer.stati[nStream] |= CFramer.TStatus.ack;
							}
						}
						else if ( readFormatter.streamType.StartsWith("Close") ) {   // ist es ein Close-Befehl ?
							// Substring(8) skips "CloseAck" and Substring(5) skips "Close". Both
							// cases overwrite the status with closed instead of OR-ing a flag.
							if ( readFormatter.streamType.StartsWith("CloseAck") ) {        // ist es ein Close-Bestätigung
								int nStream = int.Parse(readFormatter.streamType.Substring(8));
								m_Framer.closeAckReceived(nStream);
								lock ( m_Framer.stati )
									m_Framer.stati[nStream] = CFramer.TStatus.closed;
							}
							else {					// sonst ist es ein Close-Befehl
								int nStream = int.Parse(readFormatter.streamType.Substring(5));
								m_Framer.closeReceived(nStream);
								lock ( m_Framer.stati )
									m_Framer.stati[nStream] = CFramer.TStatus.closed;
							}
						}
						else if ( readFormatter.streamType.StartsWith("Ping") )    // ist es ein Ping-Befehl ?
                            m_Framer.pong();
						else if ( readFormatter.streamType.StartsWith("Pong") ) {
						}
						else {						// sonst behandeln wir das Frame als Datenframe
							// Any other type must be a plain stream number. A non-numeric type
							// throws, which ends the thread through the catch below.
							int nStream = int.Parse(readFormatter.streamType);
							string strSharedSecrect = m_Framer.getSharedSecrect(nStream);
							//hier wird der Hashwert oder gegeben falls eine nullpacket geprüft
							CDataNodeCollection dataNodeCollection = readFormatter.data;
							CDataNode hashNode = dataNodeCollection[dataNodeCollection.Count - 1];
							// With a shared secret, a frame must end in an MD5 node; without one,
							// a frame carrying such a node is rejected. Rejected frames are still
							// reported via readPackage so the ack accounting advances.
							if ( strSharedSecrect != "" ) {
								if ( hashNode.name == "MD5" ) { // Hash prüfen
									// The hash node is removed before hashing because the hash
									// covers the remaining nodes followed by the UTF-8 bytes of
									// the secret.
									dataNodeCollection.RemoveAt(dataNodeCollection.Count - 1);
									CByteArray md5Input = dataNodeCollection.getByteArray();
									md5Input.add(Encoding.UTF8.GetBytes(strSharedSecrect));
									m_md5Hash.Initialize();
									byte[] aComputedHash = m_md5Hash.ComputeHash(md5Input.getData());
									byte[] aReceivedHash = hashNode.objectByteArray;
									if ( aComputedHash.Length != aReceivedHash.Length )
										{ m_Framer.ackManager.readPackage(nStream); continue; }
									bool bDifference = false;
									for ( int i = 0; i < aComputedHash.Length; i++ )
										if ( aComputedHash[i] != aReceivedHash[i] )
											bDifference = true;
									if ( bDifference ) {
										Trace.WriteLine("Hashwerte simmten nicht!");
										{ m_Framer.ackManager.readPackage(nStream); continue; }
									}
								}
								else	// Paket ohne Hashwert verwerfen
									{ m_Framer.ackManager.readPackage(nStream); continue; }
							}
							else {	// prüfen ob Paket nicht verschlüsselt sein sollte, aber Hashwert enthält
								if ( hashNode.name == "MD5" ) {
									Trace.WriteLine("Es wurde ein Paket mit Hashwert empfangen!");
									{ m_Framer.ackManager.readPackage(nStream); continue; }
								}
							}
							// Hinzufügen der gelesenen Knoten in den Datenpuffer des passenden Streams
							if ( m_Framer.stati[nStream] != CFramer.TStatus.closed )
								m_Framer.inputBuffer[nStream].addCollection(readFormatter.data);
						}
					}
					else if ( !m_Framer.isConnected ) {
						m_Framer.closeAllAsync();
						return 0;
					}
				}
			}
			catch ( Exception e ) {
				Trace.WriteLine("CFramerReadThread:" + e.ToString() + " verlassen.");
			}
			return 0;
		}


	}
}

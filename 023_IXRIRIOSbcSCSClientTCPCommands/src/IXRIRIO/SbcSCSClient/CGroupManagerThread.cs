/*
 * Polls the server in a loop for updates of registered parameter groups and copies the results
 * into the caller's CReadWriteParameter objects. addGroup, clearGroup and clearAllGroups first
 * send their command over the shared CTCPClientConnection and only then change three collections,
 * which are kept in step under the lock on m_groupDict. workerMain walks the group names
 * round-robin, fetching one group per pass. getAsyncGroupState reads the same parameter objects to
 * report a combined error and a percentage done.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using System.Threading;
using IXRIRIO.SbcSCSClient.TCPCommands;

namespace IXRIRIO.SbcSCSClient {
	// this thread periodically reads the state of the all external monitored parameters
	// from the SBC server
	// I assume, that the SBC server should never block - so there is no need to use the
	// smart WorkerTherad abstraction here - this thread just polls continuously the server
	// in a loop
	internal class CGroupManagerThread : CMyBaseWorkerThread {
		/// <summary>
		/// Every group command and every poll goes through this connection, so it must already be
		/// connected.
		/// </summary>
		private CTCPClientConnection m_tcpClientConnection;

		internal CGroupManagerThread( CTCPClientConnection a_tcpClientConnection ) {
			m_tcpClientConnection = a_tcpClientConnection;
		}

		/// <summary>
		/// Per group, the parameters keyed by id, so that each entry of a server reply can be
		/// matched to its object.
		/// </summary>
		private Dictionary<String, Dictionary<string, CReadWriteParameter>> m_groupDict = new Dictionary<string, Dictionary<string, CReadWriteParameter>>();
		/// <summary>
		/// Per group, a copy of the caller's list in its original order, used for getGroupMembers
		/// and for progress counting.
		/// </summary>
		private Dictionary<String, IList<CReadWriteParameter>> m_groupListsDict = new Dictionary<string, IList<CReadWriteParameter>>();

		/// <summary>
		/// Group names in insertion order, indexed by workerMain for the round-robin poll.
		/// </summary>
		private List<String> m_strGroupNames = new List<string>();

		protected override int workerMain() {
			int nLastGroup = 0;
			while ( !m_bTerminate ) {
				// The pause scales with the measured round trip; for example, a 4 ms ping time
				// gives 4 * 5 + 20 = 24 ms between polls.
				TimeSpan ts = m_tcpClientConnection.pingTime; // take some delay before continuing this loop
				System.Threading.Thread.Sleep( ( int ) ( ts.TotalMilliseconds * 5 ) + 20 );

				String strGroupName;
				lock ( m_groupDict ) {
					if ( m_groupDict.Count == 0 )
						continue;
					// Groups may have been removed since the last pass, so an index at or past the
					// end wraps back to the first group.
					if ( nLastGroup >= m_groupDict.Count )
						nLastGroup = 0;
					strGroupName = m_strGroupNames[ nLastGroup ];
				}
				nLastGroup++;

				CGetGroupUpdateCommand geguc = new CGetGroupUpdateCommand();
				geguc.groupName = strGroupName;
				try {
					geguc.execute( m_tcpClientConnection );

					// The group may have been cleared while the command ran, so it is looked up
					// again and skipped if it is gone.
					Dictionary<String, CReadWriteParameter> rd = null;
					lock ( m_groupDict ) {
						if ( m_groupDict.ContainsKey( strGroupName ) ) {
							rd = m_groupDict[ strGroupName ];
						}
					}
					if ( rd == null )
						continue;
					for ( int i = 0 ; i < geguc.id.Length ; i++ ) {
						// An id in the reply that is not in the group throws here and ends in the
						// catch below, which marks the whole group.
						CReadWriteParameter par = rd[ geguc.id[ i ] ];
						// Values are copied only when the reply carries data, but the error, text
						// and time stamp are always updated.
						if ( geguc.data != null )
							par.data = geguc.data[ i ];
						par.errorEnum = geguc.errorEnum[ i ];
						par.errorText = geguc.errorText[ i ];
						par.timeStamp = geguc.timeStamp[ i ];
					}
				} catch ( Exception e ) {
					// Any failure of the poll marks every parameter of the group with
					// ERROR_UNKNOWN, the exception text and the current time.
					lock ( m_groupDict ) {
						if ( m_groupDict.ContainsKey( strGroupName ) ) {
							foreach ( CReadWriteParameter par in m_groupDict[ strGroupName ].Values ) {
								par.errorEnum = RWParameterErrorEnum.ERROR_UNKNOWN;
								par.errorText = e.Message;
								par.timeStamp = CPerformanceCounter.getAbsoluteMS();
							}
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// The server command runs first, so if it throws, nothing is stored locally; a name that
		/// is already registered throws in Dictionary.Add only after the server has accepted the
		/// command.
		/// </summary>
		internal void addGroup( String a_strGroupName, IList<CReadWriteParameter> a_parameters, bool a_bSendData ) {
			CAddGroupCommand agc = new CAddGroupCommand();
			agc.groupName = a_strGroupName;
			agc.sendData = a_bSendData;
			agc.parameters = a_parameters;
			agc.execute( m_tcpClientConnection );

			List<CReadWriteParameter> listParams = new List<CReadWriteParameter>( a_parameters.Count );
			listParams.AddRange( a_parameters );

			// Two parameters with the same id make Add throw before anything is stored in the
			// shared collections.
			Dictionary<String, CReadWriteParameter> groupDict = new Dictionary<string, CReadWriteParameter>( a_parameters.Count );
			foreach ( CReadWriteParameter par in a_parameters )
				groupDict.Add( par.id, par );
			lock ( m_groupDict ) {
				m_groupDict.Add( a_strGroupName, groupDict );
				m_strGroupNames.Add( a_strGroupName );
				m_groupListsDict.Add( a_strGroupName, listParams );
			}
		}
		/// <summary>
		/// Removing a name that is not registered does nothing locally, but the clear command is
		/// still sent.
		/// </summary>
		internal void clearGroup( String a_strGroupName ) {
			CClearGroupCommand cgc = new CClearGroupCommand();
			cgc.groupName = a_strGroupName;
			cgc.execute( m_tcpClientConnection );
			lock ( m_groupDict ) {
				m_groupDict.Remove( a_strGroupName );
				m_strGroupNames.Remove( a_strGroupName );
				m_groupListsDict.Remove( a_strGroupName );
			}
		}

		internal void clearAllGroups() {
			CClearAllGroupsCommand cagc = new CClearAllGroupsCommand();
			cagc.execute( m_tcpClientConnection );
			lock ( m_groupDict ) {
				m_groupDict.Clear();
				m_strGroupNames.Clear();
				m_groupListsDict.Clear();
			}
		}

		internal IList<CReadWriteParameter> getGroupMembers( String a_strGroupName ) {
			if ( !m_groupListsDict.ContainsKey( a_strGroupName ) )
				throw new ArgumentException( "There is no group:" + a_strGroupName, "a_strGroupName" );
			return m_groupListsDict[ a_strGroupName ];
		}

		/// <summary>
		/// A parameter counts as done once its time stamp is non-zero. The first error seen is
		/// kept, and two different errors collapse into ERROR_UNKNOWN.
		/// </summary>
		internal void getAsyncGroupState( String a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress ) {
			if ( !m_groupListsDict.ContainsKey( a_strGroupName ) )
				throw new ArgumentException( "There is no group:" + a_strGroupName, "a_strGroupName" );
			a_Error = RWParameterErrorEnum.SUCCESS;
			a_nProgress = 0;
			int nDone = 0;
			lock ( m_groupDict ) {
				foreach ( CReadWriteParameter par in m_groupListsDict[ a_strGroupName ] ) {
					if ( par.timeStamp != 0 ) {
						nDone++;
						if ( par.errorEnum != RWParameterErrorEnum.SUCCESS ) {
							if ( a_Error == RWParameterErrorEnum.SUCCESS )
								a_Error = par.errorEnum;
							else if ( a_Error != par.errorEnum )
								a_Error = RWParameterErrorEnum.ERROR_UNKNOWN;
						}
					}
				}
				// For example, 3 of 8 parameters done gives 300 / 8 = 37 in integer division.
				a_nProgress = ( byte ) ( nDone * 100 / m_groupListsDict[ a_strGroupName ].Count );
			}
		}
	}
}

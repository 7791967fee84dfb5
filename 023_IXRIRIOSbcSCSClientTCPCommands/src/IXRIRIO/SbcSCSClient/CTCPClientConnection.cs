/*
 * Client side of the SBC protocol. connectToServer opens the socket inside a CPingSbcWrapper, then
 * serverConnect exchanges names, answers password challenges and measures latency and bandwidth.
 * After that it sends the language, reads the server properties and starts the group polling
 * thread. Most public members send one command object through this connection, while group
 * operations go through CGroupManagerThread. The lock on this guards the handshake, disconnect and
 * teardown, and m_bServerConnecting keeps the idle pinger and connection checks quiet during
 * setup.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography; // for MD5
using System.Text;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommunicationTools;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SbcSCSClient.TCPCommands;

namespace IXRIRIO.SbcSCSClient {
	public class CTCPClientConnection : IRemoteClientConnection {

		#region Thread-sichere Funktionen zur Behandlung der lokalen Member

		private CSbcWrapper m_sbc;
		private CBaseLanguageResourceManager m_rm;

		internal CSbcWrapper sbc {
			get { return m_sbc; }
		}

		internal CBaseLanguageResourceManager rm {
			get { return m_rm; }
		}

		public event RequestPasswordDelegate requestPasswordEvent;
		private void testNotConnectedToServer() {
			if ( m_sbc == null )
				throw new Exception( m_rm.getString( "strNotConnectedException" ) );
		}

		/// <summary>
		/// Returns true while connecting. If the socket is found closed, it disposes the wrapper,
		/// stops the group thread, clears m_sbc and returns false, so a lost connection is torn
		/// down on the next check.
		/// </summary>
		internal bool isServerConnectedInternal() {
			if ( m_bServerConnecting )
				return true;
			try {
				if ( m_sbc != null ) {
					if ( m_sbc.sbc.isConnected )
						return true;
					throw new Exception( m_rm.getString( "strConnectionToServerLostException" ) );
				} else {
					return false;
				}
			} catch ( System.Exception ) {
				if ( m_sbc != null ) {
					( ( CPingSbcWrapper ) m_sbc ).Dispose();
					m_sbc.closeAll();
				}
				lock ( this ) {
					if ( m_groupManagerThread != null ) {
						m_groupManagerThread.stopThread();
						m_groupManagerThread = null;
					}
					m_sbc = null;
				}
				return false;
			}
		}

		private void setLanguageInternal() {
			if ( m_sbc != null ) {
				CSetLanguageCommand slc = new CSetLanguageCommand();
				slc.language = this.language;
				slc.execute( this );
			}
		}

		private void receiveServerPropertiesInternal() {
			CReceiveServerProperiesCommand rspc = new CReceiveServerProperiesCommand();
			rspc.execute( this );
			m_serverProperties = rspc.serverProperties;
		}

		/// <summary>
		/// The server answers with a byte: 1 asks for a password against a challenge, and 2 means
		/// the password was rejected. Any other value ends the loop. The reply is the MD5 of
		/// "challenge:password", and a null password from the event handler aborts the connection.
		/// </summary>
		private void serverConnect() {
			string strServerPassword = "";

			lock ( this ) {
				m_sbc.clearWriteBuffer();
				m_sbc.writeStringToSendBuffer( Environment.MachineName, "ComputerName" );
				m_sbc.writeStringToSendBuffer( Environment.UserName, "UserName" );
				m_sbc.writeBuffer();

				m_sbc.readBuffer( ( int ) DEFAULT_TIMEOUT.TotalMilliseconds );
				m_sbc.clearWriteBuffer();

				byte b = m_sbc.readBYTEFromInputBuffer( "ServerAnswer" );
				while ( b == 1 ) { // Challenge needed
					string strChallenge = m_sbc.readStringFromInputBuffer( "Challenge" );

					// generate password
					BaseInterfacesAndTypes.CPasswordRequestEventArgs pe = new BaseInterfacesAndTypes.CPasswordRequestEventArgs();
					if ( requestPasswordEvent != null )
						requestPasswordEvent( this, pe );
					strServerPassword = pe.password;
					if ( strServerPassword == null ) {
						m_sbc.closeAll();
						( ( CPingSbcWrapper ) m_sbc ).Dispose();
						m_sbc = null;
						throw new Exception( m_rm.getString( "strPasswordFailedException" ) );
					}
					MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
					byte[] hash = provider.ComputeHash( Encoding.ASCII.GetBytes( strChallenge + ":" + pe.password ) );
					m_sbc.writeBYTEArrayToSendBuffer( hash, "Password" );
					m_sbc.writeBuffer();
					m_sbc.readBuffer( ( int ) DEFAULT_TIMEOUT.TotalMilliseconds );
					m_sbc.clearWriteBuffer();
					b = m_sbc.readBYTEFromInputBuffer( "ServerAnswer" );
					if ( b == 2 ) { // Password failed
						m_sbc.closeAll();
						( ( CPingSbcWrapper ) m_sbc ).Dispose();
						m_sbc = null;
						throw new Exception( m_rm.getString( "strPasswordFailedException" ) );
					}
				}
			}

			// Without a challenge the password stays empty, and that empty value is passed as the
			// shared secret.
			m_sbc.sbc.setSharedSecrect( 0, strServerPassword );

			// quick test - measure the time - four pings
			DateTime t1 = DateTime.Now;
			this.ping( 0, 0 );
			this.ping( 0, 0 );
			this.ping( 0, 0 );
			this.ping( 0, 0 );
			DateTime t2 = DateTime.Now;
			// The average of four empty pings becomes pingTime, which also sets the polling pause
			// in CGroupManagerThread.
			this.pingTime = new TimeSpan( ( t2 - t1 ).Ticks / 4 );

			// bandwidth to server
			int n = 64;
			// Payload sizes grow as 1024, 16384 and then 262144 bytes; the loop stops at the first
			// ping that takes 100 ms or more, or after 262144 bytes, since that is not below
			// 131072. For example, 262144 bytes in 0.5 s gives 524288 bytes per second.
			do {
				n *= 16;
				t1 = DateTime.Now;
				ping( n, 0 );
				t2 = DateTime.Now;
			} while ( ( t2 - t1 ).TotalMilliseconds < 100 && n < 2 << 16 );
			TimeSpan dt = t2 - t1;
			// A zero duration would divide by zero, so it is reported as unlimited bandwidth.
			if ( dt.TotalSeconds != 0 )
				this.bytesPerSecondToServer = ( int ) ( n / dt.TotalSeconds );
			else
				this.bytesPerSecondToServer = int.MaxValue;

			// bandwidth from server
			n = 64;
			// Same growth as above, but the payload comes from the server.
			do {
				n *= 16;
				t1 = DateTime.Now;
				ping( 0, n );
				t2 = DateTime.Now;
			} while ( ( t2 - t1 ).TotalMilliseconds < 100 && n < 2 << 16 );
			dt = t2 - t1;
			if ( dt.TotalSeconds != 0 )
				this.bytesPerSecondFromServer = ( int ) ( n / dt.TotalSeconds );
			else
				this.bytesPerSecondFromServer = int.MaxValue;
		}

		private TimeSpan m_TimeoutNormal = DEFAULT_TIMEOUT;
		#endregion

		public CTCPClientConnection() {
			m_rm = new CBaseLanguageResourceManager();
			m_rm.loadFromXMLFile( "SbcSCSClientLanguages.xml" );
			m_rm.setLanguage( "eng" );
			isLocalConnection = false;
		}


		public void connectToServer( object[] a_args ) {
			String strIPAddress = ( String ) a_args[ 0 ];
			// Only the literal loopback address or "localhost" counts as local; other local
			// addresses do not.
			isLocalConnection = ( strIPAddress == "127.0.0.1" || strIPAddress.ToLowerInvariant().Trim() == "localhost" );
			int nIPAdress = ( int ) a_args[ 1 ];
			int nPortNumber = ( int ) a_args[ 2 ];

			if ( ( m_sbc != null ) && ( m_sbc.sbc != null ) && ( m_sbc.sbc.isConnected ) )
				throw new System.InvalidOperationException( m_rm.getString( "strAlreadyConnectedToServerException" ) );

			try {
				// While this flag is set, isServerConnectedInternal reports connected and the idle
				// pinger skips its checks.
				m_bServerConnecting = true;
				m_sbc = new CPingSbcWrapper( this );

				m_sbc.sbc = CGenericClient.connectToServer( strIPAddress, nIPAdress, nPortNumber, ( int ) m_TimeoutNormal.TotalMilliseconds,
																  false, "client->CTCPServer" );

				serverConnect();
				// If m_sbc was cleared during the handshake, the method returns without starting
				// the group thread.
				if ( m_sbc == null )
					return;

				setLanguageInternal();
				receiveServerPropertiesInternal();

				m_groupManagerThread = new CGroupManagerThread( this );
				m_groupManagerThread.startThread();
			} catch ( System.Exception ) {
				// A failed step closes and disposes the half-built wrapper before the exception is
				// rethrown, and the finally block always clears the connecting flag.
				if ( m_sbc != null ) {
					m_sbc.closeAll();
					( ( CPingSbcWrapper ) m_sbc ).Dispose();
					m_sbc = null;
				}
				throw;
			} finally {
				m_bServerConnecting = false;
			}
		}

		public bool isLocalConnection {
			get;
			private set;
		}

		/// <summary>
		/// Set only inside connectToServer.
		/// </summary>
		private bool m_bServerConnecting = false; // we are just after CSbcWrapper.connectToServer, before serverConnect
		private CGroupManagerThread m_groupManagerThread;
		private IXRIRIO.BaseInterfacesAndTypes.TServerProperties m_serverProperties;

		public bool isServerConnected {
			get {
				bool bResult;

				// lock the mutex only if it is possibly, that it is free and the call will be fast
				// This is to provide the possiblity to determine, that the connection is not ready
				// to react yet
				if ( Monitor.TryEnter( this ) ) {
					try {
						bResult = isServerConnectedInternal();
					} finally {
						Monitor.Exit( this );
					}
				} else {
					return ( m_sbc != null );
				}
				return bResult;
			}
		}

		/// <summary>
		/// The group thread is stopped first so that it sends no more polls. A byte 0 "Command" is
		/// sent only on a live socket, and the cleanup runs even when the method then throws
		/// because the socket was already down.
		/// </summary>
		public void disconnectFromServer() {
			bool bConnected;
			lock ( this ) {
				if ( m_groupManagerThread != null ) {
					m_groupManagerThread.stopThread();
					m_groupManagerThread = null;
				}

				testNotConnectedToServer();
				bConnected = m_sbc.sbc.isConnected;
				if ( bConnected ) {
					m_sbc.clearWriteBuffer();
					m_sbc.writeBYTEToSendBuffer( ( byte ) 0, "Command" );
					m_sbc.writeBuffer();
				}
				m_sbc.closeAll();
				( ( CPingSbcWrapper ) m_sbc ).Dispose();
				m_sbc = null;
				if ( !bConnected )
					throw new Exception( m_rm.getString( "strNotConnectedException" ) );
			}
		}

		public System.TimeSpan pingTime { get; private set; }

		public int bytesPerSecondToServer { get; private set; }

		public int bytesPerSecondFromServer { get; private set; }

		/// <summary>
		/// The group methods need a completed connect, because m_groupManagerThread is created only
		/// there.
		/// </summary>
		public void clearAllGroups() {
			testNotConnectedToServer();
			m_groupManagerThread.clearAllGroups();
		}

		public string moduleName {
			get {
				// The module name is fetched once and cached until setScmTypeName clears it.
				if ( m_strModuleName == null ) {
					CGetModuleNameCommand gmnc = new CGetModuleNameCommand();
					gmnc.execute( this );
					m_strModuleName = gmnc.moduleName;
				}
				return m_strModuleName;
			}
		}

		private string m_strScmTypeName;
		private string m_strModuleName;
		private string m_strConnection;

		public void setScmTypeName( string a_strTypeName ) {
			CSetScmTypeNameCommand sscn = new CSetScmTypeNameCommand();
			sscn.scmTypeName = a_strTypeName;
			sscn.execute( this );
			m_strScmTypeName = a_strTypeName;
			m_strModuleName = null;	// the new SCM names itself at the next use
		}

		public void connectToDevice() {
			CConnectToDeviceCommand ctdc = new CConnectToDeviceCommand();
			ctdc.execute( this );
		}

		public void disconnectFromDevice() {
			CDisconnectFromDeviceCommand dcfdc = new CDisconnectFromDeviceCommand();
			dcfdc.execute( this );
		}

		public bool isDeviceConnected {
			get {
				CIsDeviceConnectedCommand idcc = new CIsDeviceConnectedCommand();
				idcc.execute( this );
				return idcc.connected;
			}
		}

		public string connection {
			get {
				return m_strConnection;
			}
			set {
				// The server command runs before the field is set, so a failing command leaves the
				// old value.
				CSetConnectionCommand scc = new CSetConnectionCommand();
				scc.connection = value;
				scc.execute( this );
				m_strConnection = value;
			}
		}

		public IList<String> getPossibleConnections() {
			CGetPossibleConnectionsCommand gpcc = new CGetPossibleConnectionsCommand();
			gpcc.execute( this );
			return gpcc.possibleConnections;
		}

		public void setCommunicationParameters( SortedList<string, string> a_communicationParameters ) {
			CSetCommunicationParametersCommand scpc = new CSetCommunicationParametersCommand();
			scpc.parameters = a_communicationParameters;
			scpc.execute( this );
		}

		public string getCommunicationParameter( string a_strParameterName ) {
			CGetCommunicationParameterCommand gcpc = new CGetCommunicationParameterCommand();
			gcpc.parameterName = a_strParameterName;
			gcpc.execute( this );
			return gcpc.parameterValue;
		}

		public IList<String> getCommunicationParameterNames() {
			CGetCommunicationParameterNamesCommand gcpnc = new CGetCommunicationParameterNamesCommand();
			gcpnc.execute( this );
			return gcpnc.parameterNames;
		}

		public IXRIRIO.BaseInterfacesAndTypes.TServerProperties getServerProperties() {
			testNotConnectedToServer();
			return m_serverProperties;
		}

		public string language {
			get {
				return m_rm.getLanguage();
			}
			set {
				// Changes the local resource language and sends it to the server when connected.
				m_rm.setLanguage( value );
				setLanguageInternal();
			}
		}

		public void releaseAdditonalService( int a_nHandle ) {
			throw new NotSupportedException();
		}

		public int requestAdditionalService( string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams ) {
			throw new NotSupportedException();
		}

		public string[] getNotificationMethod() {
			CGetNotificationMethodCommand gnmc = new CGetNotificationMethodCommand();
			gnmc.execute( this );
			return gnmc.parameters;
		}

		public void setNotificationMethod( string[] a_strParams ) {
			CSetNotificationMethodCommand snmc = new CSetNotificationMethodCommand();
			snmc.parameters = a_strParams;
			snmc.execute( this );
		}

		public void testNotification() {
			CTestNotificationCommand tnc = new CTestNotificationCommand();
			tnc.execute( this );
		}

		public IList<TOnlineMonitoringFunctionDesc> getMonitorFunctions() {
			CGetMonitorFunctionsCommand gmfc = new CGetMonitorFunctionsCommand();
			gmfc.execute( this );
			return gmfc.monitorFunctions;
		}

		public void unregisterMonitorFunction( Guid a_functionDescGuid ) {
			CUnregisterMonitorFunctionCommand umfc = new CUnregisterMonitorFunctionCommand();
			umfc.functionDescGuid = a_functionDescGuid;
			umfc.execute( this );
		}

		public void registerMonitorFunction( ref TOnlineMonitoringFunctionDesc a_monitorFunctionDesc ) {
			CRegisterMonitorFunctionCommand rmfc = new CRegisterMonitorFunctionCommand();
			rmfc.monitorFunctionDesc = a_monitorFunctionDesc;
			rmfc.execute( this );
			// Only the id assigned by the server is copied back into the caller's description.
			a_monitorFunctionDesc.id = rmfc.monitorFunctionDesc.id;
		}

		public string scmTypeName {
			get { return m_strScmTypeName; }
		}

		public void clearGroup( string a_strGroupName ) {
			testNotConnectedToServer();
			m_groupManagerThread.clearGroup( a_strGroupName );
		}

		/// <summary>
		/// The group is registered locally and on the server first. If the start command fails,
		/// clearGroup removes it again on both sides before the exception is rethrown.
		/// </summary>
		public void readGroupAsync( string a_strGroupName, IList<CReadWriteParameter> a_Parameters ) {
			testNotConnectedToServer();
			m_groupManagerThread.addGroup( a_strGroupName, a_Parameters, false );
			try {
				CReadGroupAsyncCommand rgac = new CReadGroupAsyncCommand();
				rgac.groupName = a_strGroupName;
				rgac.execute( this );
			} catch ( Exception ) {
				m_groupManagerThread.clearGroup( a_strGroupName );
				throw;
			}
		}

		public void abortAsyncGroupAction( String a_strGroupName ) {
			CAbortAsyncGroupActionCommand aagac = new CAbortAsyncGroupActionCommand();
			aagac.groupName = a_strGroupName;
			aagac.execute( this );
		}

		/// <summary>
		/// Same pattern as readGroupAsync, but the group is added with data so the values are sent
		/// to the server.
		/// </summary>
		public void writeGroupAsync( string a_strGroupName, IList<CReadWriteParameter> a_Parameters ) {
			testNotConnectedToServer();
			m_groupManagerThread.addGroup( a_strGroupName, a_Parameters, true );
			try {
				CWriteGroupAsyncCommand wgac = new CWriteGroupAsyncCommand();
				wgac.groupName = a_strGroupName;
				wgac.execute( this );
			} catch ( Exception ) {
				m_groupManagerThread.clearGroup( a_strGroupName );
				throw;
			}
		}

		public void getAsyncGroupState( string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress ) {
			testNotConnectedToServer();
			m_groupManagerThread.getAsyncGroupState( a_strGroupName, out a_Error, out a_nProgress );
		}

		/// <summary>
		/// The group registered here stays registered, and workerMain keeps polling it until it is
		/// cleared.
		/// </summary>
		public void readGroupCyclicRegister( string a_strGroupName, IList<CReadWriteParameter> a_Parameters ) {
			testNotConnectedToServer();
			m_groupManagerThread.addGroup( a_strGroupName, a_Parameters, false );
			try {
				CReadGroupCyclicRegisterCommand rgcrc = new CReadGroupCyclicRegisterCommand();
				rgcrc.groupName = a_strGroupName;
				rgcrc.execute( this );
			} catch ( Exception ) {
				m_groupManagerThread.clearGroup( a_strGroupName );
				throw;
			}
		}

		public IList<CReadWriteParameter> getGroupMembers( string a_strGroupName ) {
			testNotConnectedToServer();
			return m_groupManagerThread.getGroupMembers( a_strGroupName );
		}

		internal bool isServerConnecting() {
			return m_bServerConnecting;
		}

		internal void ping( int a_nBytesToSend, int a_nBytesToReceive ) {
			CPingCommand pc = new CPingCommand();
			pc.bytesToSend = a_nBytesToSend;
			pc.bytesToReceive = a_nBytesToReceive;
			pc.execute( this );
		}

		/// <summary>
		/// Ten seconds, used for opening the socket and for each handshake read.
		/// </summary>
		internal static readonly TimeSpan DEFAULT_TIMEOUT = new TimeSpan( 0, 0, 10 ); // default timeout for hole connections
	}
}

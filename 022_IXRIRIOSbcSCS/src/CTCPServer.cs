using System;
using System.Collections.Generic;
using IXRIRIO.CommunicationTools;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.GenericSCM2;
using IXRIRIO.CoreSCS;

namespace IXRIRIO.SbcSCS
{
  /// <summary>
  /// Main class in this project. This class exports all methods the SdcCommunications needs to communicate with an SCSModule/SCS.
  /// </summary>
  public class CTCPServer
  {
      CGenericServer m_Server = new CGenericServer();
      CCoreSCS m_coreSCS;
      /// <summary>
      /// Holds one thread waiting for the next client plus one per open connection. Access is
      /// guarded by lock(this).
      /// </summary>
      List<CTCPConnectionThread> m_tcpConnectionThreads = new List<CTCPConnectionThread>();
      /// <summary>
      /// Once set, the callbacks neither add nor remove threads, so close() works on a fixed set
      /// and no new waiting thread starts.
      /// </summary>
      bool m_bClosing = false;
      bool m_bStarted = false;

      public event EventHandler tcpConnectionEstablishedEvent;
      public event EventHandler tcpConnectionGoneEvent;
      public event EventHandler monitorFunctionsChangedEvent;

      public CTCPServer()
      {
          m_coreSCS = new CCoreSCS();
      }

      public CTCPServer(ILogging a_externalLogging)
      {
          m_coreSCS = new CCoreSCS(a_externalLogging);
      }

      /// <summary>
      /// Starts the SBC TCP-Server.
      /// </summary>
      /// <param name="a_nPort">The port on which the TCP/IP-Server is listening.</param>
      /// <param name="a_bOnlyLocalConnection">If you want to test the device on the same computer, where the server runs use null as IP.
      /// All normal IPs will be truncated to "127.0.0.1" in this case.</param>
      public void startServer(int a_nPort, bool a_bOnlyLocalConnection)
      {
          // the waiting thread and the event survive a restart: add them only once
          if (!m_bStarted)
          {
              m_bStarted = true;
              // The first waiting thread; later ones come from tcpConnectionEstablishedCallback.
              m_tcpConnectionThreads.Add(new CTCPConnectionThread(this));
              m_coreSCS.monitorFunctionsChangedEvent += new EventHandler(m_coreSCS_monitorFunctionsChangedEvent);
              m_coreSCS.startMonitoring();   // the monitoring functions are watched until close
          }
          // Runs on every call, unlike the block above.
          m_Server.startServer(a_nPort, a_bOnlyLocalConnection, "client->CTCPServer");
          addLogLine("TCP-Server started at Port:" + a_nPort, 0);
      }

      void m_coreSCS_monitorFunctionsChangedEvent(object sender, EventArgs e)
      {
          if (monitorFunctionsChangedEvent != null)
              monitorFunctionsChangedEvent(this, EventArgs.Empty);
      }

      /// <summary>
      /// Stops the SBC TCP-Server.
      /// </summary>
      public void stopServer()
      {
          // stop listening on the socket ... it stay open supporing existing connections
          // but no new connections may be made
          m_Server.stopServer();
      }

        /// <summary>
        /// Set the password for connection.
        /// If user logs in with this password, he will have read/write access.
        /// Setting this password to null enables unrestricted access.
        /// See also property readOnlyPassword
        /// </summary>
        public string rwPassword { get; set; }

        /// <summary>
        /// Set the password for connection.
        /// If user logs in with this password, he will have 
        /// only read access. Empty string and null enables unrestricted access.
        /// </summary>
        public string readOnlyPassword { get; set; }


      /// <summary>
      /// Disconnects all connections, stops all threads and closes the device.
      /// You have to call this, before the DLL is unloaded from memory.
      /// </summary>
      public void close()
      {
          // Set before the snapshot, so threads that end meanwhile neither change the list nor
          // start a replacement.
          m_bClosing = true;
          CTCPConnectionThread[] threads;
          lock (this)
              threads = m_tcpConnectionThreads.ToArray();   // the threads' callbacks change the list meanwhile
          foreach (CTCPConnectionThread temp in threads)
          {
              // Threads are stopped and awaited one at a time; the core is closed only after all
              // of them have ended.
              temp.stopThread();
              temp.waitForTerminate();
          }
          m_coreSCS.close();
      }

      public bool saveMonitoringFunctions
      {
          get { return m_coreSCS.saveMonitoringFunctions; }
          set { m_coreSCS.saveMonitoringFunctions = value; }
      }

      public void loadSavedMonitoringFunctions()
      {
          m_coreSCS.loadSavedMonitoringFunctions();
      }

      /// <summary>
      /// Returns all log entries since TCPServer startup.
      /// </summary>
      /// <returns>returns all log entries</returns>
      public IList<TLogEntry> getLogEntries()
      {
          return m_coreSCS.getLogEntries();
      }

      /// <summary>
      /// Returns a List of connection-informations for all open TCP-Connections.
      /// </summary>
      public IList<TTCPConnectionInfo> getTCPConnections()
      {
          List<TTCPConnectionInfo> list = new List<TTCPConnectionInfo>();
          lock (this)
          {
              foreach (CTCPConnectionThread connThread in m_tcpConnectionThreads)
              {
                  // Waiting threads and closed connections are skipped. A connection still in its
                  // handshake may contribute a null connectionInfo.
                  if (connThread.sbc != null && connThread.sbc.sbc != null && connThread.sbc.sbc.isConnected)
                  {
                      list.Add(connThread.connectionInfo);
                  }
              }
          }
          // The list is built under the lock and handed out read-only.
          return list.AsReadOnly();
      }

      /// <summary>
      /// Us this method to get all registered monitor functions.
      /// </summary>
      public IList<CMonitorFunction> getMonitorFunctions()
      {
          return m_coreSCS.getMonitorFunctions();
      }

      #region internal methods
      internal CGenericServer server
      {
          get { return m_Server; }
      }

      internal CCoreSCS coreSCS
      {
          get { return m_coreSCS; }
      }

      /// <summary>
      /// This method is called by CTCPConnectionThread, when a new TCP-connection is established.
      /// The new TCPConnectionThread is stored in a list.
      /// </summary>
      internal void tcpConnectionEstablishedCallback()
      {
          // Once close has begun, no new waiting thread is created.
          if (m_bClosing)
              return;
          lock(this)
          {
              // The new thread starts waiting for the next client as soon as it is constructed.
              m_tcpConnectionThreads.Add(new CTCPConnectionThread(this));
          }
          if (tcpConnectionEstablishedEvent != null)
              tcpConnectionEstablishedEvent(this, EventArgs.Empty);
      }
      
      /// <summary>
      /// This method is called by CTCPConnectionThread, when a TCP-connection is closed.
      /// The TCPConnectionThread is removed from the List.
      /// </summary>
      internal void tcpConnectionGoneCallback(CTCPConnectionThread a_tcpConnection)
      {
          if (m_bClosing)
              return;
          lock (this)
          {
              // Removal is by reference; a thread not in the list is ignored.
              m_tcpConnectionThreads.Remove(a_tcpConnection);
          }
          if (tcpConnectionGoneEvent != null)
              tcpConnectionGoneEvent(this, EventArgs.Empty);
      }

      internal void addLogLine(string a_strMessage, int a_nPriority)
      {
          m_coreSCS.log.addLogLine("CTCPServer", a_strMessage, a_nPriority);
      }

      #endregion
   }
}

/*
 * Serves one client of the TCP server on its own worker thread. workerMain polls the server for a
 * new service-layer connection. It then runs a handshake that reads the client's computer and user
 * names and, when any password is configured, a challenge-response login that also decides
 * read-only access. After that, commandLoop reads one command byte per request, builds the
 * matching CTCPCommand subclass, hands it this object so it can read arguments and write results
 * through sbc, and sends one reply. When a connection arrives, the server is told to start another
 * such thread for the next client, and the finally block unregisters this one when it ends.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.IO;
using System.Threading;
using IXRIRIO.CommunicationTools;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseInterfaces;
using System.Collections;
using System.Security.Cryptography;
using IXRIRIO.SdcCommands2;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SbcSCS.TCPCommands;

namespace IXRIRIO.SbcSCS
{
    #region CTCPConnectionThread

    internal class CTCPConnectionThread : CMyBaseWorkerThread
    {
        /// <summary>
        /// Read timeout in milliseconds (30 s) for the client-information block and for each
        /// command request.
        /// </summary>
        private const int TIMEOUT_READ_NORMAL           = 30000; // 30 seconds
        private CSbcWrapper m_sbc;
        private CTCPServer m_tcpServer;
        /// <summary>
        /// Compared against m_LastCommandTime in commandLoop. Polling with no data does not restart
        /// the clock; only reading a command or sending its reply does.
        /// </summary>
        readonly private TimeSpan MAX_IDLE_TIMESPAN = new TimeSpan(0, 0, 30);   // Time to wait for next activity in connection. After that connections gets closed.
        /// <summary>
        /// Groups belong to this connection alone. The group commands add, look up and remove
        /// entries by name, and each new connection starts with an empty dictionary.
        /// </summary>
        private Dictionary<string, CTCPGroup> m_groupDict   = new Dictionary<string, CTCPGroup>();
        /// <summary>
        /// Created from coreSCS only once a connection has arrived, and dropped again in
        /// workerMain's finally block. The command classes call into it.
        /// </summary>
        private IClientConnection m_clientConnection;
        private DateTime m_LastCommandTime;   // The last time a command came from client.

        #region properties
        internal CSbcWrapper sbc
        {
            get { return m_sbc; }
        }
        internal IClientConnection clientConnnection
        {
            get { return m_clientConnection; }
        }
        /// <summary>
        /// Stays null until the handshake has read ComputerName and UserName.
        /// </summary>
        internal TTCPConnectionInfo connectionInfo { get; set; }
        internal Dictionary<string, CTCPGroup> groupsDict
        {
            get { return m_groupDict; }
        }
        /// <summary>
        /// Becomes true only when the client's answer matches the read-only password hash. Answers
        /// matching the read/write password leave it false.
        /// </summary>
        internal bool isReadOnly { get; private set; }
        #endregion

        /// <summary>
        /// The worker is started at once. The server builds one such instance to wait for each next
        /// client.
        /// </summary>
        internal CTCPConnectionThread(CTCPServer a_tcpServer)
        {
            m_tcpServer = a_tcpServer;
            startThread();
        }

        #region CMyBaseWorkerThread Members

        // PRECONDITION CHECKS only at entry to externally visible functions
        // no preconditions to be checked for private helper functions that are only called by public functions
        protected override int workerMain()
        {
            m_sbc = new CSbcWrapper(0);  // use fake sbc with no inner object to do the waiting

            // Loops until the wrapper gets an inner connection or termination is requested. A
            // failed poll is only logged and retried.
            while (m_sbc.sbc == null)
            {
                try
                {
                    // Look for a new service-layer "connection"
                    m_sbc.sbc = m_tcpServer.server.getServerConnection(false);
                }
                catch (Exception e)
                {
                    addLogLine("Exception :" + e.Message);
                }
                // The 200 ms pause keeps the wait from spinning. Termination is checked after each
                // pause.
                Thread.Sleep(200);
                if (m_bTerminate)
                    break;
            }
            if (m_bTerminate)
            {
                m_sbc.closeAll();
                // This return happens before the try block, so no client connection exists yet and
                // neither tcpConnectionGoneCallback nor dropClientConnection runs.
                return 1;
            }

            m_LastCommandTime = DateTime.Now;
            m_clientConnection = m_tcpServer.coreSCS.createNewClientConnection();
	        try
	        {
                addLogLine("TCP-connection established.");
                // The server reacts by adding a fresh waiting thread to its list, so another
                // client can connect while this one is served.
                m_tcpServer.tcpConnectionEstablishedCallback();
                // read client informations
                m_sbc.readBuffer(TIMEOUT_READ_NORMAL);
                TTCPConnectionInfo c_connInfo = new TTCPConnectionInfo();
                // Fields are read from the received block by name; the client must send
                // ComputerName and UserName.
                c_connInfo.clientComputerName = m_sbc.readStringFromInputBuffer("ComputerName");
                c_connInfo.clientUserName = m_sbc.readStringFromInputBuffer("UserName");
                connectionInfo = c_connInfo;

                // Ends up holding whichever configured password the client proved. It is then used
                // as the shared secret, and it keeps its initial value when no password is
                // configured.
                string password = "";
                // Send answer and "challenge"
                if (!string.IsNullOrEmpty(m_tcpServer.readOnlyPassword) || !string.IsNullOrEmpty(m_tcpServer.rwPassword))
                {
                    // Counts failed answers. Each of the up to three tries sends a new challenge.
                    int counter = 0;
                    byte[] AnswerMD5 = null;
                    byte[] readAnswerMD5 = null;
                    byte[] clientAnswer = null;
                    while (counter < 3)
                    {
                        addLogLine("Sending password request.");
                        m_sbc.writeBYTEToSendBuffer((byte)TCPServerAnswer.CHALLENGING, "ServerAnswer");
                        // The 16 random bytes become 32 lowercase hex characters; for example,
                        // leading bytes 0x0a and 0xff give "0aff…".
                        byte[] challenge = new byte[16];
                        RandomNumberGenerator random = RandomNumberGenerator.Create();
                        random.GetBytes(challenge);
                        string strChallenge = String.Format
                        (
                            "{0:x2}{1:x2}{2:x2}{3:x2}{4:x2}{5:x2}{6:x2}{7:x2}{8:x2}{9:x2}{10:x2}{11:x2}{12:x2}{13:x2}{14:x2}{15:x2}",
                            challenge[0], challenge[1], challenge[2], challenge[3],
                            challenge[4], challenge[5], challenge[6], challenge[7],
                            challenge[8], challenge[9], challenge[10], challenge[11],
                            challenge[12], challenge[13], challenge[14], challenge[15]
                        );
                        m_sbc.writeStringToSendBuffer(strChallenge, "Challenge");
                        m_sbc.writeBuffer();

                        // Read client answer
                        m_sbc.readBuffer(600000);
                        // Both expected answers are MD5 over the ASCII text "challenge:password".
                        // For example, challenge "0aff…" with password "abc" hashes "0aff…:abc".
                        // The client has up to 600000 ms (10 minutes) to answer.
                        MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
                        AnswerMD5 = provider.ComputeHash(Encoding.ASCII.GetBytes(strChallenge + ":" + m_tcpServer.readOnlyPassword));

                        provider = new MD5CryptoServiceProvider();
                        readAnswerMD5 = provider.ComputeHash(Encoding.ASCII.GetBytes(strChallenge + ":" + m_tcpServer.rwPassword));

                        clientAnswer = m_sbc.readBYTEArrayFromInputBuffer("Password");

                        // Three cases follow from which passwords are configured: only read/write,
                        // only read-only, or both. With both set, the read-only hash is tested
                        // first. A mismatch in every case falls through to the failure count.
                        if (string.IsNullOrEmpty(m_tcpServer.readOnlyPassword) && !string.IsNullOrEmpty(m_tcpServer.rwPassword) && compareMD5Arrays(readAnswerMD5, clientAnswer))
                        {
                            password = m_tcpServer.rwPassword;
                            break;
                        }
                        else if (!string.IsNullOrEmpty(m_tcpServer.readOnlyPassword) && string.IsNullOrEmpty(m_tcpServer.rwPassword) && compareMD5Arrays(AnswerMD5, clientAnswer))
                        {
                            password = m_tcpServer.readOnlyPassword;
                            break;
                        }
                        else if (!string.IsNullOrEmpty(m_tcpServer.readOnlyPassword) && !string.IsNullOrEmpty(m_tcpServer.rwPassword))
                        {
                            if (compareMD5Arrays(AnswerMD5, clientAnswer))
                            {
                                password = m_tcpServer.readOnlyPassword;
                                break;
                            }
                            else if (compareMD5Arrays(readAnswerMD5, clientAnswer))
                            {
                                password = m_tcpServer.rwPassword;
                                break;
                            }
                        }

                       // Reached only when no branch above broke out of the loop.
                       addLogLine("Password wrong.");
                       counter++;
                    }
                 
                    // Every success breaks with counter below 3, so 3 here means all three answers
                    // were wrong.
                    if (counter == 3)
                    {
                        addLogLine("Wrong password 3 times. Closing connection!");
                        m_sbc.writeBYTEToSendBuffer((byte)TCPServerAnswer.WRONGPASSWORD, "ServerAnswer");
                        try
                        {
                            m_sbc.writeBuffer();
                            // The 4 s pause gives the WRONGPASSWORD answer time to reach the
                            // client before closeAll. A failed write is ignored because the
                            // connection is closed anyway.
                            Thread.Sleep(4000);
                        }
                        catch { };
                        m_sbc.closeAll();
                        // This return is inside the try block, so the finally block still
                        // unregisters the thread and drops the client connection.
                        return 2;
                    }

                    // Check, if challenge was successfull.
                    if (compareMD5Arrays(AnswerMD5, clientAnswer))
                    {
                        // open read-only connection only
                        addLogLine("Connection is read-only!");
                        // After a successful login this flag stays fixed for the rest of the
                        // connection.
                        isReadOnly = true;
                    }
                }

                // Starts the acceptance answer from an empty send buffer, so nothing left over
                // from the challenge exchange is sent along.
                m_sbc.clearWriteBuffer();
                m_sbc.writeBYTEToSendBuffer((byte)TCPServerAnswer.CONNECTION_ACCEPTED, "ServerAnswer");
                // the secret is set before the (unsigned) answer, so the client's first signed frame is never dropped
                m_sbc.sbc.setSharedSecrect(0, password);
                m_sbc.sbc.writeBuffer(0, false);

                // commandLoop returns on disconnect request, idle timeout, lost connection or
                // termination, and each of these ends here with 0.
                commandLoop();
                return 0;
	        }
            catch (Exception e)
            {
                // Exceptions thrown inside a command are handled in commandLoop, so those reaching
                // here come from the handshake or from reading and sending outside a command. They
                // end the thread with 5.
                addLogLine(e.ToString());
                return 5;
            }
	        finally 
	        {
                // Notify the TCP-Server, that this TCP-connection disconnected
		        m_tcpServer.tcpConnectionGoneCallback(this);
                // Runs after returns 0, 2 and 5 and releases this client's connection in the core.
                m_tcpServer.coreSCS.dropClientConnection(m_clientConnection);
	        }
        }

        /// <summary>
        /// Compares 2 MD5 arrays. Compares 128 Bits == 16 Bytes!
        /// </summary>
        /// <param name="a_nArray1">The first array</param>
        /// <param name="a_nArray2">The second array</param>
        private bool compareMD5Arrays(byte[] a_nArray1, byte[] a_nArray2)
        {
            // Any array that is not exactly 16 bytes, such as a short or empty client answer,
            // never matches. Otherwise bytes are compared in order, stopping at the first
            // difference.
            if (a_nArray1.Length != 16)
                return false;
            if (a_nArray2.Length != 16)
                return false;
            for (int counter = 0; counter < 16; counter++)
            {
                if (a_nArray1[counter] != a_nArray2[counter])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Serves requests one at a time until the client disconnects, the connection idles out or
        /// is lost, or the thread is asked to stop. Each request gets exactly one reply, except the
        /// disconnect request.
        /// </summary>
        private void commandLoop()
        {
            while (!m_bTerminate)
            {
                // Fect next command in circular loop ...
                // Check for all the conditions under which we don't run ...
                if (!m_sbc.isDataAvailable(100))
                {
                    // Example: if the last command was at 10:00:00, the first empty poll after
                    // 10:00:30 closes the connection.
                    if (DateTime.Now > m_LastCommandTime + MAX_IDLE_TIMESPAN)
                    {
                        // Close the TCP-connection, if idle too long.
                        addLogLine("Idle time too long! Closing TCP-connection...");
                        m_sbc.closeAll();
                        return;
                    }
                    if (!m_sbc.stillConnected())
                    {
                        addLogLine("TCP-connection lost !");
                        m_sbc.closeAll();
                        return;
                    }
                    continue;
                }
                m_sbc.readBuffer(TIMEOUT_READ_NORMAL);
                // The first field of every request is the command byte. It is cast without a range
                // check, and values with no case below fall to the default branch.
                TCPCommandTypeEnum cmd = (TCPCommandTypeEnum)m_sbc.readBYTEFromInputBuffer("Command");
                m_LastCommandTime = DateTime.Now;

                // No reply is written for a disconnect request; the connection is just closed.
                if (cmd == TCPCommandTypeEnum.CMDDISCONNECTCONNECTION)
                {
                    addLogLine("disconnectFromServer()");
                    m_sbc.closeAll();
                    return;  // normal exit
                }

                m_sbc.clearWriteBuffer();
                    
                // Every reply starts with ReturnValue 1, and the command appends its own results
                // after it.
                m_sbc.writeBYTEToSendBuffer((byte)1, "ReturnValue");

                try
                {
                    // Each request gets a fresh command object, so no command state carries over
                    // between requests.
                    CTCPCommand command = null;
                    switch (cmd)
                    {
                        case TCPCommandTypeEnum.CMDGETSERVERPROPERTIES:
                            command = new CReceiveServerPropertiesCommand();
                            break;
                        case TCPCommandTypeEnum.SETLANGUAGE:
                            command = new CSetLanguageCommand();
                            break;
                        case TCPCommandTypeEnum.CMDPING:
                            command = new CPingCommand();
                            break;
                        case TCPCommandTypeEnum.SETSCMTYPENAME:
                            command = new CSetScmTypeNameCommand();
                            break;
                        case TCPCommandTypeEnum.GETMODULENAME:
                            command = new CGetModuleNameCommand();
                            break;
                        case TCPCommandTypeEnum.GETPOSSIBLECONNECTIONS:
                            command = new CGetPossibleConnectionsCommand();
                            break;
                        case TCPCommandTypeEnum.SETCONNECTION:
                            command = new CSetConnectionCommand();
                            break;
                        case TCPCommandTypeEnum.SETCOMMUNICATIONPARAMETERS:
                            command = new CSetCommunicationParametersCommand();
                            break;
                        case TCPCommandTypeEnum.GETCOMMUNICATIONPARAMETER:
                            command = new CGetCommunicationParameterCommand();
                            break;
                        case TCPCommandTypeEnum.CONNECTTODEVICE:
                            command = new CConnectToDeviceCommand();
                            break;
                        case TCPCommandTypeEnum.DISCONNECTFROMDEVICE:
                            command = new CDisconnectFromDeviceCommand();
                            break;
                        case TCPCommandTypeEnum.ISDEVICECONNECTED:
                            command = new CIsDeviceConnectedCommand();
                            break;
                        case TCPCommandTypeEnum.SETNOTIFICATIONMETHOD:
                            command = new CSetNotificationMethodCommand();
                            break;
                        case TCPCommandTypeEnum.GETNOTIFICATIONMETHOD:
                            command = new CGetNotificationMethodCommand();
                            break;
                        case TCPCommandTypeEnum.TESTNOTIFICATION:
                            command = new CTestNotificationCommand();
                            break;
                        case TCPCommandTypeEnum.REGISTERMONITORFUNCTION:
                            command = new CRegisterMonitorFunctionCommand();
                            break;
                        case TCPCommandTypeEnum.GETMONITORFUNCTIONS:
                            command = new CGetMonitorFunctionsCommand();
                            break;
                        case TCPCommandTypeEnum.UNREGISTERMONITORFUNCTION:
                            command = new CUnregisterMonitorFunctionCommand();
                            break;
                        case TCPCommandTypeEnum.ADDGROUP:
                            command = new CAddGroupCommand();
                            break;
                        case TCPCommandTypeEnum.CLEARGROUP:
                            command = new CClearGroupCommand();
                            break;
                        case TCPCommandTypeEnum.CLEARALLGROUPS:
                            command = new CClearAllGroupsCommand();
                            break;
                        case TCPCommandTypeEnum.READGROUPASYNC:
                            command = new CReadGroupAsyncCommand();
                            break;
                        case TCPCommandTypeEnum.GETGROUPUPDATE:
                            command = new CGetGroupUpdateCommand();
                            break;
                        case TCPCommandTypeEnum.READGROUPCYCLICREGISTER:
                            command = new CReadGroupCyclicRegisterCommand();
                            break;
                        case TCPCommandTypeEnum.ABORTASYNCGROUPACTION:
                            command = new CAbortAsyncGroupActionCommand();
                            break;
                        case TCPCommandTypeEnum.WRITEGROUPASYNC:
                            command = new CWriteGroupAsyncCommand();
                            break;
                        case TCPCommandTypeEnum.GETCOMMUNICATIONPARAMETERNAMES:
                            command = new CGetCommunicationParameterNamesCommand();
                            break;
                        default:
                            // The base class throws NotSupportedException, which the catch below
                            // turns into an error reply while the connection stays open.
                            command = new CTCPCommand();
                            break;
                    }
                    // Must come before execute, because each command reads its arguments and
                    // writes its results through the connection it is given.
                    command.setTCPConnection(this);
                    command.execute();
                }
                catch (Exception e)
                {
                    addLogLine("Exception:" + e.ToString());

                    // nothing useful left to do but write the error to the other side and carry on
                    // drop the request block we're still working on
                    m_sbc.dropCurrentBlock();
                    // Discards ReturnValue 1 and any partial results. The error reply then carries
                    // ReturnValue 0, ErrorMessage and ExceptionType.
                    m_sbc.clearWriteBuffer();
                    m_sbc.writeBYTEToSendBuffer((byte)0, "ReturnValue");

                    string strErrorMessage = e.Message;
                    // With an inner exception, both messages are sent, separated by a newline.
                    if (e.InnerException != null)
                        strErrorMessage += Environment.NewLine + e.InnerException.Message;
                    m_sbc.writeStringToSendBuffer(strErrorMessage, "ErrorMessage");
                    m_sbc.writeStringToSendBuffer(e.GetType().FullName, "ExceptionType");
                }

                // Sends the success or error reply built above.
                m_sbc.writeBuffer();
                // Restamped after the reply so that a long-running command does not count toward
                // the idle limit.
                m_LastCommandTime = DateTime.Now;
            }
            // Reached only when the loop ended because termination was requested.
            if (m_sbc != null)
            {
                m_sbc.closeAll();
            }
        }
        #endregion

        /// <summary>
        /// Adds a new line to the log for debugging
        /// </summary>
        /// <param name="a_strText">Text to log</param>
        internal void addLogLine(string a_strText)
        {
            // Plain messages are logged with priority 0, while the list overloads below use
            // priority 1.
            m_tcpServer.addLogLine(a_strText, 0);
        }

        /// <summary>
        /// Logs a header with the item count, then each item with its index. A null list logs
        /// nothing.
        /// </summary>
        internal void addLogLine(string a_strParameter, IList<string> a_data)
        {
            if (a_data == null) return;
            m_tcpServer.addLogLine(a_strParameter + " Count=" + a_data.Count, 1);
            int i = 0;
            foreach (string strValue in a_data)
            {
                m_tcpServer.addLogLine(i + ":" + strValue, 1);
                i++;
            }
     
        }

        internal void addLogLine(string a_strText, int a_nPriority)
        {
            m_tcpServer.addLogLine(a_strText, a_nPriority);
        }

        /// <summary>
        /// Each byte is logged as the name of the matching RWParameterErrorEnum value. A byte with
        /// no named value prints as its number.
        /// </summary>
        internal void addLogLineErrorArray(string a_strParameter, byte[] a_ErrorEnum)
        {
            if (a_ErrorEnum == null) return;
            m_tcpServer.addLogLine(a_strParameter + " Count=" + a_ErrorEnum.Length, 1);
            int i = 0;
            foreach (byte nError in a_ErrorEnum)
            {
                m_tcpServer.addLogLine(i + ":" + ((RWParameterErrorEnum)nError).ToString(), 1);
                i++;
            }
        }

        /// <summary>
        /// The loop length comes from the low array, and the high array supplies the upper 32 bits
        /// at the same index.
        /// </summary>
        internal void addLogLineTimeStampArray(string a_strParameter, int[] a_nTimeStampLow, int[] a_nTimeStampHigh)
        {
            if (a_nTimeStampLow == null) return;
            if (a_nTimeStampHigh == null) return;
            m_tcpServer.addLogLine(a_strParameter + " Count=" + a_nTimeStampLow.Length, 1);
            for (int i = 0; i < a_nTimeStampLow.Length; i++)
            {
                // Both halves are taken as unsigned. For example, low -1 gives 4294967295, high 1
                // adds 4294967296, and together they log 8589934591 ms.
                long nTimeStamp = (UInt32)a_nTimeStampLow[i] + ((long)(UInt32)a_nTimeStampHigh[i] << 32);
                m_tcpServer.addLogLine(i + ":" + nTimeStamp + " ms", 1);
            }
        }

        /// <summary>
        /// Same pattern as the list overload: a count header, then each text with its index, and
        /// nothing for null.
        /// </summary>
        internal void addLogLineStringArray(string a_strParameter, string[] a_strErrorText)
        {
            if (a_strErrorText == null) return;
            m_tcpServer.addLogLine(a_strParameter + " Count=" + a_strErrorText.Length, 1);
            int i = 0;
            foreach(string strText in a_strErrorText)
            {
                m_tcpServer.addLogLine(i + ":" + strText, 1);
                i++;
            }
        }
    }
    #endregion
}

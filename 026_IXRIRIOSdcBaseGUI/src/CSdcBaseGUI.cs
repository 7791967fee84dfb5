using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SbcSCSClient;
using IXRIRIO.SdcMemoryPen;

namespace IXRIRIO.SdcBaseGUI
{
    /// <summary>
    /// The communication library the host loads by name (its first ISdcBaseGUI type): it hands
    /// out the remote client connection, the memory pen or an SCS2 server (CTCPClientConnection),
    /// keeps the communication parameters and shows the server, connection and addressing dialogs
    /// (WPF, see CSdcDialog). The server is the user's choice in the server dialog, else the
    /// communication parameter "Server" (host:port of an SCS2), else the memory pen. On an SCS2 the
    /// parameter "SCM" names the server's SCM type and "Connection" the default connection.
    /// </summary>
    public class CSdcBaseGUI : ISdcBaseGUI
    {
        private const string MEMORY_PEN = "Memory pen";
        private IRemoteClientConnection m_remoteClientConnection = new CSdcMemoryPen();
        private SortedList<string, string> m_communicationParameters = new SortedList<string, string>();
        private string m_strLanguage;
        private string m_strServer;
        private string m_strConnection;
        private string m_strConnectedServer = MEMORY_PEN;

        public string serverDialogName
        {
            get { return "Server"; }
        }

        public string connectionDialogName
        {
            get { return "Connection"; }
        }

        public string addressingDialogName
        {
            get { return "Address"; }
        }

        public string[] otherDialogNames
        {
            get { return new string[0]; }
        }

        public bool hasConnectionDialog
        {
            get { return true; }
        }

        public bool hasAddressingDialog
        {
            get { return true; }
        }

        public string language
        {
            get { return m_strLanguage; }
            set
            {
                m_strLanguage = value;
                m_remoteClientConnection.language = value;
            }
        }

        public void showServerDialog(bool a_bShowAlways)
        {
            showServerDialog(a_bShowAlways, null);
        }

        /// <summary>
        /// Connects the server when it is not connected yet; the dialog, shown only when asked for,
        /// lets the user choose the memory pen or an SCS2 address, and cancelling it leaves the
        /// server unconnected. An SCS2 that asks for a password gets the one the user enters.
        /// </summary>
        public void showServerDialog(bool a_bShowAlways, string a_strLocalStartReg)
        {
            string strServer = server;
            if (a_bShowAlways)
            {
                strServer = CSdcDialog.show(serverDialogName, serverDialogName, new[] { MEMORY_PEN, getCommunicationParameter("Server") ?? "" }, strServer);
                if (strServer == null)
                    return;
                m_strServer = strServer;
            }
            if (m_remoteClientConnection.isServerConnected && strServer == m_strConnectedServer)
                return;
            if (m_remoteClientConnection.isServerConnected)
                m_remoteClientConnection.disconnectFromServer();
            if (strServer == MEMORY_PEN)
            {
                if (!(m_remoteClientConnection is CSdcMemoryPen))
                {
                    m_remoteClientConnection = new CSdcMemoryPen();
                    m_remoteClientConnection.language = m_strLanguage;
                    m_remoteClientConnection.setCommunicationParameters(m_communicationParameters);
                }
                m_remoteClientConnection.connectToServer(new object[0]);
            }
            else
            {
                string[] hostAndPort = strServer.Split(':');
                CTCPClientConnection client = new CTCPClientConnection();
                client.requestPasswordEvent += (sender, e) => e.password = CSdcDialog.show(serverDialogName, strServer, null, "");
                m_remoteClientConnection = client;
                client.connectToServer(new object[] { hostAndPort[0], 0, int.Parse(hostAndPort[1]) });
                client.language = m_strLanguage ?? "eng";
                applyCommunicationParameters();
            }
            m_strConnectedServer = strServer;
        }

        public void showConnectionDialog()
        {
            IList<string> connections = m_remoteClientConnection.getPossibleConnections();
            string strConnection = CSdcDialog.show(connectionDialogName, connectionDialogName, connections, m_remoteClientConnection.connection);
            if (strConnection != null)
                m_remoteClientConnection.connection = m_strConnection = strConnection;
        }

        public string showAddressingDialog(string a_strCurrentAddress)
        {
            return CSdcDialog.show(addressingDialogName, addressingDialogName, null, a_strCurrentAddress) ?? a_strCurrentAddress;
        }

        public void showOtherDeviceDialog(int a_nIndex)
        {
        }

        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            m_communicationParameters = new SortedList<string, string>(a_communicationParameters);
            // Parameters that name another server than the connected one part from it, so the next
            // connect reaches the one they name.
            if (m_remoteClientConnection.isServerConnected && server != m_strConnectedServer)
                m_remoteClientConnection.disconnectFromServer();
            applyCommunicationParameters();
        }

        private string server
        {
            get { return m_strServer ?? getCommunicationParameter("Server") ?? MEMORY_PEN; }
        }

        /// <summary>An SCS2 takes them once connected, after its SCM type and connection; the memory pen at once.</summary>
        private void applyCommunicationParameters()
        {
            CTCPClientConnection client = m_remoteClientConnection as CTCPClientConnection;
            if (client != null)
            {
                if (!client.isServerConnected)
                    return;
                string strScm = getCommunicationParameter("SCM");
                if (strScm != null && strScm != client.scmTypeName)
                    client.setScmTypeName(strScm);
                string strConnection = m_strConnection ?? getCommunicationParameter("Connection");
                if (strConnection != null && strConnection != client.connection)
                    client.connection = strConnection;
            }
            m_remoteClientConnection.setCommunicationParameters(m_communicationParameters);
        }

        public string getCommunicationParameter(string a_strParameterName)
        {
            string strValue;
            m_communicationParameters.TryGetValue(a_strParameterName, out strValue);
            return strValue;
        }

        public IList<string> getCommunicationParameterNames()
        {
            return new List<string>(m_communicationParameters.Keys);
        }

        public string getParameterErrorEnumText(RWParameterErrorEnum a_error)
        {
            return a_error.ToString();
        }

        public string getParameterErrorText(CReadWriteParameter a_readWriteParameter)
        {
            if (!string.IsNullOrEmpty(a_readWriteParameter.errorText))
                return a_readWriteParameter.errorText;
            return getParameterErrorEnumText(a_readWriteParameter.errorEnum);
        }

        public IRemoteClientConnection remoteClientConnection
        {
            get { return m_remoteClientConnection; }
        }
    }
}

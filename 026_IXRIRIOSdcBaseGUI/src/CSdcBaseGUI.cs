using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SdcMemoryPen;

namespace IXRIRIO.SdcBaseGUI
{
    /// <summary>
    /// The communication library the host loads by name (its first ISdcBaseGUI type): it hands
    /// out the memory pen as the remote client connection, keeps the communication parameters and
    /// shows the server, connection and addressing dialogs (WPF, see CSdcDialog).
    /// </summary>
    public class CSdcBaseGUI : ISdcBaseGUI
    {
        private readonly IRemoteClientConnection m_remoteClientConnection = new CSdcMemoryPen();
        private SortedList<string, string> m_communicationParameters = new SortedList<string, string>();
        private string m_strLanguage;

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
        /// Connects the server when it is not connected yet; the dialog is shown only when asked
        /// for, and cancelling it leaves the server unconnected.
        /// </summary>
        public void showServerDialog(bool a_bShowAlways, string a_strLocalStartReg)
        {
            if (a_bShowAlways)
            {
                TServerProperties properties = m_remoteClientConnection.getServerProperties();
                if (CSdcDialog.show(serverDialogName, properties.strServer + " (" + properties.strComputerName + ")", null, null) == null)
                    return;
            }
            if (!m_remoteClientConnection.isServerConnected)
                m_remoteClientConnection.connectToServer(new object[0]);
        }

        public void showConnectionDialog()
        {
            IList<string> connections = m_remoteClientConnection.getPossibleConnections();
            string strConnection = CSdcDialog.show(connectionDialogName, connectionDialogName, connections, m_remoteClientConnection.connection);
            if (strConnection != null)
                m_remoteClientConnection.connection = strConnection;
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
            m_remoteClientConnection.setCommunicationParameters(a_communicationParameters);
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

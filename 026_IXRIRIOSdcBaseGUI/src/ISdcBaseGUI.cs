/*
 * Declares a contract, with no behaviour of its own, for a GUI layer that names and shows dialogs,
 * carries a language setting, holds communication parameters as string name/value pairs, turns
 * read/write parameter errors into text and exposes a remote client connection. Each implementer
 * supplies every member, and the interface itself sets no order of calls.
 */
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    public interface ISdcBaseGUI
    {
        #region toolbox commands for gui dialogs

        #region properties

        // dialog names
        string serverDialogName { get; }
        string connectionDialogName { get; }
        string addressingDialogName { get; }

        string[] otherDialogNames { get; }

        bool hasConnectionDialog { get; }
        bool hasAddressingDialog { get; }

        // language settings
        string language { get; set; }

        #endregion

        // show a dialog
        void showServerDialog(bool a_bShowAlways);
        void showServerDialog(bool a_bShowAlways, string a_strLocalStartReg);
        void showConnectionDialog();

        // return the address the user selected
        string showAddressingDialog(string a_strCurrentAddress);

        // other
        void showOtherDeviceDialog(int a_nIndex);

        #endregion
        /// <summary>
        /// The parameters arrive as a SortedList, so each name appears once and the entries are
        /// kept ordered by their string keys.
        /// </summary>
        void setCommunicationParameters(SortedList<string, string> a_communicationParameters);
        string getCommunicationParameter(string a_strParameterName);
        IList<string> getCommunicationParameterNames();

        // get rw parameter erros enum descritpion
        string getParameterErrorEnumText(RWParameterErrorEnum a_error);
        // get rw parameter error description
        string getParameterErrorText(CReadWriteParameter a_readWriteParameter);

        IRemoteClientConnection remoteClientConnection { get; }
    }
}

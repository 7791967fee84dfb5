using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.GenericSCM2
{
    /// <summary>
    /// Called between single bus commands of an action; setting cancel stops the action.
    /// </summary>
    public delegate void ProgressDelegate(object a_sender, CProgressEventArgs a_args);

    public class CProgressEventArgs : EventArgs
    {
        public string actionName { get; set; }
        public bool cancel { get; set; }
    }

    /// <summary>
    /// A serial communication module: talks one device protocol on one link and fills the
    /// CReadWriteParameter objects it is given.
    /// </summary>
    public interface ISCM
    {
        string moduleName { get; }
        string connection { set; }
        string language { get; set; }
        ILogging log { get; set; }
        void connectToDevice();
        void disconnectFromDevice();
        bool isDeviceConnected();
        IList<string> getPossibleConnections();
        void setCommunicationParameter(string a_strParameterName, string a_strParameterValue);
        string getCommunicationParameter(string a_strParameterName);
        IList<string> getCommunicationParameterNames();
        bool isCommunicationParameterSetCompatible(SortedList<string, string> a_ParameterSet);
        void readParametersFromDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate);
        void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate);
        void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList);
    }
}

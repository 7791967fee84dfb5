using System;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;

namespace IXRIRIO.SSPMonitor
{
    /// <summary>
    /// The settings of the SSP engine that the monitor shows.
    /// </summary>
    public interface ISSPSettings
    {
        string connection { get; }
        int baud { get; }
    }

    /// <summary>
    /// Receives what the SSP engine sends and receives, for display.
    /// </summary>
    public interface ISSPMonitor
    {
        CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand> database { get; set; }
        void start();
        void stop();
        void onTimeout();
        void onNoiseData(byte[] a_nNoiseData);
        void onSendData(byte[] a_CommandBytes, Int64 a_nSendStart, Int64 a_nSendEnd, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_Command);
        void onReceivedData(byte[] a_ResponseBytes, Int64 a_nReceiveStart, Int64 a_nReceiveEnd);
        void updateSSPSettings(ISSPSettings a_SSPObject);
        void setCommunicationParameter(string a_strName, string a_strValue);
    }
}

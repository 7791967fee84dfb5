/*
 * Reads a parameter name, asks the client connection for its value, and appends that value to the
 * reply as parameterValue after the ReturnValue byte.
 */
namespace IXRIRIO.SbcSCS.TCPCommands
{
    class CGetCommunicationParameterCommand : CTCPCommand
    {
        internal override void execute()
        {
            string strParameterName = m_tcpConnection.sbc.readStringFromInputBuffer("parameterName");
            string strParameterValue = m_tcpConnection.clientConnnection.getCommunicationParameter(strParameterName);
            m_tcpConnection.sbc.writeStringToSendBuffer(strParameterValue, "parameterValue");
        }
    }
}


/*
 * Sends the client connection's current notification method parameters back as one string array.
 */
namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CGetNotificationMethodCommand : CTCPCommand
    {
        internal override void execute()
        {
            string[] parameters = m_tcpConnection.clientConnnection.getNotificationMethod();

            m_tcpConnection.sbc.writeStringArrayToSendBuffer(parameters, "parameters");
        }
    }
}


/*
 * Asks the client connection to send a test notification.
 */
namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CTestNotificationCommand : CTCPCommand
    {
        internal override void execute()
        {
            m_tcpConnection.clientConnnection.testNotification();
        }
    }
}


namespace IXRIRIO.SbcSCS.TCPCommands
{
    /// <summary>
    /// Command to set the SCM type name
    /// </summary>
    internal class CSetScmTypeNameCommand : CTCPCommand
    {
        /// <summary>
        /// Method to set the SCM type name of the client connection
        /// </summary>
        internal override void execute()
        {
            // The SCM type name is passed on unchanged, with no read-only check.
            string scmTypeName = m_tcpConnection.sbc.readStringFromInputBuffer("scmTypeName");
            m_tcpConnection.clientConnnection.setScmTypeName(scmTypeName);
        }
    }
}

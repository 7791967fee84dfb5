
namespace IXRIRIO.SbcSCS.TCPCommands
{
    /// <summary>
    /// Command to set the language
    /// </summary>
    internal class CSetLanguageCommand : CTCPCommand
    {
        /// <summary>
        /// Method to set the language of the client connection
        /// </summary>
        internal override void execute()
        {
            // No read-only check applies here, and the language string is passed on unchanged.
            string language = m_tcpConnection.sbc.readStringFromInputBuffer("Language");
            m_tcpConnection.clientConnnection.language = language;
        }
    }
}

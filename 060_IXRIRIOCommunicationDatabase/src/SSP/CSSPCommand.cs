namespace IXRIRIO.CommunicationDatabase.SSP
{
    /// <summary>
    /// The bytes of one SSP request.
    /// </summary>
    public class CSSPCommand : ICELCommand
    {
        public enum ECommand : byte
        {
            GET_VAR,
        }

        /// <summary>True for a command that the engine answers itself, without the device.</summary>
        public bool isVirtualCommand { get; set; }
        public byte[] command { get; set; }

        public int size
        {
            get { return command == null ? 0 : command.Length; }
        }
    }

    public class CSSPReadCommand : CSSPCommand
    {
    }

    public class CSSPWriteCommand : CSSPCommand
    {
    }
}

namespace IXRIRIO.HartCommunicationDatabase
{
    /// <summary>
    /// A HART command as the database names it: the command number sent to the field device.
    /// </summary>
    public class CHartReadCommand
    {
        public byte command { get; set; }
    }

    public class CHartWriteCommand
    {
        public byte command { get; set; }
    }
}

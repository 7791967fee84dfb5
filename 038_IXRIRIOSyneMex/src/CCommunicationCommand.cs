namespace IXRIRIO.SyneMex
{
    /// <summary>One command of a command list: R(ead), W(rite) or X, the device command, its text and data.</summary>
    internal class CCommunicationCommand
    {
        public char type;
        public string command;
        public string text;
        public string data;
    }
}

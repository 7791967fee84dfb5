namespace IXRIRIO.SCS2
{
    /// <summary>
    /// One line of the log view; properties, since the view binds to them.
    /// </summary>
    public class CLogEntry
    {
        public long timestamp { get; set; }
        public int priority { get; set; }
        public string source { get; set; }
        public string message { get; set; }
    }
}

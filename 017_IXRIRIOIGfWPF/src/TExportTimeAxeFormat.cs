namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Export options for time axis values.
    /// </summary>
    public enum TExportTimeAxeFormat
    { 
      /// <summary>
      /// FORMATTED is the default value, so time values are exported as formatted text unless
      /// SECONDS is chosen.
      /// </summary>
      FORMATTED,
      SECONDS
    }
}

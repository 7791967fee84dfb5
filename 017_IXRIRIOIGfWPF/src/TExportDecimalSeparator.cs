namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Value decimal separator for the different export fileformats. 
    /// </summary>
    public enum TExportDecimalSeparator { 
      /// <summary>
      /// POINT is the default value, so an unset separator means a point is used.
      /// </summary>
      POINT,
      COMMA
    }
}

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Xvalue export options for the different export fileformats. 
    /// </summary>
    public enum TExportXColumns{
      /// <summary>
      /// ONE_X_COLUMN is the default value, so all series share one x column unless EACH_X_COLUMN
      /// is chosen.
      /// </summary>
      ONE_X_COLUMN,
      EACH_X_COLUMN
    }
}

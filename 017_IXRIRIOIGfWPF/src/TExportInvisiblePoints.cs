namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Available export options for invisible points.
    /// </summary>
    public enum TExportInvisiblePoints
    { 
      /// <summary>
      /// NO_EXPORT is the default value, so invisible points are skipped unless another option is
      /// chosen.
      /// </summary>
      NO_EXPORT,
      EMPTY_Y_VALUE,
      DASHES_Y_VALUE,
    }
}

namespace IXRIRIO.Trovis5007_TV4.Enumerations
{
    /// <summary>
    /// Names which quantity the user changed.
    /// </summary>
    public enum EPermissibleParameter
    {
        /// <summary>
        /// Container height has permissible changes.
        /// </summary>
        HEIGHT_CHANGED = 0,

        /// <summary>
        /// Container volume has permissible changes.
        /// </summary>
        VOLUME_CHANGED = 1,

        /// <summary>
        /// Filling level should be changed.
        /// </summary>
        FILLING_LEVEL_CHANGED = 2
    }
}

namespace IXRIRIO.Trovis5007_TV4.Enumerations
{
    /// <summary>
    /// Selects how the nominal capacity is chosen when the minimum fill limit is negative.
    /// </summary>
    public enum ENominalCapacity
    {
        /// <summary>
        /// MAX: The amount range represents the nominal capacity. If a negative value is specified for the minimum limit of the [fill level limits → p. 28], then 1.5x the usable nominal capacity (at air) is used.
        /// </summary>
        MAX = 0,

        /// <summary>
        /// If a negative value is specified for the minimum limit of the [fill level limits → p. 28], then a fixed value of 1 kg/cm2 (-8.77 ft H2O, -28.3inHg) is used for the nominal capacity.
        /// </summary>
        SAFE = 1
    }
}

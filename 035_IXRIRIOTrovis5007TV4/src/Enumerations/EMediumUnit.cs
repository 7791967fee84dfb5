namespace IXRIRIO.Trovis5007_TV4.Enumerations
{
    /// <summary>
    /// The numbers are cast values; keep them stable when adding members.
    /// </summary>
    public enum EMediumUnit
    {
        /// <summary>
        /// P = P1 - P2
        /// The differential pressure is specified in %.
        /// </summary>
        PERCENT = 0,

        /// <summary>
        /// The differential pressure is specified in kg/cm2.
        /// </summary>
        KILOGRAM = 1,

        /// <summary>
        /// The differential pressure is specified in m3.
        /// </summary>
        CUBIC_METER = 2,

        /// <summary>
        /// The differential pressure is specified in ltr.
        /// </summary>
        LITER = 3,

        /// <summary>
        /// The differential pressure is specified in ft3.
        /// </summary>
        CUBIC_FEET = 4,

        /// <summary>
        /// The differential pressure is specified in lb/in2.
        /// </summary>
        POUND = 5
    }
}

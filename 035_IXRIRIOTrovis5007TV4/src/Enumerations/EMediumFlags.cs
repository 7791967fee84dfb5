using System;

namespace IXRIRIO.Trovis5007_TV4.Enumerations
{
    /// <summary>
    /// Values are powers of two so that several changes can be combined.
    /// </summary>
    [Flags]
    public enum EMediumFlags
    {
        /// <summary>
        /// No flags set.
        /// </summary>
        NONE = 0,

        /// <summary>
        /// Mixed density flag has changed.
        /// </summary>
        MIXED_DENSITY_CHANGED = 1,

        /// <summary>
        /// Reference end value has changed.
        /// </summary>
        REFERENCE_END_VALUE_CHANGED = 2,

        /// <summary>
        /// Gas column correction has changed.
        /// </summary>
        GAS_COLUMN_CORRECTION_CHANGED = 4,

        /// <summary>
        /// Nominal capacity has changed.
        /// </summary>
        NOMINAL_CAPACITY_TYPE_CHANGED = 8,

        /// <summary>
        /// Medium read unchecked (500x module: stored values may lie outside the valid ranges).
        /// </summary>
        NO_CHECK = 16
    }
}

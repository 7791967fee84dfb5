using Trovis5007Enumerations = IXRIRIO.Trovis5007_TV4.Enumerations;

namespace IXRIRIO.Trovis5007_TV4
{
    public class CTrovis5007Constants
    {
        #region constants
        #region convert
        public static readonly int MEDIA_COUNT = 8;
        #endregion

        #region calculation
        internal const int FIRST_ITEM_POSITION = 0;

        /// <summary>
        /// Stop tolerance for approximateValue. A target closer to 0 than this returns 0 at once.
        /// </summary>
        internal static readonly double PRECISION = 0.0000001;

        /// <summary>
        /// Gravity in m/s^2
        /// </summary>
        internal const double GRAVITY = 9.80665;

        internal const int MIN_RELATIVE_HEIGHT = 0;

        #region SCALING_FACTORS
        // NOTE: Values are multiplied by corresponding factors because GUI sends it this way!
        internal static readonly double SCALING_FACTOR_THOUSANDTH = 0.001;
        internal static readonly double SCALING_FACTOR_HUNDREDTH_THOUSANDTH = 0.00001;
        /// <summary>
        /// Example: a GUI value of 10000 becomes 1.0.
        /// </summary>
        internal static readonly double SCALING_FACTOR_DENSITY = 0.0001; // density values are sent in 0.0001 format from GUI
        internal static readonly double SCALING_FACTOR_HUNDREDTH = 0.01;
        #endregion
        #endregion
        #endregion
    }
}

namespace IXRIRIO.Trovis5007_TV4.Enumerations
{
    /// <summary>
    /// Names the inputs given, from which the other dimensions are derived.
    /// </summary>
    public enum EKnownParameters
    {
        /// <summary>
        /// Height and volume are know parameters.
        /// </summary>
        HEIGHT_VOLUME = 0,

        /// <summary>
        /// Diameter and volume are know parameters.
        /// </summary>
        DIAMETER_VOLUME = 1,

        /// <summary>
        /// Diameter and height are know parameters.
        /// </summary>
        DIAMETER_HEIGHT = 2,

        /// <summary>
        /// The diameter is a variable parameters.
        /// Height is know parameter.
        /// </summary>
        HEIGHT = 3,

        /// <summary>
        /// The diameter is a variable parameters.
        /// Volume is know parameter.
        /// </summary>
        VOLUME = 4,

        /// <summary>
        /// Diameter is a variable parameter.
        /// Height calculation is based on grid points.
        /// Volume calculation is based on grid points.
        /// </summary>
        HEIGHT_VOLUME_GRID_POINTS = 5
    }
}

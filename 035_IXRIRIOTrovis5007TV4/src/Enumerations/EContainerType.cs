namespace IXRIRIO.Trovis5007_TV4.Enumerations
{
    /// <summary>
    /// The numeric values are part of stored and compared data.
    /// </summary>
    public enum EContainerType
    {
        /// <summary>
        /// Vertical cylindrical container.
        /// </summary>
        VERTICAL_CYLINDER = 0,

        /// <summary>
        /// Horizontal cylindrical container.
        /// </summary>
        HORIZONTAL_CYLINDER = 1,

        /// <summary>
        /// Angular container.
        /// </summary>
        ANGULAR = 2,

        /// <summary>
        /// Ball container.
        /// </summary>
        BALL = 3,

        /// <summary>
        /// Container, which is based on the characteristic curve.
        /// </summary>
        CHARACTERISTIC = 4
    }
}

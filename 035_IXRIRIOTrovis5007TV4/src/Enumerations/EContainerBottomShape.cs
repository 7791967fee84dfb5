namespace IXRIRIO.Trovis5007_TV4.Enumerations
{
    /// <summary>
    /// Values are cast to and from integers elsewhere, so keep the numbers stable.
    /// </summary>
    public enum EContainerBottomShape
    {
        /// <summary>
        /// Flat bottom shape
        /// </summary>
        FLAT = 0,

        /// <summary>
        /// Dished end bottom shape
        /// </summary>
        DISHED_END = 1,

        /// <summary>
        /// Basket arch bottom shape
        /// </summary>
        BASKET_ARCH = 2,

        /// <summary>
        /// Bottom shape, where radius and flanging radius are set.
        /// </summary>
        VIA_RADIUS_FLANGING_RADIUS = 3,

        /// <summary>
        /// The radius is set as a given parameter.
        /// </summary>
        VIA_RADIUS = 4
    }
}

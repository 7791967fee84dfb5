namespace IXRIRIO.Trovis5007_TV4.Containers {
    /// <summary>
    /// Interface for containers
    /// </summary>
    public interface IContainer
    {
        /// <summary>
        /// Gets the angle of the container.
        /// </summary>
        int angle { get; }

        /// <summary>
        /// Get position of a container part by given index.
        /// </summary>
        /// <param name="a_containerPart">the container part for which the index should be determined</param>
        /// <returns>bottom: 0, center: 1, top: 2</returns>
        int getContainerPosition(CContainerPart a_containerPart);
    }
}

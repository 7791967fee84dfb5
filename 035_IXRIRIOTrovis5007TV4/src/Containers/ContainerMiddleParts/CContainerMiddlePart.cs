using System;

namespace IXRIRIO.Trovis5007_TV4.Containers.ContainerMiddleParts
{
    /// <summary>
    /// Container middle part
    /// </summary>
    public abstract class CContainerMiddlePart : CContainerPart
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="a_container">Container</param>
        /// <exception cref="System.ArgumentNullException">Container is null!</exception>
        public CContainerMiddlePart(IContainer a_container) : base(a_container)
        {     
        }
    }
}

using System.ComponentModel;
using System.Xml.Serialization;

namespace IXRIRIO.Trovis5007_TV4.Containers
{
    /**
     * Base part of a container.
     * Note: Because immediately after the creation of a part (a new part or a part
     *       created while loading from a IXRIRIO file) not all its properties are
     *       known and also because parts need to be deleted (and created), parts
     *       can be in an invalid state.
     */
    public abstract class CContainerPart
    {
        #region Private Fields (1) 

        private IContainer m_container;

        #endregion Private Fields 
        #region Constructors (1) 

        /**
         * Initializes part.
         * 
         * @param   a_container Container.
         */
        protected CContainerPart(IContainer a_container)
        {
            // The owning container is fixed at construction. There is no setter.
            m_container = a_container;
        }

        #endregion Constructors 
        #region Public Methods (2) 

        /**
         * Gets the level of the bottom of the container part for a given volume before the part. (The volume before the first part and the level at the bottom of the container are set to zero. It increases with each part.)
         * 
         * @param   a_fVolume   Volume [m³].
         * @return  Level [m].
         */
        public abstract double getLevelForVolume(double a_fVolume);

        /**
         * Calculates the volume of the container part for a given level at the bottom of the part. ("Volume at the bottom of this part" means "Volume before this part" and the level at the bottom of the container is counted as height 0.)
         * 
         * @param   a_fLevel    Level [m].
         * @return  Volume [m³].
         */
        public abstract double getVolumeForLevel(double a_fLevel);

        #endregion Public Methods 
        /// <summary>
        /// Gets the container.
        /// </summary>
        [Browsable(false)]
        public IContainer container
        {
            get { return m_container; }
        }

        /**
         * Gets/sets the height [m] of the container part.
         */
        public virtual double height { get; set; }

        /**
         * Gets/sets the diameter [m].
         */
        public virtual double diameter { get; set; }

        /**
         * Gets/sets the volume [cubic meter].
         */
        public virtual double volume { get; set; }

        /**
         * Gets/sets the weight [kg] of the container part (CContainer.weight sums them).
         */
        public virtual double weight { get; set; }
    }
}

using IXRIRIO.Trovis5007_TV4.Characteristics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.Trovis5007_TV4.Containers.ContainerMiddleParts
{
    /// <summary>
    /// Characteristic container part consisting of truncated cones
    /// </summary>
    public class CCharacteristicContainerPart : CContainerMiddlePart
    {
        #region fields
        private List<CTruncatedConeContainerPart> m_truncatedConeParts = new List<CTruncatedConeContainerPart>();
        #endregion

        #region members
        /// <summary>
        /// Diameter
        /// </summary>
        public override double diameter
        {
            get
            {
                // Max throws on an empty cone list, i.e. before init has run.
                return m_truncatedConeParts.Select(item => Math.Max(item.diameter, item.secondDiameter)).Max();
            }
        }

        /// <summary>
        /// Height
        /// </summary>        
        public override double height
        {
            get
            {
                return m_truncatedConeParts.Sum(item => item.height);
            }
        }

        /// <summary>
        /// Volume
        /// </summary>
        public override double volume
        {
            get
            {
                return m_truncatedConeParts.Sum(item => item.volume);
            }
        }
        #endregion

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_container">Container</param>
        /// <exception cref="System.ArgumentNullException">Container is null!</exception>
        public CCharacteristicContainerPart(IContainer a_container) : base(a_container)
        {            
        }

        #endregion

        #region methods
        
        /// <summary>
        /// Get the level for volume
        /// </summary>
        /// <param name="a_fVolume">Volume</param>
        /// <returns>Level</returns>
        public override double getLevelForVolume(double a_fVolume)
        {
            // determine level of each container part for volume
            double fFilledVolume = 0;
            foreach (CTruncatedConeContainerPart truncatedConeContainerPart in m_truncatedConeParts)
            {
                if (a_fVolume <= 0)
                {
                    break;
                }
                // Cones are stacked bottom to top; each gets the volume still unplaced and returns
                // its full height once it is full.
                fFilledVolume += truncatedConeContainerPart.getLevelForVolume(a_fVolume);
                a_fVolume -= truncatedConeContainerPart.volume;
            }
            return fFilledVolume;
        }

        /// <summary>
        /// Get the volume for a level
        /// </summary>
        /// <param name="a_fLevel">Level</param>
        /// <returns>Volume</returns>        
        public override double getVolumeForLevel(double a_fLevel)
        {
            // determine volume of each container part for level
            double fFilledVolume = 0;
            foreach (CTruncatedConeContainerPart truncatedConeContainerPart in m_truncatedConeParts)
            {
                if (a_fLevel <= 0)
                {
                    break;
                }
                // Level passed on is reduced by each cone's height, so the next cone measures from
                // its own base.
                fFilledVolume += truncatedConeContainerPart.getVolumeForLevel(a_fLevel);
                a_fLevel -= truncatedConeContainerPart.height;
            }
            return fFilledVolume;
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="a_gridPoints">Old grid points for initialization</param>        
        internal void init(List<CGridPoint> a_gridPoints)
        {
            // clear truncated cones
            m_truncatedConeParts.Clear();

            // add first truncated cone (from point of view: horizontal)
            m_truncatedConeParts.Add(
                new CTruncatedConeContainerPart(
                    container, this.diameter = 0, this.height = a_gridPoints[1].level, this.volume = a_gridPoints[1].volume));

            // add all other truncated cones (from point of view: horizontal)
            for (int index = 2; index < a_gridPoints.Count; index++)
            {
                // Each cone starts at the top diameter of the one below and covers the height and
                // volume difference between neighbouring grid points, e.g. levels 1 and 3 with
                // volumes 2 and 7 give a cone 2 high holding 5.
                m_truncatedConeParts.Add(
                    new CTruncatedConeContainerPart(
                        container, this.diameter = m_truncatedConeParts.Last().secondDiameter, this.height = a_gridPoints[index].level - a_gridPoints[index - 1].level,
                        this.volume = a_gridPoints[index].volume - a_gridPoints[index - 1].volume));
            }
        }
        #endregion
    }
}

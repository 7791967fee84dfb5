using IXRIRIO.Trovis5007_TV4.Enumerations;
using System;

namespace IXRIRIO.Trovis5007_TV4.Containers.ContainerMiddleParts
{
    /// <summary>
    /// Cylindric container part. This can be a cylinder or a cube and can be horizontal or vertical able to work
    /// </summary>    
    public class CCylindricContainerPart : CContainerMiddlePart
    {
        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_container">Container</param>
        /// <exception cref="System.ArgumentNullException">Container is null!</exception>        
        public CCylindricContainerPart(IContainer a_container) : base(a_container)
        {
        }
        #endregion

        #region methdos

        /// <summary>
        /// Determine the level for volume
        /// </summary>
        /// <param name="a_fVolume">Volume</param>
        /// <returns>Level</returns>
        /// <remarks>procedure is based on YMB7210</remarks>
        /// <exception cref="System.NotImplementedException">Non-horizontal and non-vertical cylindric calculations are currently not supported!</exception>
        public override double getLevelForVolume(double a_fVolume)
        {
            // Volume above the part's capacity is capped so the part reports at most its full
            // level.
            if (a_fVolume >= volume)
            {
                a_fVolume = volume;
            }
            switch ((EContainerAngle)container.angle)
            {
                case EContainerAngle.HORIZONTAL:
                    // determine volume in iteration steps
                    return CMediaFactory.approximateValue(a_fVolume, diameter, fLevel => getVolumeForLevel(fLevel));
                case EContainerAngle.VERTICAL:
                    // determine level directly for vertical cylindric part
                    return getHeightForVolume(a_fVolume);
                default:
                    throw new NotImplementedException("Non-horizontal and non-vertical cylindric calculations are currently not supported!");
            }
        }

        /// <summary> 
        /// Determine the volume for level
        /// </summary>
        /// <param name="a_fLevel">Level</param>
        /// <returns>Volume</returns>
        /// <remarks>procedure is based on YMB7210</remarks>
        /// <exception cref="System.NotImplementedException">Non-horizontal and non-vertical cylindric calculations are currently not supported!</exception>
        public override double getVolumeForLevel(double a_fLevel)
        {
            switch ((EContainerAngle)container.angle)
            {
                case EContainerAngle.HORIZONTAL:
                    // horizontal container
                    // check the given level: not to high
                    if (a_fLevel > diameter)
                    {
                        a_fLevel = diameter;
                    }
                    // fX is the level relative to the radius: 0 empty, 1 half full, 2 full;
                    // clamping keeps the square root argument non-negative.
                    double fX = 2 * a_fLevel / diameter;
                    // Circular segment area times length: at fX = 1 this gives height*d²/4*PI/2,
                    // half of the full cylinder volume.
                    return (height * diameter * diameter / 4) * (Math.Acos(1 - fX) - (1 - fX) * Math.Sqrt(fX * (2 - fX)));
                case EContainerAngle.VERTICAL:
                    // vertical container
                    // check the given height: not to high
                    if (a_fLevel > height)
                    {
                        a_fLevel = height;
                    }
                    return getVolumeForHeight(a_fLevel);
                default:
                    throw new NotImplementedException("Non-horizontal and non-vertical cylindric calculations are currently not supported!");
            }
        }

        /// <summary>
        /// Alternativ method for determining the level for a given value
        /// </summary>
        /// <param name="a_fVolume">Volume</param>
        /// <returns>Height</returns>
        public double getHeightForVolume(double a_fVolume)
        {
            // Inverse of the cylinder volume; for a diameter of 2 and volume PI this gives a
            // height of 1.
            return 4 * a_fVolume / (Math.PI * diameter * diameter);
        }

        /// <summary>
        /// Alternativ method for determining the volume for a given level
        /// </summary>
        /// <param name="a_fHeight">Height</param>
        /// <returns>Volume</returns>
        public double getVolumeForHeight(double a_fHeight)
        {
            return (Math.PI * diameter * diameter * a_fHeight) / 4;
        }
        #endregion
    }
}

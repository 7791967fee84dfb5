using System;

namespace IXRIRIO.Trovis5007_TV4.Containers.ContainerMiddleParts
{
    /// <summary>
    /// Container part with the geometric form of a circular truncated cone
    /// </summary>
    public class CTruncatedConeContainerPart : CContainerMiddlePart
    {
        #region members

        /// <summary>
        /// Second diameter of the truncated cone
        /// </summary>
        public double secondDiameter { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="a_container">Container</param>
        /// <param name="a_fDiameter">Diameter</param>
        /// <param name="a_fHeight">Height</param>
        /// <param name="a_fVolume">Volume</param>
        /// <exception cref="System.ArgumentNullException">Container is null!</exception>
        public CTruncatedConeContainerPart(IContainer a_container, double a_fDiameter, double a_fHeight, double a_fVolume) : base(a_container)
        {
            diameter = a_fDiameter;
            height = a_fHeight;
            volume = a_fVolume;

            // Solves the frustum volume V = PI*h/3*(R²+Rr+r²) for the top radius r from the bottom
            // diameter, height and volume; a zero height divides by zero.
            double dCalculatedDiameter = Math.Sqrt((a_fDiameter * a_fDiameter / 16) - (a_fDiameter * a_fDiameter / 4) + 3 * this.volume / (this.height * Math.PI));
            // With a bottom diameter of 0, h = 3 and V = PI this gives a top diameter of 2, i.e. a
            // cone with radius 1.
            secondDiameter = (dCalculatedDiameter - (a_fDiameter / 4)) * 2;
        }

        #endregion

        #region methods

        /// <summary>
        /// Determine the level for volume
        /// </summary>
        /// <param name="a_fVolume">Volume</param>
        /// <returns>Level</returns>
        /// <exception cref="System.NotSupportedException">Truncated cone container parts are only supported for vertical containers!</exception>
        public override double getLevelForVolume(double a_fVolume)
        {
            if (container.angle != 90)
            {
                throw new NotSupportedException("Truncated cone container parts are only supported for vertical containers!");
            }
            // determine level                    
            if (a_fVolume >= volume)
            {
                // the container is completely filled for this volume
                return height;
            }
            // Equal diameters need no search because volume grows linearly with level.
            if (diameter == secondDiameter)
            {
                // cylinder
                // howto determine the volume for a cylinder:
                // v = pi*r²*level
                // <=> level = v/(pi*r²)
                return a_fVolume / (Math.PI * (diameter * diameter / 4));
            }
            // truncated cone
            return CMediaFactory.approximateValue(a_fVolume, height, fLevel => getVolumeForLevel(fLevel));
        }

        /// <summary>
        /// Determine the volume for level
        /// </summary>
        /// <param name="a_fLevel">Level</param>
        /// <returns>Volume</returns>
        /// <exception cref="System.NotSupportedException">Truncated cone container parts are only supported for vertical containers!</exception>
        public override double getVolumeForLevel(double a_fLevel)
        {
            if (container.angle != 90)
            {
                throw new NotSupportedException("Truncated cone container parts are only supported for vertical containers!");
            }
            // determine volume            
            if (a_fLevel >= height)
            {
                return volume;
            }            
            if (diameter > secondDiameter)
            {
                // truncated cone: Diameter narrow to the top   

                // determine the inclination of one slope of the truncated cone
                double dAlpha = Math.Atan(((diameter / 2) - (secondDiameter / 2)) / height);

                // determine the diameter for the current height
                double dCalculatedDiameter = (diameter / 2) - Math.Tan(dAlpha) * a_fLevel;

                // determine the volume for level
                double dReturnValue = a_fLevel * Math.PI / 3;
                // Frustum formula with bottom radius diameter/2 and radius dCalculatedDiameter at
                // the level; despite its name dCalculatedDiameter holds a radius.
                dReturnValue *= (diameter * diameter / 4 + diameter / 2 * dCalculatedDiameter + dCalculatedDiameter * dCalculatedDiameter);
                return dReturnValue;
            }
            else if (diameter < secondDiameter)
            {
                // truncated cone: Diameter widen to the top    

                // determine the inclination of one slope of the truncated cone
                double dAlpha = Math.Atan(((secondDiameter / 2) - (diameter / 2)) / height);

                // determine the diameter for the current height
                double dCalculatedDiameter = a_fLevel * Math.Tan(dAlpha) + (diameter / 2);

                // determine the volume for level
                double dReturnValue = a_fLevel * Math.PI / 3;
                // Same formula for a cone widening upward; both branches only differ in the sign
                // of the slope.
                dReturnValue *= (diameter * diameter / 4 + diameter / 2 * dCalculatedDiameter + dCalculatedDiameter * dCalculatedDiameter);
                return dReturnValue;
            }
            // cylinder
            return Math.PI * diameter * diameter / 4 * a_fLevel;
        }
        #endregion
    }
}

/*
 * Dished end whose radius equals the diameter and whose flanging radius is 0.1 × diameter rounded
 * to 10 decimals, so a product such as 0.1 × 3 comes out as 0.3 instead of carrying a binary
 * residue. Example: diameter 2 gives radius 2, flanging radius 0.2 and, through
 * getHeightFromRadii, a height of about 0.388. Both setters throw; the fixed ratios never trigger
 * the base class clamping.
 */
using System;
using IXRIRIO.Trovis5007_TV4.Enumerations;

namespace IXRIRIO.Trovis5007_TV4.Containers.ContainerEnds {
    /// <summary>
    /// Class for dished end container ends.
    /// </summary>
    public class CDishedEndBottom : CContainerEnd {
        /// <summary>
        /// Constructor for class CDishedEndBottom {CDishedEndBottom}
        /// </summary>
        public CDishedEndBottom(IContainer a_container)
            : base(a_container) {}

        /// <see cref="CContainerEnd.flangingRadius" />
        public override double flangingRadius {
            get {
                return Math.Round(0.1 * diameter, 10);
            }

            protected set {
                throw new NotSupportedException("Dished end container ends do not support setting the flanging radius directly! The flanging radius is generated via the diameter.");
            }
        }

        /// <see cref="CContainerEnd.radius" />
        public override double radius {
            get {
                return diameter;
            }

            protected set {
                throw new NotSupportedException("Dished end container ends do not support setting the radius directly! The radius is generated via the diameter.");
            }
        }

        /// <see cref="CContainerEnd.shape" />
        public override EContainerBottomShape shape {
            get {
                return EContainerBottomShape.DISHED_END;
            }
        }
    }
}

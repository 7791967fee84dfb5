/*
 * End with both radii taken from the constructor and stored in the base properties. The radius
 * reads as at least half the diameter, while the flanging radius reads as stored; unlike the
 * fixed-ratio ends its setter works, so during init getHeightFromRadii lowers a flanging radius
 * above half the diameter, e.g. 1.5 with diameter 2 becomes 1.0.
 */
using System;
using IXRIRIO.Trovis5007_TV4.Enumerations;

namespace IXRIRIO.Trovis5007_TV4.Containers.ContainerEnds {
    /// <summary>
    /// Class for container ends with given radius and flanging radius.
    /// </summary>
    public class CRadiusFlangingRadiusContainerEnd : CContainerEnd {
        /// <summary>
        /// Constructor for class CRadiusFlangingRadiusContainerEnd {CRadiusFlangingRadiusContainerEnd}
        /// </summary>
        public CRadiusFlangingRadiusContainerEnd(IContainer a_container, double a_fRadius, double a_fFlangingRadius)
            : base(a_container) {
            radius = a_fRadius;
            flangingRadius = a_fFlangingRadius;
        }

        /// <see cref="CContainerEnd.flangingRadius" />
        public override double flangingRadius {
            get {
                return base.flangingRadius;
            }

            protected set {
                base.flangingRadius = value;
            }
        }

        /// <see cref="CContainerEnd.radius" />
        public override double radius {
            get {
                return Math.Max(base.radius, diameter / 2);
            }

            protected set {
                base.radius = value;
            }
        }

        /// <see cref="CContainerEnd.shape" />
        public override EContainerBottomShape shape {
            get {
                return EContainerBottomShape.VIA_RADIUS_FLANGING_RADIUS;
            }
        }
    }
}

/*
 * End shaped as a pure spherical cap: the radius comes from the constructor and the flanging
 * radius is fixed at 0. The radius getter returns at least half the diameter, e.g. a stored 0.8
 * with diameter 2 reads as 1.0, so getHeightFromRadii never needs to clamp it. Vertical filling
 * uses the closed cap formula πh²(3R − h)/3, where R 1 and h 1 give 2π/3; horizontal filling runs
 * the base class integration with no ring zone.
 */
using System;
using IXRIRIO.Trovis5007_TV4.Enumerations;

namespace IXRIRIO.Trovis5007_TV4.Containers.ContainerEnds {
    /// <summary>
    /// Class for container ends with given radius.
    /// </summary>
    public class CRadiusContainerEnd : CContainerEnd {
        /// <summary>
        /// Constructor for class CRadiusContainerEnd {CRadiusContainerEnd}
        /// </summary>
        public CRadiusContainerEnd(IContainer a_container, double a_fRadius) 
            : base(a_container) {
            radius = a_fRadius;
        }

        /// <see cref="CContainerEnd.flangingRadius" />
        public override double flangingRadius {
            get {
                return 0;
            }

            protected set {
                throw new NotSupportedException("Radius container ends do not support setting the flanging radius directly! The flanging radius is always 0.");
            }
        }

        // Volume of a spherical cap
        internal override double getVolumeForVerticalFillingLevel(double a_fHeight) {
            return (Math.Pow(a_fHeight, 2) * Math.PI / 3) * (3 * radius - a_fHeight);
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
                return EContainerBottomShape.VIA_RADIUS;
            }
        }
    }
}

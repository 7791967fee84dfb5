/*
 * Basket arch end whose radii follow from the diameter alone: radius 0.8 × diameter and flanging
 * radius 0.154 × diameter, so diameter 2 gives 1.6 and 0.308. Both setters throw, which never
 * matters here because these ratios keep the radius above and the flanging radius below half the
 * diameter, so getHeightFromRadii never assigns them; all volume geometry comes from
 * CContainerEnd.
 */
using System;
using IXRIRIO.Trovis5007_TV4.Enumerations;

namespace IXRIRIO.Trovis5007_TV4.Containers.ContainerEnds {
    /// <summary>
    /// Class for basket arch container ends.
    /// </summary>
    public class CBasketArchContainerEnd : CContainerEnd {
        /// <summary>
        /// Constructor for class CBasketArchContainerEnd {CBasketArchContainerEnd}
        /// </summary>
        public CBasketArchContainerEnd(IContainer a_container)
            : base(a_container) {}

        /// <see cref="CContainerEnd.flangingRadius" />
        public override double flangingRadius {
            get {
                return 0.154 * diameter;
            }

            protected set {
                throw new NotSupportedException("Basket arch container ends do not support setting the flanging radius directly! The flanging radius is generated via the diameter.");
            }
        }

        /// <see cref="CContainerEnd.radius" />
        public override double radius {
            get {
                return 0.8 * diameter;
            }

            protected set {
                throw new NotSupportedException("Basket arch container ends do not support setting the radius directly! The radius is generated via the diameter.");
            }
        }

        /// <see cref="CContainerEnd.shape" />
        public override EContainerBottomShape shape {
            get {
                return EContainerBottomShape.BASKET_ARCH;
            }
        }
    }
}

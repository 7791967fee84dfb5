/*
 * Computes volume against filling level for a domed container end built from a sphere of radius
 * radius and a ring of flangingRadius joining it to the diameter. init sets diameter, then height
 * from the radii, then volume as the vertically filled whole, so subclasses that derive their
 * radii from diameter are ready before height is needed. getVolumeForLevel dispatches on the
 * owning container's angle: vertical ends combine closed-form cap and ring volumes, mirrored for a
 * top end, while horizontal ends integrate circle-segment slices by the trapezoid rule.
 * getLevelForVolume inverts this numerically through CMediaFactory.approximateValue.
 */
using System;
using IXRIRIO.Trovis5007_TV4.Enumerations;

namespace IXRIRIO.Trovis5007_TV4.Containers.ContainerEnds {
    /// <summary>
    /// Class for container ends.
    /// Units must all be the same!
    /// </summary>
    public abstract class CContainerEnd : CContainerPart {
        /// <summary>
        /// Constructor for class CContainerEnd {CContainerEnd}
        /// </summary>
        protected CContainerEnd(IContainer a_container)
            : base(a_container) {}

        /// <summary>
        /// Gets the bottom shape of the container. {EContainerBottomShape}
        /// </summary>
        public abstract EContainerBottomShape shape {
            get;
        }

        /// <summary>
        /// Gets/protected sets the flanging radius. {double}
        /// </summary>
        public virtual double flangingRadius {
            get;
            protected set;
        }

        /// <summary>
        /// Gets/protected sets the radius. {double}
        /// </summary>
        public virtual double radius {
            get;
            protected set;
        }

        /// <see cref="CContainerPart.getLevelForVolume(double)" />
        public override double getLevelForVolume(double a_fVolume) {
            // Volumes above the end's own volume are clamped to it; smaller and negative values
            // pass through unchanged.
            a_fVolume = a_fVolume >= volume ? volume : a_fVolume;

            switch ((EContainerAngle)container.angle) {
            case EContainerAngle.HORIZONTAL:
                // Passes getVolumeForLevel as the function to invert, with the diameter as the
                // level span for a horizontal end and the height for a vertical one.
                return CMediaFactory.approximateValue(a_fVolume, diameter, delegate(double a_fLevel) { return getVolumeForLevel(a_fLevel); });
            case EContainerAngle.VERTICAL:
                return CMediaFactory.approximateValue(a_fVolume, height, delegate(double a_fLevel) { return getVolumeForLevel(a_fLevel); });
            default:
                throw new NotSupportedException("Given angle can not be evaluated for container ends!");
            }
        }

        /// <see cref="CContainerPart.getVolumeForLevel(double)" />
        public override double getVolumeForLevel(double a_level) {
            switch ((EContainerAngle)container.angle) {
            case EContainerAngle.HORIZONTAL:
                // Lying horizontally, the end is filled across its diameter, so levels beyond it
                // are clamped.
                a_level = a_level > diameter ? diameter : a_level;
                return getVolumeForHorizontalFillingLevel(a_level);
            case EContainerAngle.VERTICAL:
                // An end of zero or negative height, for example one whose init has not run, holds
                // no volume.
                if (height <= 0) {
                    return 0;
                }

                a_level = a_level > height ? height : a_level;
                // Bottom end
                if (container.getContainerPosition(this) == 0) {
                    return getVolumeForVerticalFillingLevel(a_level);
                }

                // Top end
                return volume - getVolumeForVerticalFillingLevel(height - a_level);
            default:
                throw new NotSupportedException("Given angle can not be evaluated for container ends!");
            }
        }

        /// <summary>
        /// Trapezoid integration of the flooded circle-segment area across the flanging-ring zone,
        /// using a_radiusIterationPoints samples over a_flangingRadiusHeight. At each axial step
        /// dHeight the ring pulls the circle in by flangingRadius − √(flangingRadius² − dHeight²),
        /// which both shrinks the local radius and lowers the flooded depth by that amount. With
        /// fewer than two points the result is 0.
        /// </summary>
        private double calculateVolumeForFlangingRadiusPart(int a_radiusIterationPoints, double a_flangingRadiusHeight, double a_level) {
            var dFlangingRadiusPartialHeight = a_flangingRadiusHeight / (a_radiusIterationPoints - 1);
            var fVolumePartial = 0.0;
            if (a_radiusIterationPoints > 0) {
                var dPreviousFlangingRadiusCircleSegmentArea = 0.0;
                for (var i = 1; i <= a_radiusIterationPoints; i++) {
                    var dHeight = dFlangingRadiusPartialHeight * (i - 1);
                    var dLocalDiameter = (diameter / 2) - flangingRadius + Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow(dHeight, 2));
                    var dRoundedFillingLevel = a_level - (flangingRadius - Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow(dHeight, 2)));
                    // Rounding to 7 decimals turns tiny floating residues into exact values, e.g.
                    // 1e-12 becomes 0.
                    dRoundedFillingLevel = Math.Round(dRoundedFillingLevel, 7);
                    var dInCircleTriangleArea = (dLocalDiameter - dRoundedFillingLevel) * Math.Sqrt(2 * dLocalDiameter * dRoundedFillingLevel - Math.Pow(dRoundedFillingLevel, 2));
                    // Circle segment area for radius ρ and depth h: ρ²·acos(1 − h/ρ) − (ρ −
                    // h)·√(2ρh − h²); a depth equal to ρ gives half the circle, πρ²/2.
                    var dFlangingRadiusCircleSegmentArea = Math.Pow(dLocalDiameter, 2) * Math.Acos(1 - dRoundedFillingLevel / dLocalDiameter) - dInCircleTriangleArea;
                    if (i == 1) {
                        fVolumePartial = 0.0;
                    }
                    else {
                        // The first sample only seeds the previous area; each later one adds a
                        // trapezoid. Example: areas 0, 2 and 4 with a step of 0.5 give (2 +
                        // 0)·0.25 + (4 + 2)·0.25 = 2.0.
                        fVolumePartial += (dFlangingRadiusCircleSegmentArea + dPreviousFlangingRadiusCircleSegmentArea) * dFlangingRadiusPartialHeight / 2.0;
                    }

                    dPreviousFlangingRadiusCircleSegmentArea = dFlangingRadiusCircleSegmentArea;
                }
            }

            return fVolumePartial;
        }

        /// <summary>
        /// Trapezoid integration of flooded circle-segment areas over the spherical part, from
        /// dInnerHeight = radius·cos(a_alpha) out to dOuterHeight, where the slice circle shrinks
        /// to the distance between the fill plane and the axis. Each slice at axial distance h has
        /// radius √(radius² − h²), flooded to that radius minus the plane's distance below the
        /// axis.
        /// </summary>
        private double calculateVolumeForRadiusPart(int a_radiusIterationPoints, double a_alpha, double a_level) {
            var dSphericalVolumePartial = 0.0;
            var dOuterHeight = Math.Sqrt(Math.Pow(radius, 2) - Math.Pow((diameter / 2) - a_level, 2));
            var dInnerHeight = radius * Math.Cos(a_alpha);
            // This is to cover the case that the inner height is above the outer height
            a_radiusIterationPoints = (int)Math.Round(a_radiusIterationPoints * (dOuterHeight - dInnerHeight) / (radius - dInnerHeight), MidpointRounding.ToEven);
            // After the rescale, e.g. 60 points with inner 0.8, outer 0.9 and radius 1.0 become
            // 60·0.1/0.2 = 30; a count of zero or below, as when outer lies under inner, skips
            // integration and yields 0.
            var dHeightPartial = (dOuterHeight - dInnerHeight) / (a_radiusIterationPoints - 1);
            if (a_radiusIterationPoints > 0) {
                var fVolumeEndsPartialPrevious = 0.0;
                var dCircleSegmentAreaVolumeEnds = 0.0;
                for (var i = 1; i <= a_radiusIterationPoints; i++) {
                    var dHeight = dHeightPartial * (i - 1) + dInnerHeight;
                    var dCircleSegmentRadius = Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(dHeight, 2));
                    var dRoundedFillingLevel = Math.Round(dCircleSegmentRadius - ((diameter / 2) - a_level), 7);
                    // A slice with zero radius has no area; the branch keeps 0/0 out of the acos
                    // argument.
                    if (dCircleSegmentRadius == 0) {
                        dCircleSegmentAreaVolumeEnds = 0;
                    }
                    else {
                        var dAlpha = Math.Acos(1 - dRoundedFillingLevel / dCircleSegmentRadius);
                        var dCircleSegmentHeight = dCircleSegmentRadius - dRoundedFillingLevel;
                        var dAC = Math.Sqrt(2 * dCircleSegmentRadius * dRoundedFillingLevel - Math.Pow(dRoundedFillingLevel, 2));
                        dCircleSegmentAreaVolumeEnds = Math.Pow(dCircleSegmentRadius, 2) * dAlpha - dCircleSegmentHeight * dAC;
                    }

                    if (i == 1) {
                        dSphericalVolumePartial = 0;
                    }
                    else {
                        dSphericalVolumePartial += (dCircleSegmentAreaVolumeEnds + fVolumeEndsPartialPrevious) * dHeightPartial / 2.0;
                    }

                    fVolumeEndsPartialPrevious = dCircleSegmentAreaVolumeEnds;
                }
            }
            else {
                dSphericalVolumePartial = 0.0;
            }

            return dSphericalVolumePartial;
        }

        /// <summary>
        /// Closed-form volume of the flanging-ring section between the plane where it spans the
        /// full diameter and a distance a_level from that plane; for small a_level the terms reduce
        /// to π·(diameter/2)²·a_level. Non-positive levels give 0, and a_level must not exceed
        /// flangingRadius or the square root yields NaN.
        /// </summary>
        private double getEllipticalVolume(double a_level) {
            var dVolume = 0.0;
            if (a_level > 0) {
                var dRoundedCircleSegmentFlangingRadiusWidth = Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow(a_level, 2));
                var dVolumeInterimConstant1 = 8 * Math.Pow(flangingRadius, 2) * a_level;
                var dVolumeInterimConstant2 = (4.0 / 3.0) * Math.Pow(a_level, 3);
                var dVolumeInterimConstant3 = 2 * diameter * a_level * dRoundedCircleSegmentFlangingRadiusWidth;
                var dVolumeInterimConstant4 = 2 * diameter * Math.Pow(flangingRadius, 2) * Math.Atan(a_level / dRoundedCircleSegmentFlangingRadiusWidth);
                var dVolumeInterimConstant5 = 4 * flangingRadius * a_level * dRoundedCircleSegmentFlangingRadiusWidth;
                var dVolumeInterimConstant6 = 4 * Math.Pow(flangingRadius, 3) * Math.Atan(a_level / dRoundedCircleSegmentFlangingRadiusWidth);
                var dVolumeInterimConstant7 = Math.Pow(diameter, 2) * a_level;
                var dVolumeInterimConstant8 = 4 * a_level * diameter * flangingRadius;
                dVolume = (Math.PI * 0.25) * (dVolumeInterimConstant1 - dVolumeInterimConstant2 +
                                              dVolumeInterimConstant3 + dVolumeInterimConstant4 - dVolumeInterimConstant5 - dVolumeInterimConstant6 +
                                              dVolumeInterimConstant7 - dVolumeInterimConstant8);
            }

            return dVolume;
        }

        private double getSphericalVolume(double a_level) {
            // Volume of a spherical cap of height a_level on a sphere of radius radius. Example:
            // radius 1 and height 1 give π·(1 − 1/3) = 2π/3, half a sphere.
            return Math.PI * ((radius * Math.Pow(a_level, 2)) - ((1.0 / 3.0) * Math.Pow(a_level, 3)));
        }

        /// <summary>
        /// Clamps radius to at least and flangingRadius to at most half the diameter through the
        /// setters, then returns the axial height radius − √((radius − flangingRadius)² −
        /// (diameter/2 − flangingRadius)²). Example: diameter 2, radius 2 and flangingRadius 0.2
        /// give √(3.24 − 0.64) ≈ 1.612 and a height of about 0.388. Subclasses whose setters throw
        /// rely on their getters never triggering a clamp.
        /// </summary>
        internal virtual double getHeightFromRadii() {
            if (radius < diameter / 2) {
                radius = diameter / 2;
            }

            if (flangingRadius > diameter / 2) {
                flangingRadius = diameter / 2;
            }

            var fWidth = diameter / 2 - flangingRadius;
            return radius - Math.Sqrt(((flangingRadius + fWidth) - radius) * ((flangingRadius - fWidth) - radius));
        }

        internal virtual double getVolumeForHorizontalFillingLevel(double a_level) {
            // constant is fed to Asin below; outside −1 to 1 there is no real angle, so such
            // geometry reports a volume of 0.
            var constant = ((diameter / 2) - flangingRadius) / (radius - flangingRadius);
            double getHorizontalVolumeForLowerContainerHalf() {
                var dAlpha = Math.Asin(constant);
                // Fill level at which the fill plane starts to reach the spherical part; below it
                // only the ring zone holds liquid, and its axial depth is the half chord
                // √(2·level·flangingRadius − level²).
                var dFlangingRadiusPartialHeightMax = (diameter / 2) - (radius * (((diameter / 2) - flangingRadius) / (radius - flangingRadius)));
                var bRadiusPartReached = a_level > dFlangingRadiusPartialHeightMax;
                var dFlangingRadiusPartialHeight = bRadiusPartReached
                    ? flangingRadius * Math.Cos(dAlpha)
                    : Math.Sqrt(2.0 * a_level * flangingRadius - Math.Pow(a_level, 2));
                var dRadiusPartialHeight = height;
                var iIterationPoints = 100;
                // The 100 integration points are split between ring zone and sphere in proportion
                // to the ring depth over the end's height. Example: ring depth 0.1 and height 0.4
                // give 25 ring points and 75 sphere points.
                var iFlangingRadiusPartIterationPoints = (int)Math.Round((dFlangingRadiusPartialHeight / dRadiusPartialHeight) * iIterationPoints);
                var fVolumeFlangingRadiusPartial = calculateVolumeForFlangingRadiusPart(iFlangingRadiusPartIterationPoints, dFlangingRadiusPartialHeight, a_level);
                var iRadiusPartIterationPoints = iIterationPoints - iFlangingRadiusPartIterationPoints;
                var fRadiusPartVolume = bRadiusPartReached ? calculateVolumeForRadiusPart(iRadiusPartIterationPoints, dAlpha, a_level) : 0.0;
                return fRadiusPartVolume + fVolumeFlangingRadiusPartial;
            }

            if (constant < -1 || 1 < constant) {
                return 0;
            }

            if (a_level < (diameter / 2)) {
                return getHorizontalVolumeForLowerContainerHalf();
            }

            // Above half the diameter the end is symmetric about its axis, so the result is the
            // whole volume minus the empty part, computed as the fill of diameter − level.
            // Example: diameter 2 and level 1.5 give volume minus the fill at 0.5.
            a_level = diameter - a_level;
            var fVolumeLowerHalf = getHorizontalVolumeForLowerContainerHalf();
            return volume - fVolumeLowerHalf;
        }

        internal virtual double getVolumeForVerticalFillingLevel(double a_level) {
            var dDelta = 0.0;
            var dOuterHeight = 0.0;
            var dHeightMax = 0.0;
            // The end splits into a spherical cap near the apex and the ring above it: dDelta is
            // the diameter of the circle where they meet, dOuterHeight the cap's height and
            // dHeightMax the ring's height. When radius equals flangingRadius the first formula
            // would divide by zero, so dDelta becomes the full diameter and the ring height stays
            // 0.
            if (radius != flangingRadius) {
                dDelta = radius * ((diameter - 2 * flangingRadius) / (radius - flangingRadius));
                dOuterHeight = radius - Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(dDelta, 2) / 4);
                dHeightMax = Math.Sqrt(Math.Pow(flangingRadius, 2) - Math.Pow(dDelta / 2 - diameter / 2 + flangingRadius, 2));
            }
            else {
                dDelta = radius * (diameter / radius);
                dOuterHeight = radius - Math.Sqrt(Math.Pow(radius, 2) - Math.Pow(dDelta, 2) / 4);
            }

            // Three ranges: within the cap, the cap volume alone; within the ring, the full cap
            // plus the ring slice measured from its full-diameter plane; beyond, the full cap plus
            // the full ring.
            if (a_level < (dOuterHeight + dHeightMax)) {
                if (a_level <= dOuterHeight) {
                    return getSphericalVolume(a_level);
                }

                var dSphericalVolume1 = getSphericalVolume(dOuterHeight);
                var dCircleSegmentHeight = dHeightMax - (a_level - dOuterHeight);
                var dEllipticalVolume = getEllipticalVolume(dCircleSegmentHeight);
                var dEllipticalCircleSegmentVolume = (getEllipticalVolume(dHeightMax) - dEllipticalVolume);
                return dSphericalVolume1 + dEllipticalCircleSegmentVolume;
            }

            var fVolumeSpherical = getSphericalVolume(dOuterHeight);
            var fVolumeFlangingRadius = getEllipticalVolume(dHeightMax);
            return fVolumeSpherical + fVolumeFlangingRadius;
        }

        /// <summary>
        /// Initializes diameter, height and volume of the container end.
        /// </summary>
        public void init (double a_fDiameter) {
            // Order matters: subclasses derive radii from diameter, height needs those radii, and
            // volume is the vertical fill at full height, which the horizontal formula's upper
            // half also reads.
            diameter = a_fDiameter;
            height = getHeightFromRadii();
            volume = getVolumeForVerticalFillingLevel(height);
        }
    }
}

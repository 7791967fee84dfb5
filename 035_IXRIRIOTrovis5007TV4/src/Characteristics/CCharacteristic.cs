/*
 * Turns a container's level-to-volume function into a short list of level/volume grid points. For
 * a vertical flat-bottomed container init takes evenly spaced levels; otherwise it samples
 * getVolumeForLevel densely, computes a gradient at each sample and keeps a sample wherever the
 * accumulated change of gradient passes another equal share, so curved stretches get more points.
 * An invalid container, or too few kept points, switches to a fixed table of 16 relative heights,
 * and surplus points are then dropped one at a time from the fuller half by getClosestPoint.
 * gridPointCount must be set before init, and init throws with the container's data whenever the
 * final count differs from it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using IXRIRIO.Trovis5007_TV4.Containers;
using IXRIRIO.Trovis5007_TV4.Containers.ContainerEnds;
using IXRIRIO.Trovis5007_TV4.Enumerations;

namespace IXRIRIO.Trovis5007_TV4.Characteristics {
    /// <summary>
    /// Class for characteristic curve, represented via a grid.
    /// </summary>
    public class CCharacteristic {
        /// <summary>
        /// Backing list for gridPoints; the property hands out this same instance, and init clears
        /// and refills it in place, so callers holding the list see each new result.
        /// </summary>
        private List<CGridPoint> m_gridPoints = new List<CGridPoint>();

        /// <summary>
        /// Gets a value indicating whether the determined grid points are valid.
        /// </summary>
        public bool isValid {
            get;
            private set;
        } = true;

        /// <summary>
        /// Gets the grid points. {IList}
        /// </summary>
        public List<CGridPoint> gridPoints {
            get {
                return m_gridPoints;
            }
        }

        /// <summary>
        /// Gets the validity message for the determined grid points. This message will always be empty if the grid points are valid.
        /// </summary>
        public string validityMessage {
            get;
            private set;
        } = string.Empty;

        /// <summary>
        /// Gets/sets the amount of grid points for the characteristic.
        /// </summary>
        public int gridPointCount {
            // Target number of points; init reads it, so it has to be set first, and init ends by
            // throwing unless gridPoints holds exactly this many.
            get;
            set;
        }

        /// <summary>
        /// Among interior points only, picks the one whose two neighbours are closest in volume, so
        /// dropping it loses the least detail; the first and last points are never returned and
        /// ties keep the earlier point. The list needs at least two entries. Example: volumes 0, 1,
        /// 3, 4, 10 give neighbour spans 3, 3 and 7 for indices 1 to 3, so index 1 is returned.
        /// </summary>
        private CGridPoint getClosestPoint(IList<CGridPoint> a_gridPoints) {
            var dDeltaMin = a_gridPoints[(a_gridPoints.Count - 1)].volume;
            var closestPoint = a_gridPoints[1];
            for (var i = 1; i < (a_gridPoints.Count - 1); i++) {
                var dDelta = a_gridPoints[(i + 1)].volume - a_gridPoints[(i - 1)].volume;
                if (dDelta < dDeltaMin) {
                    dDeltaMin = dDelta;
                    closestPoint = a_gridPoints[i];
                }
            }

            return closestPoint;
        }

        /// <summary>
        /// Initializes the characteristic. Has to be called after the amount of grid points are set.
        /// </summary>
        /// <param name="a_container">the container for which the characteristic should be initialized</param>
        /// <param name="a_nLoopPointCount">the amount of points that should be used for calculation</param>
        public void init(CContainer a_container, int a_nLoopPointCount = 1000) {
            // Only angles matching a defined EContainerAngle value (0 or 90) are handled; other
            // angles throw before gridPoints is cleared, leaving the previous points in place.
            if (!Enum.IsDefined(typeof(EContainerAngle), a_container.angle)) {
                throw new NotImplementedException("Characteristic grid points can not be determined for this container angle!");
            }

            // gridPointsTemp collects the dense samples; gridPoints receives only the chosen ones.
            gridPoints.Clear();
            var gridPointsTemp = new List<CGridPoint>(a_nLoopPointCount);
            double fVolume;
            double level = 0;
            if (a_container.angle == (int)EContainerAngle.VERTICAL) {
                if ((int)a_container.bottomShape == (int)EContainerBottomShape.FLAT) {
                    // Flat vertical containers skip all thinning and get exactly gridPointCount
                    // evenly spaced levels from 0 to height. Example: height 2.0 and 5 points give
                    // a step of 0.5 and levels 0, 0.5, 1, 1.5 and 2.
                    var stepSize = a_container.height / (gridPointCount - 1);
                    for (double i = 0; i < gridPointCount; i++) {
                        gridPoints.Add(new CGridPoint {
                            level = i * stepSize,
                            volume = a_container.getVolumeForLevel(i * stepSize)
                        });
                    }

                    if (gridPoints.Count != gridPointCount) {
                        attachContainerDataToExceptionMessage(a_container);
                    }

                    // Returning here bypasses the gradient selection and the trimming below; only
                    // the count check above guards the result.
                    return;
                }

                double dCurrentLocalHeight;
                var dPreviousPartHeight = 0.0;
                // Shaped vertical containers are sampled only inside their end parts: each end
                // gets a_nLoopPointCount / nContainerEndCount points (integer division) spread
                // over its own height, shifted by the heights of all parts before it. Example:
                // 1000 points and two ends give 500 points per end, spaced end.height / 499 apart.
                var nContainerEndCount = a_container.parts.OfType<CContainerEnd>().Count();
                foreach (var containerPart in a_container.parts) {
                    if (containerPart is CContainerEnd) {
                        for (var i = 0; i < (a_nLoopPointCount / nContainerEndCount); i++) {
                            dCurrentLocalHeight = containerPart.height / ((a_nLoopPointCount / nContainerEndCount) - 1) * i;
                            level = dPreviousPartHeight + dCurrentLocalHeight;
                            fVolume = a_container.getVolumeForLevel(level);
                            gridPointsTemp.Add(new CGridPoint {
                                level = level,
                                volume = fVolume
                            });
                        }
                    }

                    // Every part, end or not, advances the offset, so levels follow the order of
                    // a_container.parts and the stretch between the ends gets no samples.
                    dPreviousPartHeight += containerPart.height;
                }
            }
            else {
                for (var i = 0; i < a_nLoopPointCount; i++) {
                    // Horizontal containers are sampled evenly from 0 up to staticColumn, not
                    // height; 1000 points over a staticColumn of 3 give a step of 3/999.
                    level = (a_container.staticColumn / (a_nLoopPointCount - 1)) * i;
                    fVolume = a_container.getVolumeForLevel(level);
                    gridPointsTemp.Add(new CGridPoint {
                        level = level,
                        volume = fVolume
                    });
                }
            }

            if (a_container.isValid) {
                for (var i = 1; i < (gridPointsTemp.Count - 1); i++) {
                    if ((i >= 0) && (i < gridPointsTemp.Count)) {
                        // Central difference over both neighbours. Example: volumes 2 and 6 at
                        // levels 1 and 3 around point i give a gradient of (6 − 2) / (3 − 1) = 2.
                        gridPointsTemp[i].gradient = (gridPointsTemp[i + 1].volume - gridPointsTemp[i - 1].volume)
                            / (gridPointsTemp[i + 1].level - gridPointsTemp[i - 1].level);
                        gridPointsTemp[i].gradient = gridPointsTemp[i].gradient;
                    }
                }

                // The first and last samples lack a neighbour on one side, so they use a one-sided
                // difference with their single neighbour.
                gridPointsTemp[0].gradient = (gridPointsTemp[1].volume - gridPointsTemp[0].volume) / (gridPointsTemp[1].level - gridPointsTemp[0].level);
                gridPointsTemp[0].gradient = gridPointsTemp[0].gradient;
                gridPointsTemp[gridPointsTemp.Count - 1].gradient = (gridPointsTemp[gridPointsTemp.Count - 1].volume - gridPointsTemp[gridPointsTemp.Count - 2].volume) / (gridPointsTemp[gridPointsTemp.Count - 1].level - gridPointsTemp[gridPointsTemp.Count - 2].level);
                gridPointsTemp[gridPointsTemp.Count - 1].gradient = gridPointsTemp[gridPointsTemp.Count - 1].gradient;

                double dGradientDelta = 0;
                for (var i = 0; i < (gridPointsTemp.Count - 1); i++) {
                    // Total change of the gradient's magnitude along the curve; straight stretches
                    // add nothing, bends add a lot.
                    dGradientDelta += Math.Abs(Math.Abs(gridPointsTemp[i].gradient) - Math.Abs(gridPointsTemp[i + 1].gradient));
                }

                // dDelta is one equal share of that total for each gap between gridPointCount
                // points. A sample is kept each time the running sum passes the next multiple of
                // dDelta, counted by the points already kept. Example: total 10 and gridPointCount
                // 6 give dDelta 2, so samples are kept once the sum passes 2, 4, 6 and so on; a
                // sample that passes several multiples at once is still added only once.
                double dDelta = dGradientDelta / (gridPointCount - 1);
                gridPoints.Add(gridPointsTemp[0]);
                double dLocalAddedDelta = 0;
                for (var i = 0; i < (gridPointsTemp.Count - 1); i++) {
                    dLocalAddedDelta += Math.Abs(Math.Abs(gridPointsTemp[i].gradient) - Math.Abs(gridPointsTemp[i + 1].gradient));
                    if (dLocalAddedDelta > dDelta * gridPoints.Count) {
                        gridPoints.Add(gridPointsTemp[i]);
                    }
                }

                // The loop stops before the last sample, so it is appended here and the result
                // spans the full sampled range.
                gridPoints.Add(gridPointsTemp[(gridPointsTemp.Count - 1)]);
            }
            else {
                // Used when the container reports itself invalid: 16 fixed fractions of the
                // container height, spaced more tightly toward 0 and 1, each evaluated through
                // getVolumeForLevel.
                var heightMarkerValidationFallback = new double[] { 0.000, 0.023, 0.057, 0.099, 0.149, 0.207, 0.275, 0.360,
                    0.640, 0.725, 0.793, 0.851, 0.901, 0.943, 0.970, 1.000 };
                foreach (var level0To1 in heightMarkerValidationFallback) {
                    // add default level values in case of invalid curve
                    gridPoints.Add(new CGridPoint {
                        level = a_container.height * level0To1,
                        volume = a_container.getVolumeForLevel(a_container.height * level0To1)
                    });
                }
            }

            var nPointCountDifference = gridPoints.Count - gridPointCount;

            // Too few points: the default points replace them and are thinned out below.
            if (nPointCountDifference < 0) {
                gridPoints.Clear();
                foreach (var level0To1 in new double[] { 0.000, 0.023, 0.057, 0.099, 0.149, 0.207, 0.275, 0.360,
                                                          0.640, 0.725, 0.793, 0.851, 0.901, 0.943, 0.970, 1.000 }) {
                    gridPoints.Add(new CGridPoint() {
                        level = a_container.height * level0To1,
                        volume = a_container.getVolumeForLevel(a_container.height * level0To1)
                    });
                }
                // With the table's 16 points, any gridPointCount above 16 keeps the difference
                // negative; nothing adds points afterwards, so the final check throws.
                nPointCountDifference = gridPoints.Count - gridPointCount;
            }

            if (nPointCountDifference > 0) {
                // Splits at half the container height: levels up to height / 2 go to
                // gridPointsAboveCL, higher levels to gridPointsBelowCL. Each half loses points
                // separately, so each keeps its own first and last point.
                var gridPointsAboveCL =
                    gridPoints.Where(point => point.level <= a_container.height / 2.0).ToList();
                var gridPointsBelowCL = gridPoints.Where(point => point.level > a_container.height / 2.0).ToList();

                for (var i = nPointCountDifference; i > 0; i--) {
                    // Each pass removes from the fuller half, ties going to gridPointsAboveCL,
                    // which keeps the halves balanced. Example: halves of 9 and 9 with 2 surplus
                    // points lose one from gridPointsAboveCL, then one from gridPointsBelowCL.
                    if (gridPointsAboveCL.Count() >= gridPointsBelowCL.Count()) {
                        var nearestPoint = getClosestPoint(gridPointsAboveCL);
                        gridPointsAboveCL.Remove(nearestPoint);
                    }
                    else {
                        var nearestPoint = getClosestPoint(gridPointsBelowCL);
                        gridPointsBelowCL.Remove(nearestPoint);
                    }
                }

                // Where keeps the original order and every lower-half level precedes every
                // upper-half level, so appending the halves keeps the list in its original level
                // order.
                gridPoints.Clear();
                gridPoints.AddRange(gridPointsAboveCL);
                gridPoints.AddRange(gridPointsBelowCL);
            }

            if (gridPoints.Count != gridPointCount) {
                attachContainerDataToExceptionMessage(a_container);
            }
        }

        /// <summary>
        /// Calls to it are compiled only in builds that define DEBUG. It marks the characteristic
        /// invalid with a message giving the required and found counts, then writes the dense
        /// samples (level, volume, gradient), the chosen points and the container's input data, one
        /// value per line, into text files in a folder under the local application data directory,
        /// creating that folder if needed.
        /// </summary>
        [Conditional("DEBUG")]
        private void writePointsToFile(List<CGridPoint> a_tempGridPoints, CContainer a_container) {
            isValid = false;
            validityMessage = $"Inadequate grid point count determined! Required: {gridPointCount} Found: {gridPoints.Count}";
            var sProgramDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var sPath =
                Path.Combine(sProgramDataPath,
                             "IXRIRIO AG\\TROVIS-VIEW 4\\500x\\5007");
            if (!Directory.Exists(sPath)) {
                Directory.CreateDirectory(sPath);
            }

            File.WriteAllLines(Path.Combine(sPath, "hoehe.txt"),
                               a_tempGridPoints.Select(item => item.level.ToString()));
            File.WriteAllLines(Path.Combine(sPath, "volumen.txt"),
                               a_tempGridPoints.Select(item => item.volume.ToString()));
            File.WriteAllLines(Path.Combine(sPath, "steigung.txt"),
                               a_tempGridPoints.Select(item => item.gradient.ToString()));
            File.WriteAllLines(Path.Combine(sPath, "punkte_hoehe.txt"),
                               gridPoints.Select(item => item.level.ToString()));
            File.WriteAllLines(Path.Combine(sPath, "punkte_volumen.txt"),
                               gridPoints.Select(item => item.volume.ToString()));
            // Radii are taken from the first part when it is a container end, otherwise 0.
            var fRadius = (a_container.parts[0] as CContainerEnd)?.radius ?? 0;
            var fFlangingRadius = (a_container.parts[0] as CContainerEnd)?.flangingRadius ?? 0;
            File.WriteAllLines(Path.Combine(sPath, "Eingabedaten.txt"),
                               new[] {
                                   $"Winkel: {a_container.angle}",
                                   $"Bodenform: {a_container.bottomShape}",
                                   $"Durchmesser: {a_container.diameter}",
                                   $"Höhe/Länge: {a_container.height}",
                                   $"Type: {a_container.type}",
                                   $"Volumen: {a_container.volume}",
                                   $"R: {fRadius} | r: {fFlangingRadius}"
                               });
        }

        /// <summary>
        /// Collects the container's properties into a message and throws it as an Exception, so it
        /// never returns normally; callers use it as their failure path.
        /// </summary>
        private void attachContainerDataToExceptionMessage(CContainer a_container) {
            var exceptionDetails = new StringBuilder();
            exceptionDetails.AppendLine($"Tank properties:");
            exceptionDetails.AppendLine($"Angle: {a_container.angle}");
            exceptionDetails.AppendLine($"Head/Bottomtype: {a_container.bottomShape}");
            exceptionDetails.AppendLine($"Diameter: {a_container.diameter}");
            exceptionDetails.AppendLine($"Height/Length: {a_container.height}");
            exceptionDetails.AppendLine($"Type: {a_container.type}");
            exceptionDetails.AppendLine($"Volume: {a_container.volume}");
            // The direct cast requires parts[0] to be a CContainerEnd or null; for null the ?.
            // leaves both radii empty in the message.
            var radius = ((CContainerEnd)a_container.parts[0])?.radius;
            var flangingRadius = ((CContainerEnd)a_container.parts[0])?.flangingRadius;
            exceptionDetails.AppendLine($"Radius: {radius} | Flanging radius: {flangingRadius}");

            throw new Exception(exceptionDetails.ToString());
        }
    }
}

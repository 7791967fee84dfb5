/*
 * Turns the flat list of GUI tree items into container, characteristic, container-system and
 * medium objects, lets those objects compute derived values, and writes the results back into the
 * same list. Each update method reads its blocks in a fixed order through the create methods,
 * which advance an offset passed by ref, and calls init on the objects. It then resets the offset
 * to 1 and writes the blocks back in the same order through the extract methods. Values are
 * multiplied by the CTrovis5007Constants factors on the way in and divided by them on the way out.
 * Validation problems surface through the static eventMessage and isValid, which all calls share.
 */
using IXRIRIO.CoreObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Trovis5007Characteristics = IXRIRIO.Trovis5007_TV4.Characteristics;
using Trovis5007Containers = IXRIRIO.Trovis5007_TV4.Containers;
using Trovis5007ContainerEnds = IXRIRIO.Trovis5007_TV4.Containers.ContainerEnds;
using Trovis5007Constants = IXRIRIO.Trovis5007_TV4.CTrovis5007Constants;
using Trovis5007Enumerations = IXRIRIO.Trovis5007_TV4.Enumerations;
using Trovis5007Media = IXRIRIO.Trovis5007_TV4.Media;

namespace IXRIRIO.Trovis5007_TV4
{
    public class CMediaFactory
    {
        #region properties
        /// <summary>
        /// The setter is private and no path in this class assigns an empty string, so a message
        /// stays until a later failure replaces it.
        /// </summary>
        public static string eventMessage { get; private set; } = string.Empty;

        /// <summary>
        /// Flag to recognise positive validity calculation. 
        /// If the validation fails, this value is set to false.
        /// Otherwise the validation will not be evaluated.
        /// </summary>
        public static bool isValid { get; private set; } = true;
        #endregion

        /// <returns>wished dimension</returns>
        public static double approximateValue(double a_fValue, double a_fMaxResultValue, Func<double, double> a_calculateValue)
        {
            // Bisection on the range 0 to a_fMaxResultValue for the input whose a_calculateValue
            // result lies within PRECISION of a_fValue. It assumes the function grows with its
            // input, because a result above the target lowers the upper bound. Example with f(x) =
            // 2x, target 50 and max 100: the midpoint 50 gives 100, which is above 50, so max
            // becomes 50; the midpoint 25 gives 50, the gap is 0, and 25 is returned.
            double fMax = a_fMaxResultValue;
            double fMin = 0;
            double fCurrentValue = 0;
            double fNewValue = 0;
            double fResult = 0;

            // fCurrentValue starts at 0, so a target within PRECISION of 0 skips the loop and
            // returns 0 without calling the function.
            while (Math.Abs(a_fValue - fCurrentValue) > Trovis5007Constants.PRECISION)
            {
                fResult = (fMax + fMin) / 2;
                fNewValue = fCurrentValue;
                fCurrentValue = a_calculateValue(fResult);
                // Two equal results in a row mean that halving the range no longer moves the
                // output, so the dimensions are flagged invalid and 0 is returned. On the first
                // pass the previous value is the starting 0, so a first result of exactly 0 also
                // lands here.
                if (fCurrentValue == fNewValue)
                {
                    eventMessage = "Invalid container dimensions!";
                    isValid = false;
                    return 0;
                }

                if (fCurrentValue > a_fValue)
                {
                    fMax = fResult;
                }
                else
                {
                    fMin = fResult;
                }
            }
            return fResult;
        }

        #region methods
        //-------------------------------------------------
        public static bool updateContainerData(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, Trovis5007Enumerations.EKnownParameters
            a_knownParametersForBall, int a_nOffset)
        {
            // The characteristic block starts directly after the 13 items that the container
            // reader consumes.
            Trovis5007Containers.CContainer container = createContainerFromData(a_parameters, ref a_nOffset, a_knownParametersForBall);
            Trovis5007Characteristics.CCharacteristic characteristic = createCharacteristicFromData(a_parameters, ref a_nOffset);

            // The container is initialised from the characteristic's grid points.
            container.init(characteristic.gridPoints);
            if (!container.isValid || !isValid)
            {
                // The container's own message is preferred; if it is empty, the earlier
                // eventMessage is kept. isValid is set back to true here, so only the message
                // records the problem, and the characteristic check below can set isValid false
                // again.
                eventMessage = !string.IsNullOrEmpty(container.validityMessage) ? container.validityMessage : eventMessage;
                isValid = true;
            }

            characteristic.init(container, 1000);
            if (!characteristic.isValid)
            {
                eventMessage = !string.IsNullOrEmpty(characteristic.validityMessage) ? characteristic.validityMessage : eventMessage;
                isValid = false;
            }

            // Writing always starts at item 1, whatever offset the caller passed. The blocks are
            // written in the order they were read: container first, then characteristic.
            a_nOffset = 1;
            extractDataFromContainer(container, a_parameters, ref a_nOffset);
            extractDataFromCharacteristic(characteristic, a_parameters, ref a_nOffset);
            // Returns true on every path; failures are visible only through eventMessage and
            // isValid.
            return true;
        }

        //-------------------------------------------------
        public static bool updateMediumData(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, Trovis5007Enumerations.EMediumFlags a_mediumFlag, int a_nOffset)
        {
            // Three blocks are read back to back: 13 container items, 5 container-system items,
            // then 23 medium items.
            Trovis5007Containers.CContainer container = createContainerFromData(a_parameters, ref a_nOffset);
            CContainerSystem containerSystem = createContainerSystemFromData(a_parameters, ref a_nOffset);
            Trovis5007Media.CMedium medium = createMediumFromData(a_parameters, ref a_nOffset, a_mediumFlag);

            // No grid points are passed here, unlike in updateContainerData.
            container.init();
            if (!container.isValid || !isValid)
            {
                eventMessage = !string.IsNullOrEmpty(container.validityMessage) ? container.validityMessage : eventMessage;
                isValid = true;
            }

            // The medium's values are computed from the already initialised container and
            // container system.
            medium.init(container, containerSystem);

            // The three blocks are written back from item 1 in the order they were read.
            a_nOffset = 1;
            extractDataFromContainer(container, a_parameters, ref a_nOffset);
            extractDataFromContainerSystem(containerSystem, a_parameters, ref a_nOffset);
            extractDataFromMedium(medium, a_parameters, ref a_nOffset);
            return true;
        }

        //-------------------------------------------------
        public static bool updateContainerDataByPermissibleValue(IList<ITreeItem> a_parameters, IApplicationInfo a_applicationInfo, 
            Trovis5007Enumerations.EPermissibleParameter a_permissibleParameter, int a_nOffset)
        {
            Trovis5007Containers.CContainer container = createContainerFromData(a_parameters, ref a_nOffset);
            // The cast gives null a type, so the call binds to the init overload that takes a grid
            // point list along with the permissible parameter.
            container.init((List<Trovis5007Characteristics.CGridPoint>)null, a_permissibleParameter);

            a_nOffset = 1;
            extractDataFromContainer(container, a_parameters, ref a_nOffset);
            return true;
        }

        #region data
        /// <summary>
        /// The characteristic is a characteristic curve that lists contents of the container for any container level.
        /// </summary>
        public static Trovis5007Characteristics.CCharacteristic createCharacteristicFromData(
            IList<ITreeItem> a_parameters,
            ref int a_nOffset)
        {
            Trovis5007Characteristics.CCharacteristic characteristic = new Trovis5007Characteristics.CCharacteristic();
            // The first item holds the number of grid points, and level and volume pairs follow
            // it. A level of 150000 becomes 150000 × 0.00001 = 1.5.
            characteristic.gridPointCount = a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            // A count of zero or less adds no points, and the offset moves past the count item
            // only.
            for (int i = 0; i < characteristic.gridPointCount; i++)
            {
                characteristic.gridPoints.Add(new Trovis5007Characteristics.CGridPoint()
                {
                    // Values are multiplied by corresponding factors because GUI sends it this way.
                    level = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_HUNDREDTH_THOUSANDTH,
                    volume = a_parameters[a_nOffset + 1].doubleValue * Trovis5007Constants.SCALING_FACTOR_HUNDREDTH_THOUSANDTH
                });
                a_nOffset += 2;
            }
            return characteristic;
        }

        ///<summary>
        /// Creates the container from the passed parameter.
        /// </summary>
        ///<param name="a_parameters">A list of parameters given as tree item.</param>
        ///<param name="a_nOffset">The offset of a tree item <see cref="IXRIRIO.CoreObjects.ITreeItem"/> to start from.</param>
        ///<returns>The generated container.</returns>
        ///<remarks>
        ///The index <paramref name="a_nOffset"/> is updated with each item to read.
        ///</remarks>
        [DebuggerStepThrough]
        public static Trovis5007Containers.CContainer createContainerFromData(IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            // Uses DIAMETER_HEIGHT as the ball setting. For a ball container this copies the value
            // read as length into volume.
            return createContainerFromData(a_parameters, ref a_nOffset, Trovis5007Enumerations.EKnownParameters.DIAMETER_HEIGHT);
        }

        /// <summary>
        /// Creates the container from the passed parameter.
        /// </summary>
        /// <param name="a_parameters">A tree of parameters <see cref= "ITreeItem"/>.</param> 
        /// <param name="a_nOffset">The offset of a tree item <see cref="IXRIRIO.CoreObjects.ITreeItem"/> to start from.</param>
        /// <returns>The generated container.</returns>
        /// <remarks>
        /// The index <paramref name="a_nOffset"/> is updated with each item to read.
        /// </remarks>
        public static Trovis5007Containers.CContainer createContainerFromData(
            IList<ITreeItem> a_parameters,
            ref int a_nOffset,
            Trovis5007Enumerations.EKnownParameters a_knownParametersForBall)
        {
            // The block has a fixed layout of 13 items: known parameters, container type, bottom
            // shape, diameter, height, length, volume, maximum loading volume, one unread item,
            // then permissible height, permissible volume, permissible filling limit and measuring
            // line height.
            Trovis5007Enumerations.EKnownParameters knownParameters = (Trovis5007Enumerations.EKnownParameters)a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            Trovis5007Enumerations.EContainerType containerType = (Trovis5007Enumerations.EContainerType)a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            Trovis5007Enumerations.EContainerBottomShape containerBottomShape = (Trovis5007Enumerations.EContainerBottomShape)a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            // Values are multiplied by corresponding factors because of storing and display purposes in GUI.
            Double diameter = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_THOUSANDTH;
            ++a_nOffset;
            Double height = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_THOUSANDTH;
            ++a_nOffset;
            Double length = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_THOUSANDTH;
            // Taken from the maxValue of the same item as length, scaled and then rounded to a
            // whole number; a maxValue of 12345 gives 12.345, which rounds to 12.
            Double maxLength = Math.Round(a_parameters[a_nOffset].maxValue * Trovis5007Constants.SCALING_FACTOR_THOUSANDTH);
            ++a_nOffset;
            double volume = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_THOUSANDTH;
            ++a_nOffset;
            // Unlike its neighbours, this value is stored without scaling.
            double maximumLoadingVolume = a_parameters[a_nOffset].doubleValue;
            ++a_nOffset;

            // Only ball containers are remapped. The ball setting passed in decides which value is
            // copied, and it overrides the known-parameters value read from the list.
            if (containerType == Trovis5007Enumerations.EContainerType.BALL)
            {
                switch (a_knownParametersForBall)
                {
                    case Trovis5007Enumerations.EKnownParameters.DIAMETER_VOLUME:
                    case Trovis5007Enumerations.EKnownParameters.DIAMETER_HEIGHT:
                        volume = length;
                        knownParameters = Trovis5007Enumerations.EKnownParameters.DIAMETER_HEIGHT;
                        break;
                    case Trovis5007Enumerations.EKnownParameters.HEIGHT:
                        length = volume;
                        knownParameters = Trovis5007Enumerations.EKnownParameters.DIAMETER_HEIGHT;
                        break;
                    case Trovis5007Enumerations.EKnownParameters.HEIGHT_VOLUME:
                    case Trovis5007Enumerations.EKnownParameters.VOLUME:
                        knownParameters = Trovis5007Enumerations.EKnownParameters.VOLUME;
                        break;
                    default:
                        // Any other ball setting throws, with the enum name as the message.
                        throw new NotSupportedException(a_knownParametersForBall.ToString());
                }
            }

            Trovis5007Containers.CContainer container = new Trovis5007Containers.CContainer(
                containerType,
                knownParameters,
                diameter,
                height,
                length,
                maxLength,
                volume,
                maximumLoadingVolume,
                containerBottomShape);

            // Skips the one item between the constructor data and the permissible values.
            ++a_nOffset;
            container.permissibleHeight = a_parameters[a_nOffset].doubleValue;
            ++a_nOffset;
            container.permissibleVolume = a_parameters[a_nOffset].doubleValue;
            ++a_nOffset;
            // Values are multiplied by corresponding factors because of storing and display purposes in GUI.
            container.permissibleFillingLimit = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_HUNDREDTH;
            ++a_nOffset;
            // Scaled by 0.001, so 2500 becomes 2.5.
            container.measuringLineHeight = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_THOUSANDTH;
            ++a_nOffset;
            return container;
        }

        ///<summary>
        /// Creates the container system (part of TV4 / datenblatt) from the passed parameter.
        /// </summary>
        ///<param name="a_parameters">A tree of parameters  <see cref= "ITreeItem"/>.</param>  
        ///<param name="a_nOffset">The offset of a tree item <see cref="IXRIRIO.CoreObjects.ITreeItem"/> to start from.</param>
        ///<returns>The generated new <see cref="CContainerSystem"/>.</returns>
        ///<remarks>
        ///The index <paramref name="a_nOffset"/> is updated with each item to read.
        ///</remarks>
        public static CContainerSystem createContainerSystemFromData(IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            // Reads 5 items: the vehicle flag (1 means true, anything else false), total weight,
            // vehicle weight, payload and nominal capacity.
            CContainerSystem containerSysten = new CContainerSystem();
            containerSysten.isVehicle = a_parameters[a_nOffset].intValue == 1;
            ++a_nOffset;
            containerSysten.permissibleTotalWeight = a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            containerSysten.vehicleWeight = a_parameters[a_nOffset].intValue;
            ++a_nOffset;

            // The maxPayload setter stores its value in a static field, so this compares the
            // incoming payload with the value left by the previous call (0 at first), not with
            // data belonging to this instance. If it changed, the vehicle weight is derived from
            // it; otherwise the payload is derived. Example with a total of 40000: a stored 20000
            // against an incoming 25000 gives a payload of 25000 and a vehicle weight of 15000. If
            // the incoming value equals the stored one, the payload becomes 40000 minus the
            // vehicle weight read.
            if (containerSysten.maxPayload != a_parameters[a_nOffset].intValue)
            {
                containerSysten.maxPayload = a_parameters[a_nOffset].intValue;
                containerSysten.vehicleWeight = containerSysten.permissibleTotalWeight - containerSysten.maxPayload;
            }
            else
            {
                containerSysten.maxPayload = containerSysten.permissibleTotalWeight - containerSysten.vehicleWeight;
            }

            ++a_nOffset;
            containerSysten.nominalCapacity = (Trovis5007Enumerations.ENominalCapacity)a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            return containerSysten;
        }

        ///<summary>
        /// Creates the medium from <see cref="ITreeItem"/>. The itemtree contains data for the <see cref="Trovis5007Media.CMedium"/>.
        ///</summary>
        ///<param name="a_parameters">A tree of parameters</param>
        ///<param name="a_nOffset">The offset of a tree item <see cref="ITreeItem"/> to start from.</param>
        ///<returns>The generated medium from the parameters</returns>
        ///<remarks>
        ///The index <paramref name="a_nOffset"/> is updated with each item to read.
        ///</remarks>
        public static Trovis5007Media.CMedium createMediumFromData(IList<ITreeItem> a_parameters, ref int a_nOffset, Trovis5007Enumerations.EMediumFlags a_mediumFlags)
        {
            // Reads 23 items. The unit comes second and the shrink factor third, and the item
            // after the operating pressure is stepped over without being read.
            Trovis5007Media.CMedium medium = new Trovis5007Media.CMedium();
            medium.mediumFlags = a_mediumFlags;
            medium.code = a_parameters[a_nOffset].Value;
            ++a_nOffset;
            medium.unit = (Trovis5007Enumerations.EMediumUnit)a_parameters[a_nOffset].intValue;
            ++a_nOffset; 
            // Values are multiplied by corresponding factors because of storing and display purposes in GUI.
            medium.shrinkFactor = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_HUNDREDTH_THOUSANDTH;
            ++a_nOffset;
            // Densities arrive in ten-thousandths, so 10000 becomes 1.0.
            medium.rhoFluid = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_DENSITY;
            ++a_nOffset;
            medium.rhoStandardGas = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_DENSITY;
            ++a_nOffset;
            medium.rhoContainer = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_DENSITY;
            ++a_nOffset;
            medium.rhoMeasuringLine = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_DENSITY;
            ++a_nOffset;
            medium.rhoMixed = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_DENSITY;
            ++a_nOffset;
            medium.loadFillingLimit = a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            // Read as an integer and scaled by 0.01, so 9500 becomes 95.
            medium.operatingFillingLimit = a_parameters[a_nOffset].intValue * Trovis5007Constants.SCALING_FACTOR_HUNDREDTH;
            ++a_nOffset;
            // Any non-zero integer becomes true.
            medium.isPressureAdded = Convert.ToBoolean(a_parameters[a_nOffset].intValue);
            ++a_nOffset;
            medium.operatingPressure = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_THOUSANDTH;
            ++a_nOffset;
            ++a_nOffset;
            medium.usePressureData = Convert.ToBoolean(a_parameters[a_nOffset].intValue);
            ++a_nOffset;
            medium.demandedMinDifferentialPressure = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_HUNDREDTH;
            ++a_nOffset;
            medium.demandedMaxDifferentialPressure = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_HUNDREDTH;
            ++a_nOffset;
            medium.referenceEndValue = a_parameters[a_nOffset].doubleValue * Trovis5007Constants.SCALING_FACTOR_HUNDREDTH;
            ++a_nOffset;
            medium.isGasColumnCorrectionActive = Convert.ToBoolean(a_parameters[a_nOffset].intValue);
            ++a_nOffset;
            // The capacity and differential pressure values from here to the end of the block are
            // taken as integers without scaling.
            medium.maxCapacityNominal = a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            medium.safeCapacityNominal = a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            medium.usableCapacityWork = a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            medium.minDifferentialPressure = a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            medium.maxDifferentialPressure = a_parameters[a_nOffset].intValue;
            ++a_nOffset;
            return medium;
        }
        #endregion

        #region export
        public static void extractDataFromCharacteristic(Trovis5007Characteristics.CCharacteristic a_characteristic, IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            // The count item is not written back, only the pairs. A level of 1.5 is written as 1.5
            // / 0.00001, about 150000.
            ++a_nOffset; // jump over number of grid points
            for (int i = 0; i < a_characteristic.gridPoints.Count; i++)
            {
                a_parameters[a_nOffset].doubleValue = a_characteristic.gridPoints[i].level / Trovis5007Constants.SCALING_FACTOR_HUNDREDTH_THOUSANDTH;
                a_parameters[a_nOffset + 1].doubleValue = a_characteristic.gridPoints[i].volume / Trovis5007Constants.SCALING_FACTOR_HUNDREDTH_THOUSANDTH;
                a_nOffset += 2;
            }
        }

        /// <summary>
        /// Writes 13 items, the same number that createContainerFromData reads, so the block that
        /// follows keeps its position.
        /// </summary>
        public static void extractDataFromContainer(Trovis5007Containers.CContainer a_container, IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            // Skip container parameters that have no impact on the container anymore.
            a_nOffset += 3;

            // Radius and flanging radius are only written if the container has an end part.
            Trovis5007ContainerEnds.CContainerEnd containerEnd = (Trovis5007ContainerEnds.CContainerEnd)a_container.parts.FirstOrDefault(
                (Trovis5007Containers.CContainerPart item) =>item is Trovis5007ContainerEnds.CContainerEnd);

            // Values are divided by corresponding factors because of storing and display purposes in GUI.
            if (containerEnd != null)
            {
                // Written only when the container's parts include an end part; otherwise these two
                // items keep their previous values.
                a_parameters[a_nOffset].doubleValue = containerEnd.radius / Trovis5007Constants.SCALING_FACTOR_THOUSANDTH;
                a_parameters[a_nOffset + 1].doubleValue = containerEnd.flangingRadius / Trovis5007Constants.SCALING_FACTOR_THOUSANDTH;
            }
            // The offset moves past both items whether or not they were written.
            a_nOffset += 2;
            a_parameters[a_nOffset].doubleValue = a_container.diameter / Trovis5007Constants.SCALING_FACTOR_THOUSANDTH;
            ++a_nOffset;
            a_parameters[a_nOffset].doubleValue = a_container.height / Trovis5007Constants.SCALING_FACTOR_THOUSANDTH;
            ++a_nOffset;
            a_parameters[a_nOffset].doubleValue = a_container.volume;
            ++a_nOffset;
            // Writes the sum of the static column and the measuring line height.
            a_parameters[a_nOffset].doubleValue = a_container.staticColumn + a_container.measuringLineHeight;
            ++a_nOffset;
            a_parameters[a_nOffset].doubleValue = a_container.permissibleHeight;
            ++a_nOffset;
            a_parameters[a_nOffset].doubleValue = a_container.permissibleVolume;
            ++a_nOffset;
            // Divided by 0.01, the inverse of the scaling done when reading.
            a_parameters[a_nOffset].doubleValue = a_container.permissibleFillingLimit / Trovis5007Constants.SCALING_FACTOR_HUNDREDTH;
            ++a_nOffset;
            ++a_nOffset; // Skip mixed medium radio button.
        }

        /// <summary>
        /// Writes 5 items to match the 5 that createContainerSystemFromData reads; the flag and
        /// nominal capacity items are stepped over.
        /// </summary>
        public static void extractDataFromContainerSystem(CContainerSystem a_containerSysten, IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            ++a_nOffset; // Skip IsVehicle flag.
            a_parameters[a_nOffset].intValue = a_containerSysten.permissibleTotalWeight;
            ++a_nOffset;
            a_parameters[a_nOffset].intValue = a_containerSysten.vehicleWeight;
            ++a_nOffset;
            // The payload written here is the value derived while reading, which may differ from
            // the one entered.
            a_parameters[a_nOffset].intValue = a_containerSysten.maxPayload;
            ++a_nOffset;
            ++a_nOffset; // Skip nominal capacity radio button.
        }

        public static void extractDataFromMedium(Trovis5007Media.CMedium a_medium, IList<ITreeItem> a_parameters, ref int a_nOffset)
        {
            // The medium block spans 23 items, like the one createMediumFromData reads. Counted
            // from the start of the block, the two skipped items below sit where the reader found
            // the unit and the shrink factor.
            a_parameters[a_nOffset].Value = a_medium.code;
            ++a_nOffset;
            ++a_nOffset; // Skip unit controls.
            ++a_nOffset; // Skip unit controls.
            // Values are divided by corresponding factors because of storing and display purposes in GUI.
            a_parameters[a_nOffset].doubleValue = a_medium.rhoFluid / Trovis5007Constants.SCALING_FACTOR_DENSITY;
            ++a_nOffset;
            a_parameters[a_nOffset].doubleValue = a_medium.rhoStandardGas / Trovis5007Constants.SCALING_FACTOR_DENSITY;
            ++a_nOffset;
            a_parameters[a_nOffset].doubleValue = a_medium.rhoContainer / Trovis5007Constants.SCALING_FACTOR_DENSITY;
            ++a_nOffset;
            a_parameters[a_nOffset].doubleValue = a_medium.rhoMeasuringLine / Trovis5007Constants.SCALING_FACTOR_DENSITY;
            ++a_nOffset;
            a_parameters[a_nOffset].doubleValue = a_medium.rhoMixed / Trovis5007Constants.SCALING_FACTOR_DENSITY;
            ++a_nOffset;
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
            // neighbour, so 2.5 becomes 2; it throws on NaN, which is why NaN takes the plain cast
            // instead.
            a_parameters[a_nOffset].intValue = Double.IsNaN(a_medium.loadFillingLimit) ? (int)a_medium.loadFillingLimit : Convert.ToInt32(a_medium.loadFillingLimit);
            ++a_nOffset;
            // Rounded to whole hundredths: 95 / 0.01 gives 9499.999..., which would read back as 9499.
            a_parameters[a_nOffset].doubleValue = Math.Round(a_medium.operatingFillingLimit / Trovis5007Constants.SCALING_FACTOR_HUNDREDTH);
            ++a_nOffset;
            a_parameters[a_nOffset].intValue = a_medium.isPressureAdded ? 1 : 0;
            ++a_nOffset;
            // Divided by 0.001, the inverse of the scaling applied when reading.
            a_parameters[a_nOffset].doubleValue = a_medium.operatingPressure / Trovis5007Constants.SCALING_FACTOR_THOUSANDTH;
            ++a_nOffset;
            ++a_nOffset; ++a_nOffset; // Skip unit controls.
            a_parameters[a_nOffset].doubleValue = a_medium.demandedMinDifferentialPressure / Trovis5007Constants.SCALING_FACTOR_HUNDREDTH;
            ++a_nOffset;
            a_parameters[a_nOffset].doubleValue = a_medium.demandedMaxDifferentialPressure / Trovis5007Constants.SCALING_FACTOR_HUNDREDTH;
            ++a_nOffset;
            // The value is converted through the medium's own unit conversion before being divided
            // by 0.01.
            a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.referenceEndValue, a_medium.unit, a_medium.referenceEndValue) / Trovis5007Constants.SCALING_FACTOR_HUNDREDTH;
            ++a_nOffset;
            // Steps over the item that the reader takes as the gas column correction flag.
            ++a_nOffset;
            // The capacities are converted to the medium's unit but not scaled.
            a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.maxCapacityNominal, a_medium.unit, a_medium.referenceEndValue);
            ++a_nOffset;
            a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.safeCapacityNominal, a_medium.unit, a_medium.referenceEndValue);
            ++a_nOffset;
            a_parameters[a_nOffset].doubleValue = a_medium.convertFromCubicMetersToUnit(a_medium.usableCapacityWork, a_medium.unit, a_medium.referenceEndValue);
            ++a_nOffset;
            // Same NaN and rounding handling as for the load filling limit.
            a_parameters[a_nOffset].intValue = Double.IsNaN(a_medium.minDifferentialPressure) ? (int)a_medium.minDifferentialPressure : Convert.ToInt32(a_medium.minDifferentialPressure);
            ++a_nOffset;
            a_parameters[a_nOffset].intValue = Double.IsNaN(a_medium.maxDifferentialPressure) ? (int)a_medium.maxDifferentialPressure : Convert.ToInt32(a_medium.maxDifferentialPressure);
            ++a_nOffset;
        }
        #endregion
        #endregion
    }
}

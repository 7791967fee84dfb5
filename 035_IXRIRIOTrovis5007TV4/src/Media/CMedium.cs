/*
 * Holds one medium's densities, filling limits, capacities and differential pressures, and
 * converts between cubic meters of standard gas and display units. init derives all of these from
 * a CContainer and a CContainerSystem. mediumFlags tells init which input was edited, so that
 * input is kept and the dependent values are recomputed from it. With usePressureData set,
 * densities are solved back from referenceEndValue and the demanded pressures; otherwise the
 * demanded pressures are copied from the computed ones. For every unit, the two conversion methods
 * are inverses of each other.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using IXRIRIO.Common;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.Trovis5007_TV4.Containers;
using IXRIRIO.Trovis5007_TV4.Enumerations;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5007_TV4.Media
{
    /// <summary>
    /// Only IsMaxDP100Valid and IsMinDP100Valid raise property-changed events; the other setters
    /// store silently.
    /// </summary>
    public class CMedium : CNotifyPropertyChangedObject, IListMedium
    {
        /// <summary>
        /// Both filling limits are percentages and start at 100, so a medium allows full filling
        /// until init sets them.
        /// </summary>
        private double m_fLoadFillingLimit = 100.0;
        private double m_fOperatingFillingLimit = 100.0;
        private double m_fRelativeVolume;
        private double m_fRhoFluid;
        private double m_fRhoContainer;
        private double m_fRhoMeasuringLine;
        private double m_fRhoMixed;
        private double m_fRhoStandardGas;
        private double m_fShrinkFactor;
        private bool m_isMaxDP100Valid;
        private bool m_isMinDP100Valid;

        /// <summary>
        /// Inputs to init when usePressureData is set, and outputs copied from the computed
        /// pressures otherwise.
        /// </summary>
        public double demandedMaxDifferentialPressure { get; set; }
        public double demandedMinDifferentialPressure { get; set; }
        public bool isGasColumnCorrectionActive { get; set; }
        public bool isPressureAdded { get; set; }

        /// <summary>
        /// Gets/sets the load filling limit.
        /// </summary>
        public double loadFillingLimit
        {
            get { return m_fLoadFillingLimit; }
            set { m_fLoadFillingLimit = value; }
        }

        /// <summary>
        /// Bitmask; init tests single bits with &amp;, so several flags can be combined.
        /// </summary>
        public EMediumFlags mediumFlags { get; set; }
        public double operatingPressure { get; set; }
        public double referenceEndValue { get; set; }

        /// <summary>
        /// Gets/ sets the value for relative volume.
        /// </summary>
        public double relativeVolume
        {
            get { return m_fRelativeVolume; }
            set { m_fRelativeVolume = value; }
        }

        /// <summary>
        /// Gets/sets the rho value (in [kg/m^3]) of the container.
        /// </summary>
        public double rhoContainer
        {
            get { return m_fRhoContainer; }
            set { m_fRhoContainer = value; }
        }

        /// <summary>
        /// Gets/sets the rho value (in [kg/m^3]) of the medium.
        /// </summary>
        public double rhoFluid
        {
            get { return m_fRhoFluid; }
            set { m_fRhoFluid = value; }
        }

        /// <summary>
        /// Gets/sets the rho value (in [kg/m^3]) of the density measuring line.
        /// </summary>
        public double rhoMeasuringLine
        {
            get { return m_fRhoMeasuringLine; }
            set { m_fRhoMeasuringLine = value; }
        }

        /// <summary>
        /// Gets/sets the rho value (in [kg/m^3]) of the fluid mixed with components.
        /// </summary>
        public double rhoMixed
        {
            get { return m_fRhoMixed; }
            set { m_fRhoMixed = value; }
        }

        public double rhoStandardGas
        {
            get { return m_fRhoStandardGas; }
            set { m_fRhoStandardGas = value; }
        }

        /// <summary>
        /// Gets/sets the shrink factor with which the maximum or safe filling height was shrinked according to the medium density.
        /// </summary>
        public double shrinkFactor
        {
            get { return m_fShrinkFactor; }
            set { m_fShrinkFactor = value; }
        }

        public bool usePressureData { get; set; }
        public string code { get; set; }

        /// <summary>
        /// Gets/sets the IsMaxDP100Valid flag.
        /// </summary>
        public bool IsMaxDP100Valid
        {
            get { return m_isMaxDP100Valid; }
            set
            {
                // Raises the event only on a real change, so setting the same value twice notifies
                // once.
                if (value != m_isMaxDP100Valid) {
                    m_isMaxDP100Valid = value;
                    raisePropertyChangedEvent("IsMaxDP100Valid");
                }
            }
        }

        /// <summary>
        /// Gets/sets the IsMinDP100Valid flag.
        /// </summary>
        public bool IsMinDP100Valid
        {
            get { return m_isMinDP100Valid; }
            set
            {
                // Same change-only notification as IsMaxDP100Valid.
                if (value != m_isMinDP100Valid) {
                    m_isMinDP100Valid = value;
                    raisePropertyChangedEvent("IsMinDP100Valid");
                }
            }
        }

        public double maxCapacityNominal { get; set; }
        public double maxDifferentialPressure { get; set; }
        public double minDifferentialPressure { get; set; }

        /// <summary>
        /// Gets/sets the operating filling limit.
        /// </summary>
        public double operatingFillingLimit
        {
            get { return m_fOperatingFillingLimit; }
            set { m_fOperatingFillingLimit = value; }
        }

        public double safeCapacityNominal { get; set; }
        public EMediumUnit unit { get; set; }
        public double usableCapacityWork { get; set; }

        /// <summary>
        /// Converts from cubic meters to selected unit.
        /// </summary>
        /// <param name="a_fBaseValue">value in cubic meters.</param>
        /// <param name="a_unit">selected unit.</param>
        /// <param name="a_fRelativeVolume">relative volume.</param>
        public double convertFromCubicMetersToUnit(
            double a_fBaseValue,
            EMediumUnit a_unit,
            double a_fRelativeVolume)
        {
            double l_fFactor;

            // Standard-gas cubic meters are multiplied by a unit factor; PERCENT and LITER return
            // their own formulas directly.
            switch (a_unit) {
            case EMediumUnit.KILOGRAM:
                // Volume times standard-gas density gives mass in kg.
                l_fFactor = m_fRhoStandardGas;
                break;
            case EMediumUnit.CUBIC_METER:
                l_fFactor = 1;
                break;
            case EMediumUnit.CUBIC_FEET:
                // Cubic feet per cubic meter.
                l_fFactor = 35.314667;
                break;
            case EMediumUnit.POUND:
                // Kilograms converted to pounds at 2.2046226 lb/kg.
                l_fFactor = m_fRhoStandardGas * 2.2046226;
                break;
            case EMediumUnit.PERCENT:
                // Share of a_fRelativeVolume: 3 of 12 gives 25. A zero a_fRelativeVolume gives
                // infinity or NaN, not an exception.
                return a_fBaseValue / a_fRelativeVolume * 100.0;
            case EMediumUnit.LITER:
                // Standard-gas mass divided by liquid density gives liquid cubic meters, times
                // 1000 gives liters; example: 1 m³, rhoStandardGas 2, rhoFluid 1000 gives 2
                // liters.
                return m_fRhoStandardGas * a_fBaseValue * 1000.0 / m_fRhoFluid;
            default:
                // Any unit not handled above throws NotSupportedException.
                throw new System.NotSupportedException(
                    String.Format(
                        "Unknown or not supported unit {0}!",
                        a_unit));
            }
            return a_fBaseValue * l_fFactor;
        }

        /// <summary>
        /// Converts from the selected unit to cubic meters.
        /// </summary>
        /// <param name="a_fValue">value in the selected unit.</param>
        /// <param name="a_unit">selected unit.</param>
        /// <param name="a_fRelativeVolume">relative volume.</param>
        public double convertFromUnitToCubicMeters(
            double a_fValue,
            EMediumUnit a_unit,
            double a_fRelativeVolume)
        {
            double l_fFactor;

            switch (a_unit) {
            case EMediumUnit.KILOGRAM:
                // Reciprocal factors of the forward conversion; a zero rhoStandardGas yields
                // infinity.
                l_fFactor = 1.0 / m_fRhoStandardGas;
                break;
            case EMediumUnit.CUBIC_METER:
                l_fFactor = 1;
                break;
            case EMediumUnit.CUBIC_FEET:
                l_fFactor = 1.0 / 35.314667;
                break;
            case EMediumUnit.POUND:
                l_fFactor = 1.0 / (m_fRhoStandardGas * 2.2046226);
                break;
            case EMediumUnit.PERCENT:
                // PERCENT is relative to a_fRelativeVolume. Example: 25 of 12 gives 3.
                return a_fValue * a_fRelativeVolume / 100.0;
            case EMediumUnit.LITER:
                // Inverse of the LITER branch: 2 liters with rhoFluid 1000 and rhoStandardGas 2
                // gives 1 m³.
                return a_fValue * m_fRhoFluid / (m_fRhoStandardGas * 1000.0);
            default:
                throw new System.NotSupportedException(
                    String.Format(
                        "Unknown or not supported unit {0}!",
                        a_unit));
            }
            return a_fValue * l_fFactor;
        }

        /// <summary>
        /// Gets the capacity nominal for the volume.
        /// </summary>
        /// <param name="a_fVolume">value of the volume.</param>
        public double getCapacityNominalForVolume(double a_fVolume)
        {
            // Geometric volume scaled by the cube of the shrink factor, turned into liquid mass by
            // rhoFluid, then into standard-gas m³; example: 10 m³, shrink 1, rhoFluid 1000,
            // rhoStandardGas 2 gives 5000.
            return a_fVolume * System.Math.Pow(shrinkFactor, 3.0) * rhoFluid / rhoStandardGas;
        }

        /**
          * Initializes the medium.
          * 
          * @param   a_container Container.
          * @param   a_containerSystem   Container system.  
        */
        public void init(CContainer a_container, CContainerSystem a_containerSystem)
        {
            // Gas densities are only cleared when this flag is set, so an unflagged call keeps the
            // stored densities.
            if ((mediumFlags & EMediumFlags.GAS_COLUMN_CORRECTION_CHANGED) == EMediumFlags.GAS_COLUMN_CORRECTION_CHANGED
                    && !isGasColumnCorrectionActive) {
                rhoContainer = 0;
                rhoMeasuringLine = 0;
            }

            // SAFE nominal capacity measures against the permissible volume, otherwise against the
            // full volume; volumes scale with shrinkFactor cubed, e.g. 10 m³ at 0.9 gives 7.29.
            relativeVolume = a_containerSystem.nominalCapacity == ENominalCapacity.SAFE ? a_container.permissibleVolume : a_container.volume;
            relativeVolume *= System.Math.Pow(shrinkFactor, 3.0);

            if (usePressureData) {
                if ((mediumFlags & EMediumFlags.REFERENCE_END_VALUE_CHANGED) != EMediumFlags.REFERENCE_END_VALUE_CHANGED) {
                    // NaN, e.g. from 0/0, is stored as 0; an infinite quotient is kept.
                    referenceEndValue = double.IsNaN(rhoFluid * relativeVolume / rhoStandardGas) ? 0 : rhoFluid * relativeVolume / rhoStandardGas;
                } else {
                    // A percentage refers to the full reference end value in m³ (standard gas), the
                    // value the branch above gives.
                    referenceEndValue = double.IsNaN(convertFromUnitToCubicMeters(referenceEndValue, unit, rhoFluid * relativeVolume / rhoStandardGas)) ?
                        0 : convertFromUnitToCubicMeters(referenceEndValue, unit, rhoFluid * relativeVolume / rhoStandardGas);
                }

                // Heights scale linearly with shrinkFactor, unlike the cubed volume.
                double l_fContainerColumn = a_containerSystem.nominalCapacity == ENominalCapacity.SAFE ? a_container.permissibleHeight : a_container.staticColumn;
                l_fContainerColumn *= shrinkFactor;

                //if the nominal capacity type has been changed the demanded differential must be calculated with the new data from the container)
                if ((mediumFlags & EMediumFlags.NOMINAL_CAPACITY_TYPE_CHANGED) == EMediumFlags.NOMINAL_CAPACITY_TYPE_CHANGED) {
                    demandedMaxDifferentialPressure =
                                        (l_fContainerColumn * (rhoFluid - rhoContainer)
                                        + a_container.measuringLineHeight * (rhoFluid - rhoMeasuringLine)
                                        + a_container.staticColumn * (rhoContainer - rhoMeasuringLine))
                                        * 9.80665 / 100.0;
                }

                // Inverts the referenceEndValue formula so rhoFluid matches the reference end
                // value; a zero relativeVolume makes it infinite or NaN.
                rhoFluid = referenceEndValue * rhoStandardGas / relativeVolume;
                // The demanded pressure span equals the column term, so rhoContainer is solved
                // from it. With the example above, a span of 196.133 gives rhoFluid minus 1000,
                // i.e. 0.
                rhoContainer = rhoFluid - (demandedMaxDifferentialPressure - demandedMinDifferentialPressure) * 100.0 / (l_fContainerColumn * 9.80665);
                // Solves rhoMeasuringLine so the level-zero terms (measuring line and static
                // column) equal demandedMinDifferentialPressure.
                rhoMeasuringLine = (a_container.staticColumn * rhoContainer +
                                        a_container.measuringLineHeight * rhoFluid - demandedMinDifferentialPressure * 100.0 / 9.80665)
                                        / (a_container.staticColumn + a_container.measuringLineHeight);
            } else {
                // Without pressure data, the reference end value always follows the densities and
                // relativeVolume.
                referenceEndValue = double.IsNaN(rhoFluid * relativeVolume / rhoStandardGas) ? 0 : rhoFluid * relativeVolume / rhoStandardGas;
            }

            //the load filling level should be calculated only if the container is a vehicle
            if (a_containerSystem.isVehicle && a_containerSystem.vehicleWeight != 0) {
                // Percentage of the shrunk volume that maxPayload of fluid fills: payload 8000 kg,
                // rhoFluid 1000, 10 m³, shrink 1 gives 80.
                loadFillingLimit =
                  100.0 * a_containerSystem.maxPayload / (rhoFluid * a_container.volume * System.Math.Pow(shrinkFactor, 3.0));
                if (loadFillingLimit > a_container.permissibleFillingLimit) {
                    loadFillingLimit = a_container.permissibleFillingLimit;
                }
            } else {
                // Non-vehicles, and vehicles with vehicleWeight 0, use the container's permissible
                // limit directly.
                loadFillingLimit = a_container.permissibleFillingLimit;
            }
            if ((mediumFlags & EMediumFlags.MIXED_DENSITY_CHANGED) == EMediumFlags.MIXED_DENSITY_CHANGED) {
                if (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE) {
                    // Rounded to a whole percent, ties to even; loadFillingLimit 0 makes the
                    // quotient infinite.
                    operatingFillingLimit = System.Math.Round(
                        100.0 * a_container.permissibleFillingLimit * rhoMixed / (rhoFluid * loadFillingLimit), MidpointRounding.ToEven);
                } else {
                    // Example: loadFillingLimit 80, rhoMixed 900, rhoFluid 1000 gives 72; ties
                    // round away from zero.
                    operatingFillingLimit = System.Math.Round(loadFillingLimit * rhoMixed / rhoFluid, MidpointRounding.AwayFromZero);
                }
            }

            // Under SAFE the operating limit may reach 100, otherwise it may not exceed the load
            // limit.
            double l_fTempOFLimit = a_containerSystem.nominalCapacity == ENominalCapacity.SAFE ? 100.0 : loadFillingLimit;

            if (operatingFillingLimit > l_fTempOFLimit) {
                operatingFillingLimit = l_fTempOFLimit;
            }

            // Inverse of the mixed-density branch, so rhoMixed and operatingFillingLimit stay
            // consistent whichever one was edited.
            if ((mediumFlags & EMediumFlags.MIXED_DENSITY_CHANGED) != EMediumFlags.MIXED_DENSITY_CHANGED) {
                if (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE) {
                    rhoMixed = rhoFluid * loadFillingLimit * operatingFillingLimit / (100.0 * a_container.permissibleFillingLimit);
                } else {
                    rhoMixed = operatingFillingLimit * rhoFluid / loadFillingLimit;
                }
            }

            // NaN results are stored as 0 for all three capacities.
            maxCapacityNominal = double.IsNaN(getCapacityNominalForVolume(a_container.volume)) ? 0 : getCapacityNominalForVolume(a_container.volume);
            safeCapacityNominal = double.IsNaN(maxCapacityNominal * loadFillingLimit / 100.0) ? 0 : maxCapacityNominal * loadFillingLimit / 100.0;
            // Enum value 0 selects the maximum capacity, any other the safe one; example: max
            // 5000, load 80, operating 90 gives safe 4000 and usable 3600.
            double l_fTempRefCpNominal = (int)a_containerSystem.nominalCapacity == 0 ? maxCapacityNominal : safeCapacityNominal;
            usableCapacityWork = double.IsNaN(l_fTempRefCpNominal * operatingFillingLimit / 100.0) ? 0 : l_fTempRefCpNominal * operatingFillingLimit / 100.0;

            // Pressure at empty level, rounded to a whole number away from zero; the maximum below
            // is not rounded.
            minDifferentialPressure = System.Math.Round(a_containerSystem.calculateDifferentialPressure(0, a_container, this), MidpointRounding.AwayFromZero);
            double l_fContainerLevel = a_container.staticColumn;
            if (a_containerSystem.nominalCapacity == ENominalCapacity.SAFE) {
                // Under SAFE, the maximum pressure is taken at the level holding loadFillingLimit
                // percent of the volume, instead of the static column.
                l_fContainerLevel = a_container.getLevelForVolume(loadFillingLimit * a_container.volume / 100.0);
            }
            maxDifferentialPressure = a_containerSystem.calculateDifferentialPressure(l_fContainerLevel, a_container, this);

            if (usePressureData) {
                // Computed pressures are clamped into the demanded range.
                if (maxDifferentialPressure > demandedMaxDifferentialPressure) {
                    maxDifferentialPressure = demandedMaxDifferentialPressure;
                }
                if (minDifferentialPressure < demandedMinDifferentialPressure) {
                    minDifferentialPressure = demandedMinDifferentialPressure;
                }
            } else {
                // Demanded pressures mirror the computed ones, with a negative minimum stored as
                // 0.
                demandedMaxDifferentialPressure = maxDifferentialPressure;
                demandedMinDifferentialPressure = minDifferentialPressure < 0 ? 0 : minDifferentialPressure;
            }
        }
    }
}

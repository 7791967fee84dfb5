using Trovis5007Enumerations = IXRIRIO.Trovis5007_TV4.Enumerations;
using Trovis5007Containers = IXRIRIO.Trovis5007_TV4.Containers;
using Trovis5007Constants = IXRIRIO.Trovis5007_TV4.CTrovis5007Constants;
using Trovis5007Media = IXRIRIO.Trovis5007_TV4.Media;

namespace IXRIRIO.Trovis5007_TV4
{
    /// <summary>
    /// Holds the vehicle weight data read by CMediaFactory.createContainerSystemFromData. It also
    /// computes the differential pressure for a medium in a container.
    /// </summary>
    public class CContainerSystem
    {

	    /// <summary>
	    /// This field is static, so every instance shares one payload.
	    /// createContainerSystemFromData compares the incoming value against whatever the previous
	    /// instance left here.
	    /// </summary>
	    private static int m_maxPayload;

        #region properties
        /// <summary>
        /// Is container system?
        /// </summary>
        public bool isVehicle { get; set; }

        /// <summary>
        /// The total allowable weight (loaded weight), which is listed in the documents.
        /// [in kg]
        /// </summary>
        public int permissibleTotalWeight { get; set; }

        /// <summary>
        /// The weight of the vehicle when empty (unladen weight).
        /// [in kg]
        /// </summary>
        public int vehicleWeight { get; set; }

        /// <summary>
        /// The nominal capacity (max possible capacity) achieved with:
        /// - Maximum operating overpressure (operating pressure).
        /// - Maximum filling volume (filling limit),
        /// - 55▫% medium discharge.
        /// [in l]
        /// </summary>
        public int maxPayload
        {
            get
            {
                return m_maxPayload;
            }
            set
            {
                m_maxPayload = value;
            }
        }

        /// <summary>
        /// The amount of medium remaining in the container after discharge (nominal capacity):
        /// - Minimum operating pressure (operating pressure).
        /// - Maximum filling volume (filling level).
        /// [in l]
        /// </summary>
        public Trovis5007Enumerations.ENominalCapacity nominalCapacity { get; set; }

        #endregion

        #region methods
        /// <summary>
        /// Calculate pressure.
        /// </summary>
        /// <param name="a_fRelativHeight">Relative height of the medium level and measuring line</param>
        /// <param name="a_container">Container</param>
        /// <param name="a_medium">Medium</param>
        /// <returns>Differential pressure</returns>
        public double calculateDifferentialPressure(double a_fRelativHeight, Trovis5007Containers.CContainer a_container, Trovis5007Media.CMedium a_medium)
        {
            // Level term: the medium height above the measuring line, weighted by the liquid
            // density minus the density of the gas above it.
            double fDensityDifferenceMedium = a_fRelativHeight * (a_medium.rhoFluid - a_medium.rhoContainer);
            // The measuring line itself is weighted against the liquid density.
            double fDensityDifferenceContainer = a_container.measuringLineHeight * (a_medium.rhoFluid - a_medium.rhoMeasuringLine);
            // Static gas column term, weighted by container gas density minus measuring line
            // density.
            double fGasColumn = a_container.staticColumn * (a_medium.rhoContainer - a_medium.rhoMeasuringLine);

            // Sum of the three height-times-density terms, scaled by g and shrinkFactor / 100.
            // Example: terms summing to 500 with shrinkFactor 1 give 500 * 9.80665 / 100 = 49.03.
            return (fDensityDifferenceMedium + fDensityDifferenceContainer + fGasColumn) * Trovis5007Constants.GRAVITY * a_medium.shrinkFactor / 100d;
        }

        #endregion

    }
}

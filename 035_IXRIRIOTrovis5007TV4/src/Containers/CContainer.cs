using IXRIRIO.Trovis5007_TV4.Characteristics;
using IXRIRIO.Trovis5007_TV4.Containers.ContainerEnds;
using IXRIRIO.Trovis5007_TV4.Containers.ContainerMiddleParts;
using IXRIRIO.Trovis5007_TV4.Enumerations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace IXRIRIO.Trovis5007_TV4.Containers
{
    /// <summary>
    /// Container entity consiting of different container parts
    /// </summary>
    public class CContainer : IContainer
    {
        #region fields
        /// <summary>
        /// Order matters: the bottom end is inserted at index 0 and the top end appended, so level
        /// and volume walks run from the bottom part upward.
        /// </summary>
        private List<CContainerPart> m_parts = new List<CContainerPart>(); //!< Parts of the container
        private EKnownParameters m_knownParameters; //!< Known parameters
        private Double m_fPermissibleFillingLimit; //!< Permissible filling limit
        private Double m_fDiameter; //!< Diameter
        private Double m_fMaxDiameter; //!< Maximum Diameter
        private Double m_fHeight; //!< Height
        private Double m_fPermissibleHeight; //!< Permissible height
        private Double m_fPermissibleVolume; //!< Permissible volume
        private Double m_fRadius; //!< Radius
        private Double m_fFlangingRadius; //!< Flanging radius
        private Double m_fVolume; //!< Volume
        #endregion

        #region members

        #region IContainer Members

        /// <summary>
        /// Valid flag
        /// </summary>
        public Boolean isValid { get; private set; } = true;

        /// <summary>
        /// Validity Message
        /// </summary>
        public String validityMessage { get; private set; } = String.Empty;

        /// <summary>
        /// Diameter
        /// </summary>
        public Double diameter
        {
            // Before init adds parts the constructor value is reported; afterwards the widest part
            // wins.
            get
            {
                if (parts == null || parts.Count == 0)
                {
                    return m_fDiameter;
                }
                else
                {
                    // Max over the parts means a characteristic part with no cones would throw
                    // here.
                    return parts.Select(item => item.diameter).Max();
                }
            }
        }

        /// <summary>
        /// Container type
        /// </summary>
        public EContainerType type { get; private set; }

        /// <summary>
        /// Bottom shape
        /// </summary>
        public EContainerBottomShape bottomShape { get; set; }

        /// <summary>
        /// Height
        /// </summary>
        public Double height
        {
            get
            {
                if (parts == null || parts.Count == 0)
                {
                    return m_fHeight;
                }
                else
                {
                    // Height of an initialised container is the stacked height of its parts, not
                    // the constructor value.
                    return m_parts.Sum(item => item.height);
                }
            }
        }

        /// <summary>
        /// Parts of the container
        /// </summary>
        public List<CContainerPart> parts
        {
            get
            {
                return m_parts;
            }
        }

        /// <summary>
        /// Permissible filling limit
        /// </summary>
        public Double permissibleFillingLimit
        {
            get
            {
                // NaN is read as 0 so callers never see NaN, but the stored field keeps NaN and
                // determinePermissibleValues still computes with it.
                if (!Double.IsNaN(m_fPermissibleFillingLimit))
                {
                    return m_fPermissibleFillingLimit;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                m_fPermissibleFillingLimit = value;
            }
        }

        /// <summary>
        /// Permissible Height
        /// </summary>
        public Double permissibleHeight
        {
            get
            {
                if (!Double.IsNaN(m_fPermissibleHeight))
                {
                    return m_fPermissibleHeight;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                m_fPermissibleHeight = value;
            }
        }

        /// <summary>
        /// Permissible Volume
        /// </summary>
        public Double permissibleVolume
        {
            get
            {
                if (!Double.IsNaN(m_fPermissibleVolume))
                {
                    return m_fPermissibleVolume;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                m_fPermissibleVolume = value;
            }
        }

        /// <summary>
        /// Static column
        /// </summary>
        public Double staticColumn
        {
            get
            {
                // A horizontal cylinder (angle 0) fills across its diameter, so the liquid column
                // is the diameter; every other supported type is vertical and uses the full
                // height.
                if (this.angle != 0)
                {
                    return height;
                }
                else
                {
                    return diameter;
                }
            }
        }

        /// <summary>
        /// Volume
        /// </summary>
        public Double volume
        {
            get
            {
                if (parts == null || parts.Count == 0)
                {
                    return m_fVolume;
                }
                else
                {
                    // Volume of an initialised container is the sum of its parts, so it changes
                    // whenever a part's volume is set.
                    return m_parts.Sum(item => item.volume);
                }
            }
        }

        /// <summary>
        /// Weight
        /// </summary>
        public Double weight
        {
            get
            {
                return m_parts.Sum(item => item.weight);
            }
        }

        /// <summary>
        /// Measuring line height
        /// </summary>
        public Double measuringLineHeight { get; set; }

        #endregion

        #region ICylinderLikeContainer Members

        /// <summary>
        /// Angle
        /// </summary>
        public Int32 angle { get; private set; }


        #endregion

        #endregion

        #region constructor/destructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_type">Container type</param>
        /// <param name="a_knownParameters">Known parameters to determine the other parameters</param>
        /// <param name="a_fRadius">Radius</param>
        /// <param name="a_fFlangingRadius">Flanging radius</param>
        /// <param name="a_fDiameter">Diameter</param>
        /// <param name="a_fMaxDiameter">Maximum Diameter</param>
        /// <param name="a_fHeight">Height</param>
        /// <param name="a_fVolume">Volume</param>
        /// <param name="a_bottomShape">Bottom shape</param>
        /// <exception cref="System.NotSupportedException">Containertyp currently not supported!</exception>
        public CContainer(EContainerType a_type,
                          EKnownParameters a_knownParameters,
                                      Double a_fRadius,
                                      Double a_fFlangingRadius,
                                      Double a_fDiameter,
                                      Double a_fMaxDiameter,
                                      Double a_fHeight,
                                      Double a_fVolume,
                          EContainerBottomShape a_bottomShape)
        {
            this.type = a_type;
            this.m_knownParameters = a_knownParameters;
            this.m_fRadius = a_fRadius;
            this.m_fFlangingRadius = a_fFlangingRadius;
            this.m_fDiameter = a_fDiameter;
            this.m_fMaxDiameter = a_fMaxDiameter;
            this.m_fHeight = a_fHeight;
            this.m_fVolume = a_fVolume;
            this.bottomShape = a_bottomShape;

            // Angle is fixed here and steers every level/volume calculation: 0 for horizontal, 90
            // for vertical, ball and characteristic.
            switch (a_type)
            {
                case EContainerType.HORIZONTAL_CYLINDER:
                    this.angle = 0;
                    break;
                case EContainerType.VERTICAL_CYLINDER:
                case EContainerType.BALL:
                case EContainerType.CHARACTERISTIC:
                    this.angle = 90;
                    break;
                default:
                    throw new NotSupportedException(String.Format("Containertyp currently not supported! Type:{0}", type.ToString()));
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Get the container position
        /// </summary>
        /// <param name="a_containerPart">Container part for determining the position</param>
        /// <returns>Position in the container</returns>
        public int getContainerPosition(CContainerPart a_containerPart)
        {
            return parts.IndexOf(a_containerPart);
        }

        /// <summary>
        /// Get the height for a given volume
        /// </summary>
        /// <param name="a_fVolume">Volume</param>
        /// <returns>Level</returns>
        public double getLevelForVolume(double a_fVolume)
        {
            // sum of the level in container
            Double fLevel = 0;

            foreach (CContainerPart part in this.parts)
            {
                // For horizontal containers every part sees the same level, so the whole container
                // is searched for the level; each pass overwrites fLevel with the same result.
                if (angle == 0)
                {
                    // determine level for a volume of a horizontal container part
                    fLevel = CMediaFactory.approximateValue(a_fVolume, this.diameter, a_fLevel => this.getVolumeForLevel(a_fLevel));
                }
                else if (angle == 90)
                {
                    // determine level for a volume of a vertical container part
                    if (a_fVolume <= 0)
                    {
                        // Stops once all volume is placed so higher parts add no level.
                        break;
                    }
                    // Vertical parts are stacked: each part takes what volume it can, the rest
                    // goes to the part above. Example: 5 left, bottom part holds 2, gives its full
                    // height and passes 3 upward.
                    fLevel += part.getLevelForVolume(a_fVolume);
                    a_fVolume -= part.volume;
                }
            }
            return fLevel;
        }

        /// <summary>
        /// Get the volume for a given high
        /// </summary>
        /// <param name="a_fLevel">Level</param>
        /// <returns>Volume</returns>
        /// <exception cref="System.NotImplementedException">Determine the volume for diagonal containers is not implemented!</exception>
        public Double getVolumeForLevel(
          Double a_fLevel
        )
        {
            Double fFilledVolume = 0;

            foreach (CContainerPart containerPart in m_parts)
            {
                // Horizontal parts lie side by side and all share the same level, so each one adds
                // its own cross-sectional fill.
                if (angle == 0)
                {
                    // determine volume for a level of a horizontal container part
                    fFilledVolume += containerPart.getVolumeForLevel(a_fLevel);                    
                }
                else if (angle == 90)
                {
                    // determine volume for a level of a vertical container part
                    if (a_fLevel <= 0)
                    {
                        break;
                    }
                    fFilledVolume += containerPart.getVolumeForLevel(a_fLevel);
                    // The level handed to the next part up is measured from that part's own base.
                    a_fLevel -= containerPart.height;
                }
                else
                {
                    // Reached for any angle other than 0 or 90.
                    throw new NotImplementedException("Determine the volume for diagonal containers is not implemented!");
                }
            }
            return fFilledVolume;
        }

        /// <summary>
        /// Initialization
        /// </summary>
        /// <exception cref="System.NotSupportedException">This type of the unkown value is not supported!</exception>
        /// <exception cref="System.NotSupportedException">Bottom shape is currently not supported!</exception>
        /// <exception cref="System.NotSupportedException">Containertyp currently not supported! Type:{0}</exception>
        [DebuggerStepThrough]
        public void init()
        {
            this.init(null);
        }

        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="a_oldGridPoints">Old grid points of the characteristic container</param>
        /// <exception cref="System.ArgumentNullException">No grid points given to determine the characteristic container!</exception>
        /// <exception cref="System.NotSupportedException">This type of the unkown value is not supported!</exception>
        /// <exception cref="System.NotSupportedException">Bottom shape is currently not supported!</exception>
        /// <exception cref="System.NotSupportedException">Containertyp currently not supported! Type:{0}</exception>
        [DebuggerStepThrough]
        public void init(List<CGridPoint> a_oldGridPoints)
        {
            // The plain init treats the filling limit as the given value and derives permissible
            // volume and height from it.
            this.init(a_oldGridPoints, EPermissibleParameter.FILLING_LEVEL_CHANGED);
        }

        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="a_oldGridPoints">Old grid points of the characteristic container</param>
        /// <param name="a_permissibleParameter">Permissible parameter</param>
        /// <exception cref="System.ArgumentNullException">No grid points given to determine the characteristic container!</exception>
        /// <exception cref="System.NotSupportedException">This type of the unkown value is not supported!</exception>
        /// <exception cref="System.NotSupportedException">Bottom shape is currently not supported!</exception>
        /// <exception cref="System.NotSupportedException">Containertyp currently not supported! Type:{0}</exception>
        public void init(List<CGridPoint> a_oldGridPoints, EPermissibleParameter a_permissibleParameter)
        {
            // init heuristic parameters
            switch (this.type)
            {
                // ball
                case EContainerType.BALL:
                    // A ball is modelled as two radius ends of half the diameter with no middle
                    // part.
                    this.bottomShape = EContainerBottomShape.VIA_RADIUS;
                    if (m_knownParameters == EKnownParameters.VOLUME)
                    {
                        // volume = (PI*diameter³)/6 <=> diameter = ³sqrt((6*volume)/PI), known
                        // before the ends take their radius from it.
                        m_fDiameter = Math.Pow((6 * this.m_fVolume) / Math.PI, 1.0 / 3.0);
                    }
                    m_fRadius = m_fDiameter / 2;
                    break;
                // characteristic
                case EContainerType.CHARACTERISTIC:
                    this.bottomShape = EContainerBottomShape.FLAT;
                    m_knownParameters = EKnownParameters.HEIGHT_VOLUME_GRID_POINTS;
                    // Characteristic containers always have a flat bottom and take their shape
                    // only from the grid points.
                    this.parts.Add(new CCharacteristicContainerPart(this));
                    break;
                // cylinder
                case EContainerType.VERTICAL_CYLINDER:
                case EContainerType.HORIZONTAL_CYLINDER:
                    this.parts.Add(new CCylindricContainerPart(this));
                    break;
                // containertype currently not supported
                default:
                    throw new NotSupportedException(string.Format("Containertyp currently not supported! Type:{0}", this.type.ToString()));
            }

            // set container ends
            switch (this.bottomShape)
            {
                case EContainerBottomShape.BASKET_ARCH:
                    // Ends are added after the middle part so the insert at 0 puts one below it
                    // and the add puts one above it.
                    this.parts.Insert(0, new CBasketArchContainerEnd(this));
                    this.parts.Add(new CBasketArchContainerEnd(this));
                    break;
                case EContainerBottomShape.DISHED_END:
                    this.parts.Insert(0, new CDishedEndBottom(this));
                    this.parts.Add(new CDishedEndBottom(this));
                    break;
                case EContainerBottomShape.VIA_RADIUS:
                    this.parts.Insert(0, new CRadiusContainerEnd(this, m_fRadius));
                    this.parts.Add(new CRadiusContainerEnd(this, m_fRadius));
                    break;
                case EContainerBottomShape.VIA_RADIUS_FLANGING_RADIUS:
                    this.parts.Insert(0, new CRadiusFlangingRadiusContainerEnd(
                        this, m_fRadius, m_fFlangingRadius));
                    this.parts.Add(new CRadiusFlangingRadiusContainerEnd(
                        this, m_fRadius, m_fFlangingRadius));
                    break;
                case EContainerBottomShape.FLAT:
                    break;
                default:
                    throw new NotSupportedException("Bottom shape is currently not supported!");
            }

            // determine the unknown values
            switch (this.m_knownParameters)
            {
                case EKnownParameters.DIAMETER_HEIGHT:
                    {
                        // The middle cylinder gets whatever height the two ends leave over; ends
                        // are initialised first so their heights are known.
                        Double height = m_fHeight;
                        foreach (CContainerEnd containerEnd in this.parts.OfType<CContainerEnd>())
                        {
                            containerEnd.init(m_fDiameter);
                            height -= containerEnd.height;
                        }
                        foreach (CCylindricContainerPart cylindricContainerPart in this.parts.OfType<CCylindricContainerPart>())
                        {
                            cylindricContainerPart.diameter = m_fDiameter;
                            cylindricContainerPart.height = height;
                            cylindricContainerPart.volume = cylindricContainerPart.getVolumeForHeight(cylindricContainerPart.height);
                        }
                        break;
                    }
                case EKnownParameters.DIAMETER_VOLUME:
                    {
                        // Same as above but by volume: the cylinder takes the volume left after
                        // both ends.
                        Double volume = m_fVolume;
                        foreach (CContainerEnd containerEnd in this.parts.OfType<CContainerEnd>())
                        {
                            containerEnd.init(m_fDiameter);
                            volume -= containerEnd.volume;
                        }
                        foreach (CCylindricContainerPart cylindricContainerPart in this.parts.OfType<CCylindricContainerPart>())
                        {
                            cylindricContainerPart.diameter = m_fDiameter;
                            cylindricContainerPart.volume = volume;
                            cylindricContainerPart.height = cylindricContainerPart.getHeightForVolume(cylindricContainerPart.volume);
                        }
                        break;
                    }
                case EKnownParameters.HEIGHT_VOLUME:
                    // Diameter is unknown here, so it is searched up to m_fMaxDiameter until the
                    // total volume matches m_fVolume; every trial re-initialises the ends and
                    // middle.
                    this.m_fDiameter = CMediaFactory.approximateValue(this.m_fVolume, this.m_fMaxDiameter, a_fDiameter =>
                    {
                        Double height = this.m_fHeight;
                        Double volume = this.m_fVolume;
                        foreach (CContainerEnd containerEnd in this.parts.OfType<CContainerEnd>())
                        {
                            containerEnd.init(a_fDiameter);
                            // Clamped so a single end taller than the whole container cannot take
                            // away more than the given height.
                            height -= Math.Min(m_fHeight, containerEnd.height);
                            volume -= containerEnd.volume;
                        }
                        foreach (CContainerMiddlePart containerMiddlePart in this.parts.OfType<CContainerMiddlePart>())
                        {
                            containerMiddlePart.diameter = a_fDiameter;
                            containerMiddlePart.volume = height * a_fDiameter * a_fDiameter * Math.PI / 4;
                            containerMiddlePart.height = height;
                        }
                        // Returns the summed part volume, which the search compares against
                        // m_fVolume.
                        return this.volume;
                    });
                    break;
                case EKnownParameters.HEIGHT_VOLUME_GRID_POINTS:
                    if (a_oldGridPoints == null)
                    {
                        // Characteristic containers cannot be built without measured points; a
                        // null list from init() ends here.
                        throw new ArgumentNullException("No grid points given to determine the characteristic container!");
                    }
                    foreach (CCharacteristicContainerPart characteristicContainerPart in this.parts.OfType<CCharacteristicContainerPart>())
                    {
                        characteristicContainerPart.init(a_oldGridPoints);
                    }
                    break;
                case EKnownParameters.VOLUME:
                    // The ball's diameter was found from the volume above.
                    foreach (CContainerEnd containerEnd in this.parts.OfType<CContainerEnd>())
                    {
                        containerEnd.init(m_fDiameter);
                    }
                    break;
                default:
                    throw new NotSupportedException("This type of the unkown value is not supported!");
            }
            // validate the container parts
            foreach (CContainerPart containerPart in this.parts)
            {
                // Any part with a non-positive dimension marks the whole container invalid, and
                // this is never reset to valid by init.
                if (containerPart.volume <= 0 || containerPart.height <= 0
                  || containerPart.diameter <= 0)
                {
                    this.isValid = false;
                    this.validityMessage = "Invalid container dimensions!";
                }
            }

            // Runs even when the container was just marked invalid.
            this.determinePermissibleValues(a_permissibleParameter);
        }

        /// <summary>
        /// Determine the permissible values
        /// </summary>
        /// <param name="a_permissibleParameter">Permissible parameter</param>
        private void determinePermissibleValues(EPermissibleParameter a_permissibleParameter)
        {
            if (a_permissibleParameter == EPermissibleParameter.FILLING_LEVEL_CHANGED)
            {
                // Limit is a percentage: 80 % of a 10 m³ container gives 8 m³.
                m_fPermissibleVolume = (this.m_fPermissibleFillingLimit * this.volume) / 100;
            }
            if (a_permissibleParameter == EPermissibleParameter.HEIGHT_CHANGED)
            {
                // With HEIGHT_CHANGED the height is the input and the volume follows from it.
                m_fPermissibleVolume = this.getVolumeForLevel(m_fPermissibleHeight);
            }
            if (a_permissibleParameter == EPermissibleParameter.FILLING_LEVEL_CHANGED
              || a_permissibleParameter == EPermissibleParameter.VOLUME_CHANGED)
            {
                // With VOLUME_CHANGED the permissible volume is already set and only the height is
                // derived; FILLING_LEVEL_CHANGED uses the volume computed above.
                m_fPermissibleHeight = this.getLevelForVolume(m_fPermissibleVolume);
            }
            // calculate the permissible filling limit
            m_fPermissibleFillingLimit = (m_fPermissibleVolume * 100) / this.volume;
        }
        #endregion
    }
}

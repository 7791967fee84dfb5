/*
 * Holds shared constants: name parts for application-data paths and a data file, table and column
 * names for stored tank and gas data, layout sizes for drawing, two scaling factors and the unit
 * label list. The arrow constants set the chevron shape built by arrowDrawing.
 */
namespace IXRIRIO.Trovis500x_TV4
{
  class CTrovis500xConstants
  {
    #region Constants

    internal const string STR_PATH_APPDATA_COMPANY = "IXRIRIO AG";
    internal const string STR_PATH_APPDATA_APPLICATION = "TROVIS-VIEW";
    internal const string STR_PATH_APPDATA_MODULE = "500x";
    internal const string STR_DB_FILENAME_POSTFIX = "data";
    internal const string STR_DB_FILENAME_EXTENSION = "xml";
    /// <summary>
    /// Table and column names are matched as exact strings, including the "(%)" suffix in the last
    /// one.
    /// </summary>
    internal const string STR_DB_TABLE_TANK = "Tank";
    internal const string STR_DB_TABLE_GAS = "Gas";
    internal const string STR_DB_COL_ID = "ID";
    internal const string STR_DB_COL_HERSTELLER = "Hersteller";
    internal const string STR_DB_COL_GAS = "Gas";
    internal const string STR_DB_COL_DRUCK = "Druck";
    internal const string STR_DB_COL_DICHTEGN = "DichteGN";
    internal const string STR_DB_COL_DICHTEFL = "DichteFL";
    internal const string STR_DB_COL_DICHTEGB = "DichteGB";
    internal const string STR_DB_COL_DICHTEGL = "DichteGL";
    internal const string STR_DB_COL_MISCHDICHTE = "Mischdichte";
    internal const string STR_DB_COL_MEDIA = "Media";
    internal const string STR_DB_COL_KENNZEICHEN = "Kennzeichen";
    internal const string STR_DB_COL_WINKEL = "Winkel";
    internal const string STR_DB_COL_RADIUS_R = "Radius_R";
    internal const string STR_DB_COL_RADIUS_RHO = "Radius_rho";
    internal const string STR_DB_COL_DURCHMESSER = "Durchmesser";
    internal const string STR_DB_COL_LAENGE = "Laenge";
    internal const string STR_DB_COL_BODENFORM = "Bodenform";
    internal const string STR_DB_COL_ZUL_FUELLGRAD = "Zul_Fuellgrad(%)";
    
    internal const double DEFAULT_MARGIN = 5;
    /// <summary>
    /// Offsets of each chevron end from its tip: 5 to the side and 10 back.
    /// </summary>
    internal const double ARROW_ACUTENESS = 5;
    internal const double ARROW_SIZE = 10;

    /// <summary>
    /// static readonly values rather than const, so they are read at run time.
    /// </summary>
    internal static readonly double SCALING_FACTOR_THOUSANDTH = 0.001;
    internal static readonly double SCALING_FACTOR_HUNDREDTH = 0.01;

    /// <summary>
    /// Indexed by the integer value of EMediumUnit in EnumToUnitConverter, so the order here must
    /// follow the enum's values.
    /// </summary>
    internal static readonly string[] UNITS = { "%", "kg", "Nm³", "L", "ft³", "lbs"};

    #endregion     
  }
}

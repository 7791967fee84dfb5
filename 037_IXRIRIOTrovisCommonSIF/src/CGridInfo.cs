using IXRIRIO.IGfAllBase;

namespace IXRIRIO.TrovisCommonSIF
{
    /// <summary>
    /// Holds the axis bounds and metadata of one grid area. Both are never null on construction.
    /// </summary>
    public class CGridInfo
    {
        /// <summary> definition of this grid area </summary>
        public CAxeBound axeBound { get; set; } = new CAxeBound();

        /// <summary> metadata for the INTERconnector </summary>
        public CGridMetaData gridMetaData { get; set; } = new CGridMetaData();
    }
}

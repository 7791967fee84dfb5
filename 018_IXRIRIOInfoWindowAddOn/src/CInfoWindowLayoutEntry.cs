using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.InfoWindowAddOn
{
    /// <summary>An entry of an info window's window or panel table.</summary>
    public class CInfoWindowLayoutEntry : CLayoutTableEntry
    {
    }
}

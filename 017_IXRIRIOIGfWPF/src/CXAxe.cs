/*
 * A horizontal numeric axis that builds its own CAxeCore and tells the base CAxe it is not
 * vertical.
 */
namespace IXRIRIO.IGfWPF
{
    /// <summary>A numeric X axis.</summary>
    public class CXAxe : CAxe
    {
        public CXAxe()
            : base(new CAxeCore())
        {
        }

        protected override bool isVertical { get { return false; } }
    }
}

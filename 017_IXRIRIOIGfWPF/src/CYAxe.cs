/*
 * A vertical numeric axis whose placement, left by default, also decides where labels go: with
 * top, labels sit above their ticks.
 */
namespace IXRIRIO.IGfWPF
{
    /// <summary>A numeric Y axis.</summary>
    public class CYAxe : CAxe
    {
        public CYAxe()
            : this(new CAxeCore())
        {
        }

        /// <summary>
        /// Subclasses can pass in their own core here and still get the default left placement.
        /// </summary>
        protected CYAxe(CAxeCore a_axeCore)
            : base(a_axeCore)
        {
            yAxePlacement = TYAxePlacement.left;
        }

        public TYAxePlacement yAxePlacement { get; set; }

        protected override bool isVertical { get { return true; } }

        protected override bool labelsAboveTicks { get { return yAxePlacement == TYAxePlacement.top; } }
    }
}

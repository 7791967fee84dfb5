namespace IXRIRIO.IGfWPF
{
    /// <summary>An X axis of seconds, labelled as [d.]hh:mm:ss.</summary>
    public class CTimeXAxe : CAxe
    {
        public CTimeXAxe()
            : base(new CTimeAxeCore())
        {
        }

        protected override bool isVertical { get { return false; } }
    }
}

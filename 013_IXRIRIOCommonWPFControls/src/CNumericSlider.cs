using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// A slider for whole numbers (for example a TCP port) that shows its value while dragged.
    /// </summary>
    public class CNumericSlider : Slider
    {
        public CNumericSlider()
        {
            IsSnapToTickEnabled = true;
            TickFrequency = 1;
            SmallChange = 1;
            AutoToolTipPlacement = AutoToolTipPlacement.TopLeft;
        }
    }
}

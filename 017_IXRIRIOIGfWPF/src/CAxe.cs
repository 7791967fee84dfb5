/*
 * Draws one axis of a graph from a CAxeCore model and lets the mouse wheel change that model's
 * current range. The view subscribes to the core's change event and re-measures and redraws on
 * every change, so any other view bound to the same core follows a zoom made here. setRange is the
 * one path for zooming and scrolling. It applies the minimum range and, in onlyInAbsoluteRange
 * mode, keeps the range inside the absolute range. Subclasses choose the orientation and label
 * placement, and both measuring and rendering take their ticks and labels from the core.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The view of an axis: a scale with ticks and labels from its axis core, its name and unit.
    /// The mouse wheel zooms around the mouse, with Shift it scrolls.
    /// </summary>
    public abstract class CAxe : FrameworkElement
    {
        private CAxeCore m_axeCore;

        protected CAxe(CAxeCore a_axeCore)
        {
            // The setter subscribes to the core and invalidates once. The core's range at
            // construction becomes the range that zoomDefault returns to.
            axeCore = a_axeCore;
            defaultMin = a_axeCore.currentMin;
            defaultRange = a_axeCore.currentRange;
            keepScalesSmall = true;
        }

        public CAxeCore axeCore
        {
            get { return m_axeCore; }
            set
            {
                // Unsubscribing from the old core stops it from invalidating this view after a
                // swap.
                if (m_axeCore != null)
                    m_axeCore.axeChangedEvent -= axeCore_changed;
                m_axeCore = value;
                if (m_axeCore != null)
                    m_axeCore.axeChangedEvent += axeCore_changed;
                axeCore_changed(this, EventArgs.Empty);
            }
        }

        public string axeName { get { return m_axeCore.axeName; } set { m_axeCore.axeName = value; } }
        public string axeUnit { get { return m_axeCore.axeUnit; } set { m_axeCore.axeUnit = value; } }
        public double absoluteMin { get { return m_axeCore.absoluteMin; } set { m_axeCore.absoluteMin = value; } }
        public double absoluteRange { get { return m_axeCore.absoluteRange; } set { m_axeCore.absoluteRange = value; } }
        public double currentMin { get { return m_axeCore.currentMin; } set { m_axeCore.currentMin = value; } }
        public double currentRange { get { return m_axeCore.currentRange; } set { m_axeCore.currentRange = value; } }
        public double minimumRange { get { return m_axeCore.minimumRange; } set { m_axeCore.minimumRange = value; } }

        /// <summary>The range that "zoom default" returns to.</summary>
        public double defaultMin { get; set; }
        public double defaultRange { get; set; }

        public TAxeScrollMode axeScrollMode { get; set; }

        /// <summary>False keeps a minimum breadth for the scale; true lets it shrink to its labels.</summary>
        public bool keepScalesSmall { get; set; }

        protected abstract bool isVertical { get; }

        /// <summary>Labels above their ticks instead of centred on them.</summary>
        protected virtual bool labelsAboveTicks { get { return false; } }

        /// <summary>
        /// For example, 300 pixels at 80 pixels per tick give 3 ticks. An axis shorter than one
        /// tick spacing still gets 1.
        /// </summary>
        public static int maxTickCount(double a_fPixels, double a_fPixelsPerTick)
        {
            return Math.Max(1, (int)(a_fPixels / a_fPixelsPerTick));
        }

        public void zoomAll()
        {
            setRange(m_axeCore.absoluteMin, m_axeCore.absoluteRange);
        }

        public void zoomDefault()
        {
            setRange(defaultMin, defaultRange);
        }

        private void setRange(double a_fMin, double a_fRange)
        {
            // For example, with absolute range 0 to 100 in onlyInAbsoluteRange mode, a request for
            // min 90 and range 20 keeps range 20 and clamps min to max(0, min(90, 80)) = 80.
            a_fRange = Math.Max(a_fRange, m_axeCore.minimumRange);
            if (axeScrollMode == TAxeScrollMode.onlyInAbsoluteRange)
            {
                a_fRange = Math.Min(a_fRange, m_axeCore.absoluteRange);
                a_fMin = Math.Max(m_axeCore.absoluteMin, Math.Min(a_fMin, m_axeCore.absoluteMax - a_fRange));
            }
            m_axeCore.currentRange = a_fRange;
            // Each assignment raises the core's change event, so bound views are invalidated once
            // for the range and once for the min.
            m_axeCore.currentMin = a_fMin;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            Point pos = e.GetPosition(this);
            // The mouse position as a fraction of the axis measured from the minimum end. Vertical
            // axes invert it because screen Y grows downwards, and Max(1, ...) avoids dividing by
            // zero before layout.
            double fRatio = isVertical ? 1 - pos.Y / Math.Max(1, ActualHeight) : pos.X / Math.Max(1, ActualWidth);
            double fRange = m_axeCore.currentRange;
            // Shift alone scrolls by a tenth of the range in the direction of the wheel. Any other
            // combination of modifiers zooms.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
                setRange(m_axeCore.currentMin + Math.Sign(e.Delta) * fRange / 10, fRange);
            else
            {
                // Each wheel notch zooms by a factor of 1.25, in when Delta is positive and out
                // otherwise.
                double fNewRange = e.Delta > 0 ? fRange / 1.25 : fRange * 1.25;
                // Keeps the value under the mouse in place. For example, min 0, range 100 and
                // ratio 0.5 zoomed in give range 80 and min 10, so 50 stays in the middle.
                setRange(m_axeCore.currentMin + fRatio * (fRange - fNewRange), fNewRange);
            }
            // Marked handled so a scrolling parent does not also act on the wheel.
            e.Handled = true;
        }

        private void axeCore_changed(object sender, EventArgs e)
        {
            // Measure is invalidated too because a vertical axis's width depends on its label
            // texts.
            InvalidateMeasure();
            InvalidateVisual();
        }

        private FormattedText text(string a_strText)
        {
            return new FormattedText(a_strText ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 11, Brushes.Black);
        }

        private string title
        {
            get { return string.IsNullOrEmpty(axeUnit) ? axeName : axeName + " [" + axeUnit + "]"; }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // This minimum width only affects vertical axes.
            double fMin = keepScalesSmall ? 0 : 50;
            // A horizontal axis takes a fixed height of 34 for ticks, labels at y 5 and the title
            // at y 18.
            if (!isVertical)
                return new Size(0, 34);
            double fWidth = text(title).Width;
            // Measuring uses up to 10 ticks, while rendering uses a count based on pixels, so the
            // width is an estimate of the widest label.
            foreach (double f in m_axeCore.getTickValues(10))
                fWidth = Math.Max(fWidth, text(m_axeCore.getFixedFormatNumber(f, null)).Width);
            // The extra 12 pixels leave room for the 7-pixel gap and the tick that OnRender places
            // to the right of each label.
            return new Size(Math.Max(fMin, fWidth + 12), 0);
        }

        protected override void OnRender(DrawingContext a_dc)
        {
            Pen pen = new Pen(Brushes.Black, 1);
            double fLength = isVertical ? ActualHeight : ActualWidth;
            // Nothing is drawn for a range of zero or less or before layout. This also keeps the
            // tick position below from dividing by zero.
            if (m_axeCore.currentRange <= 0 || fLength <= 0)
                return;
            // The transparent fill makes the whole area hit-testable, so wheel events arrive
            // between ticks and labels.
            a_dc.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
            if (isVertical)
                a_dc.DrawLine(pen, new Point(ActualWidth - 1, 0), new Point(ActualWidth - 1, ActualHeight));
            else
                a_dc.DrawLine(pen, new Point(0, 0), new Point(ActualWidth, 0));
            // About 30 pixels per tick vertically and 80 horizontally, where labels sit side by
            // side.
            foreach (double f in m_axeCore.getTickValues(maxTickCount(fLength, isVertical ? 30 : 80)))
            {
                // For example, min 0, range 100 and length 200 put value 25 at 50 pixels. A
                // vertical axis subtracts this from the height so values grow upwards.
                double fPos = (f - m_axeCore.currentMin) / m_axeCore.currentRange * fLength;
                FormattedText label = text(m_axeCore.getFixedFormatNumber(f, null));
                if (isVertical)
                {
                    double y = ActualHeight - fPos;
                    a_dc.DrawLine(pen, new Point(ActualWidth - 5, y), new Point(ActualWidth - 1, y));
                    a_dc.DrawText(label, new Point(ActualWidth - 7 - label.Width, labelsAboveTicks ? y - label.Height : y - label.Height / 2));
                }
                else
                {
                    a_dc.DrawLine(pen, new Point(fPos, 0), new Point(fPos, 4));
                    a_dc.DrawText(label, new Point(fPos - label.Width / 2, 5));
                }
            }
            // The title goes top-left on a vertical axis and right-aligned below the labels on a
            // horizontal one.
            FormattedText titleText = text(title);
            if (isVertical)
                a_dc.DrawText(titleText, new Point(0, 0));
            else
                a_dc.DrawText(titleText, new Point(ActualWidth - titleText.Width, 18));
        }
    }
}

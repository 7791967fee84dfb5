using System;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Base of all curves: name, short name (for legends, value tables and exports), colour and
    /// label formats. A legend item of legendItemType is shown for it in the chart's legend area.
    /// </summary>
    public abstract class CGraph : CAxeBoundGraphPanelContent
    {
        public static readonly DependencyProperty graphNameProperty = DependencyProperty.Register(
            "graphName", typeof(string), typeof(CGraph), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty graphShortNameProperty = DependencyProperty.Register(
            "graphShortName", typeof(string), typeof(CGraph), new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty foregroundProperty = DependencyProperty.Register(
            "foreground", typeof(Brush), typeof(CGraph), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public string graphName
        {
            get { return (string)GetValue(graphNameProperty); }
            set { SetValue(graphNameProperty, value); }
        }

        public string graphShortName
        {
            get { return (string)GetValue(graphShortNameProperty); }
            set { SetValue(graphShortNameProperty, value); }
        }

        public Brush foreground
        {
            get { return (Brush)GetValue(foregroundProperty); }
            set { SetValue(foregroundProperty, value); }
        }

        public string fixedXFormatString { get; set; }
        public string fixedYFormatString { get; set; }

        /// <summary>The legend item type, created with this graph as its only argument; null shows none.</summary>
        public Type legendItemType { get; set; }

        /// <summary>The data changed: redraw.</summary>
        public virtual void dataUpdated()
        {
            InvalidateVisual();
        }
    }
}

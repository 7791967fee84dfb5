using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The zoom toolbar of a chart: zoom to the whole data, back to the default range, and lock
    /// the X axes so that the mouse wheel on the graphs zooms the Y axes.
    /// </summary>
    public class CIGfToolbar : ToolBar
    {
        private readonly Button m_zoomAll = new Button { Content = "[ ]" };
        private readonly Button m_zoomDefault = new Button { Content = "1:1" };
        private readonly ToggleButton m_xLock = new ToggleButton { Content = "X" };

        internal CIGfToolbar(CIGfWPF a_chart)
        {
            Items.Add(m_zoomAll);
            Items.Add(m_zoomDefault);
            Items.Add(m_xLock);
            m_zoomAll.Click += (s, e) => a_chart.forAllAxes(axe => axe.zoomAll());
            m_zoomDefault.Click += (s, e) => a_chart.forAllAxes(axe => axe.zoomDefault());
            // The tooltips are English until the chart's language is set.
            setLanguage("eng");
        }

        public bool isXLockVisible
        {
            get { return m_xLock.Visibility == Visibility.Visible; }
            set { m_xLock.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool isZoomAllVisible
        {
            get { return m_zoomAll.Visibility == Visibility.Visible; }
            set { m_zoomAll.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        internal bool isXLocked
        {
            get { return m_xLock.IsChecked == true; }
        }

        internal void setLanguage(string a_strLanguage)
        {
            // Only "deu" gives German; any other value gives English.
            bool bDeu = a_strLanguage == "deu";
            m_zoomAll.ToolTip = bDeu ? "Alles zeigen" : "Show all";
            m_zoomDefault.ToolTip = bDeu ? "Standardbereich" : "Default range";
            m_xLock.ToolTip = bDeu ? "X-Achse sperren" : "Lock X axis";
        }
    }

    /// <summary>
    /// The chart control: a title, the zoom toolbar, Y axes left and right of the graph panels
    /// (a background panel for grids, a foreground panel for curves), X axes below and a legend
    /// area with a legend item for each curve that names a legendItemType.
    /// </summary>
    public class CIGfWPF : UserControl
    {
        private readonly DockPanel m_root = new DockPanel();
        private readonly ContentControl m_title = new ContentControl();
        private readonly Grid m_mainGrid = new Grid();
        private readonly StackPanel m_leftAxes = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly StackPanel m_rightAxes = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly StackPanel m_xAxes = new StackPanel();
        private readonly Grid m_plotArea = new Grid { ClipToBounds = true, Background = Brushes.White };
        private readonly StackPanel m_legendItems = new StackPanel();
        private readonly Grid m_backgroundPanel = new Grid();
        private Panel m_foregroundPanel = new Grid();
        private readonly ColumnDefinition m_legendColumn = new ColumnDefinition { Width = GridLength.Auto };
        private readonly ObservableCollection<CAxe> m_XAxes = new ObservableCollection<CAxe>();
        private readonly ObservableCollection<CYAxe> m_YAxes = new ObservableCollection<CYAxe>();
        private IList<CGraph> m_legendGraphs = new List<CGraph>();
        private string m_strLanguage = "eng";

        public CIGfWPF()
        {
            toolbar = new CIGfToolbar(this);
            legendAreaStackPanel = new StackPanel();
            Resources["LineGraphImage"] = glyph(new LineGeometry(new Point(0, 14), new Point(16, 2)));
            Resources["ValueTableImage"] = glyph(Geometry.Parse("M1,1 H15 V15 H1 Z M1,6 H15 M1,11 H15 M6,1 V15"));

            DockPanel.SetDock(m_title, Dock.Top);
            DockPanel.SetDock(toolbar, Dock.Top);
            m_root.Children.Add(m_title);
            m_root.Children.Add(toolbar);
            // The columns hold the left Y axes, the plot (which takes the rest), the right Y axes
            // and then the legend. Row 1 holds the X axes below the plot.
            foreach (GridLength width in new[] { GridLength.Auto, new GridLength(1, GridUnitType.Star), GridLength.Auto })
                m_mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
            // This column is kept in a field so legendAreaWidth can resize it.
            m_mainGrid.ColumnDefinitions.Add(m_legendColumn);
            m_mainGrid.RowDefinitions.Add(new RowDefinition());
            m_mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            place(m_leftAxes, 0, 0);
            place(m_plotArea, 0, 1);
            place(m_rightAxes, 0, 2);
            place(m_xAxes, 1, 1);
            StackPanel legend = new StackPanel { Margin = new Thickness(5, 0, 0, 0) };
            legend.Children.Add(legendAreaStackPanel);
            legend.Children.Add(m_legendItems);
            place(legend, 0, 3);
            m_plotArea.Children.Add(m_backgroundPanel);
            // Added after the background panel, the curves draw over the grids.
            m_plotArea.Children.Add(m_foregroundPanel);
            m_root.Children.Add(m_mainGrid);
            Content = m_root;

            // Any change to either axis list rebuilds all three axis panels.
            m_XAxes.CollectionChanged += (s, e) => rebuildAxes();
            m_YAxes.CollectionChanged += (s, e) => rebuildAxes();
        }

        public CIGfToolbar toolbar { get; private set; }
        public IList<CAxe> XAxes { get { return m_XAxes; } }
        public IList<CYAxe> YAxes { get { return m_YAxes; } }
        public Panel backgroundMainGraphPanel { get { return m_backgroundPanel; } }
        public StackPanel legendAreaStackPanel { get; private set; }

        public Panel foregroundMainGraphPanel
        {
            get { return m_foregroundPanel; }
            set
            {
                // The curves move over to the new panel.
                List<UIElement> children = m_foregroundPanel.Children.Cast<UIElement>().ToList();
                m_foregroundPanel.Children.Clear();
                m_plotArea.Children.Remove(m_foregroundPanel);
                m_foregroundPanel = value;
                foreach (UIElement child in children)
                    m_foregroundPanel.Children.Add(child);
                // It is added last, so it stays above the background panel.
                m_plotArea.Children.Add(m_foregroundPanel);
            }
        }

        public string language
        {
            get { return m_strLanguage; }
            set { m_strLanguage = value; toolbar.setLanguage(value); }
        }

        public UIElement titleElement
        {
            get { return m_title.Content as UIElement; }
            set { m_title.Content = value; }
        }

        public GridLength legendAreaWidth
        {
            get { return m_legendColumn.Width; }
            set { m_legendColumn.Width = value; }
        }

        internal void forAllAxes(Action<CAxe> a_action)
        {
            // The snapshot lets the action run even if the axis lists change meanwhile.
            foreach (CAxe axe in m_XAxes.Concat(m_YAxes.Cast<CAxe>()).ToList())
                a_action(axe);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            // Axes handle the wheel themselves and mark it handled, so a wheel over an axis is not
            // applied twice. Only the plot area forwards it.
            if (e.Handled || !m_plotArea.IsMouseOver)
                return;
            // The wheel over the graphs zooms the X axes, or the Y axes while X is locked.
            IEnumerable<CAxe> axes = toolbar.isXLocked ? m_YAxes.Cast<CAxe>() : m_XAxes;
            foreach (CAxe axe in axes.ToList())
            {
                // Each axis gets a fresh event because OnMouseWheel sets Handled. The axis reads
                // the pointer relative to itself, so an axis aligned with the plot zooms around
                // the pointer.
                MouseWheelEventArgs args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = UIElement.MouseWheelEvent };
                axe.RaiseEvent(args);
            }
            e.Handled = true;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The legend is rebuilt during measure because curves can be added to the foreground
            // panel without any notice to this control.
            rebuildLegend();
            return base.MeasureOverride(constraint);
        }

        private void rebuildAxes()
        {
            m_leftAxes.Children.Clear();
            m_rightAxes.Children.Clear();
            m_xAxes.Children.Clear();
            foreach (CYAxe axe in m_YAxes)
            {
                if (axe.yAxePlacement == TYAxePlacement.right)
                    m_rightAxes.Children.Add(axe);
                else
                    m_leftAxes.Children.Insert(0, axe);
            }
            foreach (CAxe axe in m_XAxes)
                m_xAxes.Children.Add(axe);
        }

        private void rebuildLegend()
        {
            List<CGraph> graphs = m_foregroundPanel.Children.OfType<CGraph>().Where(g => g.legendItemType != null).ToList();
            // The legend is rebuilt only when the curves or their order differ, compared by
            // reference.
            if (graphs.SequenceEqual(m_legendGraphs))
                return;
            m_legendGraphs = graphs;
            m_legendItems.Children.Clear();
            foreach (CGraph graph in graphs)
                m_legendItems.Children.Add((UIElement)Activator.CreateInstance(graph.legendItemType, graph));
        }

        private void place(UIElement a_element, int a_nRow, int a_nColumn)
        {
            Grid.SetRow(a_element, a_nRow);
            Grid.SetColumn(a_element, a_nColumn);
            m_mainGrid.Children.Add(a_element);
        }

        private static ImageSource glyph(Geometry a_geometry)
        {
            DrawingImage image = new DrawingImage(new GeometryDrawing(null, new Pen(Brushes.DarkBlue, 1.5), a_geometry));
            // A frozen image is read-only and can be shared by every element that uses the
            // resource.
            image.Freeze();
            return image;
        }
    }
}

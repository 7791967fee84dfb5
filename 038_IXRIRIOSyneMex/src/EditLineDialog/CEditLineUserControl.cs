using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.IGfWPF;

namespace IXRIRIO.SyneMex.EditLineDialog
{
    /// <summary>
    /// The editor of a characteristic curve: the curve in a chart, its points in a table (add,
    /// remove, edit X and Y; a locked X stays), and the axis limits that the edit flags open.
    /// validate() checks the rules: number of points, rising X at least deltaX apart, Y steps of
    /// at least deltaY, a rising or falling curve, all within the axes.
    /// </summary>
    public class CEditLineUserControl : UserControl
    {
        private readonly CIGfWPF m_chart = new CIGfWPF();
        private readonly CGrid m_grid = new CGrid();
        private readonly ListView m_pointList = new ListView { MinHeight = 150 };
        private readonly TextBox m_filename = new TextBox();
        private readonly StackPanel m_limits = new StackPanel();
        private readonly GridViewColumn m_xColumn;
        private readonly GridViewColumn m_yColumn;
        private readonly ObservableCollection<CCharacteristicGraphPoint> m_graphData = new ObservableCollection<CCharacteristicGraphPoint>();

        public CEditLineUserControl()
        {
            xAxe = new CXAxe();
            yAxe = new CYAxe();
            graph = new CPointLineGraph { xAxeCore = xAxe.axeCore, yAxeCore = yAxe.axeCore, drawPointStyle = TDrawPointStyles.FilledSquare };
            m_grid.xAxeCore = xAxe.axeCore;
            m_grid.yAxeCore = yAxe.axeCore;
            m_chart.XAxes.Add(xAxe);
            m_chart.YAxes.Add(yAxe);
            m_chart.backgroundMainGraphPanel.Children.Add(m_grid);
            m_chart.foregroundMainGraphPanel.Children.Add(graph);
            m_chart.MinWidth = 350;
            m_chart.MinHeight = 250;
            // Zero and int.MaxValue put no limit on the number of points until the host sets one.
            minPoints = 0;
            maxPoints = int.MaxValue;

            GridView view = new GridView();
            m_xColumn = editColumn("X", "xText", "isXEditable");
            m_yColumn = editColumn("Y", "yText", null);
            view.Columns.Add(m_xColumn);
            view.Columns.Add(m_yColumn);
            m_pointList.View = view;
            m_pointList.ItemsSource = m_graphData;
            // Every insert runs through graphData_CollectionChanged, which hooks the new point and
            // redraws the graph.
            m_graphData.CollectionChanged += graphData_CollectionChanged;

            Button add = new Button { Content = "+", MinWidth = 30, Margin = new Thickness(0, 0, 4, 0) };
            Button remove = new Button { Content = "-", MinWidth = 30 };
            add.Click += (s, e) => addPoint();
            remove.Click += (s, e) => removePoint();
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 4) };
            buttons.Children.Add(add);
            buttons.Children.Add(remove);

            StackPanel side = new StackPanel { Margin = new Thickness(8, 0, 0, 0), MinWidth = 180 };
            side.Children.Add(m_filename);
            side.Children.Add(m_pointList);
            side.Children.Add(buttons);
            side.Children.Add(m_limits);
            DockPanel root = new DockPanel();
            DockPanel.SetDock(side, Dock.Right);
            root.Children.Add(side);
            root.Children.Add(m_chart);
            Content = root;
            // The flags, limits and deltas are set as properties after construction, so the view
            // is built from them only once the control is loaded.
            Loaded += (s, e) => applyView();
        }

        public string filename
        {
            get { return m_filename.Text; }
            set { m_filename.Text = value; }
        }

        public bool showArrows { get; set; }
        public bool squareSize { get; set; }
        public bool showGridX { get; set; }
        public bool showGridY { get; set; }
        public bool increasing { get; set; }
        public bool decreasing { get; set; }
        public CXAxe xAxe { get; private set; }
        public CYAxe yAxe { get; private set; }
        public CPointLineGraph graph { get; private set; }
        public int minPoints { get; set; }
        public int maxPoints { get; set; }
        public double deltaX { get; set; }
        public double deltaY { get; set; }
        public TEditXYLineFlags editFlags { get; set; }
        public IList<CCharacteristicGraphPoint> graphData { get { return m_graphData; } }

        /// <summary>Column headers (the dialog's parameter texts); empty keeps X and Y.</summary>
        internal void setColumnHeaders(string a_strX, string a_strY)
        {
            if (!string.IsNullOrEmpty(a_strX))
                m_xColumn.Header = a_strX;
            if (!string.IsNullOrEmpty(a_strY))
                m_yColumn.Header = a_strY;
        }

        /// <summary>The first rule the points break, as a text; null when they keep all.</summary>
        public string validate()
        {
            List<CCharacteristicGraphPoint> points = m_graphData.ToList();
            // The count is checked first, so an empty list passes when minPoints is 0.
            if (points.Count < minPoints || points.Count > maxPoints)
                return string.Format(CStaticLanguage.rm.getString("strPointCount"), minPoints, maxPoints);
            for (int i = 0; i < points.Count; i++)
            {
                CCharacteristicGraphPoint p = points[i];
                // The first point is also range-checked, before the continue below.
                if (p.x < xAxe.absoluteMin || p.x > xAxe.axeCore.absoluteMax || p.y < yAxe.absoluteMin || p.y > yAxe.axeCore.absoluteMax)
                    return string.Format(CStaticLanguage.rm.getString("strPointOutOfRange"), i + 1);
                if (i == 0)
                    continue;
                CCharacteristicGraphPoint q = points[i - 1];
                // The second test keeps X strictly rising even when deltaX is 0 or negative. With
                // deltaX 0.5 and a previous X of 1, an X of 1.4 fails because 0.4 < 0.5.
                if (p.x - q.x < deltaX || p.x <= q.x)
                    return string.Format(CStaticLanguage.rm.getString("strXDistance"), i + 1, deltaX);
                // Abs applies deltaY to rises and falls alike. With both direction flags set, only
                // equal Y values pass, and only while deltaY is 0 or less.
                if (System.Math.Abs(p.y - q.y) < deltaY || (increasing && p.y < q.y) || (decreasing && p.y > q.y))
                    return string.Format(CStaticLanguage.rm.getString("strYStep"), i + 1);
            }
            return null;
        }

        private void applyView()
        {
            m_grid.showXGrid = showGridX;
            m_grid.showYGrid = showGridY;
            // The defaults come from the absolute limits, so resetting the view shows the whole
            // allowed range.
            yAxe.defaultMin = yAxe.absoluteMin;
            yAxe.defaultRange = yAxe.absoluteRange;
            xAxe.defaultMin = xAxe.absoluteMin;
            xAxe.defaultRange = xAxe.absoluteRange;
            if (squareSize)
                m_chart.Width = m_chart.Height = System.Math.Max(m_chart.MinWidth, m_chart.MinHeight);
            // The max is read before the min changes because it is derived from min plus range;
            // the range is then set so the max stays. With min 0 and range 100, a new min of 20
            // gives range 80 and max 100.
            addLimit(TEditXYLineFlags.EditMinX, "strMinX", () => xAxe.absoluteMin, v => { double max = xAxe.axeCore.absoluteMax; xAxe.absoluteMin = v; xAxe.absoluteRange = max - v; });
            // Editing the max changes only the range; the min stays.
            addLimit(TEditXYLineFlags.EditMaxX, "strMaxX", () => xAxe.axeCore.absoluteMax, v => xAxe.absoluteRange = v - xAxe.absoluteMin);
            addLimit(TEditXYLineFlags.EditMinY, "strMinY", () => yAxe.absoluteMin, v => { double max = yAxe.axeCore.absoluteMax; yAxe.absoluteMin = v; yAxe.absoluteRange = max - v; });
            addLimit(TEditXYLineFlags.EditMaxY, "strMaxY", () => yAxe.axeCore.absoluteMax, v => yAxe.absoluteRange = v - yAxe.absoluteMin);
            // At least two points are needed; with one, the zoom range would be 0.
            if ((editFlags & TEditXYLineFlags.ZoomXToContent) != 0 && m_graphData.Count > 1)
            {
                xAxe.currentMin = m_graphData.Min(p => p.x);
                xAxe.currentRange = m_graphData.Max(p => p.x) - xAxe.currentMin;
            }
        }

        private void addLimit(TEditXYLineFlags a_flag, string a_strText, System.Func<double> a_get, System.Action<double> a_set)
        {
            if ((editFlags & a_flag) == 0)
                return;
            TextBox box = new TextBox { Text = a_get().ToString(), MinWidth = 60 };
            // On leaving the box, a text that does not parse is dropped. Either way the box then
            // shows the value the axis actually holds.
            box.LostFocus += (s, e) => { double f; if (double.TryParse(box.Text, out f)) a_set(f); box.Text = a_get().ToString(); };
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 2) };
            row.Children.Add(new TextBlock { Text = CStaticLanguage.rm.getString(a_strText), MinWidth = 80 });
            row.Children.Add(box);
            m_limits.Children.Add(row);
        }

        /// <summary>A new point after the selected one (or at the end): halfway to the next, or on the last one's place with FillWithLastPoint.</summary>
        private void addPoint()
        {
            // At maxPoints the + button does nothing.
            if (m_graphData.Count >= maxPoints)
                return;
            // With no selection the point goes after the last one; in an empty list nIndex is -1.
            int nIndex = m_pointList.SelectedIndex >= 0 ? m_pointList.SelectedIndex : m_graphData.Count - 1;
            CCharacteristicGraphPoint point;
            // The first point starts at the lower-left corner of the allowed range.
            if (nIndex < 0)
                point = new CCharacteristicGraphPoint(xAxe.absoluteMin, yAxe.absoluteMin, graph);
            else if (nIndex + 1 < m_graphData.Count && (editFlags & TEditXYLineFlags.FillWithLastPoint) == 0)
                point = new CCharacteristicGraphPoint((m_graphData[nIndex].x + m_graphData[nIndex + 1].x) / 2, (m_graphData[nIndex].y + m_graphData[nIndex + 1].y) / 2, graph);
            else
                point = new CCharacteristicGraphPoint(m_graphData[nIndex].x, m_graphData[nIndex].y, graph);
            m_graphData.Insert(nIndex + 1, point);
            // Selecting the new point makes a repeated + continue after it.
            m_pointList.SelectedIndex = nIndex + 1;
        }

        private void removePoint()
        {
            CCharacteristicGraphPoint point = m_pointList.SelectedItem as CCharacteristicGraphPoint;
            // Nothing is removed when there is no selection, when the point's X is locked, or when
            // the count is already at minPoints.
            if (point != null && !point.isXLocked && m_graphData.Count > minPoints)
                m_graphData.Remove(point);
        }

        private void graphData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CCharacteristicGraphPoint point in e.NewItems)
                    point.PropertyChanged += (s, a) => updateGraph();
            }
            updateGraph();
        }

        private void updateGraph()
        {
            // The graph gets a fresh copy of all points on each change.
            graph.dataCore = new CSimpleDataCore { graphPoints = m_graphData.Select(p => new TGraphPoint { x = p.x, y = p.y, isVisible = true }).ToList() };
            graph.dataUpdated();
        }

        private static GridViewColumn editColumn(string a_strHeader, string a_strPath, string a_strEnabledPath)
        {
            FrameworkElementFactory box = new FrameworkElementFactory(typeof(TextBox));
            box.SetValue(FrameworkElement.MinWidthProperty, 70.0);
            // LostFocus parses the text only when the cell is left, not on each keystroke.
            box.SetBinding(TextBox.TextProperty, new Binding(a_strPath) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            if (a_strEnabledPath != null)
                box.SetBinding(UIElement.IsEnabledProperty, new Binding(a_strEnabledPath));
            return new GridViewColumn { Header = a_strHeader, CellTemplate = new DataTemplate { VisualTree = box } };
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The value table of a chart: one row per X value of any graph, one column per graph. The
    /// owner fills it through refreshRows; Refresh (after the owner's refreshRowsEvent) and Export
    /// rebuild the rows from the graphs' current points, and Export writes them with CExporter.
    /// </summary>
    public class CValueTableControl : UserControl
    {
        private static readonly TExportFileFormat[] FILE_FORMATS = {
            TExportFileFormat.CSV_SEMICOLON, TExportFileFormat.CSV_COMMA, TExportFileFormat.CSV_TAB,
            TExportFileFormat.XML_ONE_TABLE, TExportFileFormat.XML_MANY_TABLES };

        private readonly Button m_refresh = new Button { Margin = new Thickness(2) };
        private readonly Button m_export = new Button { Margin = new Thickness(2) };
        private readonly ListView m_list = new ListView();
        private IList<IValueTableGraph> m_graphs = new List<IValueTableGraph>();
        private IList<CDoubleArray> m_rows = new List<CDoubleArray>();
        private bool m_bDeu;

        public event EventHandler refreshRowsEvent;

        public CValueTableControl()
        {
            DockPanel root = new DockPanel();
            StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal };
            bar.Children.Add(m_refresh);
            bar.Children.Add(m_export);
            DockPanel.SetDock(bar, Dock.Top);
            root.Children.Add(bar);
            root.Children.Add(m_list);
            Content = root;
            m_refresh.Click += (s, e) => { EventHandler handler = refreshRowsEvent; if (handler != null) handler(this, EventArgs.Empty); refreshRows(m_graphs); };
            m_export.Click += (s, e) => export();
            setLanguage("eng");
        }

        public void setLanguage(string a_strLanguage)
        {
            m_bDeu = a_strLanguage == "deu";
            m_refresh.Content = m_bDeu ? "Aktualisieren" : "Refresh";
            m_export.Content = m_bDeu ? "Exportieren..." : "Export...";
        }

        /// <summary>Rebuilds the rows from the graphs (CValueTableRows.merge) and shows them.</summary>
        public void refreshRows(IList<IValueTableGraph> a_graphs)
        {
            m_graphs = a_graphs.ToList();
            m_rows = CValueTableRows.merge(m_graphs);

            GridView view = new GridView();
            if (m_graphs.Count > 0)
                view.Columns.Add(column(m_graphs[0].xAxeCore.axeName, 0));
            for (int g = 0; g < m_graphs.Count; g++)
                view.Columns.Add(column(m_graphs[g].graphShortName, g + 1));
            m_list.View = view;
            m_list.ItemsSource = m_rows.Select(row => cells(row)).ToList();
        }

        private GridViewColumn column(string a_strHeader, int a_nCell)
        {
            return new GridViewColumn { Header = a_strHeader, DisplayMemberBinding = new Binding("[" + a_nCell + "]") };
        }

        private string[] cells(CDoubleArray a_row)
        {
            string[] cells = new string[m_graphs.Count + 1];
            cells[0] = m_graphs[0].xAxeCore.getFixedFormatNumber(a_row[1], m_graphs[0].fixedXFormatString);
            for (int g = 0; g < m_graphs.Count; g++)
            {
                double f = a_row[g + 2];
                cells[g + 1] = double.IsNaN(f) ? "" : double.IsInfinity(f) ? "---"
                    : m_graphs[g].yAxeCore.getFixedFormatNumber(f, m_graphs[g].fixedYFormatString);
            }
            return cells;
        }

        private void export()
        {
            if (m_graphs.Count == 0)
                return;
            refreshRows(m_graphs);
            SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = "CSV (;)|*.csv|CSV (,)|*.csv|CSV (Tab)|*.txt|XML|*.xml|XML (" + (m_bDeu ? "eine Tabelle je Kurve" : "one table per graph") + ")|*.xml"
            };
            if (dlg.ShowDialog() != true)
                return;
            CExportOptions options = new CExportOptions
            {
                hasTimeXAxe = m_graphs[0].xAxeCore is CTimeAxeCore,
                hasMoreThanOneGraph = m_graphs.Count > 1,
                fileFormat = FILE_FORMATS[dlg.FilterIndex - 1],
                invisiblePoints = TExportInvisiblePoints.DASHES_Y_VALUE,
                timeAxeFormat = TExportTimeAxeFormat.FORMATTED,
            };
            // The merged rows give one X column; one table per graph needs an X column each.
            if (options.fileFormat != TExportFileFormat.XML_MANY_TABLES)
                options.XColumns = TExportXColumns.ONE_X_COLUMN;
            new CExporter().export(m_graphs, dlg.FileName, options, m_rows, System.IO.Path.GetFileNameWithoutExtension(dlg.FileName));
        }
    }

    /// <summary>The value table's rows, merged over all X values of the graphs.</summary>
    internal static class CValueTableRows
    {
        /// <summary>
        /// A row is [row number, X, Y of graph 0, ...], with NaN where a graph has no point at
        /// that X and +Infinity where its point is invisible.
        /// </summary>
        public static IList<CDoubleArray> merge(IList<IValueTableGraph> a_graphs)
        {
            SortedDictionary<double, double[]> rows = new SortedDictionary<double, double[]>();
            for (int g = 0; g < a_graphs.Count; g++)
            {
                for (int i = 0; i < a_graphs[g].pointCount; i++)
                {
                    IValueTablePoint point = a_graphs[g].getPoint(i);
                    double[] row;
                    if (!rows.TryGetValue(point.x, out row))
                    {
                        row = Enumerable.Repeat(double.NaN, a_graphs.Count + 2).ToArray();
                        row[1] = point.x;
                        rows.Add(point.x, row);
                    }
                    row[g + 2] = point.isVisible ? point.y : double.PositiveInfinity;
                }
            }
            int nRow = 0;
            return rows.Values.Select(da => { da[0] = nRow++; return new CDoubleArray { da = da }; }).ToList();
        }
    }
}

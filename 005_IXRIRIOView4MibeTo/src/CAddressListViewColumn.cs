/*
 * Shows, for each tree node, a string looked up by node id in a dictionary as a list view column.
 * The grid column is built lazily on first access to column, with a cell template parsed from XAML
 * that binds to the row's addOnColumns indexer under this column's indexer name. Setting treeDict
 * shows or hides the column and raises refreshColumnContentEvent. Display and export share one
 * lookup that first follows virtual linked nodes to the nodes they point at.
 */
using IXRIRIO.TrovisView4Logic;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;

namespace IXRIRIO.View4.MibeTo
{
    public class CAddressListViewColumn : TV4Interfaces.IAddOnListViewColumn
    {
        /// <summary>
        /// This key must match the indexer key written literally in the XAML binding path of the
        /// cell template; changing one without the other breaks the cell binding.
        /// </summary>
        private const string INDEXER_NAME = "IXRIRIO.View4.MibeTo.CAddressListViewColumn";
        private GridViewColumn m_gridViewColumn;

        public string bindingIndexerName
        {
            get
            {
                return INDEXER_NAME;
            }
        }
        /// <summary>
        /// Null means no table is loaded, which hides the column and makes export and display
        /// values empty.
        /// </summary>
        private Dictionary<int, string> m_treeDict;

        internal Dictionary<int, string> treeDict
        {
            get
            {
                return m_treeDict;
            }
            set
            {
                m_treeDict = value;
                // updateSettings does nothing until the column has been built, but the column
                // getter calls it itself, so a table set earlier is applied then.
                updateSettings();
            }
        }

        private void updateSettings()
        {
            if (m_gridViewColumn is null)
            {
                return;
            }
            if (m_treeDict != null)
            {
                ((GridViewColumnHeader)m_gridViewColumn.Header).Visibility = System.Windows.Visibility.Visible;
                // A visible header with width 80 shows the column; a hidden header with width 0
                // collapses it while it stays in the grid.
                m_gridViewColumn.Width = 80;
            }
            else
            {
                ((GridViewColumnHeader)m_gridViewColumn.Header).Visibility = System.Windows.Visibility.Hidden;
                m_gridViewColumn.Width = 0;
            }
            // Raised on every settings change, including the first call from the column getter.
            if (refreshColumnContentEvent != null)
            {
                refreshColumnContentEvent(this, EventArgs.Empty);
            }
        }

        public GridViewColumn column
        {
            get
            {
                if (m_gridViewColumn is null)
                {
                    m_gridViewColumn = new GridViewColumn();
                    GridViewColumnHeader columnHeader = new GridViewColumnHeader() { HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left, Content = new TextBlock() { Text = "Code" } };
                    // Re-entering the getter here is safe because m_gridViewColumn is already
                    // assigned, so it returns the same instance instead of recursing.
                    this.column.Header = columnHeader;

                    StringBuilder xaml = new StringBuilder();
                    xaml.AppendLine("<DataTemplate");
                    xaml.AppendLine("xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"");
                    xaml.AppendLine("xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"");
                    xaml.AppendLine(@"xmlns:commonControls=""clr-namespace:IXRIRIO.CommonWPFControls;assembly=CommonWPFControls""");
                    xaml.AppendLine("xmlns:l=\"clr-namespace:IXRIRIO.View4.MibeTo;assembly=ELAddressAddOn\">");
                    xaml.AppendLine(@"<commonControls:CRemoveParentListViewMargin>");
                    xaml.AppendLine("<TextBlock Text=\"{Binding addOnColumns[IXRIRIO.View4.MibeTo.CAddressListViewColumn]}\">");
                    xaml.AppendLine("</TextBlock>");
                    xaml.AppendLine("</commonControls:CRemoveParentListViewMargin>");
                    xaml.AppendLine("</DataTemplate>");
                    // If the parsed root is not a DataTemplate, the cast yields null and the
                    // column has no cell template.
                    DataTemplate template = System.Windows.Markup.XamlReader.Parse(xaml.ToString()) as DataTemplate;
                    m_gridViewColumn.CellTemplate = template;
                    updateSettings();
                }
                return m_gridViewColumn;
            }
        }

        public event EventHandler refreshColumnContentEvent;

        public string columnExportName
        {
            get
            {
                return "Code";
            }
        }

        public bool includeInExport
        {
            get
            {
                return treeDict != null;
            }
        }

        public int insertIndex
        {
            get
            {
                return 4;
            }
        }

        public int order
        {
            get
            {
                return 0;
            }
        }

        public string getColumnExportValue(TV4Interfaces.ITV4TreeNode a_treeNode)
        {
            if (treeDict is null)
            {
                return "";
            }
            // Directory links are followed first, then parameter links; a directory link that
            // resolves to a parameter link is followed through both loops, but a parameter link
            // resolving to a directory link is not followed again.
            while (a_treeNode is CVirtualLinkedDirectoryTreeNode)
            {
                a_treeNode = (a_treeNode as CVirtualLinkedDirectoryTreeNode).linkedTreeNode;
            }
            while (a_treeNode is CVirtualLinkedParameterTreeNode)
            {
                a_treeNode = (a_treeNode as CVirtualLinkedParameterTreeNode).linkedTreeNode;
            }
            // An id absent from the table gives an empty string instead of a lookup exception.
            if (!treeDict.ContainsKey(a_treeNode.id))
            {
                return "";
            }
            return treeDict[a_treeNode.id];
        }

        public object getColumnValue(TV4Interfaces.ITV4TreeNode a_treeNode)
        {
            // The displayed cell value is exactly the export value.
            return getColumnExportValue(a_treeNode);
        }
    }
}

/*
 * Shows a help entry and handles the hyperlinks clicked inside its markdown text. Links starting
 * with "&" hold comma-separated references to parameters or tree nodes. The first reference that
 * resolves to a visible tree node is opened in the tree and selected, and the popup then closes.
 * Any other link is passed to Process.Start.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPF4Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
	public partial class CHelpPopup : System.Windows.Controls.Primitives.Popup
	{
		public CHelpPopup()
		{
            this.InitializeComponent();
		}

        internal void setLVE(CListViewEntry a_listViewEntry)
        {
            // Everything the popup shows comes from this entry, which becomes its data context.
            this.DataContext = a_listViewEntry;
        }

        private void CMarkDownTextBlock_hyperlinkClicked(object sender, CMarkDownTextBlock.CHyperlinkClickedEventArgs e)
        {
            if (e.url.StartsWith("&"))
            {
                try
                {
                    string[] urls = e.url.Split(',');
                    foreach (var url in urls)
                    {
                        // Each comma-separated item drops its first character, so every item, not
                        // just the first, needs a leading marker such as "&".
                        string url0 = url.Substring(1);
                        bool isNodeId = false;
                        // A "T" prefix means the number is a tree node id. Otherwise it is an
                        // index into the current parameter table. For example, "&T0x1F" gives node
                        // id 31.
                        if (url0.StartsWith("T"))
                        {
                            url0 = url0.Substring(1);
                            isNodeId = true;
                        }
                        int id;
                        if (url0.StartsWith("0x"))
                        {
                            id = Convert.ToInt32(url0.Substring(2), 16);
                        }
                        else
                        {
                            id = Convert.ToInt32(url0, 10);
                        }
                        IBaseTreeNode node;
                        if (!isNodeId)
                            node = ((CBaseDatabase)CProgramm.database).currentTreeTable.getParameterTreeNodes(((CBaseDatabase)CProgramm.database).currentParameterTable.parameters[id]).FirstOrDefault(tn => tn.isItemVisible);
                        else
                            node = ((CBaseDatabase)CProgramm.database).currentTreeTable.nodeDictionary[id];

                        if (node != null && node.isItemVisible)
                        {
                            if (node.treeItemType == TTreeItemTypes.BaseDirectoryTreeNode)
                            {
                                CProgramm.applicationControlManager.openDirectory(node as IBaseDirectoryTreeNode);
                            }
                            else
                            {
                                // A non-directory node is reached by opening its parent directory
                                // and making it the only selected node.
                                CProgramm.applicationControlManager.openDirectory(node.parentDirectoryTreeNode);
                                CProgramm.applicationControlManager.currentSelectedTreeNodes.Clear();
                                CProgramm.applicationControlManager.currentSelectedTreeNodes.Add(node);

                                CProgramm.applicationControlManager.ensureVisibilityOfTreeNode(node);

                            }
                            this.IsOpen = false;
                            break;//after success stop trying other parameters
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any bad number or missing index or key ends the whole loop, so later items
                    // are not tried.
                    CHandledExceptionDlg.show(ex);
                }
            }
            else
            {
                System.Diagnostics.Process.Start(e.url);
            }
        }
	}
}

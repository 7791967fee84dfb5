/*
 * Creates the WPF controls for the two link entry types and supplies the logic behind them; all
 * other entry types are passed to the base manager. Both link types become a CButtonLinkControl
 * wired to the shared link resolver and to two callbacks. A link string is a comma-separated list:
 * parts starting with "&" name tree nodes, and any other part is a command name. Both callbacks
 * cast m_linkResolver to CInfoWindow, so the resolver must be one or an InvalidCastException is
 * thrown.
 */
using System;
using System.Collections.Generic;

using System.Windows;

using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowManagerControl : CBaseLayoutManagerControl
    {
        /// <summary>
        /// Both out values are set before any branch; the link branches then raise the child count,
        /// and the base call sets them again for other types.
        /// </summary>
        protected override FrameworkElement createFrameworkElement(CLayoutTableEntry a_entry, out bool a_bVolatile, out int a_nAddChildrenCount)
        {
            // Code-generated framework elements cannot have child elements
            a_nAddChildrenCount = 0;
            a_bVolatile = false;

            if (a_entry.layoutEntryType == CInfoWindowLayoutEntryType.LinkButton)
            {
                // LinkButton passes true to the control and LinkContainer passes false; the wiring
                // is otherwise identical.
                CButtonLinkControl result = new CButtonLinkControl(true)
                {
                    linkResolver = this.m_linkResolver,
                    checkLinkCallback = checkLink,
                    doLinkActionCallback = doLinkAction,
                };

                // the button control has a child button
                a_nAddChildrenCount = 1;
                return result;
            }
            else if (a_entry.layoutEntryType == CInfoWindowLayoutEntryType.LinkContainer)
            {
                CButtonLinkControl result = new CButtonLinkControl(false)
                {
                    linkResolver = this.m_linkResolver,
                    checkLinkCallback = checkLink,
                    doLinkActionCallback = doLinkAction,
                };

                // The container also reports one child to add, the same as the button.
                a_nAddChildrenCount = 1;
                return result;
            }
            // default
            else
                return base.createFrameworkElement(a_entry, out a_bVolatile, out a_nAddChildrenCount);
        }


        /// <summary>
        /// Visibility and editability are ORed across all parts of the link, so one qualifying part
        /// is enough. An empty link splits to one empty part, which is not a tree link, so both
        /// flags become true; a list such as "&amp;T5,Cmd" is always editable and visible because
        /// of the command part.
        /// </summary>
        void checkLink(CButtonLinkControl a_sender)
        {
            bool isEditable = false;
            bool isVisible = false;

            // Delete all whitespace
            string whiteSpaceRemovedLink = a_sender.link
                .Replace(" ", "")
                .Replace("\r", "")
                .Replace("\n", "")
                .Replace("\t", "");

            // Empty pieces are kept, so "a,,b" yields an empty part that counts as a non-tree link
            // and sets both flags.
            string[] rawLinks = whiteSpaceRemovedLink.Split(new char[] { ',' });

            foreach (string rawLink in rawLinks)
            {
                if (rawLink.StartsWith("&"))
                {
                    // Only the "&" is stripped, so "&T12" is looked up by the name "T12".
                    IBaseTreeNode node = ((CInfoWindow)m_linkResolver).getTreeNodeByName(rawLink.Substring(1));
                    // Any "&" part that resolves to no node aborts the check with this exception,
                    // even if other parts have already set the flags.
                    if (node == null)
                        throw new ArgumentException("Link must be used with a &T link to a parameter or directory and not with a direct parameter link &");

                    isEditable |= !node.isItemLocked;
                    isVisible |= node.isItemVisible;
                }
                else // not a tree link, cannot check anything!
                {
                    isEditable = true;
                    isVisible = true;
                }    
            }

            a_sender.isLinkEditable = isEditable;
            a_sender.isLinkVisible = isVisible;

        }

        /// <summary>
        /// Parts run in order: each tree link is edited on its own, and each other part is executed
        /// as a command with no arguments.
        /// </summary>
        void doLinkAction(CButtonLinkControl a_sender)
        {
            // Delete all whitespace
            string whiteSpaceRemovedLink = a_sender.link
                .Replace(" ", "")
                .Replace("\r", "")
                .Replace("\n", "")
                .Replace("\t", "");

            // Split without whitespace handling is safe here because every whitespace character
            // was removed just above.
            string[] rawLinks = whiteSpaceRemovedLink.Split(new char[] { ',' });
            foreach (string rawLink in rawLinks)
            {
                if (rawLink.StartsWith("&"))
                {

                    // The editor works on the current selection, so the selection is copied,
                    // replaced by this single node for the edit, then restored in its original
                    // order.
                    IBaseTreeNode node = ((CInfoWindow)m_linkResolver).getTreeNodeByName(rawLink.Substring(1));

                    // Copy the selection
                    IBaseTreeNode[] originalSelection = new IBaseTreeNode[((CInfoWindow)m_linkResolver).applicationRemoteControl.currentSelectedTreeNodes.Count];
                    ((CInfoWindow)m_linkResolver).applicationRemoteControl.currentSelectedTreeNodes.CopyTo(originalSelection, 0);

                    // Clear the selection and add the node to allow editing
                    ((CInfoWindow)m_linkResolver).applicationRemoteControl.currentSelectedTreeNodes.Clear();
                    ((CInfoWindow)m_linkResolver).applicationRemoteControl.currentSelectedTreeNodes.Add(node);
                    ((CInfoWindow)m_linkResolver).applicationRemoteControl.editCurrentSelectedTreeNodes();

                    // restore original selection
                    ((CInfoWindow)m_linkResolver).applicationRemoteControl.currentSelectedTreeNodes.Clear();
                    foreach (IBaseTreeNode oldNode in originalSelection)
                    {
                        ((CInfoWindow)m_linkResolver).applicationRemoteControl.currentSelectedTreeNodes.Add(oldNode);
                    }

                }
                else
                {
                    ((CInfoWindow)m_linkResolver).applicationRemoteControl.executeCommand(rawLink, new object[0]);
                }
                
                
            }

        }
    }
}

/*
 * Builds the lists of context menu entries for the tree view and the list view, and enables or
 * disables each entry. The decision uses the selected nodes' lock, read, write, action, execute,
 * invalid and value-range state, together with the online flag. One shared instance is reached
 * through contextMenuManager. The create methods build a list and store it, and the matching
 * getters block on a ManualResetEvent until the latest build has finished, so another thread can
 * read the result. Each menu has a cancel flag that the build loops poll to return early, and a
 * cancelled build leaves the stored list empty. The directory helpers walk the nodes of a
 * directory and stop at the first entry that qualifies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using IXRIRIO.TV4Interfaces;
using IXRIRIO.TroFileManager;
using IXRIRIO.CoreObjects;

using System.Threading;



namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// This class makes the context menu of the tv4 available. It is partly implemented to avoid calls to IApplicationControl, since client
    /// and server version of tv4 are different versions. To make the context menu a static class is used. Background is that the context
    /// menu is modified in different methods (currently in tv4MainWindow and tv4Parameterview). As soon as this is not needed anymore,
    /// the class order is no longer necessary. It is utilised as follows:
    /// 1: initilisiation. Create instance with: tv4.ContextMenuManager.ContextMenuManager; Usually tv4Main is utilized.
    /// 2+: First call makes the list available during the request. To change the list individual methods or a recall of the respetive create
    /// methods must be called. The lists are these basis to the registration of context menu entries.
    /// </summary>
    public class CTV4ContextMenuManager
    {
        /// <summary>
        /// Holds the result of the last tree build. Each build puts a new list object in its place
        /// instead of filling this one, so the initial capacity only matters before the first
        /// build.
        /// </summary>
        private List<CTV4ContextMenuItem> m_TreeViewContextMenuItems = new List<CTV4ContextMenuItem>(5);
        private List<CTV4ContextMenuItem> m_ListViewContextMenuItems = new List<CTV4ContextMenuItem>(8);
        /// <summary>
        /// Cancel flags polled by the build code. The cancel methods set them, and each create call
        /// resets its own flag before building.
        /// </summary>
        private bool m_bCancelTreeContextMenu;
        private bool m_bCancelListViewContextMenu;

        /// <summary>
        /// Created eagerly when the type is first used; the private constructor makes this the only
        /// instance.
        /// </summary>
        static private CTV4ContextMenuManager m_ContextMenuManager = new CTV4ContextMenuManager();
        /// <summary>
        /// Starts unsignalled, so reading treeViewContextMenuItems before any tree build has run
        /// blocks until one finishes.
        /// </summary>
        private ManualResetEvent m_TreeMenuSet = new ManualResetEvent(false); //Implement lock mechanism and cancel to allow fast transition to avoids delay, tree view menu
        /// <summary>
        /// Also starts unsignalled; listViewContextMenuItems waits on it in the same way.
        /// </summary>
        private ManualResetEvent m_ListViewMenuSet = new ManualResetEvent(false); //see above, list view menu


        /// <summary>
        /// Class constructor.
        /// </summary>
        private CTV4ContextMenuManager()
        {
        }


        /// <summary>
        /// This methods scans the given node for defaultable entries. Only if no parameter is found not handled router requests
        /// are not allowed.
        /// </summary>
        /// <param name="a_DirectoryTreeNode">Tho directory</param>
        /// <returns>Results</returns>
        private bool isDirectoryNodeDefaultable(IBaseTreeNode a_DirectoryTreeNode)
        {
            // The cast assumes the node is a CTV4DirectoryTreeNode and throws InvalidCastException
            // for other node types.
            foreach (IBaseTreeNode my_Item in ((CTV4DirectoryTreeNode)a_DirectoryTreeNode).getAllTreeNodesInDirectory(true))
            {
                // Checked once for each visited node, so a cancel request ends the scan early and
                // the result is reported as not defaultable.
                if (m_bCancelListViewContextMenu)
                {
                    return false;
                }

                if (my_Item.treeItemType == TTreeItemTypes.itiTreeItemParameter)
                {
                    // A parameter qualifies only when it is unlocked, visible and not an action,
                    // and the first match ends the scan.
                    if (my_Item.isItemLocked == false && my_Item.isItemVisible && my_Item.treeItemParameter.actionFlag == false)
                    {
                        return true;
                    }
                }
            }
            // Reached when no parameter qualifies, including for a directory with no nodes.
            return false;
        }

        /// <summary>
        /// This methods scans the given node for readable entries. Only if no parameter is found not handled router requests
        /// are not allowed.
        /// </summary>
        /// <param name="a_DirectoryTreeNode">Tho directory</param>
        /// <returns>Results</returns>
        private bool isDirectoryNodeReadable(IBaseTreeNode a_DirectoryTreeNode)
        {
            // A directory whose SIF reports at least one read item counts as readable whatever its
            // child nodes are; the cast assumes the directory is a CTV4Directory.
            if (a_DirectoryTreeNode.treeItemDirectory.hasSIF && ((CTV4Directory)(a_DirectoryTreeNode.treeItemDirectory)).sif.getReadItemCount() > 0)
            {
                return true;
            }

            foreach (IBaseTreeNode my_Item in ((CTV4DirectoryTreeNode)a_DirectoryTreeNode).getAllTreeNodesInDirectory(true))
            {
               if (m_bCancelListViewContextMenu)
                {
                    return false;
                }

                // Parameters and nested directories can each make the directory readable. Root
                // nodes are skipped, and any other item type throws ArgumentException, which
                // aborts the whole menu build.
                switch (my_Item.treeItemType)
                {
                    case TTreeItemTypes.itiTreeItemParameter:
                        if (my_Item.isItemReadable && my_Item.treeItemParameter.actionFlag == false)
                        {
                            return true;
                        }
                        break;
                    case TTreeItemTypes.itiTreeItemDirectory:
                        // A nested directory counts only through its own SIF read item count, not
                        // through its isItemReadable flag.
                        if (my_Item.treeItemDirectory.hasSIF && ((CTV4Directory)(my_Item.treeItemDirectory)).sif.getReadItemCount() > 0)
                        {
                            return true;
                        }
                        break;
                    case TTreeItemTypes.itiTreeItemRoot:
                        //Nothing to do
                        break;
                    default:
                        throw new System.ArgumentException();
                }
            }
            return false;
        }



        /// <summary>
        /// This methods scans the given node for writable entries. Only if no parameter is found not handled router requests
        /// are not allowed.
        /// </summary>
        /// <param name="a_DirectoryTreeNode">Tho directory</param>
        /// <returns>Results</returns>
        private bool isDirectoryNodeWriteable(IBaseTreeNode a_DirectoryTreeNode)
        {
            // Same structure as the readable scan, but it uses the SIF write item count.
            if (a_DirectoryTreeNode.treeItemDirectory.hasSIF && ((CTV4Directory)(a_DirectoryTreeNode.treeItemDirectory)).sif.getWriteItemCount() > 0)
            {
                return true;
            }

            foreach (IBaseTreeNode my_Item in ((CTV4DirectoryTreeNode)a_DirectoryTreeNode).getAllTreeNodesInDirectory(true))
            {
                if (m_bCancelListViewContextMenu)
                {
                    return false;
                }

                switch (my_Item.treeItemType)
                {
                    case TTreeItemTypes.itiTreeItemParameter:
                        // A writable parameter must also be neither action, execute nor invalid;
                        // e.g. a writable execute parameter does not make the directory writable.
                        if (my_Item.isItemWriteable && my_Item.treeItemParameter.actionFlag == false && my_Item.treeItemParameter.executeFlag == false && my_Item.treeItemParameter.invalidFlag == false)
                        {
                            return true;
                        }
                        break;
                    case TTreeItemTypes.itiTreeItemDirectory:
                        if (my_Item.treeItemDirectory.hasSIF && ((CTV4Directory)(my_Item.treeItemDirectory)).sif.getWriteItemCount() > 0)
                        {
                            return true;
                        }
                        break;
                    case TTreeItemTypes.itiTreeItemRoot:
                        //Nothing to do
                        break;
                    default:
                        throw new System.ArgumentException();
                }
            }
            return false;
        }



        /// <summary>
        /// This method makes the tree context menu.
        /// </summary>
        /// <param name="a_Node">Tree node</param>
        /// <param name="a_bOnline">Operation mode</param>
        /// <returns>List of context menu items, requires special handling of address bookmarking</returns>
        [SuppressMessage("Microsoft.Performance", "CA1506:AvoidExcessiveClassCoupling")]
        private List<CTV4ContextMenuItem> makeTreeContextMenu(ITV4DirectoryTreeNode a_Node, bool a_bOnline)
        {
            // The returned list always holds the same ten entries in display order, and only their
            // enabled flags vary.
            List<CTV4ContextMenuItem> my_CTV4Tree_ContextMenuItemList = new List<CTV4ContextMenuItem>();
            
            CTV4ContextMenuItem my_Copy_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_Copy);
            CTV4ContextMenuItem my_Paste_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_Paste);
            CTV4ContextMenuItem my_Separator11_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_Separator);
            CTV4ContextMenuItem my_ResetToDefault_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_ResetToDefault);
            // Each separator gets its own entry type value, so every position in the list has a
            // distinct type.
            CTV4ContextMenuItem my_Separator12_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmtContextMenu_SeparatorLine);
            CTV4ContextMenuItem my_ExportToFile_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmtContextMenu_ExportToFile);
            CTV4ContextMenuItem my_Separator13_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmtContextMenu_SeparatorLine2);
            CTV4ContextMenuItem my_ImportToFile_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmtContextMenu_ImportFromFile);
            CTV4ContextMenuItem my_Separator14_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmtContextMenu_SeparatorLine3);
            CTV4ContextMenuItem my_Print_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmtContextMenu_Print);

            my_CTV4Tree_ContextMenuItemList.Add(my_Copy_Entry);
            my_CTV4Tree_ContextMenuItemList.Add(my_Paste_Entry);
            my_CTV4Tree_ContextMenuItemList.Add(my_Separator11_Entry);
            my_CTV4Tree_ContextMenuItemList.Add(my_ResetToDefault_Entry);

            my_CTV4Tree_ContextMenuItemList.Add(my_Separator12_Entry);
            my_CTV4Tree_ContextMenuItemList.Add(my_ExportToFile_Entry);
            my_CTV4Tree_ContextMenuItemList.Add(my_Separator13_Entry);
            my_CTV4Tree_ContextMenuItemList.Add(my_ImportToFile_Entry);
            my_CTV4Tree_ContextMenuItemList.Add(my_Separator14_Entry);
            my_CTV4Tree_ContextMenuItemList.Add(my_Print_Entry);

            IBaseDirectory my_Directory = a_Node.treeItemDirectory;

            bool my_AddressBookOperationFlag = false;
            bool my_LockFlag = false;
            bool my_DefaultableFlag = false;

            my_LockFlag = a_Node.isItemLocked;
            // The defaultable scan runs before the first cancel check, so a cancel request made
            // during the scan is seen here and the whole build returns null.
            my_DefaultableFlag = isDirectoryNodeDefaultable(a_Node);

            if (m_bCancelTreeContextMenu)
            {
                return null;
            }

            // Reset to default is enabled only offline, and only for an unlocked node that
            // contains at least one defaultable parameter.
            if (my_LockFlag == false && my_DefaultableFlag && my_AddressBookOperationFlag == false && a_bOnline == false)
            {
                    my_ResetToDefault_Entry.enabled = true;
            }

            // Copy and paste need the node's own flag, a qualifying entry found by the scan, and
            // offline mode. Because && short-circuits, a non-readable or non-writable node skips
            // its scan, but the scan still runs when online.
            bool my_ReadableFlag = a_Node.isItemReadable && (isDirectoryNodeReadable(a_Node) && !a_bOnline); 
            bool my_WriteableFlag = a_Node.isItemWriteable && (isDirectoryNodeWriteable(a_Node) && !a_bOnline); 

           
            if (my_AddressBookOperationFlag == false && my_ReadableFlag)
            {
                my_Copy_Entry.enabled = true;
            }

            // Paste also requires that the communication thread does not report the server as
            // read-only.
            if (!my_AddressBookOperationFlag && my_WriteableFlag && !CTV4ApplicationControlManager.applicationControlManager.communicationManager.communicationThread.serverReadOnly)
            {
                my_Paste_Entry.enabled = true;
            }


            // A second cancel check, after the readable and writable scans have run.
            if (m_bCancelTreeContextMenu)
            {
                return null;
            }

            // Export, import and print depend only on offline mode.
            if (!a_bOnline)
            {
               my_ExportToFile_Entry.enabled = true;
               my_ImportToFile_Entry.enabled = true;
               my_Print_Entry.enabled = true;
            }


            return my_CTV4Tree_ContextMenuItemList;
        }


        /// <summary>
        /// This exemplary method show the context menu behaviour used for each device.
        /// </summary>
        /// <param name="a_NodeList">Tree node</param>
        /// <param name="a_bOnline">Operation mode</param>
        /// <returns>List of context menu items, requires special handling of address bookmarking</returns>
        [SuppressMessage("Microsoft.Performance", "CA1506:AvoidExcessiveClassCoupling")]
        private List<CTV4ContextMenuItem> makeListViewContextMenu(IList<IBaseTreeNode> a_NodeList, bool a_bOnline)
        {
            // A null or empty selection yields null, and the create method then leaves the stored
            // list empty.
            if (a_NodeList == null)
                return null;
            if (a_NodeList.Count == 0)
                  return null;

            List<CTV4ContextMenuItem> my_CTV4List_ContextMenuItemList = new List<CTV4ContextMenuItem>();

            CTV4ContextMenuItem my_ParemeterInformation_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_ParameterInformation);
            CTV4ContextMenuItem my_AddressBookmarks_Entry = new CTV4ContextMenuItem(true, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_AddressBookmarks);
            CTV4ContextMenuItem my_LockUnlock_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_Execute);
            CTV4ContextMenuItem my_Copy_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_Copy);
            CTV4ContextMenuItem my_Paste_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_Paste);
            CTV4ContextMenuItem my_Separator21_Entry = new CTV4ContextMenuItem(true, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_Separator);
            CTV4ContextMenuItem my_ResetToDefault_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_ResetToDefault);
            CTV4ContextMenuItem my_ResetToMinValue_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_ResetToMinValue);
            CTV4ContextMenuItem my_ResetToMaxValue_Entry = new CTV4ContextMenuItem(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_ResetToMaxValue);

            // Defaults to true when the first node has no parent directory, and otherwise takes
            // the parent directory's individualFlag. Only the first selected node's parent is
            // consulted, even for a multi-selection.
            bool my_AddressBookOperationFlag = true;
            bool my_ReadOnlyFlag = CTV4ApplicationControlManager.applicationControlManager.communicationManager.communicationThread.serverReadOnly;
            IBaseTreeNode my_DirectoryNode = a_NodeList[0].parentDirectoryTreeNode;
            if (my_DirectoryNode != null)
            {
                my_AddressBookOperationFlag = my_DirectoryNode.treeItemDirectory.individualFlag;
            }

            if (a_NodeList.Count == 1)
            {
                IBaseTreeNode my_Node = a_NodeList[0];
                if (my_Node.treeItemType == TTreeItemTypes.itiTreeItemDirectory)
                {
                    // A single selected directory reuses the tree build, so the list view shows
                    // the same ten entries; a null from a cancelled tree build is passed on
                    // unchanged.
                    my_CTV4List_ContextMenuItemList = makeTreeContextMenu((ITV4DirectoryTreeNode)my_Node, a_bOnline);
                }
                // A single node that is neither a directory nor a parameter, such as the root,
                // gets an empty list.
                if (my_Node.treeItemType == TTreeItemTypes.itiTreeItemParameter)
                {
                    ITV4Parameter my_ParameterEntry = (ITV4Parameter)my_Node.treeItemParameter;
                    IBaseParameter my_Parameter = my_Node.treeItemParameter;
                    bool my_Locked = my_Node.isItemLocked;
                    bool my_Action = my_Parameter.actionFlag;
                    // These copy and paste flags already include offline mode; the online checks
                    // further down use the raw node flags instead.
                    bool my_ReadableFlag = my_Node.isItemReadable && !a_bOnline; 
                    bool my_WriteableFlag = my_Node.isItemWriteable && !a_bOnline;
                    bool my_Execute = my_Parameter.executeFlag;
                    bool my_HasValueRange = my_ParameterEntry.parameterHasValueRange;

                    string my_Value = my_Parameter.Value;
                    // NaN stands for no range; the bounds are read only when the parameter reports
                    // a value range.
                    double my_MinVal = double.NaN;
                    double my_MaxVal = double.NaN;
                    if (my_HasValueRange)
                    {
                        my_MinVal = my_Parameter.minValue;
                        my_MaxVal = my_Parameter.maxValue;
                    }

                    // The information entry is always first. For an action parameter its type is
                    // switched to execute, and it is disabled only when online in a non-individual
                    // directory.
                    my_CTV4List_ContextMenuItemList.Add(my_ParemeterInformation_Entry);
                    if (my_Action)
                    {
                        my_ParemeterInformation_Entry.contextMenuType = CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_Execute;
                        if (!my_AddressBookOperationFlag && a_bOnline)
                        {
                            my_ParemeterInformation_Entry.enabled = false;
                        }
                        else
                        {
                            my_ParemeterInformation_Entry.enabled = true;
                        }
                    }
                    else
                    {
                        // For a non-action parameter the information entry stays disabled when
                        // locked. When unlocked it is enabled, then disabled again online if the
                        // directory is not individual or the item is readable but not writable.
                        if (my_Locked == false)   //only if unlocked
                        {
                            my_ParemeterInformation_Entry.enabled = true;

                            if (a_bOnline)
                            {
                                //Macht für nicht erreichbare Parameter bzw. neue Parameterset keinen Sinn.
                                if (!my_AddressBookOperationFlag)
                                {
                                    my_ParemeterInformation_Entry.enabled = false;
                                }

                                if (my_Node.isItemReadable && !my_Node.isItemWriteable)  //off-line provider non-active read-only router parameters
                                {
                                    my_ParemeterInformation_Entry.enabled = false;
                                }
                            }
                        }

                        // An execute parameter gets a bookmark entry and a lock/unlock entry typed
                        // as execute. Lock/unlock is enabled only when the item is writable and
                        // valid, the server is not read-only, and the individual flag is set.
                        if (my_Execute)
                        {
                            my_CTV4List_ContextMenuItemList.Add(my_AddressBookmarks_Entry);
                            my_CTV4List_ContextMenuItemList.Add(my_LockUnlock_Entry);
                            if (my_Node.isItemWriteable && !my_Parameter.invalidFlag && !my_ReadOnlyFlag && my_AddressBookOperationFlag)
                            {
                                my_LockUnlock_Entry.enabled = true;
                            }
                        }

                        if (my_AddressBookOperationFlag)
                        {
                            // Because && binds tighter than ||, this reads ((readable or writable)
                            // and not execute) or (readable and execute); e.g. an execute
                            // parameter that is writable but not readable gets no copy or paste.
                            if ((my_Node.isItemReadable || my_Node.isItemWriteable) && !my_Execute || (my_Node.isItemReadable && my_Execute)) //Cannot be distinguish between defaults and protected (read only) parameter, therefore read/write parameters cannot have address bookmarks.
                            {
                                my_CTV4List_ContextMenuItemList.Add(my_AddressBookmarks_Entry);

                                my_CTV4List_ContextMenuItemList.Add(my_Copy_Entry);
                                if (my_ReadableFlag && my_AddressBookOperationFlag)
                                {
                                    my_Copy_Entry.enabled = true;
                                }

                                // Execute parameters can get copy but never paste.
                                if (!my_Execute)
                                {
                                    my_CTV4List_ContextMenuItemList.Add(my_Paste_Entry);
                                }

                                if (my_WriteableFlag && !my_Parameter.invalidFlag && !my_ReadOnlyFlag && my_AddressBookOperationFlag)
                                {
                                    my_Paste_Entry.enabled = true;
                                }
                            }
                        }

                        //Datapacket do not have MinVal and MaxVal therefore write-only or single parameters are excluded
                        //Commands and write-only parameters are excluded as well
                        if (!my_Locked && !my_Action)
                        {
                            // Reset to default is listed for every unlocked non-action parameter,
                            // but its enabled state depends on the value below.
                            my_CTV4List_ContextMenuItemList.Add(my_Separator21_Entry);
                            my_CTV4List_ContextMenuItemList.Add(my_ResetToDefault_Entry);


                            // Plain string comparison with the default value; e.g. "1.0" against a
                            // default of "1" counts as different and enables the entry.
                            if (my_Value != my_Parameter.defaultValue)
                            {
                                my_ResetToDefault_Entry.enabled = true;

                                if (a_bOnline)
                                {
                                    if (!my_AddressBookOperationFlag)
                                    {
                                        my_ResetToDefault_Entry.enabled = false;
                                    }

                                    if (my_Node.isItemReadable && !my_Node.isItemWriteable)  //off-line provider non-active read-only router parameters
                                    {
                                        my_ResetToDefault_Entry.enabled = false;
                                    }
                                }
                            }

                            //Number, data packem, write-only parameters and parameters without value range do not have MaxVal
                            if (my_HasValueRange)
                            {
                                // The min entry is listed only for a real lower bound.
                                // double.MinValue, negative infinity, NaN and the fixed negative
                                // constant all count as no bound; e.g. a min of 0 is listed and
                                // double.MinValue is not.
                                if (my_MinVal != double.MinValue && !double.IsNegativeInfinity(my_MinVal) && !double.IsNaN(my_MinVal) && my_MinVal != (-7.922816251426434E28))
                                {
                                    my_CTV4List_ContextMenuItemList.Add(my_ResetToMinValue_Entry);
                                }
                                // The same test for the upper bound, using the positive
                                // counterparts.
                                if (my_MaxVal != double.MaxValue && !double.IsPositiveInfinity(my_MaxVal) && !double.IsNaN(my_MaxVal) && my_MaxVal != (7.922816251426434E28))
                                {
                                    my_CTV4List_ContextMenuItemList.Add(my_ResetToMaxValue_Entry);
                                }


                                // Compares the value string with the bound formatted by
                                // double.ToString under the current culture; e.g. value "0" with
                                // min 0 is equal, so the entry stays disabled. This runs even when
                                // the entry was not listed above, and then its state is never
                                // shown.
                                if (my_Value != my_MinVal.ToString())
                                {
                                    my_ResetToMinValue_Entry.enabled = true;

                                    if (a_bOnline)
                                    {
                                        if (!my_AddressBookOperationFlag)
                                        {
                                            my_ResetToMinValue_Entry.enabled = false;
                                        }

                                        if (my_Node.isItemReadable && !my_Node.isItemWriteable)  //off-line provider non-active read-only router parameters
                                        {
                                            my_ResetToMinValue_Entry.enabled = false;
                                        }
                                    }
                                }
                                // Same rule for the max entry, with the same online restrictions.
                                if (my_Value != my_MaxVal.ToString())
                                {
                                   my_ResetToMaxValue_Entry.enabled = true;
                                 
                                    if (a_bOnline)
                                    {
                                        if (!my_AddressBookOperationFlag)
                                        {
                                            my_ResetToMaxValue_Entry.enabled = false;
                                        }

                                        if (my_Node.isItemReadable && !my_Node.isItemWriteable)  //off-line provider non-active read-only router parameters
                                        {
                                            my_ResetToMaxValue_Entry.enabled = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else   //multi selection
            {
                // A multi-selection always lists copy, paste, a separator and reset to default,
                // and enables each one if any selected node qualifies for it.
                my_CTV4List_ContextMenuItemList.Add(my_Copy_Entry);

                my_CTV4List_ContextMenuItemList.Add(my_Paste_Entry);
                my_CTV4List_ContextMenuItemList.Add(my_Separator21_Entry);
                my_CTV4List_ContextMenuItemList.Add(my_ResetToDefault_Entry);



                bool my_ResetToDefaultFlag = false;
                bool my_CopyFlag = false;
                bool my_PasteFlag = false;

                foreach (IBaseTreeNode my_Node in a_NodeList)
                {
                    // A cancel request returns null, so the create method leaves the stored list
                    // empty.
                    if (m_bCancelListViewContextMenu)
                    {
                        return null;
                    }

                    // Locked nodes never count for reset to default; a directory counts only if
                    // the scan finds a defaultable parameter inside it.
                    if (!my_Node.isItemLocked)
                    {
                        if (my_Node.treeItemType == TTreeItemTypes.itiTreeItemParameter && my_Node.treeItemParameter.actionFlag == false)
                        {
                                my_ResetToDefaultFlag = true;
                        }

                        if (my_Node.treeItemType == TTreeItemTypes.itiTreeItemDirectory && isDirectoryNodeDefaultable(my_Node))
                        {
                            my_ResetToDefaultFlag = true;
                        }
                     }

                    // Copy needs the node's own readable flag and, for a directory, a positive
                    // readable scan; a non-action parameter counts directly.
                    if (my_Node.isItemReadable)
                    {
                        if (my_Node.treeItemType == TTreeItemTypes.itiTreeItemDirectory && isDirectoryNodeReadable(my_Node))
                        {
                            my_CopyFlag = true;
                        }

                        if (my_Node.treeItemType == TTreeItemTypes.itiTreeItemParameter && my_Node.treeItemParameter.actionFlag == false)
                        {
                                my_CopyFlag = true;
                        }
                    }

                    if (my_Node.isItemWriteable)
                    {
                        if (my_Node.treeItemType == TTreeItemTypes.itiTreeItemDirectory && isDirectoryNodeWriteable(my_Node))
                        {
                            my_PasteFlag = true;
                        }

                        // A parameter counts for paste only if it is neither action, invalid nor
                        // execute.
                        if (my_Node.treeItemType == TTreeItemTypes.itiTreeItemParameter && my_Node.treeItemParameter.actionFlag == false &&
                            my_Node.treeItemParameter.invalidFlag == false && my_Node.treeItemParameter.executeFlag == false)
                        {
                            my_PasteFlag = true;
                        }
                     }

                    // Stops as soon as all three flags are set, since later nodes cannot change
                    // the result.
                    if (my_PasteFlag && my_ResetToDefaultFlag && my_CopyFlag)
                        break;
                }

                // Once any node qualifies, reset to default is disabled only when online in a
                // non-individual directory, so unlike copy and paste it can stay enabled online.
                if (my_ResetToDefaultFlag)
                {
                    if (!my_AddressBookOperationFlag && a_bOnline)
                    {
                        my_ResetToDefault_Entry.enabled = false;
                    }
                    else
                    {
                        my_ResetToDefault_Entry.enabled = true;
                    }
                }

                // Copy and paste need offline mode and the individual flag; paste also needs a
                // server that is not read-only.
                if (my_CopyFlag && my_AddressBookOperationFlag && !a_bOnline)
                {
                    my_Copy_Entry.enabled = true;
                }
                if (my_PasteFlag && my_AddressBookOperationFlag && !my_ReadOnlyFlag && !a_bOnline)
                {
                    my_Paste_Entry.enabled = true;
                }
            }
            return my_CTV4List_ContextMenuItemList;
        }



        /// <summary>
        /// Public access to the single static instance of this type.
        /// </summary>
        public static CTV4ContextMenuManager contextMenuManager
        {
            get
            {
                return m_ContextMenuManager;
            }
        }

        /// <summary>
        /// This methods create a list of user selectable context menu entries for the TreeView. Special handling of address bookmarking
        /// and other none download events is required.
        /// </summary>
        /// <param name="a_Node">CSTSTreeNode structure.</param>
        /// <param name="a_bOnline">Operation mode flag.</param>
        public void createTreeViewContextMenuItems(ITV4DirectoryTreeNode a_Node, bool a_bOnline)
        {
            // Resetting the event first makes concurrent getters wait while the new list is built;
            // Set is called after the result has been stored.
            m_TreeMenuSet.Reset();
            // Clears a cancel request left from an earlier build, so that this build is not
            // aborted at once.
            m_bCancelTreeContextMenu = false;
            // Clearing before the build means a null result (cancel) leaves an empty list visible
            // to readers instead of the previous menu.
            m_TreeViewContextMenuItems.Clear();
            List<CTV4ContextMenuItem> my_TreeViewContextMenuItems = makeTreeContextMenu(a_Node, a_bOnline);
            if (my_TreeViewContextMenuItems != null)
            {
                // The field now refers to the new list; the cleared old list object is no longer
                // held.
                m_TreeViewContextMenuItems = my_TreeViewContextMenuItems;
            }

            m_TreeMenuSet.Set();
        }


        /// <summary>
        /// This methods create a list of user selectable context menu entries for the ListView. Special handling of address bookmarking
        /// and other none download events is required.
        /// </summary>
        /// <param name="a_NodeList">CSTSTreeNode structure.</param>
        /// <param name="a_bOnline">Operation mode flag.</param>
        public void createListViewContextMenuItems(IList<IBaseTreeNode> a_NodeList, bool a_bOnline)
        {
            // Same sequence as the tree version: block readers, clear the cancel flag, empty the
            // stored list, build, store, release.
            m_ListViewMenuSet.Reset();
            m_bCancelListViewContextMenu = false;
            m_ListViewContextMenuItems.Clear();
            List<CTV4ContextMenuItem> my_ListContextMenuItems = makeListViewContextMenu(a_NodeList, a_bOnline);
            if (my_ListContextMenuItems != null)
            {
                m_ListViewContextMenuItems = my_ListContextMenuItems;
            }

            m_ListViewMenuSet.Set();
        }


        /// <summary>
        /// Context menu acces for ListView add/delete (release) generation of context menu items.
        /// </summary>
        /// <returns>Get context menu items generated</returns>
        public IList<CTV4ContextMenuItem> listViewContextMenuItems
        {
            get
            {
                // Blocks the caller until the current list view build has finished, then returns
                // the stored list itself, not a copy.
                m_ListViewMenuSet.WaitOne();
                return m_ListViewContextMenuItems;
            }
        }

        /// <summary>
        /// Context menu acce for TreeView add/delete (release) generation of context menu items.
        /// </summary>
        /// <returns>Get context menu items generated</returns>
        public IList<CTV4ContextMenuItem> treeViewContextMenuItems
        {
            get
            {
                // Blocks until the current tree build has finished, then returns the stored list
                // itself.
                m_TreeMenuSet.WaitOne();
                return m_TreeViewContextMenuItems;
            }
        }


        /// <summary>
        /// Cancel tree context menu generation loops.
        /// </summary>
        public void cancelTreeContextMenu()
        {
            // makeTreeContextMenu checks this at two fixed points. Once it is seen, that build
            // returns null and the stored tree list stays empty.
            m_bCancelTreeContextMenu = true;
        }


        /// <summary>
        /// Cancel list view context menu generation loops.
        /// </summary>
        public void cancelListViewContextMenu()
        {
            // Polled in every directory scan and in the multi-selection loop. When it is seen, the
            // scans report false and the multi-selection build returns null.
            m_bCancelListViewContextMenu = true;
        }
    }
}

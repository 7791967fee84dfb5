/*
 * Directory node for the parameter tree whose locked, visible, readable and writeable states are
 * inherited down the tree. Each node combines its own base state with its parent's, and an
 * optional override event can then replace the result. Subscribing or unsubscribing an override
 * handler calls onTreeFlagsChanged, which also notifies the database's viewChangeManager. Invalid
 * flags are gathered from child nodes, and invalid writeable directories stay visible.
 */
using System;

using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4Logic.Database;
using System.ComponentModel;


namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    ///  TreeNodes holding directories
    /// </summary>
    public class CTV4DirectoryTreeNode : CDirectoryTreeNode, ITV4DirectoryTreeNode
    {
        /// <summary>
        /// Passes every argument to CDirectoryTreeNode; the four permission callbacks are optional
        /// and default to null.
        /// </summary>
        public CTV4DirectoryTreeNode(  int a_nID,
                                    int a_nParentID,
                                    int a_nDirectoryID,
                                    string a_strRead,
                                    string a_strWrite,
                                    string a_strLockedOrEdit,
                                    string a_strVisible,
                                    CBaseLinkResolver a_Help,
                                    int a_nChildCount,
                                    CBaseDatabase a_database,
                                    TTreePermissionDelegate a_isItemReadablePermissionCallback = null,
                                    TTreePermissionDelegate a_isItemWriteablePermissionCallback = null,
                                    TTreePermissionDelegate a_isItemEditablePermissionCallback = null,
                                    TTreePermissionDelegate a_isItemVisiblePermissionCallback = null
                                        )
            : base(  a_nID, a_nParentID, a_nDirectoryID,
                     a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible, a_Help,
                        a_nChildCount, a_database, 
                        a_isItemReadablePermissionCallback, a_isItemWriteablePermissionCallback, a_isItemEditablePermissionCallback, a_isItemVisiblePermissionCallback)
        {

        }

        /// <summary>
        /// Builds a path from the root: the root adds its bare name, and each lower directory adds
        /// its name, an underscore and its directoryType text. Example: root Root with child Inputs
        /// gives Root\Inputs_ followed by the type's ToString result.
        /// </summary>
        public string fullName
        {
            get
            {
                if (parentTreeNode == null)
                {
                    return treeItemDirectory.name;
                }
                else
                {
                    return ((ITV4TreeNode)parentTreeNode).fullName + @"\" + treeItemDirectory.name + "_" + directoryType.ToString();
                }
            }
        }

        /// <summary>
        /// Overridable type used in fullName; this class reports the shared normal directory type.
        /// </summary>
        public virtual IDirectoryType directoryType
        {
            get
            {
                return CNormalDirectoryType.singelton;
            }
        }

        protected override void onTreeFlagsChanged()
        {
            base.onTreeFlagsChanged();

            ((CTV4BaseDatabase)m_database).viewChangeManager?.singalChangedTreeFlags(this);
        }

        public override bool isTreeNodeLocked
        {
            get
            {
                // A node its own base state leaves unlocked still counts as locked when its parent
                // is locked, while a root stays unlocked. A locked-override handler receives the
                // combined value, and its result is final.
                bool isTreeNodeLocked = base.isTreeNodeLocked;

                if (isTreeNodeLocked == false)
                {
                    if (parentTreeNode == null)
                    {
                        isTreeNodeLocked = false;
                    } 
                    else
                    {
                        isTreeNodeLocked = parentTreeNode.isItemLocked;
                    }
                }

                // With several handlers subscribed, each sees the value the previous one left in
                // eventArgs, so the last handler to write wins.
                if (m_isItemLockedOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs eventArgs = new CIsItemOverrideEventArgs(isTreeNodeLocked);
                    m_isItemLockedOverrideEvent(this, eventArgs);
                    isTreeNodeLocked = eventArgs.result;
                }


                return isTreeNodeLocked;
            }
        }

        public override bool isTreeNodeVisible
        {
            get
            {
                bool isTreeNodeVisable;
                // The node's own invisibility wins; otherwise the parent's isItemVisible decides,
                // including the parent's invalid-writeable exception.
                if (base.isTreeNodeVisible == false)
                {
                    isTreeNodeVisable = false;
                }
                else
               
                if (parentTreeNode == null)
                {
                    isTreeNodeVisable = true;
                }
                else
                {
                    isTreeNodeVisable = parentTreeNode.isItemVisible;
                }

                if (m_isItemVisibleOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs eventArgs = new CIsItemOverrideEventArgs(isTreeNodeVisable);
                    m_isItemVisibleOverrideEvent(this, eventArgs);
                    isTreeNodeVisable = eventArgs.result;
                }

                return isTreeNodeVisable;
            }
        }

        /// <summary>
        /// Overrides base visibility so an invalid writeable directory is shown even when its own
        /// flags or a parent would hide it.
        /// </summary>
        public override bool isItemVisible
        {
            get
            {
                //invalid writeable items are always visible
                if (isItemInvalidAndWriteable == true)
                {
                    return true;
                }
                return base.isItemVisible;
            }
        }

        /// <summary>
        /// Same pattern as visibility: own state first, then the parent's isItemReadable, then any
        /// override handlers.
        /// </summary>
        public override bool isTreeNodeReadable
        {
            get
            {
                bool bReadable;
                if (base.isTreeNodeReadable == false)
                {
                    bReadable = false;
                }
                else if (parentTreeNode == null)
                {
                    bReadable = true;
                }
                else
                {
                    bReadable = parentTreeNode.isItemReadable;
                }

                if (m_isItemReadableOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs eventArgs = new CIsItemOverrideEventArgs(bReadable);
                    m_isItemReadableOverrideEvent(this, eventArgs);
                    bReadable = eventArgs.result;
                }

                return bReadable;
            }
        }

        public override bool isTreeNodeWriteable
        {
            get
            {
                bool isTreeNodeWriteable;
                if (base.isTreeNodeWriteable == false)
                {
                    isTreeNodeWriteable = false;
                }
                else if (parentTreeNode == null)
                {
                    isTreeNodeWriteable = true;
                }
                else
                {
                    isTreeNodeWriteable = parentTreeNode.isItemWriteable;
                }

                if (m_isItemWriteableOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs eventArgs = new CIsItemOverrideEventArgs(isTreeNodeWriteable);
                    m_isItemWriteableOverrideEvent(this, eventArgs);
                    isTreeNodeWriteable = eventArgs.result;
                }

                return isTreeNodeWriteable;
            }
        }

        private event EventHandler<CIsItemOverrideEventArgs> m_isItemVisibleOverrideEvent;


        /// <summary>
        /// Custom accessors make each subscription change call onTreeFlagsChanged, so the added or
        /// removed override reaches the views.
        /// </summary>
        public event EventHandler<CIsItemOverrideEventArgs> isItemVisibleOverrideEvent
        {
            add
            {
                m_isItemVisibleOverrideEvent += value;
                onTreeFlagsChanged();
            }
            remove
            {
                m_isItemVisibleOverrideEvent -= value;
                onTreeFlagsChanged();
            }
        }

        private event EventHandler<CIsItemOverrideEventArgs> m_isItemReadableOverrideEvent;

        public event EventHandler<CIsItemOverrideEventArgs> isItemReadableOverrideEvent
        {
            add
            {
                m_isItemReadableOverrideEvent += value;
                onTreeFlagsChanged();
            }
            remove
            {
                m_isItemReadableOverrideEvent -= value;
                onTreeFlagsChanged();
            }
        }

        private event EventHandler<CIsItemOverrideEventArgs> m_isItemWriteableOverrideEvent;

        public event EventHandler<CIsItemOverrideEventArgs> isItemWriteableOverrideEvent
        {
            add
            {
                m_isItemWriteableOverrideEvent += value;
                onTreeFlagsChanged();
            }
            remove
            {
                m_isItemWriteableOverrideEvent -= value;
                onTreeFlagsChanged();

            }
        }

        public event EventHandler<CIsItemOverrideEventArgs> m_isItemLockedOverrideEvent;

        public event EventHandler<CIsItemOverrideEventArgs> isItemLockedOverrideEvent
        {
            add
            {
                m_isItemLockedOverrideEvent += value;
                onTreeFlagsChanged();
            }
            remove
            {
                m_isItemLockedOverrideEvent -= value;
                onTreeFlagsChanged();
            }
        }

        /// <summary>
        /// Reports invalid only when the base does and at least one visible node from
        /// getAllTreeNodesInDirectory(false) is itself invalid. A directory whose invalid children
        /// are all hidden therefore counts as valid.
        /// </summary>
        public override bool isInvalid
        {
            get
            {
                if (base.isInvalid == true)
                {
                    foreach (IBaseTreeNode childNode in getAllTreeNodesInDirectory(false))
                    {
                        if (childNode.isItemVisible == true && childNode.isInvalid == true)
                        {
                            return true;
                        }
                    }
                }
                return false; 
            }
        }

        /// <summary>
        /// Checks whether this treenode is visible and not hide by parantal folders
        /// </summary>
        public virtual bool isItemVisibleForChildren
        {
            // Uses base.isItemVisible, which bypasses the invalid-writeable exception, and walks
            // up through the parents, so any hidden ancestor gives false. Every parent must be a
            // CTV4DirectoryTreeNode, or the cast throws.
            get
            {
                if (base.isItemVisible == false)
                {
                    return false;
                }

                if (parentTreeNode == null)
                {
                    return true;
                }
                else
                {
                    return ((CTV4DirectoryTreeNode)parentTreeNode).isItemVisibleForChildren;
                }
            }
        }

        /// <summary>
        /// Checks wether this directory as well as all childs contains invalide parameters
        /// <para>Useful for deciding wether a directory is to be highlighted because it is the container of an invalid item</para>
        /// </summary>
        public virtual bool isItemInvalidAndWriteable
        {
            get
            {
                // True when this directory is invalid and writeable and some child reports the
                // same through ITV4TreeNode. The check therefore descends through directories
                // until a node answers for itself.
                if (base.isInvalid == true && isItemWriteable == true)
                {
                    foreach (IBaseTreeNode childNode in getAllTreeNodesInDirectory(false))
                    {
                        if (((ITV4TreeNode)childNode).isItemInvalidAndWriteable == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        #region INotifyPropertyChangedImplementation

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Raises PropertyChanged for isInvalid, hasErrorMessage and treeItemDirectory so that
        /// bound views read these values again.
        /// </summary>
        public void updateDataBinding()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("isInvalid"));
                PropertyChanged(this, new PropertyChangedEventArgs("hasErrorMessage"));
                PropertyChanged(this, new PropertyChangedEventArgs("treeItemDirectory"));
            }
        }



        #endregion

        /// <summary>
        /// Returns the node id; it is virtual so derived nodes can report a different id.
        /// </summary>
        public virtual int realTreeID
        {
            get
            {
                return id;
            }
        }
    }
}

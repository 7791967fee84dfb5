/*
 * Represents a parameter in the tree and refines its permission checks. The locked, visible,
 * readable and writeable checks each start from the base result, combine it with the parent
 * directory node's state, and then pass it through an optional override event whose handlers may
 * replace it. Adding or removing an override handler counts as a tree flag change and is signalled
 * to the database's view change manager if one exists. The node also builds a path-like name from
 * its ancestors, where each segment holds name, unit, comment and the nearest visible separator
 * above it.
 */
using System;

using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.TrovisView4Logic
{
    public class CTV4ParameterTreeNode : CParameterTreeNode, ITV4TreeNode
                                          

    {
        public CTV4ParameterTreeNode(
                int a_nID, 
                int a_nParentID, 
                int a_nParameterID, 
                string a_strRead, 
                string a_strWrite, 
                string a_strLockedOrEdit, 
                string a_strVisible, 
                IXRIRIO.CoreDatabaseLogic.LinkResolver.CBaseLinkResolver a_Help, 
                int a_nChildCount, 
                CBaseDatabase a_database, 
                TTreePermissionDelegate a_isItemReadablePermissionCallback = null, 
                TTreePermissionDelegate a_isItemWriteablePermissionCallback = null, 
                TTreePermissionDelegate a_isItemEditablePermissionCallback = null, 
                TTreePermissionDelegate a_isItemVisiblePermissionCallback = null)
            
            : base(
                a_nID, 
                a_nParentID, 
                a_nParameterID, 
                a_strRead, 
                a_strWrite, 
                a_strLockedOrEdit, 
                a_strVisible, 
                a_Help, 
                a_nChildCount, 
                a_database, 
                a_isItemReadablePermissionCallback, 
                a_isItemWriteablePermissionCallback, 
                a_isItemEditablePermissionCallback, 
                a_isItemVisiblePermissionCallback)

        {
        }
        /// <summary>
        /// Built recursively: each ancestor adds its own fullName and a backslash, and the parent
        /// must implement ITV4TreeNode or the cast throws. At the root the name is put before a
        /// segment that already begins with it, so a root named T with unit K and comment c gives
        /// TT[K]C:c.
        /// </summary>
        public string fullName
        {
            get
            {
                if (parentTreeNode != null)
                {
                    return ((ITV4TreeNode)parentTreeNode).fullName + "\\" + getParameterFullName();
                }
                return treeItemParameter.name + getParameterFullName();
                
            }
        }
        /// <summary>
        /// The segment format is name[unit]C:comment, plus ,Sep: and the name of the closest
        /// visible separator before this node among its siblings. For siblings A, S (separator) and
        /// B, the segment for B ends in ,Sep:S; a hidden separator is passed over.
        /// </summary>
        private string getParameterFullName()
        {
            string result = treeItemParameter.name + "[" + treeItemParameter.unit + "]C:" + treeItemParameter.comment;
            if (parentDirectoryTreeNode != null)
            {
                // If this node is not in the sibling list, IndexOf returns -1, the loop starts at
                // -2 and no separator is added.
                for (int i = parentDirectoryTreeNode.childNodes.IndexOf(this) - 1; i >= 0; --i)
                {
                    if ((parentDirectoryTreeNode.childNodes[i].isItemVisible) && (parentDirectoryTreeNode.childNodes[i].treeItemType == TTreeItemTypes.tTTSeparator))
                    {
                        result = result + ",Sep:" + parentDirectoryTreeNode.childNodes[i].treeItemSeparator.name;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Base handling runs first, then the view change manager is signalled with this node.
        /// </summary>
        protected override void onTreeFlagsChanged()
        {
            base.onTreeFlagsChanged();
            ((CTV4BaseDatabase)m_database).viewChangeManager?.singalChangedTreeFlags(this);
        }
        /// <summary>
        /// Locked if either the node or its parent directory is locked; the other three checks use
        /// AND instead. The parent directory is read only when the base result is false, and must
        /// then be non-null.
        /// </summary>
        public override bool isTreeNodeLocked
        {
            get
            {
                bool result = base.isTreeNodeLocked;
                if (result == false)
                {
                    result = parentDirectoryTreeNode.isItemLocked;
                }
                if (m_isItemLockedOverrideEvent != null)
                {
                    // All handlers share one args object seeded with the computed result, so with
                    // several handlers each sees what the previous one wrote and the last one
                    // decides.
                    CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(result);
                    m_isItemLockedOverrideEvent(this, args);
                    result = args.result;
                }
                return result;
            }
        }
        /// <summary>
        /// True before any override only if both the base check and the parent directory allow
        /// visibility.
        /// </summary>
        public override bool isTreeNodeVisible
        {
            get
            {
                bool result = false;
                if (base.isTreeNodeVisible == true)
                {
                    result = parentDirectoryTreeNode.isItemVisible;
                }
                if (m_isItemVisibleOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(result);
                    m_isItemVisibleOverrideEvent(this, args);
                    result = args.result;
                }
                return result;
            }
        }
        /// <summary>
        /// An invalid item that may be written stays visible even when the normal checks would hide
        /// it.
        /// </summary>
        public override bool isItemVisible
        {
            get
            {
                if (isItemInvalidAndWriteable)
                    return true;

                return base.isItemVisible;
            }
        }
        /// <summary>
        /// Virtual, so a subclass can change the condition that isItemVisible depends on.
        /// </summary>
        public virtual bool isItemInvalidAndWriteable
        {
            get
            {
                return isInvalid && isItemWriteable;
            }
        }
        /// <summary>
        /// Same AND rule with the parent directory as visibility, followed by the readable
        /// override.
        /// </summary>
        public override bool isTreeNodeReadable
        {
            get
            {
                bool result = false;
                if (base.isTreeNodeReadable)
                {
                    result = parentDirectoryTreeNode.isItemReadable;
                }
                if (m_isItemReadableOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(result);
                    m_isItemReadableOverrideEvent(this, args);
                    result = args.result;
                }
                return result;
            }
        }
        /// <summary>
        /// Same AND rule again, followed by the writeable override.
        /// </summary>
        public override bool isTreeNodeWriteable
        {
            get
            {
                bool result = false;
                if (base.isTreeNodeWriteable)
                {
                    result = parentDirectoryTreeNode.isItemWriteable;
                }
                if (m_isItemWriteableOverrideEvent != null)
                {
                    CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(result);
                    m_isItemWriteableOverrideEvent(this, args);
                    result = args.result;
                }
                return result;
            }
        }
        private event EventHandler<CIsItemOverrideEventArgs> m_isItemVisibleOverrideEvent;
        /// <summary>
        /// A handler changes what the check can return, so adding or removing one calls
        /// onTreeFlagsChanged; removal calls it even if the handler was never added.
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
        /// Returns this node's own id; it is virtual, so a subclass can report a different ID.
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

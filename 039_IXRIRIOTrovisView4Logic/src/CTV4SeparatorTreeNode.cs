/*
 * A separator node of the TV4 tree. It builds a backslash-joined full path from its ancestors and
 * ties its visibility to the parent directory node. It also offers a single visibility override
 * event. Adding or removing an override handler runs onTreeFlagsChanged, which runs the base
 * handler and then signals the database's view change manager, if there is one, about this node.
 * The readable, writeable and locked override events throw NotSupportedException on both add and
 * remove. realTreeID is virtual and here returns the node's own id.
 */
using System;

using IXRIRIO.Common;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
   /// **********************************************************************
   /// <summary>
   /// a string adding tv4 tree node
   /// </summary>
   /// **********************************************************************
   public class CTV4SeparatorTreeNode: CSeparatorTreeNode, ITV4TreeNode
   {
      #region construction

      /// --------------------------------------------------------------------
      /// \brief standard constructor
      /// --------------------------------------------------------------------
      public CTV4SeparatorTreeNode (int a_nID, int a_nParentID, int a_nSeparatorID, string a_strRead, string a_strWrite, string a_strLockedOrEdit, string a_strVisible, CBaseLinkResolver a_Help, int a_nChildCount, CBaseDatabase a_database, TTreePermissionDelegate a_isItemReadablePermissionCallback = null, TTreePermissionDelegate a_isItemWriteablePermissionCallback = null, TTreePermissionDelegate a_isItemEditablePermissionCallback = null, TTreePermissionDelegate a_isItemVisiblePermissionCallback = null)
         : base(a_nID, a_nParentID, a_nSeparatorID, a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible, a_Help, a_nChildCount, a_database, a_isItemReadablePermissionCallback, a_isItemWriteablePermissionCallback, a_isItemEditablePermissionCallback, a_isItemVisiblePermissionCallback)
      {
      }

      #endregion

      #region ITV4TreeNode Members

      /// --------------------------------------------------------------------
      /// \brief return the full name of the tree node
      /// --------------------------------------------------------------------
      public string fullName
      {
         get
         {
            // Recurses up the parents, so every ancestor must implement ITV4TreeNode for the cast
            // to succeed. For example, a parent path "A\B" and separator name "C" give "A\B\C".
            if (parentTreeNode != null)
            {
               return ((ITV4TreeNode)parentTreeNode).fullName + @"\" + treeItemSeparator.name;
            }
            // A node without a parent yields just its own separator name, with no leading
            // backslash.
            return treeItemSeparator.name;
         }
      }

      /// --------------------------------------------------------------------
      /// \brief return if struct itself is invalid
      /// --------------------------------------------------------------------
      public bool isItemInvalidAndWriteable
      {
         get
         {
            // A separator has no item of its own, so it never reports itself as invalid and
            // writeable.
            return false;
         }
      }

      /// --------------------------------------------------------------------
      /// \brief return if struct itself is visible
      /// --------------------------------------------------------------------
      public override bool isItemVisible
      {
         get
         {
            bool bRet = base.isItemVisible;
            // The parent directory is asked only when the base already allows visibility, so the
            // result is the AND of both. The parent directory node must be a
            // CTV4DirectoryTreeNode.
            if (bRet)
            {
               bRet = ((CTV4DirectoryTreeNode)parentDirectoryTreeNode).isItemVisibleForChildren;
            }
            // Any handler receives the value computed so far and may change args.result. Whatever
            // args.result holds after the handlers have run is returned, even if it overrides both
            // checks above.
            if (m_isItemVisibleOverrideEvent != null)
            {
               CIsItemOverrideEventArgs args = new CIsItemOverrideEventArgs(bRet);
               m_isItemVisibleOverrideEvent(this, args);
               bRet = args.result;
            }

            return bRet;
         }
      }

      /// <summary>
      /// Backing delegate for the custom accessors below. It is null until the first handler is
      /// added.
      /// </summary>
      private event EventHandler<CIsItemOverrideEventArgs> m_isItemVisibleOverrideEvent = null;
      /// --------------------------------------------------------------------
      /// \brief delegate for override flags for visible
      /// --------------------------------------------------------------------
      public event EventHandler<CIsItemOverrideEventArgs> isItemVisibleOverrideEvent
      {
         add
         {
            m_isItemVisibleOverrideEvent += value;
            // Adding a handler can change the visibility answer, so the flag change is signalled
            // right away for views to re-query.
            onTreeFlagsChanged();
         }
         remove
         {
            m_isItemVisibleOverrideEvent -= value;
            // Removing a handler is signalled the same way, because visibility may revert to the
            // computed value.
            onTreeFlagsChanged();
         }
      }

      /// --------------------------------------------------------------------
      /// \brief delegate for override flags for readable
      /// not implemented
      /// --------------------------------------------------------------------
      public event EventHandler<CIsItemOverrideEventArgs> isItemReadableOverrideEvent
      {
         add
         {
            // Readable overrides are not offered for separators, so any subscription attempt
            // throws.
            throw new NotSupportedException();
         }
         remove
         {
            throw new NotSupportedException();
         }
      }

      /// --------------------------------------------------------------------
      /// \brief delegate for override flags for writeable
      /// not implemented
      /// --------------------------------------------------------------------
      public event EventHandler<CIsItemOverrideEventArgs> isItemWriteableOverrideEvent
      {
         add
         {
            // Writeable overrides are rejected the same way as the readable ones.
            throw new NotSupportedException();
         }
         remove
         {
            throw new NotSupportedException();
         }
      }

      /// --------------------------------------------------------------------
      /// \brief delegate for override flags for locked
      /// not implemented
      /// --------------------------------------------------------------------
      public event EventHandler<CIsItemOverrideEventArgs> isItemLockedOverrideEvent
      {
         add
         {
            // Locked overrides are rejected the same way as the readable ones.
            throw new NotSupportedException();
         }
         remove
         {
            throw new NotSupportedException();
         }
      }

      /// --------------------------------------------------------------------
      /// \brief return the real tv4 id depending on the device
      /// --------------------------------------------------------------------
      public virtual int realTreeID
      {
         get
         {
            // Separators use their table id unchanged. Subclasses may override this to map to a
            // device-specific id.
            return id;
         }
      }

      #endregion

      #region methods

      /// --------------------------------------------------------------------
      /// \brief will be called from base if flags are changed
      /// --------------------------------------------------------------------
      protected override void onTreeFlagsChanged()
      {

         // The base handling runs first. The view change manager is reached through the database,
         // which must be a CTV4BaseDatabase. The null-conditional call skips the signal when no
         // manager is set.
         base.onTreeFlagsChanged();
         ((CTV4BaseDatabase)m_database).viewChangeManager?.singalChangedTreeFlags(this);
      }

      #endregion
   }
}

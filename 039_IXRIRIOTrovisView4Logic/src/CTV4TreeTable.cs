/*
 * A TV4 tree table that tracks the tree nodes of parameters whose status flag is set. It also
 * extends modified tracking to the sif object of each directory node. rebuildStatusParameterList
 * refills that list from the current parameter table, and parameterStatusFlagWasSet and
 * parameterStatusFlagWasDeleted change it one parameter at a time. getDependentParameters maps a
 * table id to the node's realTreeID before asking the base.
 */
using System.Collections.Generic;
using System.Linq;

using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.Common;

namespace IXRIRIO.TrovisView4Logic
{
   /// **********************************************************************
   /// <summary>
   /// table with all tv4 tree nodes in it (including the invalid tree nodes)
   /// </summary>
   /// **********************************************************************
   public abstract class CTV4TreeTable: CBaseTreeTable
   {
      

      #region construction

      /// --------------------------------------------------------------------
      /// \brief standard constructor
      /// --------------------------------------------------------------------
      public CTV4TreeTable(CBaseDatabase a_database)
         : base(a_database)
      {
         
      }

      #endregion

      #region member variables

      /// <summary>
      /// Nodes of flagged parameters. There is no duplicate check, so setting the same parameter
      /// twice without a delete lists its nodes twice.
      /// </summary>
      private List<IBaseTreeNode> m_statusParameters = new List<IBaseTreeNode>();
      /// <summary>
      /// Returns the live list itself, not a copy, so callers see later rebuilds and updates.
      /// </summary>
      public IList<IBaseTreeNode> getStatusTreeNodes()
      {
         return m_statusParameters;
      }

      #endregion

      #region methods

      /// --------------------------------------------------------------------
      /// \brief rebuild the status list
      /// --------------------------------------------------------------------
      internal void rebuildStatusParameterList()
      {
         // Clearing first keeps a rebuild from adding every node a second time.
         m_statusParameters.Clear();

         foreach(IBaseParameter param in m_database.currentParameterTable.parameters.Values)
         {
            // Only parameters whose status flag is currently set contribute nodes.
            if(param.statusFlag)
            {
               parameterStatusFlagWasSet(param);
            }
         }
      }

      /// --------------------------------------------------------------------
      /// \brief called from status parameter if it was set
      /// \param [in] a_Parameter parameter that was set
      /// --------------------------------------------------------------------
      internal void parameterStatusFlagWasSet(IBaseParameter a_Parameter)
      {
         IList<IBaseTreeNode> list = getParameterTreeNodes(a_Parameter);
         // A parameter with no tree nodes leaves the list unchanged.
         if(list == null)
         {
            return;
         }

         foreach(IBaseTreeNode node in list)
         {
            m_statusParameters.Add(node);
         }

      }

      /// --------------------------------------------------------------------
      /// \brief called from status parameter if it was deleted
      /// \param [in] a_Parameter parameter that got deleted
      /// --------------------------------------------------------------------
      internal void parameterStatusFlagWasDeleted(IBaseParameter a_Parameter)
      {
         IList<IBaseTreeNode> list = getParameterTreeNodes(a_Parameter);
         if (list == null)
         {
            return;
         }

         foreach (IBaseTreeNode node in list)
         {
            // Remove drops only the first matching entry. A node that is not in the list is
            // ignored.
            m_statusParameters.Remove(node);
         }
      }

      /// --------------------------------------------------------------------
      /// \brief clear the modified flag in data model parts
      /// --------------------------------------------------------------------
      public override void clearModified()
      {
         // The base state is cleared first. Then the sif of each directory node is cleared as
         // well.
         base.clearModified();


         // continue traveling to the childs

         foreach(IBaseTreeNode tno in m_treeNodeList)
         {
            if (tno.treeItemType == TTreeItemTypes.TIT_Directory)
            {
               ((CTV4Directory)tno.treeItemDirectory).sif.clearModified();
            }
         }
      }

      /// --------------------------------------------------------------------
      /// \brief check if any modified parts are in
      /// \return true if modified
      /// --------------------------------------------------------------------
      public override bool isModified()
      {
         if (base.isModified())
         {
            // A base modification answers true without scanning the directories.
            return true;
         }

         foreach (IBaseTreeNode tno in m_treeNodeList)
         {
            // The type test comes first, so the cast to CTV4Directory is only made for directory
            // nodes.
            if (tno.treeItemType == TTreeItemTypes.TIT_Directory && ((CTV4Directory)tno.treeItemDirectory).sif.checkModified())
            {
               return true;
            }
         }

         return false;
      }

      #endregion

      #region override

      public override IEnumerable<IBaseParameter> getDependentParameters(string a_strSourceCol, int a_nTID, TDependencyResolveFlags a_resolveFlags)
      {
         // The base is asked with the node's realTreeID instead of a_nTID. For example, a node at
         // table id 5 whose realTreeID is 12 resolves dependencies for 12.
         return base.getDependentParameters(a_strSourceCol, ((ITV4TreeNode)(m_treeNodeDictionary[a_nTID])).realTreeID, a_resolveFlags);
      }

      #endregion

   }
}

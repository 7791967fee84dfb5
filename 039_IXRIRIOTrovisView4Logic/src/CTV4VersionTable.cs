using System;

using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.Common;

namespace IXRIRIO.TrovisView4Logic
{
   /// **********************************************************************
   /// <summary>
   /// table for handling the versions of the tv4
   /// </summary>
   /// **********************************************************************
   public abstract class CTV4VersionTable: CBaseVersionTable
   {
      #region construction

      /// --------------------------------------------------------------------
      /// \brief standard constructor
      /// --------------------------------------------------------------------
      public CTV4VersionTable(CBaseDatabase a_database): base(a_database)
      {

         
      }

      #endregion

      #region member variables

      /// <summary>
      /// Raised after every change of the current version index, including those made during a
      /// conversion.
      /// </summary>
      internal event EventHandler versionChangedEvent;

      #endregion

      #region methods

      /// --------------------------------------------------------------------
      /// \brief convert the current version to another device type
      /// \param [in] a_nToVersionIndex version index to convert to
      /// \param [out] a_bVersionChanged true if version has really changed
      /// \return true if successful
      /// --------------------------------------------------------------------
      public override bool convertVersion(int a_nToVersionIndex, out bool a_bVersionChanged)
      {
         ((CTV4BaseDatabase)m_database).pushTV4Action(TTV4Action.TVA_PARAMETER_CONVERSION);
         // The conversion runs with the conversion action pushed, and the action is popped right
         // after. If the base throws, the pop is skipped and the status list is not rebuilt.
         bool bRet = base.convertVersion(a_nToVersionIndex, out a_bVersionChanged);
         ((CTV4BaseDatabase)m_database).popTV4Action();

         ((CTV4TreeTable)currentTreeTable).rebuildStatusParameterList();

         // The status list is rebuilt whatever the result, because the parameter table may have
         // been replaced during the conversion.
         return bRet;
      }

      #endregion

      #region override methods

      /// --------------------------------------------------------------------
      /// \brief protected member to set the current version
      /// \param [in] a_nIndex index to set
      /// \param [in] a_bLoadParameterTable true to load the new parameter table
      /// --------------------------------------------------------------------
      protected override void setCurrentVersionIndex(int a_nIndex, bool a_bLoadParameterTable)
      {
         // The base has already switched the version, and possibly the parameter table, before
         // subscribers are told.
         base.setCurrentVersionIndex(a_nIndex, a_bLoadParameterTable);

         if (versionChangedEvent != null)
         {
            // Reading the field and invoking it are separate steps, so a handler removed on
            // another thread between them can still be called.
            versionChangedEvent(this, new EventArgs());
         }
      }

      #endregion

   }
}

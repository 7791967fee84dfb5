/*
 * Makes sure the module named in the data record, in the record's version, is the active one. It
 * fails at once when there is no record or the record carries an internal error. If another module
 * is active and no module change is underway, it asks the service to load the right module and
 * records no error. If a change is already underway, it picks an error by what is wrong: the key,
 * the version, or neither.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class TrovisViewModuleCheckActivity : ExportActivity
    {
        #region Public contructors
        public TrovisViewModuleCheckActivity(
            IDataManagerService a_dataManagerService,
            ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("TrovisViewModuleCheckActivityName"))
        {
        }
        #endregion
        #region Protected methods
        protected override void doWork()
        {
            // Checked first, because every later test reads the record.
            if (DataManagerService.DataRecord == null)
            {
                setError(LorraViaResources.LanguageManager.getString("MissingDataRecord"));
                return;
            }

            // Check internal error message of data record
            if (DataManagerService.DataRecord is RenvirexExportDataRecord exportDataRecord
                && !string.IsNullOrWhiteSpace(exportDataRecord.InternalErrorMessage))
            {
                setError(exportDataRecord.InternalErrorMessage);
                // Returning here keeps a record error from being replaced by a module message.
                return;
            }

            // Check if Trovis View module with corresponding name and version is active
            if (!TrovisViewModuleService.IsCorrectModuleActive(
                    DataManagerService.DataRecord.TrovisViewModuleKey,
                    DataManagerService.DataRecord.TrovisViewModuleVersion))
            {
                // Check if Trovis View module is it the state of changing
                if (TrovisViewModuleService.IsModuleChangeActive)
                {
                    // Check if a Trovis View module with corresponding name is active
                    if (!TrovisViewModuleService.CurrentModuleKey.Equals(DataManagerService.DataRecord.TrovisViewModuleKey, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Reached when the active module's key differs from the record's, compared
                        // ignoring case, so "abc" and "ABC" count as the same key. The message is
                        // filled with the record's key.
                        setError(string.Format(LorraViaResources.LanguageManager.getString("CouldNotLoadModule"), DataManagerService.DataRecord.TrovisViewModuleKey));
                    }
                    // Check if a Trovis View module with the corresponding version is active
                    else if (!TrovisViewModuleService.IsVersionSupported(DataManagerService.DataRecord.TrovisViewModuleVersion))
                    {
                        // The key matches, but the service reports the record's version as
                        // unsupported. The format gets the version first, then the key.
                        setError(string.Format(LorraViaResources.LanguageManager.getString("UnsupportedTrovisViewModuleVersion"), DataManagerService.DataRecord.TrovisViewModuleVersion, DataManagerService.DataRecord.TrovisViewModuleKey));
                    }
                    else
                    {
                        // The key matches and the version is supported, yet the right module is
                        // still not active. The format gets the key, then the version.
                        setError(string.Format(LorraViaResources.LanguageManager.getString("CouldNotLoadModuleWithVersion"), DataManagerService.DataRecord.TrovisViewModuleKey, DataManagerService.DataRecord.TrovisViewModuleVersion));
                    }
                }
                else
                {
                    // Built from the record's serial number and a true flag. Its ToString form is
                    // handed to the module load.
                    LorraViaCommandLineArguments lorraViaCommandLineArguments = new LorraViaCommandLineArguments(DataManagerService.DataRecord.SerialNumber, true);
                    // Starting the load records no error, so the step succeeds without waiting for
                    // the load to finish.
                    TrovisViewModuleService.LoadModule(
                        DataManagerService.DataRecord.TrovisViewModuleKey,
                        DataManagerService.DataRecord.TrovisViewModuleVersion,
                        lorraViaCommandLineArguments.ToString());
                }
            }
        }
        #endregion
    }
}

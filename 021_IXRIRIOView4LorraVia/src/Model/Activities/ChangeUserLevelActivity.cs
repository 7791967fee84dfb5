/*
 * Reads the target user level from the export mapping file's data for this activity and hands it
 * to the module service. Any exception from the lookup or the level change becomes an activity
 * error instead of leaving doWork.
 */
using IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class ChangeUserLevelActivity : ExportActivity
    {
        #region Public contructors
        public ChangeUserLevelActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("ChangeUserLevelActivityName"))
        { }
        #endregion
        #region Protected methods
        protected override void doWork()
        {
            try
            {
                ChangeUserLevelActivityMappingData activityMappingData = 
                    DataManagerService.DataRecord.ExportMappingFile.GetActivitySpecificMappingData<ChangeUserLevelActivityMappingData>(0);

                TrovisViewModuleService.ChangeUserLevel(activityMappingData.TV4UserLevelValue);
            }
            catch (Exception ex)
            {
                // The error text has two lines: the localized failure header, then the exception's
                // message.
                setError($"{LorraViaResources.LanguageManager.getString("ChangeUserLevelFailed")}\r\n{ex.Message}");
            }
        }
        #endregion
    }
}

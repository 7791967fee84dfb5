/*
 * Asks the module service to load its default data set. Any exception becomes an activity error
 * instead of leaving doWork.
 */
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class LoadDefaultDataSetActivity : ExportActivity
    {
        #region Public contructors
        public LoadDefaultDataSetActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("LoadDefaultDataSetActivityName"))
        { }
        #endregion
        #region Protected methods
        protected override void doWork()
        {
            try
            {
                TrovisViewModuleService.LoadDefaultDataSet();
            }
            catch (Exception ex)
            {
                // The error text has two lines: the localized failure header, then the exception's
                // message.
                setError($"{LorraViaResources.LanguageManager.getString("LoadDefaultDataSetFailed")}\r\n{ex.Message}");
            }
        }
        #endregion
    }
}

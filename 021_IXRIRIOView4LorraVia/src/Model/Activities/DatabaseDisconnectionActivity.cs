/*
 * Closes the data manager's database connection only when one is available, so running this step
 * while already disconnected does nothing.
 */
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class DatabaseDisconnectionActivity : ExportActivity
    {
        #region Public contructors
        public DatabaseDisconnectionActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("DatabaseDisconnectionActivityName"))
        {
        }
        #endregion
        #region Protected methods
        protected override void doWork()
        {
            if (DataManagerService.IsDatabaseConnectionAvailable)
            {
                // Exceptions from closing the connection are not caught here and leave doWork.
                DataManagerService.CloseDatabaseConnection();
            }
        }
        #endregion
    }
}

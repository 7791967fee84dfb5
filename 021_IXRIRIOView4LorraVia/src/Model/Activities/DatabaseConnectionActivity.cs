/*
 * Opens the data manager's database connection only when none is available, so running this step
 * while already connected does nothing.
 */
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class DatabaseConnectionActivity : ExportActivity
    {
        #region Public contructors
        public DatabaseConnectionActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("DatabaseConnectionActivityName"))
        {
        }
        #endregion
        #region Protected methods
        protected override void doWork()
        {
            if (!DataManagerService.IsDatabaseConnectionAvailable)
            {
                // Exceptions from opening the connection are not caught here and leave doWork.
                DataManagerService.OpenDatabaseConnection();
            }
        }
        #endregion
    }
}

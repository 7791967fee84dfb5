/*
 * Asks the data manager to load the record for SerialNumber, and fails the step only when that
 * record reports an internal error message.
 */
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class GetDataRecordActivity : ExportActivity
    {
        #region Public properties
        /// <summary>
        /// Read only when doWork runs, so it must be set before the activity executes; if it is
        /// never set, 0 is requested.
        /// </summary>
        public int SerialNumber { get; set; }
        #endregion
        #region Public contructors
        public GetDataRecordActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("GetDataRecordActivityName"))
        {
        }
        #endregion
        #region Protected methods
        /// <summary>
        /// Only a RenvirexExportDataRecord with an internal error message fails the activity. A null
        /// result does not.
        /// </summary>
        protected override void doWork()
        {
            // A record of another IRenvirexExportDataRecord type, or a record with a blank
            // message, lets the step succeed.
            if (DataManagerService.GetDataRecord(SerialNumber) is RenvirexExportDataRecord exportDataRecord
                && !string.IsNullOrWhiteSpace(exportDataRecord.InternalErrorMessage))
            {
                setError(exportDataRecord.InternalErrorMessage);
            }
        }
        #endregion
    }
}

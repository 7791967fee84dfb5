/*
 * Links each source item of the current data record to its module parameter, then runs one global
 * validation of the main table. Everything runs inside a single dispatcher-thread call. Items with
 * a blank Trovis parameter id are skipped. Other ids are parsed as integers and used as keys into
 * the current parameter table.
 */
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class ApplyExportDataToTrovisViewActivity : ExportActivity
    {
        #region Public contructors
        public ApplyExportDataToTrovisViewActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("ApplyExportDataToTrovisViewActivityName"))
        { }
        #endregion
        protected override void doWork()
        {
            TrovisViewModuleService.InvokeInDispatcherThread(() =>
            {
                foreach (RenvirexExportDataRecordItem item in DataManagerService.DataRecord.SourceItems)
                {
                    if (!string.IsNullOrWhiteSpace(item.TrovisViewParameterId))
                    {
                        // A non-numeric id makes int.Parse throw, and nothing in this method
                        // catches it, so the remaining items are left unlinked.
                        int parameterId = int.Parse(item.TrovisViewParameterId);
                        IXRIRIO.CoreObjects.IBaseParameter parameter =
                            TrovisViewModuleService.Database.currentParameterTable.parameters[parameterId];
                        item.SetTrovisViewParameter(parameter);
                    }
                }

                // Validation runs once, after every item has been linked, and not once per item.
                TrovisViewModuleService.Database.currentMainTable.globalValidate();
            });
        }
    }
}

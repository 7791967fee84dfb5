/*
 * Saves the module's data set to a file picked in a save dialog and writes an export protocol next
 * to it. Inside one dispatcher-thread call, it reads the module's current value for the parameter
 * mapped to Oracle id TAGNO and lets the record build its mounting file name from that value. It
 * then proposes a default path and, once the user confirms a path, saves the data set and logs the
 * export. An empty dialog result is recorded as an error, and nothing is saved.
 */
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;
using System.IO;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class StoreDeviceDataActivity : ExportActivity
    {
        #region Private fields
        /// <summary>
        /// Used only as the subfolder name under the module's local files path.
        /// </summary>
        private const string LORRAVIA_ASSEMBLY_NAME = "LorraVia";
        private readonly IDialogService m_dialogService;
        #endregion
        #region Public contructors
        public StoreDeviceDataActivity(
            IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService,
            IDialogService a_dialogService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("StoreDeviceDataActivityName"))
        {
            m_dialogService = a_dialogService;
        }
        #endregion
        #region Protected methods
        protected override void doWork()
        {
            // The default folder is the module's local files path plus a "LorraVia" subfolder.
            string localFilesDirectoryPath = Path.Combine(TrovisViewModuleService.LocalFilesPath, LORRAVIA_ASSEMBLY_NAME);
            // The whole body, including the modal save dialog, runs through the dispatcher thread.
            TrovisViewModuleService.InvokeInDispatcherThread(() =>
            {
                IRenvirexExportDataRecord exportDataRecord = DataManagerService.DataRecord;

                // The Oracle id match is exact and case-sensitive. The record needs such an item
                // with a numeric Trovis id; nothing here handles a missing one.
                RenvirexExportDataRecordItem tagNumberItem = exportDataRecord.SourceItems.FirstOrDefault(item => item.OracleParameterId == "TAGNO");
                // The value comes from the module's parameter table, not from the item's export
                // value.
                string tagNumberTrovisViewParameterValue = ((IXRIRIO.CoreObjects.ITreeItem)TrovisViewModuleService.Database.currentParameterTable.parameters[Convert.ToInt32(tagNumberItem.TrovisViewParameterId)]).Value;

                ((RenvirexExportDataRecord)exportDataRecord).CreateMountingFileNameWithoutExtension(tagNumberTrovisViewParameterValue);

                string trovisFamilyFileExtension = TrovisViewModuleService.TrovisFamilyFileExtension;
                // With a name base N and extension E, this gives LocalFilesPath\LorraVia\N.E.
                string defaultFilePath = Path.Combine(localFilesDirectoryPath, $@"{exportDataRecord.MountingFileNameWithoutExtension}.{trovisFamilyFileExtension}");

                // A blank result, as from a cancelled dialog, leads to the error branch below.
                string selectedFilePath = m_dialogService.GetFilePathViaSaveFileDialog(defaultFilePath);

                if (!string.IsNullOrWhiteSpace(selectedFilePath))
                {
                    // The data set is saved before any protocol line is written, so a protocol is
                    // produced only after the save call returns.
                    TrovisViewModuleService.SaveDataSet(selectedFilePath);

                    // The export protocol goes beside the saved file, under its name: when, what was
                    // saved, and each value exported into the module.
                    IProtocolService protocol = ((RenvirexExportDataRecord)exportDataRecord).ProtocolService;
                    protocol.log(DateTime.Now.ToString(ProtocolService.TIMESTAMP_FORMAT) + ": " + exportDataRecord.SerialNumber + " -> " + selectedFilePath);
                    foreach (RenvirexExportDataRecordItem item in exportDataRecord.ExportItems)
                    {
                        // One line per export item, in the form OracleId = ExportValue.
                        protocol.log(item.OracleParameterId + " = " + item.ExportValue);
                    }
                    // The protocol goes to the folder the user picked, which may differ from the
                    // default folder.
                    protocol.WriteProtocolToFile(Path.GetDirectoryName(selectedFilePath));
                }
                else
                {
                    // Reached when no path was chosen; nothing is saved and no protocol is
                    // written.
                    setError(LorraViaResources.LanguageManager.getString("SavingTroDatasetFailed"));
                }
            });
        }
        #endregion
    }
}

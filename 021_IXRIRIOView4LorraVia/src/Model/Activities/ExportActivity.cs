/*
 * Base for the export steps. It holds the data manager and module services that the steps use,
 * passes the step's display name to CActivity, and clears the user-cancel flag each time the step
 * starts executing.
 */
using IXRIRIO.View4.LorraVia.Services;
using IXRIRIO.Common;
using System;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public abstract class ExportActivity : CActivity, IExportActivity
    {
        #region Public properties
        public IDataManagerService DataManagerService { get; }
        public ITrovisViewModuleService TrovisViewModuleService { get; }
        /// <summary>
        /// Virtual so that a subclass can react when the flag is written. ValidateDataActivity uses
        /// this to wake its waiting loop.
        /// </summary>
        public virtual bool IsCancelledByUserInteraction { get; set; }
        #endregion
        #region Public contructors
        public ExportActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, string a_name) : base(a_name)
        {
            // Both services are required; a null argument makes construction fail at once instead
            // of at first use.
            DataManagerService = a_dataManagerService
                ?? throw new ArgumentNullException($"The {nameof(IDataManagerService)} argument may not be null!");
            TrovisViewModuleService = a_trovisViewModuleService
                ?? throw new ArgumentNullException($"The {nameof(ITrovisViewModuleService)} argument may not be null!");

            // Resetting on Executing keeps a cancel from an earlier run from ending the next run.
            Executing += (sender, e) =>
            {
                IsCancelledByUserInteraction = false;
            };
        }
        #endregion
    }
}

/*
 * Holds the export while the data record has errors. It continues only when the errors are gone
 * and the user has confirmed through ConfirmProceeding, or when the run is cancelled. The waiting
 * thread sleeps on an AutoResetEvent and is woken by a status invalidation of the record, by the
 * confirmation, or by any write of IsCancelledByUserInteraction; it then re-tests the loop
 * condition. A record without errors at the start passes straight through.
 */
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System.Threading;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class ValidateDataActivity: ExportActivity
    {
        #region Private fields
        private AutoResetEvent m_autoResetEvent;
        #endregion

        #region Public properties
        public bool IsUserConfirmationRequired { get; private set; }

        public override bool IsCancelledByUserInteraction
        {
            get => base.IsCancelledByUserInteraction;
            set
            {
                base.IsCancelledByUserInteraction = value;
                // The null check is needed because the event exists only once doWork has run.
                m_autoResetEvent?.Set();
            }
        }
        #endregion

        #region Public contructors
        public ValidateDataActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("ValidateDataActivityName"))
        { }
        #endregion
        #region Protected methods
        protected override void doWork()
        {
            // A new event is made for each run, so a signal left from an earlier run does not wake
            // this one.
            m_autoResetEvent = new AutoResetEvent(false);
            // Any invalidation of the record's status wakes the loop so that it re-tests HasError.
            DataManagerService.DataRecord.StatusInfoInvalidated += (sender, e) => m_autoResetEvent.Set();

            if (DataManagerService.DataRecord.HasError)
            {
                // Confirmation is demanded only when the record had errors at the start.
                IsUserConfirmationRequired = true;

                // If the errors are fixed but not confirmed, the loop keeps waiting. If confirmed
                // while errors remain, it also keeps waiting, until an invalidation shows them
                // cleared.
                while ((DataManagerService.DataRecord.HasError || IsUserConfirmationRequired)
                    && !this.isCancelled
                    && !IsCancelledByUserInteraction)
                { 
                    m_autoResetEvent.WaitOne();
                }
            }
            if (IsCancelledByUserInteraction)
            {
                // Only a user cancel records an error; a run ended through isCancelled returns
                // without one.
                setError("Abbruch durch Benutzer!");
            }
        }

        /// <summary>
        /// Uses the event without a null check, so it must be called only after doWork has created
        /// it.
        /// </summary>
        public void ConfirmProceeding()
        {
            IsUserConfirmationRequired = false;
            m_autoResetEvent.Set();
        }
        #endregion
    }
}

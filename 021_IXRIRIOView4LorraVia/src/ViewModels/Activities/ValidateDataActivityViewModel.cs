using System;
using System.Linq;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.Common.Controls.Mvvm;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{
  /// <summary> This is a view model class for <see cref="ValidateDataActivity"/> instances. </summary>
  public class ValidateDataActivityViewModel : ExportActivityViewModel
  {
    private ValidateDataActivity m_validateDataActivity;

    /// <summary> Initializes a new instance of the <see cref="ValidateDataActivityViewModel" /> class. </summary>
    /// <param name="a_exportActivity"> The export activity. </param>
    public ValidateDataActivityViewModel(IExportActivity a_exportActivity) : base(a_exportActivity)
    {
    }

    /// <summary> Handles the <see cref="L:IXRIRIO.View4.LorraVia.Model.IRenvirexExportDataRecord.StatusInfoInvalidated" /> event. </summary>
    /// <param name="sender"> The sender. </param>
    /// <param name="e"> The <see cref="EventArgs" /> instance containing the event data. </param>
    private void DataRecord_StatusInfoInvalidated(object sender, EventArgs e)
    {
      // Status info can change on any thread, and UpdateErrorInfo marshals itself to the
      // dispatcher, so no thread switch is needed here.
      UpdateErrorInfo();
    }

    /// <summary>
    /// Handles the <see cref="E:ExportActivity.Executed" /> event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void ExportActivity_Executed(object sender, EventArgs e)
    {
      // Unsubscribing after execution stops later record changes from refreshing the error list
      // while another activity runs.
      ExportActivity.DataManagerService.DataRecord.StatusInfoInvalidated -= DataRecord_StatusInfoInvalidated;
      ShowButtonsArea = false;
      UpdateErrorInfo();
    }

    /// <summary>
    /// Handles the <see cref="E:ExportActivity.Executing" /> event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void ExportActivity_Executing(object sender, EventArgs e)
    {
      // The subscription lasts only while this activity executes; the handler added here is
      // removed again in ExportActivity_Executed.
      ExportActivity.DataManagerService.DataRecord.StatusInfoInvalidated += DataRecord_StatusInfoInvalidated;
      ShowButtonsArea = true;
      UpdateErrorInfo();
    }

    /// <summary> Handles the <see cref="E:Initialized" /> event. </summary>
    protected override void OnInitialized()
    {
      base.OnInitialized();
      // Only a ValidateDataActivity supplies ConfirmProceeding for the continue command, so any
      // other activity type is rejected at once.
      if (ExportActivity is ValidateDataActivity l_validateDataActivity)
      {
        m_validateDataActivity = l_validateDataActivity;
      }
      else
      {
        throw new ArgumentException("This view model supports only activities of type 'ValidateDataActivity'!");
      }
      // A newly loaded record makes earlier errors stale, so the list is cleared on the dispatcher
      // thread because ErrorInfo is bound to the UI.
      ExportActivity.DataManagerService.DataRecordLoaded += delegate (object sender, EventArgs e)
      {
        ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(ErrorInfo.Clear);
      };
      ExportActivity.Executing += ExportActivity_Executing;
      ExportActivity.Executed += ExportActivity_Executed;
      CancelCommand = new CRelayCommand(delegate
      {
        ExportActivity.IsCancelledByUserInteraction = true;
      });
      // Continue is allowed only when a record exists and HasError is false; a null record yields
      // null, which is not equal to false.
      ContinueCommand = new CRelayCommand(m_validateDataActivity.ConfirmProceeding, () => m_validateDataActivity.DataManagerService.DataRecord?.HasError == false);
    }

    /// <summary>
    /// Updates the collection of error information items.
    /// </summary>
    private void UpdateErrorInfo()
    {
      ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(delegate
      {
        ErrorInfo.Clear();
        // After a cancel the list stays empty, so neither button is set visible again.
        if (ExportActivity.isCancelled) return;
        try
        {
          // The error filter runs before the loop only to decide whether any errors exist; the
          // loop then reads GetStatusInfo again.
          var l_errorStatusInfo = ExportActivity.DataManagerService.DataRecord?.GetStatusInfo().Where(a_statusInfo => a_statusInfo.Severity == Common.StatusSeverity.Error);
          if (l_errorStatusInfo != null && l_errorStatusInfo.Count() > 0)
          {
            foreach (Common.StatusInfo l_statusInfo in ExportActivity.DataManagerService.DataRecord.GetStatusInfo())
            {
              if (l_statusInfo.Severity == Common.StatusSeverity.Error)
              {
                ErrorInfo.Add(new ExportActivityStatusInfoViewModel(l_statusInfo, this.ExportActivity.TrovisViewModuleService));
              }
            }
          }
          // An error message set on the activity is shown in addition to the record's own status
          // errors.
          if (!string.IsNullOrWhiteSpace(ExportActivity.errorMessage))
          {
            Common.StatusInfo l_statusInfo = new Common.StatusInfo(ExportActivity.errorMessage, Common.StatusSeverity.Error, Guid.NewGuid(), this);
            ErrorInfo.Add(new ExportActivityStatusInfoViewModel(l_statusInfo, this.ExportActivity.TrovisViewModuleService));
          }

        }
        catch (Exception l_exception)
        {
          // Any exception while building the list becomes a visible error entry and is also stored
          // on the activity through setError.
          Common.StatusInfo l_statusInfo = new Common.StatusInfo(l_exception.Message, Common.StatusSeverity.Error, Guid.NewGuid(), this);
          ErrorInfo.Add(new ExportActivityStatusInfoViewModel(l_statusInfo, this.ExportActivity.TrovisViewModuleService));
          ExportActivity.setError(l_exception.Message);
        }
        // Exactly one of the two buttons is visible: cancel when any error is listed, continue
        // when none is.
        IsCancelButtonVisible = ErrorInfo.Count > 0;
        IsContinueButtonVisible = ErrorInfo.Count == 0;
      });
    }

  }
}

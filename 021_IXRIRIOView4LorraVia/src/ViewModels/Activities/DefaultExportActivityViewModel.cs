using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.Activities;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{

	/// <summary>
	/// ExportActivityViewModel represents an IExportActivity object object in the GUI.
	/// </summary>
	public class DefaultExportActivityViewModel : ExportActivityViewModel
	{

		/// <summary>
		/// Creates a new ExportActivityViewModel object.
		/// </summary>
		/// <param name="a_exportActivity">The attached ExportActivity object.</param>
		/// <exception cref="ArgumentNullException">If the a_exportActivity argument is null.</exception>
		public DefaultExportActivityViewModel(IExportActivity a_exportActivity) : base(a_exportActivity) { }

		/// <summary>
		/// Executed after the constructor has been executed. This method aims to help implementations of this abstract class retrieve necessary services before running custom code.
		/// </summary>
		protected override void OnInitialized()
		{
			base.OnInitialized();

			// Both events may be raised off the UI thread. UpdateErrorInfo marshals its work to
			// the dispatcher.
			ExportActivity.DataManagerService.DataRecordLoaded += ( sender, e ) =>
			{
				UpdateErrorInfo();
			};

			ExportActivity.Executed += ( sender, e ) =>
			{
				UpdateErrorInfo();
			};
		}

		/// <summary>
		/// Updates ErrorInfo collection.
		/// </summary>
		private void UpdateErrorInfo()
		{
			ExportActivity.TrovisViewModuleService.InvokeInDispatcherThread(() =>
			{
				// The list is cleared first so stale errors disappear. A cancelled activity shows
				// no error at all.
				ErrorInfo.Clear();
				if ( ExportActivity.isCancelled ) return;
				if (!string.IsNullOrEmpty(ExportActivity.errorMessage))
				{
					// Each refresh creates a new Guid, and this view model is passed as the
					// sender.
					var l_exportActivityStatusInfo = new StatusInfo(ExportActivity.errorMessage, StatusSeverity.Error, _guid: System.Guid.NewGuid(), _sender: this);
					ErrorInfo.Add(new ExportActivityStatusInfoViewModel(l_exportActivityStatusInfo, ExportActivity.TrovisViewModuleService));
				}
			});
		}

	}

}

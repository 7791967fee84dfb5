using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
	/// <summary>
	/// Defines the activity which performs the actual export of a IXRIRIO.
	/// </summary>
	public interface IExportActivity : IActivity, IProgressProvider, IProgressInfo
	{
		/// <summary>
		/// Gets the <see cref="IDataManagerService"/>.
		/// </summary>
		IDataManagerService DataManagerService { get; }

		/// <summary>
		/// Gets or sets a boolean flag indicating whether the <see cref="IExportActivity"/> is cancelled by user interaction.
		/// </summary>
		bool IsCancelledByUserInteraction { get; set; }

		/// <summary>
		/// Gets the <see cref="ITrovisViewModuleService"/>.
		/// </summary>
		ITrovisViewModuleService TrovisViewModuleService { get; }
	}
}

using System;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{

	/// <summary>
	/// ExportActivityStatusInfoViewModel represents an ExportActivityStatusInfo object object in the GUI.
	/// </summary>
	public class ExportActivityStatusInfoViewModel : CNotifyPropertyChangedObject
	{
		#region Fields
		//		Name					Type						Description
		//		----					----						-----------
		private ITrovisViewModuleService m_trovisViewModuleService;
		#endregion

		#region Properties
		//		Name									Type									Access		AttributeValue          Description
		//		----									----									------		--------------          -----------
		public ICommand GoToTreeNodeCommand { get; }

		public StatusInfo StatusInfo { get; }
		#endregion

		#region Constructors
		#nullable enable
		/// <summary>
		/// Creates a new ExportActivityStatusInfoViewModel object.
		/// </summary>
		/// <param name="a_statusInfo">The attached StatusInfo object</param>
		public ExportActivityStatusInfoViewModel(StatusInfo a_statusInfo, ITrovisViewModuleService a_trovisViewModuleService)
		{
			// Only Error severity is accepted. The check runs before any field is assigned.
			if (a_statusInfo.Severity != StatusSeverity.Error)
			{
				throw new ArgumentException("Only StatusInfo objects with severity set to 'Error' are permitted!");
			}
			m_trovisViewModuleService = a_trovisViewModuleService;
			StatusInfo = a_statusInfo;
			GoToTreeNodeCommand = new CRelayCommand(GoToTreeNodeCommandAction, null);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// An action which will be executed when the GoToTreeNodeCommand button is pressed.
		/// </summary>
		private void GoToTreeNodeCommandAction()
		{
			// Navigation only happens when the source is a data record item. Any other source does
			// nothing.
			if ( StatusInfo.Source is RenvirexExportDataRecordItem l_dataRecordItem )
			{
				m_trovisViewModuleService.GoToTreeNode(l_dataRecordItem.TrovisViewParameterTreeNode);
			}
		}
		#endregion
		#nullable disable
	}

}

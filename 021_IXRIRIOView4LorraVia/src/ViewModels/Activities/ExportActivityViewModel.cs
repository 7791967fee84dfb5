using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.Activities;

namespace IXRIRIO.View4.LorraVia.ViewModels.Activities
{

	/// <summary>
	/// ExportActivityViewModel represents an IExportActivity object object in the GUI.
	/// </summary>
	public abstract class ExportActivityViewModel : CNotifyPropertyChangedObject
	{
		#region Fields
		//		Name					Type						Description
		//		----					----						-----------
		private bool				m_isCancelButtonVisible;
		private bool				m_isContinueButtonVisible;
		private bool				m_showButtonsArea;
		#endregion

		#region Properties
		//		Name									Type									Access		AttributeValue          Description
		//		----									----									------		--------------          -----------
		public ICommand CancelCommand { get; protected set; }

		public ICommand ContinueCommand { get; protected set; }

		public IExportActivity ExportActivity { get; }

		public bool IsCancelButtonVisible
		{
			get { return m_isCancelButtonVisible; }
			protected set { this.setProperty(ref m_isCancelButtonVisible, value); }
		}

		public bool IsContinueButtonVisible
		{
			get { return m_isContinueButtonVisible; }
			protected set { this.setProperty(ref m_isContinueButtonVisible, value); }
		}

		public bool ShowButtonsArea
		{
			get { return m_showButtonsArea; }
			protected set { this.setProperty(ref m_showButtonsArea, value); }
		}

		/// <summary>
		/// ErrorInfo is created by its initializer before the constructor body runs, so it is
		/// available inside OnInitialized.
		/// </summary>
		public ObservableCollection<ExportActivityStatusInfoViewModel> ErrorInfo { get; } = new ObservableCollection<ExportActivityStatusInfoViewModel>();
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new ExportActivityViewModel object.
		/// </summary>
		/// <param name="a_exportActivity">The attached ExportActivity object</param>
		/// <exception cref="ArgumentNullException">If the a_exportActivity argument is null.</exception>
		public ExportActivityViewModel(IExportActivity a_exportActivity)
		{
			ExportActivity = a_exportActivity ?? throw new ArgumentNullException("The ExportActivity argument may not be null!");

			// This virtual call runs before any derived constructor body. Overrides may only rely
			// on ExportActivity and field initializers.
			OnInitialized();
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Executed after the constructor has been executed. This method aims to help implementations of this abstract class retrieve necessary services before running custom code.
		/// </summary>
		protected virtual void OnInitialized() { }
		#endregion

	}

}

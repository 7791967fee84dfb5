/*
 * Builds a two-step firmware update dialog around a CWizardControl: a selection page with a file
 * box, a browse button and a connection box, followed by a CUpdateFirmwarePage. Both pages are
 * linked in each direction before the wizard starts. Just before Next leaves the selection page,
 * the wizard's preview event copies the two boxes into the update page. Finishing or cancelling
 * the wizard closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.FirmwareUpdateAddOn
{
	/// <summary>
	/// The firmware update wizard: a first page takes the firmware file and the device's connection (e.g. "COM3"),
	/// Next hands them to CUpdateFirmwarePage, which runs the update and moves to its finish page.
	/// </summary>
	public class CFirmwareUpdateWindow : Window
	{
		private CWizardControl m_ctrlWizard = new CWizardControl();
		private TextBox m_ctrlFileTextBox = new TextBox() { Margin = new Thickness(10, 0, 10, 10) };
		private TextBox m_ctrlConnectionTextBox = new TextBox() { Margin = new Thickness(10, 0, 10, 10) };

		public CFirmwareUpdateWindow(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
		{
			Title = a_rm.getString(@"strMenuItem");
			Width = 520;
			Height = 360;
			Content = m_ctrlWizard;

			CUpdateFirmwarePage updatePage = new CUpdateFirmwarePage(a_rm, a_database);
			StackPanel fields = new StackPanel();
			Button browse = new Button() { Content = @"...", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(10, 0, 10, 10), MinWidth = 30 };
			fields.Children.Add(new TextBlock() { Text = a_rm.getString(@"strFirmwareFile"), Margin = new Thickness(10, 10, 10, 2) });
			fields.Children.Add(m_ctrlFileTextBox);
			fields.Children.Add(browse);
			fields.Children.Add(new TextBlock() { Text = a_rm.getString(@"strConnection"), Margin = new Thickness(10, 10, 10, 2) });
			fields.Children.Add(m_ctrlConnectionTextBox);
			// Back is off on the first page. Because nextPage is set, the wizard labels the button
			// Next, not Finish.
			CWizardPage selectPage = new CWizardPage() { titleText = a_rm.getString(@"strMenuItem"), innerContent = fields, allowMovePrev = false, nextPage = updatePage };
			// Lets Back on the update page return here; without it movePrev does nothing there.
			updatePage.prevPage = selectPage;
			browse.Click += delegate
			{
				Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
				// ShowDialog returns a nullable bool, so only an explicit true copies the path.
				// Cancelling leaves the box unchanged.
				if (dialog.ShowDialog(this) == true)
					m_ctrlFileTextBox.Text = dialog.FileName;
			};
			m_ctrlWizard.previewMoveNextEvent += delegate
			{
				// The preview event fires on every Next, including on the update page itself. Only
				// a move from the selection page copies the fields.
				if (m_ctrlWizard.currentPage == selectPage)
				{
					updatePage.fileName = m_ctrlFileTextBox.Text;
					updatePage.connection = m_ctrlConnectionTextBox.Text;
				}
			};
			m_ctrlWizard.finishEvent += delegate { Close(); };
			m_ctrlWizard.cancelEvent += delegate { Close(); };
			// Called last so that every handler is wired before the first page's enter event runs.
			m_ctrlWizard.start(selectPage);
		}
	}
}

/*
 * A WPF editor window for a wizard definition, which previews every edit live in a separate
 * CTWizardWindow. setTWizard must run first: it loads a CTWizardDataModel from the wizard's
 * dataset and hooks its change event. Each model change restarts a short countdown on a background
 * DispatcherTimer, so bursts of edits lead to one apply(), which rebuilds a dataset and feeds it
 * to the wizard window. Page, panel and choice tables are edited on three tabs; jumps between them
 * through the goto methods are recorded on a back stack. Saving writes the model to the wizard's
 * XML file, and closing asks to save unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.TurboDataSet;
using IXRIRIO.BaseResourceManager;

using IXRIRIO.BaseLayoutEngine.DataModel;

using IXRIRIO.TWizard.DataModel;
using IXRIRIO.TWizard;

namespace IXRIRIO.TWizard.Editor
{
	/// <summary>
	/// Interaction logic for CTWizardEditorDlg.xaml
	/// </summary>
	public partial class CTWizardEditorDlg : Window
	{
		#region fields
		/// <summary>
		/// Recreated each time the window becomes visible and stopped when it is hidden; it ticks
		/// every 250 ms at Background priority.
		/// </summary>
		private DispatcherTimer m_applyTimer;
		/// <summary>
		/// Ticks left before an automatic apply; 0 means nothing is pending. triggerApply sets it
		/// to 2, so an edit is applied about 250 to 500 ms later, depending on where it falls
		/// between ticks.
		/// </summary>
		private Int32 m_nApplyCountDown;

		/// <summary>
		/// Set by triggerApply and cleared only by saveToFile; OnClosing reads it to decide whether
		/// to offer saving.
		/// </summary>
		private Boolean m_bModified;

		private CTWizardWindow m_wizardWindow;
		private CTWizardDataModel m_dataModel;

		/// <summary>
		/// Reentrancy guard around apply; while it is set, triggerApply ignores model changes, so
		/// changes raised during apply itself do not schedule another apply.
		/// </summary>
		private Boolean m_bInApply;
		/// <summary>
		/// True while a goto method or the back command switches tables, so the combo box selection
		/// handlers do not clear the back stack.
		/// </summary>
		private Boolean m_bInNavigation;
		#endregion
		#region properties
		/// <summary>
		/// OnClosing cancels every close while this is false; in this class only MainWindow_Closing
		/// sets it to true.
		/// </summary>
		internal Boolean allowClose { get; set; }
		#endregion

		/// <summary>
		/// Tables shown before each goto navigation, most recent on top; the back command pops
		/// them.
		/// </summary>
		private Stack<CLayoutTable> m_posStack = new Stack<CLayoutTable>();
		/// <summary>
		/// Bound to Ctrl+numpad minus and Alt+Left; CanExecute is true only while the back stack
		/// holds entries.
		/// </summary>
		public static readonly RoutedUICommand backCommand = new RoutedUICommand("Zurück", "backCommand", typeof(CTWizardEditorDlg), new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.Subtract, ModifierKeys.Control), new KeyGesture(Key.Left, ModifierKeys.Alt) }));

		public CTWizardEditorDlg()
		{
			InitializeComponent();

			this.allowClose = false;

			this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.CTWizardEditorDlg_IsVisibleChanged);

			// "X" tue nicht machen
			CWPFInvokeWrapper v_invokeWrapper = new CWPFInvokeWrapper(Application.Current);
			// The editor hooks the main window's Closing event so that it closes together with the
			// main window instead of being left open.
			v_invokeWrapper.invoke(
				delegate()
				{
					Application.Current.MainWindow.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
				});
		}

		private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing runs through the editor's invoke wrapper; allowClose is raised first so
			// OnClosing lets this close through, after the save prompt if needed.
			CWPFInvokeWrapper v_invokeWrapper = new CWPFInvokeWrapper(this);
			v_invokeWrapper.invoke(
			delegate()
			{
				allowClose = true;

				this.Close();
			});
		}

		void CTWizardEditorDlg_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.IsVisible)
			{
				// A new timer is made on every show; the countdown field is not reset, so a
				// pending apply still fires after the window is shown again.
				m_applyTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Background, applyTimerTick, this.Dispatcher);
				m_applyTimer.Start();
			}
			else
			{
				m_applyTimer.Stop();
			}
		}

		private void applyTimerTick(object sender, EventArgs e)
		{
			// A countdown of 0 means idle, so apply runs only on the tick that takes it from 1 to
			// 0, and ticks after that do nothing until the next triggerApply.
			if (m_nApplyCountDown > 0)
			{
				m_nApplyCountDown--;

				if (m_nApplyCountDown == 0)
				{
					apply(false);
				}
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Every close not started by MainWindow_Closing is refused, so the window's own close
			// button has no effect.
			e.Cancel = !allowClose;

			if (allowClose && m_bModified)
			{
				this.Activate();

				// The first button saves; the close goes ahead with either answer.
				if (CMessageBox.Show("Änderungen Speichern ?", "Möchten Sie die Änderungen in die Datenbank-Datei speichern ?", "Speichern?", new[] { "Ja", "Nein" }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, this) == MessageBoxResultEx.First)
				{
					saveToFile();
				}
			}
		}

		internal void setTWizard(CTWizardWindow a_wizardWindow, String a_strFamily)
		{
			m_wizardWindow = a_wizardWindow;
			m_wizardWindow.Topmost = false;
			m_wizardWindow.animationType = AnimationType.None;

			m_wizardWindow.database.languageChangedEvent += new EventHandler(database_languageChangedEvent);

			// load data model
			m_dataModel = new CTWizardDataModel();
			// The model is loaded from the dataset the wizard window is already showing,
			// restricted to the given family, and its resource manager is set to the database's
			// current language, which the languageChangedEvent handler keeps in step.
			m_dataModel.loadFromDataset(m_wizardWindow.dataset, a_strFamily);

			((CBaseLanguageResourceManager)m_dataModel.rm).setLanguage(m_wizardWindow.database.language);

			m_ctrlEditMainTableUserControl.init(m_dataModel.mainTable);
			m_ctrlEditLinksUserControl.init(m_dataModel.linksTable, m_wizardWindow.database);

			DataContext = m_dataModel;

			// Subscribed last, so changes made while loading the model and initialising the child
			// controls neither mark the editor modified nor schedule an apply.
			m_dataModel.modelChangedEvent += new EventHandler(m_dataModel_modelChangedEvent);
		}

		void m_dataModel_modelChangedEvent(object sender, EventArgs e)
		{
			triggerApply();
		}
		internal void triggerApply()
		{
			if (m_bInApply)
			{
				return;
			}

			// Restarts the countdown at each call, so a run of edits closer together than a tick
			// gives a single apply after the last one.
			m_nApplyCountDown = 2;
			m_bModified = true;
		}

		private void database_languageChangedEvent(object sender, EventArgs e)
		{
			((CBaseLanguageResourceManager)m_dataModel.rm).setLanguage(m_wizardWindow.database.language);
		}

		private void m_ctrlApplyAndRestartButton_Click(object sender, RoutedEventArgs e)
		{
			apply(true);
		}
		/// <summary>
		/// Serialises the model into a fresh dataset and hands it to the wizard window for
		/// processing. With a_bRestart false and a page open in the page tab, the model is changed
		/// for the save only, so the preview starts at the edited page and its AutoNext entry is
		/// saved as NextMode.No.
		/// </summary>
		private void apply(Boolean a_bRestart)
		{
			if (m_bInApply)
			{
				return;
			}
			m_bInApply = true;
			CTurboDataSet v_dataset = new CTurboDataSet();

			CPageTableLink v_savedStartPage = m_dataModel.mainTable.startPage;

			Object v_savedNextModeValue = null;
			// With a_bRestart true, or with no page selected, the model's own start page and
			// AutoNext settings are saved unchanged.
			if (!a_bRestart && m_ctrlPageLayoutEntriesUserControl.currentLayoutTable != null)
			{
				m_dataModel.mainTable.startPage = new CPageTableLink(m_dataModel) { link = (CPageTable)m_ctrlPageLayoutEntriesUserControl.currentLayoutTable };
				var v_nextEntry = m_ctrlPageLayoutEntriesUserControl.currentLayoutTable.getLayoutEntryByType(CTWizardLayoutEntryType.AutoNext);
				if (v_nextEntry != null)
				{
					v_savedNextModeValue = v_nextEntry.Value.entryValue;
					v_nextEntry.Value.entryValue = NextMode.No;
				}
			}

			// The temporary start page and AutoNext value exist only inside this dataset; the
			// following lines put the model back before anything else can read it.
			m_dataModel.saveToDataset(v_dataset);

			m_dataModel.mainTable.startPage = v_savedStartPage;
			if (v_savedNextModeValue != null)
			{
				var v_nextEntry = m_ctrlPageLayoutEntriesUserControl.currentLayoutTable.getLayoutEntryByType(CTWizardLayoutEntryType.AutoNext);
				v_nextEntry.Value.entryValue = v_savedNextModeValue;
			}

			// The previous dataset is kept so that if the new one fails to process, the wizard
			// window can be returned to its last working state.
			var v_backupDataset = m_wizardWindow.dataset;
			try
			{
				m_wizardWindow.dataset = v_dataset;
				m_wizardWindow.processDataset();
				m_ctrlErrorLabel.Visibility = System.Windows.Visibility.Collapsed;
			}
			catch (Exception v_ex)
			{
				// The exception message is shown in the error label instead of being rethrown, and
				// the old dataset is processed again, so a bad edit leaves the last good preview
				// on screen.
				m_ctrlErrorLabel.Text = v_ex.Message;
				m_ctrlErrorLabel.Visibility = System.Windows.Visibility.Visible;

				m_wizardWindow.dataset = v_backupDataset;
				m_wizardWindow.processDataset();
			}

			m_bInApply = false;
		}

		private void m_ctrlSaveButton_Click(object sender, RoutedEventArgs e)
		{
			saveToFile();
		}
		private void saveToFile()
		{
			CTurboDataSet v_dataset = new CTurboDataSet();

			// Highlight properties are stripped from the model before it is serialised, so they
			// are not written to the file; they are removed from the model itself, not from a
			// copy.
			removeHighlights(m_dataModel.layoutTables);

			m_dataModel.saveToDataset(v_dataset);

			// Uses a fresh dataset, so none of apply's temporary start page or AutoNext changes
			// can reach the file.
			v_dataset.saveXml(m_wizardWindow.xmlFileName);

			m_bModified = false;
		}

		private void removeHighlights(IList a_tableList)
		{
			foreach (CLayoutTable v_layoutTable in a_tableList)
			{
				foreach (CLayoutTableEntry v_layoutTableEntry in v_layoutTable.layoutEntries)
				{
					for (int i = 0; i < v_layoutTableEntry.properties.Count; ++i)
					{
						// Only the first highlight property found in each entry is removed; the
						// break also keeps the loop from indexing past an element it has just
						// removed.
						if (v_layoutTableEntry.properties[i].propertyType == CPropertyType.highlight)
						{
							v_layoutTableEntry.properties.RemoveAt(i);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Pushes the table of whichever tab is selected; at most one tab matches, so at most one
		/// entry is pushed per call.
		/// </summary>
		private void addCurrentPosToBackStack()
		{
			if (m_ctrlTabControl.SelectedItem == m_ctrlPageTabItem)
			{
				m_posStack.Push(m_ctrlPageLayoutEntriesUserControl.currentLayoutTable);
			}
			if (m_ctrlTabControl.SelectedItem == m_ctrlPanelTabItem)
			{
				m_posStack.Push(m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable);
			}
			if (m_ctrlTabControl.SelectedItem == m_ctrlChoiceTabItem)
			{
				m_posStack.Push(m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable);
			}
			updateBackButtonState();
		}

		private void updateBackButtonState()
		{
			// Makes WPF query CanExecute again, which reads the stack count and enables or
			// disables the back command.
			CommandManager.InvalidateRequerySuggested();
		}

		internal void gotoPage(CPageTable a_pageTable)
		{
			// The flag stays set while the tab and the table change, so the selection events
			// raised by these changes keep the back stack intact.
			m_bInNavigation = true;

			addCurrentPosToBackStack();

			m_ctrlTabControl.SelectedItem = m_ctrlPageTabItem;
			m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = a_pageTable;

			m_bInNavigation = false;
		}

		internal void gotoPanel(CPanelTable a_panelTable)
		{
			m_bInNavigation = true;

			addCurrentPosToBackStack();

			m_ctrlTabControl.SelectedItem = m_ctrlPanelTabItem;
			m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = a_panelTable;

			m_bInNavigation = false;
		}

		internal void gotoChoice(CChoiceTable a_choiceTable)
		{
			m_bInNavigation = true;

			addCurrentPosToBackStack();

			m_ctrlTabControl.SelectedItem = m_ctrlChoiceTabItem;
			m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = a_choiceTable;

			m_bInNavigation = false;
		}

		private void BackCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// An empty stack disables the back command, so the Pop in Executed is never reached
			// with nothing to pop.
			e.CanExecute = (m_posStack.Count > 0);
		}

		private void BackCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			m_bInNavigation = true;

			// The popped table's runtime type picks the tab to show; a page table goes to the page
			// tab, a panel table to the panel tab, a choice table to the choice tab.
			CLayoutTable v_layoutTable = m_posStack.Pop();
			if (v_layoutTable is CPageTable)
			{
				m_ctrlTabControl.SelectedItem = m_ctrlPageTabItem;
				m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = v_layoutTable;
			}

			if (v_layoutTable is CPanelTable)
			{
				m_ctrlTabControl.SelectedItem = m_ctrlPanelTabItem;
				m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = v_layoutTable;
			}

			if (v_layoutTable is CChoiceTable)
			{
				m_ctrlTabControl.SelectedItem = m_ctrlChoiceTabItem;
				m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = v_layoutTable;
			}

			updateBackButtonState();

			m_bInNavigation = false;
		}

		private void m_ctrlPageSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Called before the navigation check, so every page change, including goto and back,
			// schedules an apply; apply then starts the preview at the newly selected page.
			triggerApply();

			if (m_bInNavigation)
			{
				return;
			}

			// A selection made directly in a combo box starts a new navigation history, so the
			// back stack is emptied.
			clearPosStack();
		}

		private void m_ctrlChoiceSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (m_bInNavigation)
			{
				return;
			}

			clearPosStack();
		}

		private void m_ctrlPanelSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (m_bInNavigation)
			{
				return;
			}

			clearPosStack();
		}

		private void clearPosStack()
		{
			m_posStack.Clear();
			updateBackButtonState();
		}

		private void m_ctrlDeletePageButton_Click(object sender, RoutedEventArgs e)
		{
			if (m_ctrlPageLayoutEntriesUserControl.currentLayoutTable == null)
			{
				return;
			}

			CPageTable v_pageTable = m_ctrlPageLayoutEntriesUserControl.currentLayoutTable as CPageTable;

			// The second button ("Nicht löschen") is the default, so pressing Enter keeps the
			// page.
			if (CMessageBox.Show("Seite löschen ?", "Sind Sie sicher, dass Sie die Seite " + v_pageTable.name + " löschen möchten ?", "Warnung", new[] { "Löschen", "Nicht löschen" }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, this) == MessageBoxResultEx.First)
			{
				// The editor control is cleared before the table is removed from the model, so it
				// stops showing a table that is no longer in the collection.
				m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = null;
				m_dataModel.layoutTables.Remove(v_pageTable);
			}
		}

		private void m_ctrlDeleteChoiceButton_Click(object sender, RoutedEventArgs e)
		{
			if (m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable == null)
			{
				return;
			}

			CChoiceTable v_choiceTable = m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable as CChoiceTable;

			if (CMessageBox.Show("Choice löschen ?", "Sind Sie sicher, dass Sie die Choice " + v_choiceTable.name + " löschen möchten ?", "Warnung", new[] { "Löschen", "Nicht löschen" }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, this) == MessageBoxResultEx.First)
			{
				m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = null;
				m_dataModel.layoutTables.Remove(v_choiceTable);
			}
		}

		private void m_ctrlDeletePanelButton_Click(object sender, RoutedEventArgs e)
		{
			if (m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable == null)
			{
				return;
			}

			CPanelTable v_panelTable = m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable as CPanelTable;

			if (CMessageBox.Show("Panel löschen ?", "Sind Sie sicher, dass Sie die Auswahl " + v_panelTable.name + " löschen möchten ?", "Warnung", new[] { "Löschen", "Nicht löschen" }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, this) == MessageBoxResultEx.First)
			{
				m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = null;
				m_dataModel.layoutTables.Remove(v_panelTable);
			}
		}

		private void m_ctrlAddPageButton_Click(object sender, RoutedEventArgs e)
		{
			// get unique new page name
			String v_strPageName = "PAGE_Unnamed";
			// Underscores are appended until the name is free: if "PAGE_Unnamed" and
			// "PAGE_Unnamed_" both exist, the new page is named "PAGE_Unnamed__". The choice and
			// panel handlers below pick their names the same way.
			while (m_dataModel.getPageFromName(v_strPageName) != null)
			{
				v_strPageName = v_strPageName + "_";
			}

			CChoosePageClassDialog v_dlg = new CChoosePageClassDialog();
			if (v_dlg.ShowDialog() == true)
			{
				// The dialog supplies the concrete page class, which is created through its
				// constructor taking the name and the data model; cancelling the dialog adds no
				// page.
				CPageTable v_pageTable = (CPageTable)Activator.CreateInstance(v_dlg.pageTableType, v_strPageName, m_dataModel);
				// A new page starts with one PageID entry, and triggerApply is then called so the
				// preview picks it up.
				v_pageTable.layoutEntries.Add(new CLayoutTableEntry(CTWizardLayoutEntryType.PageID, v_pageTable));
				m_dataModel.layoutTables.Add(v_pageTable);
				m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = v_pageTable;

				triggerApply();
			}
		}

		private void m_ctrlAddChoiceButton_Click(object sender, RoutedEventArgs e)
		{
			// get unique new choice name
			String v_strChoiceName = "CHOICE_Unnamed";
			while (m_dataModel.getChoiceFromName(v_strChoiceName) != null)
			{
				v_strChoiceName = v_strChoiceName + "_";
			}

			CChoiceTable v_choiceTable = new CChoiceTable(v_strChoiceName, m_dataModel);
			// New choices and panels start with a single Text entry, and no apply is requested
			// here.
			v_choiceTable.layoutEntries.Add(new CLayoutTableEntry(CLayoutEntryType.Text, v_choiceTable));
			m_dataModel.layoutTables.Add(v_choiceTable);
			m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = v_choiceTable;
		}

		private void m_ctrlAddPanelButton_Click(object sender, RoutedEventArgs e)
		{
			// get unique new panel name
			string v_strPanelName = "PANEL_Unnamed";
			while (m_dataModel.getPanelFromName(v_strPanelName) != null)
			{
				v_strPanelName = v_strPanelName + "_";
			}

			CPanelTable v_panelTable = new CPanelTable(v_strPanelName, m_dataModel);
			v_panelTable.layoutEntries.Add(new CLayoutTableEntry(CLayoutEntryType.Text, v_panelTable));
			m_dataModel.layoutTables.Add(v_panelTable);
			m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = v_panelTable;
		}

		private void m_ctrlPageSettingsButton_Click(object sender, RoutedEventArgs e)
		{
			if (m_ctrlPageLayoutEntriesUserControl.currentLayoutTable == null)
			{
				return;
			}

			CRenameDlg v_renameDlg = new CRenameDlg();
			// The rename dialog gets a name lookup over all layout tables in the model.
			v_renameDlg.getTableByNameCallback = m_dataModel.getLayoutTableFromName;
			v_renameDlg.layoutTable = m_ctrlPageLayoutEntriesUserControl.currentLayoutTable;
			v_renameDlg.ShowDialog();

			// force update of ui
			CollectionViewSource v_cvs = (CollectionViewSource)FindResource("pageTables");
			v_cvs.View.Refresh();
			// Setting null first makes the next assignment a real change even when the table is
			// the same object, so the control shows it again with its new name; the filtered view
			// is refreshed just before this for the combo box.
			m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = null;
			m_ctrlPageLayoutEntriesUserControl.currentLayoutTable = v_renameDlg.layoutTable;
		}

		private void m_ctrlPanelSettingsButton_Click(object sender, RoutedEventArgs e)
		{
			if (m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable == null)
			{
				return;
			}

			CRenameDlg v_renameDlg = new CRenameDlg();
			v_renameDlg.getTableByNameCallback = m_dataModel.getLayoutTableFromName;
			v_renameDlg.layoutTable = m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable;
			v_renameDlg.ShowDialog();

			// force update of ui
			CollectionViewSource v_cvs = (CollectionViewSource)FindResource("panelTables");
			v_cvs.View.Refresh();
			m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = null;
			m_ctrlPanelLayoutEntriesUserControl.currentLayoutTable = v_renameDlg.layoutTable;
		}

		private void m_ctrlChoiceSettingsButton_Click(object sender, RoutedEventArgs e)
		{
			if (m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable == null)
			{
				return;
			}

			CRenameDlg v_renameDlg = new CRenameDlg();
			v_renameDlg.getTableByNameCallback = m_dataModel.getLayoutTableFromName;
			v_renameDlg.layoutTable = m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable;
			v_renameDlg.ShowDialog();

			// force update of ui
			CollectionViewSource v_cvs = (CollectionViewSource)FindResource("choiceTables");
			v_cvs.View.Refresh();
			m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = null;
			m_ctrlChoiceLayoutEntriesUserControl.currentLayoutTable = v_renameDlg.layoutTable;
		}

		/// <summary>
		/// The three CollectionViewSource filters split the model's layout table list by runtime
		/// type, so each tab's combo box lists only its own kind of table.
		/// </summary>
		private void pageTables_Filter(object sender, FilterEventArgs e)
		{
			e.Accepted = (e.Item is CPageTable);
		}

		private void choiceTables_Filter(object sender, FilterEventArgs e)
		{
			e.Accepted = (e.Item is CChoiceTable);
		}

		private void panelTables_Filter(object sender, FilterEventArgs e)
		{
			e.Accepted = (e.Item is CPanelTable);
		}
	}
}

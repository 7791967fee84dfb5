using System;
using System.IO;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    /// <summary>
    /// One wizard of a module: reads its _MAIN for the toolbar and menu entries, and opens the
    /// wizard window (with the editor beside it when the registry turns it on) when they are used or
    /// its _MAIN CommandName is run.
    /// </summary>
    public class CTWizardManager
    {
        private IBaseDatabase m_database;
        private string m_strFile;
        private string m_strFamily;
        private bool m_bEditor;
        private CTWizardWindow m_window;
        private Editor.CTWizardEditorDlg m_editor;

        internal CMainTable mainTable { get; private set; }
        internal string directory { get { return Path.GetDirectoryName(m_strFile); } }
        internal CTWizardDataModel dataModel { get; private set; }

        /// <summary>The wizard's toolbar is its own (ToolBarName given) and the menu entry gets a separator.</summary>
        public bool newToolBar
        {
            get { return mainTable != null && !string.IsNullOrEmpty(mainTable.toolBarName); }
        }

        public int order
        {
            get { return mainTable == null ? 0 : int.Parse(mainTable.order); }
        }

        public void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
        }

        public void enableEditor(bool a_bEnable)
        {
            m_bEditor = a_bEnable;
        }

        public void setFile(string a_strFile, string a_strFamily)
        {
            m_strFile = a_strFile;
            m_strFamily = a_strFamily;
            CTurboDataSet dataset = new CTurboDataSet();
            dataset.readXml(a_strFile);
            dataModel = new CTWizardDataModel();
            dataModel.loadFromDataset(dataset, a_strFamily);
            dataModel.rm.setLanguage(m_database.language);
            m_database.languageChangedEvent += (s, e) => dataModel.rm.setLanguage(m_database.language);
            mainTable = dataModel.mainTable;
            // _MAIN CommandName, if given, is a host command that opens the wizard.
            IApplicationRemoteControl applicationRemoteControl = m_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            if (!string.IsNullOrEmpty(mainTable.commandName) && applicationRemoteControl != null)
                applicationRemoteControl.registerCommand(mainTable.commandName, new Action(start));
        }

        /// <summary>Shows the wizard (the one open already, else a new one).</summary>
        public void start()
        {
            if (m_window != null)
            {
                m_window.Activate();
                return;
            }
            m_window = new CTWizardWindow(m_database, m_strFile, m_strFamily) { Owner = Application.Current.MainWindow };
            m_window.Closed += (s, e) => m_window = null;
            m_window.Show();
            // The editor closes only with the main window, so one editor serves each new wizard window.
            if (m_bEditor)
            {
                if (m_editor == null)
                    m_editor = new Editor.CTWizardEditorDlg();
                m_editor.setTWizard(m_window, m_strFamily);
                m_editor.Show();
            }
        }
    }
}

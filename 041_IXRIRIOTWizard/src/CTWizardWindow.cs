/*
 * A top-most window that turns a wizard dataset into a chain of pages hosted in a CWizardControl.
 * The constructor reads the XML and calls processDataset. processDataset disposes any earlier
 * pages, loads the data model and creates the link and value resolvers. It then gives choices
 * their persistence keys, builds one content object per page table in two passes and starts on the
 * _MAIN StartPage. Pages call back into the window for variables, links, navigation and errors,
 * and onApplyData lets listeners and the current page react when data changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    /// <summary>
    /// The wizard's window: builds one wizard page per page table of its dataset (processDataset)
    /// and starts on the _MAIN StartPage. It resolves the pages' variables (choices by name,
    /// database links with &amp;) and tells the pages to update when data or choices change.
    /// </summary>
    public class CTWizardWindow : Window, ILinkResolver
    {
        /// <summary>
        /// m_pages maps a page table's name to its wizard page. m_contents holds those pages'
        /// contents in layout-table order, which pageName relies on.
        /// </summary>
        private CWizardControl m_ctrlWizard = new CWizardControl();
        private Dictionary<string, CWizardPage> m_pages = new Dictionary<string, CWizardPage>();
        private List<CTWizardPage> m_contents = new List<CTWizardPage>();
        private CTWizardDataModel m_dataModel;
        private CTWizardLinkResolver m_linkResolver;
        private string m_strFamily;

        public IBaseDatabase database { get; private set; }
        public CTurboDataSet dataset { get; set; }
        public string xmlFileName { get; private set; }
        public IValueResolver valueResolver { get; private set; }

        public event EventHandler applyDataEvent;

        public AnimationType animationType
        {
            get { return m_ctrlWizard.animationType; }
            set { m_ctrlWizard.animationType = value; }
        }

        public CTWizardWindow(IBaseDatabase a_database, string a_strXmlFileName, string a_strFamily)
        {
            database = a_database;
            xmlFileName = a_strXmlFileName;
            m_strFamily = a_strFamily;
            Topmost = true;
            Content = m_ctrlWizard;
            m_ctrlWizard.finishEvent += (s, e) => Close();
            m_ctrlWizard.cancelEvent += (s, e) => Close();
            // Before each move forward, a wizard page whose content is a CTWizardPage gets
            // onPreviewLeavePage; any other page is skipped.
            m_ctrlWizard.previewMoveNextEvent += (s, e) =>
            {
                CWizardPage page = m_ctrlWizard.currentPage as CWizardPage;
                if (page != null && page.innerContent is CTWizardPage)
                    ((CTWizardPage)page.innerContent).onPreviewLeavePage();
            };
            // Closing disposes the page contents, the same step processDataset takes before it
            // rebuilds.
            Closed += (s, e) => disposePages();

            dataset = new CTurboDataSet();
            dataset.readXml(a_strXmlFileName);
            processDataset();
        }

        /// <summary>Builds the pages anew from dataset and shows the start page.</summary>
        public void processDataset()
        {
            // Dropping the old contents and both lookups first keeps a rebuild, after dataset has
            // been replaced, from mixing old and new pages.
            disposePages();
            m_dataModel = new CTWizardDataModel();
            m_dataModel.loadFromDataset(dataset, m_strFamily);
            m_dataModel.rm.setLanguage(database.language);

            m_linkResolver = new CTWizardLinkResolver(database, m_dataModel.linksTable);
            m_linkResolver.applyDataEvent += (s, e) => onApplyData();
            valueResolver = new CBaseValueResolver(m_dataModel.rm, this);

            string strDirectory = Path.GetDirectoryName(xmlFileName);
            // Each choice table is registered with the link resolver under its name, so variables
            // that name a choice resolve to it.
            foreach (CLayoutTable table in m_dataModel.layoutTables)
            {
                CChoiceTable choice = table as CChoiceTable;
                if (choice != null)
                    m_linkResolver.choiseTableDict[choice.name] = choice;
            }
            foreach (CLayoutTable table in m_dataModel.layoutTables)
            {
                foreach (CLayoutTableEntry entry in table.layoutEntries)
                {
                    CProperty persistence = entry.getProperty(CTWizardPropertyType.Persistence);
                    // Only Choice entries that have a Persistence property and a resolved choice
                    // table get the key; all other entries are left as they are.
                    if (entry.layoutEntryType == CTWizardLayoutEntryType.Choice && persistence != null && entry.Value.entryValue != null)
                        ((CChoiceTable)entry.Value.entryValue).setPersistenceKey(persistence.Value);
                }
            }

            Title = m_dataModel.mainTable.title.value;
            // double.Parse reads Width and Height with the current culture and throws on text that
            // is not a number.
            Width = double.Parse(m_dataModel.mainTable.width);
            Height = double.Parse(m_dataModel.mainTable.height);

            foreach (CLayoutTable table in m_dataModel.layoutTables)
            {
                CPageTable pageTable = table as CPageTable;
                if (pageTable == null)
                    continue;
                CTWizardPage content;
                // Online, directory and reset-layout page tables get their own page types; every
                // other page table becomes a CUserPage.
                if (pageTable is COnlinePageTable)
                    content = new COnlinePage();
                else if (pageTable is CDirPageTable)
                    content = new CDirPage();
                else if (pageTable is CResetLayoutPageTable)
                    content = new CResetLayoutPage();
                else
                    content = new CUserPage();
                m_pages[pageTable.name] = new CWizardPage() { innerContent = content };
                m_contents.Add(content);
            }
            // Contents are initialized in a second pass, after every wizard page exists.
            // pageName(i) returns the i-th page table in the same order the first pass used to
            // fill m_contents, so each content gets its own table.
            for (int i = 0; i < m_contents.Count; i++)
            {
                CTWizardPage content = m_contents[i];
                content.init((CPageTable)m_dataModel.getPageFromName(pageName(i)), strDirectory, this);
                CWizardPage page = m_pages[content.Name];
                page.logoImageSource = content.logoImageSource;
                // The title and bottom text are parsed again on every entry, so they show current
                // values and the current language. updateButtons comes after onEnterPage, so the
                // buttons reflect the state the page has just set.
                page.enterPageEvent += (s, e) =>
                {
                    page.titleText = valueResolver.parseText(content.titleText, true);
                    page.titleDesc = valueResolver.parseText(content.bottomText, true);
                    content.onEnterPage();
                    m_ctrlWizard.updateButtons();
                };
                page.leavePageEvent += (s, e) => content.onLeavePage();
            }

            CPageTable startPage = m_dataModel.mainTable.startPage.link;
            // A StartPage whose link resolves to no page table stops the build with a
            // FormatException.
            if (startPage == null)
                throw new FormatException("The StartPage of _MAIN names no page");
            m_ctrlWizard.start(m_pages[startPage.name]);
        }

        /// <summary>
        /// Counts page tables only. Example: with tables A (page), B (choice) and C (page), index 1
        /// gives C; an index past the last page gives null.
        /// </summary>
        private string pageName(int a_nIndex)
        {
            int n = 0;
            foreach (CLayoutTable table in m_dataModel.layoutTables)
            {
                if (table is CPageTable && n++ == a_nIndex)
                    return table.name;
            }
            return null;
        }

        private void disposePages()
        {
            foreach (CTWizardPage content in m_contents)
                content.Dispose();
            m_contents.Clear();
            m_pages.Clear();
        }

        /// <summary>The wizard page of that page table, null if there is none.</summary>
        public CWizardPage getWizardPageByName(string a_strName)
        {
            CWizardPage page;
            // The null check matters because a Dictionary lookup with a null key throws.
            return a_strName != null && m_pages.TryGetValue(a_strName, out page) ? page : null;
        }

        /// <summary>The page shown before the current one.</summary>
        public CWizardBasePage getLastWindow()
        {
            return m_ctrlWizard.lastPage;
        }

        public void moveNext()
        {
            m_ctrlWizard.moveNext();
        }

        /// <summary>The link a symbolic name stands for, without its "&amp;" ("T42" for "&amp;T42").</summary>
        public string resolveLink(string a_strSymbolicName)
        {
            // The symbolic name is looked up with an added "&". A leading "&" in the result is
            // removed; any other result passes through unchanged.
            string strRaw = m_linkResolver.getRawLink("&" + a_strSymbolicName);
            return strRaw.StartsWith("&") ? strRaw.Substring(1) : strRaw;
        }

        /// <summary>
        /// Moves the window off a rectangle of the main window (a Rect in screen coordinates, as the
        /// host gives it), below it or, where the screen ends, above it.
        /// </summary>
        public void moveOutOfRect(object a_rect, bool a_bForce)
        {
            if (!(a_rect is Rect))
                return;
            Rect rect = (Rect)a_rect;
            Rect window = new Rect(Left, Top, ActualWidth, ActualHeight);
            // Without a_bForce, a window that does not overlap the rectangle stays where it is.
            if (!a_bForce && !window.IntersectsWith(rect))
                return;
            // Example: on a virtual screen from 0 to 1080 with a window 300 high, a rectangle
            // ending at 500 puts the window at 500. A rectangle ending at 900 would push the
            // window to 1200, past the screen, so the window goes to the rectangle's top minus
            // 300, but never above the screen's top.
            if (rect.Bottom + ActualHeight <= SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
                Top = rect.Bottom;
            else
                Top = Math.Max(SystemParameters.VirtualScreenTop, rect.Top - ActualHeight);
        }

        /// <summary>Shows an error (texts resolved as the pages' texts); a_bClose ends the wizard.</summary>
        public void reportError(string a_strText, string a_strDescription, bool a_bClose)
        {
            IMessageBoxProvider provider = (IMessageBoxProvider)database.getAdditionalValue("MessageBoxProvider");
            // Both texts pass through the value resolver as page texts do, and the window's title
            // becomes the caption.
            provider.Show(valueResolver.parseText(a_strText, true), valueResolver.parseText(a_strDescription, true), Title,
                ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            if (a_bClose)
                Close();
        }

        public object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue)
        {
            return m_linkResolver.getCurrentValueAsObject(a_strVarName, a_lastPropertyValue);
        }

        /// <summary>Data or a choice changed: the layouts read their links again and the current page updates.</summary>
        internal void onApplyData()
        {
            // Listeners run first, so the layouts have read their links again before the current
            // page updates and the buttons are reevaluated.
            if (applyDataEvent != null)
                applyDataEvent(this, EventArgs.Empty);
            CWizardPage page = m_ctrlWizard.currentPage as CWizardPage;
            if (page != null && page.innerContent is CTWizardPage)
            {
                ((CTWizardPage)page.innerContent).update();
                m_ctrlWizard.updateButtons();
            }
        }
    }
}

/*
 * Defines the page kinds of a wizard definition, a by-name reference to a page, and the two small
 * objects that hold a row of the links table. Every page class answers the same two overrides:
 * which entry types its pages may hold, built on the shared NAVIGATION array, and the class name
 * of its kind. CPageTableLink keeps a page name and looks it up again in the data model each time
 * the model's layout tables collection changes. While linked, it follows the page's own
 * PropertyChanged so that a rename carries over to the stored name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// A link to a page by name: link is the page table of that name in the data model (null while
    /// there is none); it is looked up again when the model's tables change, so a page renamed or
    /// added later is found.
    /// </summary>
    public class CPageTableLink : INotifyPropertyChanged
    {
        private CTWizardDataModel m_dataModel;
        /// <summary>
        /// The name as last set or as copied from the linked page; it is kept while no page of that
        /// name exists, so the link is found once such a page is added.
        /// </summary>
        private string m_strLinkedString;
        private CPageTable m_link;

        public CPageTableLink(CTWizardDataModel a_dataModel)
        {
            m_dataModel = a_dataModel;
            // The handler is not removed anywhere here, so the model's collection keeps this link
            // alive and re-resolves it on every add, removal or clear of a table.
            m_dataModel.layoutTables.CollectionChanged += (s, e) => resolve();
        }

        public string linkedString
        {
            // While linked, the page's current name wins over the stored one; unlinked, the stored
            // name is still reported, so an unresolved link keeps its text for display and saving.
            get { return m_link != null ? m_link.name : m_strLinkedString; }
            // Setting a name resolves at once: with a page "P2" in the model, setting "P2" links
            // it; with none, link becomes null but "P2" is kept.
            set { m_strLinkedString = value; resolve(); }
        }

        public CPageTable link
        {
            get { return m_link; }
            set
            {
                // Unhooks the old page first, so that a page no longer linked stops rewriting the
                // stored name.
                if (m_link != null)
                    m_link.PropertyChanged -= link_PropertyChanged;
                m_link = value;
                // Setting null leaves m_strLinkedString as it was, which is what lets resolve find
                // a page of that name again later.
                if (m_link != null)
                {
                    m_strLinkedString = m_link.name;
                    m_link.PropertyChanged += link_PropertyChanged;
                }
                // Raised on every set, even when the same page is assigned again.
                onPropertyChanged("link");
            }
        }

        private void resolve()
        {
            // A null or empty name gives null without a lookup; getPageFromName casts with "as",
            // so a name that belongs to a choice or panel table also gives null.
            CPageTable page = string.IsNullOrEmpty(m_strLinkedString) ? null : m_dataModel.getPageFromName(m_strLinkedString);
            // Assigns only on a real change, which avoids a needless unhook, rehook and
            // notification each time the collection changes.
            if (page != m_link)
                link = page;
        }

        /// <summary>
        /// Runs on any property change of the linked page, not just its name: for example, renaming
        /// "P1" to "P2" stores "P2", so the next resolve looks up "P2".
        /// </summary>
        private void link_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            m_strLinkedString = m_link.name;
            onPropertyChanged("link");
        }

        public override string ToString()
        {
            // A link with neither a page nor a name shows as an empty string.
            return linkedString ?? "";
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
        }
    }

    /// <summary>The page kinds: each allows the navigation entries and those of its own kind, and names its page class.</summary>
    public class CUserPageTable : CPageTable
    {
        public CUserPageTable(string a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, a_dataModel) { }
        public CUserPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, a_dataModel) { }

        /// <summary>
        /// Shared with the other page kinds, which build their lists from it, so a type added here
        /// becomes allowed on every page kind.
        /// </summary>
        internal static readonly CLayoutEntryType[] NAVIGATION = new CLayoutEntryType[] {
            CTWizardLayoutEntryType.NextPage, CTWizardLayoutEntryType.PrevPage, CTWizardLayoutEntryType.PageID, CTWizardLayoutEntryType.AutoNext };

        /// <summary>
        /// Built once when the class is initialised: the navigation types first, then the base
        /// layout elements and the wizard elements Choice, MediaPlayer and WaitAnimation.
        /// </summary>
        private static readonly CLayoutEntryType[] ALLOWED = NAVIGATION.Concat(new CLayoutEntryType[] {
            CLayoutEntryType.Text, CLayoutEntryType.Image, CLayoutEntryType.Border, CLayoutEntryType.ScrollViewer,
            CLayoutEntryType.StackPanel, CLayoutEntryType.DockPanel, CLayoutEntryType.WrapPanel, CLayoutEntryType.OverlapPanel,
            CLayoutEntryType.TablePanel, CLayoutEntryType.Rectangle, CLayoutEntryType.Ellipse, CLayoutEntryType.Needle,
            CLayoutEntryType.Line, CLayoutEntryType.Viewbox,
            CTWizardLayoutEntryType.Choice, CTWizardLayoutEntryType.MediaPlayer, CTWizardLayoutEntryType.WaitAnimation }).ToArray();

        /// <summary>
        /// Returns the shared static array itself, so callers must not write into it; as an IList
        /// it is fixed-size, and Add throws NotSupportedException.
        /// </summary>
        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes() { return ALLOWED; }
        /// <summary>
        /// The same strings are the keys of the data model's PAGE_CLASSES, which maps a page
        /// table's class row back to its type on load, so the two must stay in step.
        /// </summary>
        internal override string getClass() { return "CUserPage"; }
    }

    /// <summary>A user page that the wizard shows only with its user level (the page's content as a user page).</summary>
    public class CUserLevelPageTable : CUserPageTable
    {
        public CUserLevelPageTable(string a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, a_dataModel) { }
        public CUserLevelPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, a_dataModel) { }
        /// <summary>
        /// Differs from a user page only in its class name; it inherits the allowed entry types.
        /// </summary>
        internal override string getClass() { return "CUserLevelPage"; }
    }

    public class COnlinePageTable : CPageTable
    {
        public COnlinePageTable(string a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, a_dataModel) { }
        public COnlinePageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, a_dataModel) { }
        /// <summary>
        /// Navigation plus the two online settings; no layout elements are allowed on this kind.
        /// </summary>
        private static readonly CLayoutEntryType[] ALLOWED = CUserPageTable.NAVIGATION.Concat(new CLayoutEntryType[] {
            CTWizardLayoutEntryType.Online, CTWizardLayoutEntryType.AutoOnlineModeChange }).ToArray();
        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes() { return ALLOWED; }
        internal override string getClass() { return "COnlinePage"; }
    }

    public class CDirPageTable : CPageTable
    {
        public CDirPageTable(string a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, a_dataModel) { }
        public CDirPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, a_dataModel) { }
        /// <summary>
        /// Navigation plus the directory tree and automatic directory change settings.
        /// </summary>
        private static readonly CLayoutEntryType[] ALLOWED = CUserPageTable.NAVIGATION.Concat(new CLayoutEntryType[] {
            CTWizardLayoutEntryType.DirTreeID, CTWizardLayoutEntryType.AutoChangeDir }).ToArray();
        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes() { return ALLOWED; }
        internal override string getClass() { return "CDirPage"; }
    }

    public class CResetLayoutPageTable : CPageTable
    {
        public CResetLayoutPageTable(string a_strTableName, CTWizardDataModel a_dataModel) : base(a_strTableName, a_dataModel) { }
        public CResetLayoutPageTable(CTurboDataTable a_table, CTWizardDataModel a_dataModel) : base(a_table, a_dataModel) { }
        /// <summary>
        /// Allows only the navigation entries and hands out the shared NAVIGATION array itself.
        /// </summary>
        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes() { return CUserPageTable.NAVIGATION; }
        internal override string getClass() { return "CResetLayoutPage"; }
    }

    /// <summary>An entry of the _LINKS table: a symbolic name for a database link.</summary>
    public class CLinksTableEntry : INotifyPropertyChanged
    {
        private string m_strSymbolicName;
        private CTroDBLink m_link;

        public string symbolicName
        {
            get { return m_strSymbolicName; }
            // Both setters raise PropertyChanged even when the new value equals the old one.
            set { m_strSymbolicName = value; onPropertyChanged("symbolicName"); }
        }

        public CTroDBLink link
        {
            get { return m_link; }
            set { m_link = value; onPropertyChanged("link"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
        }
    }

    /// <summary>A database link: "&amp;T&lt;n&gt;" a tree node, "&amp;&lt;n&gt;" a parameter.</summary>
    public class CTroDBLink
    {
        /// <summary>
        /// Held as the raw text with no parsing here; the editor creates new links as "&amp;T0",
        /// and ToString returns it as is, even when it is null.
        /// </summary>
        public string rawLink { get; set; }

        public override string ToString()
        {
            return rawLink;
        }
    }
}

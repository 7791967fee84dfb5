using System;
using System.Windows.Media;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard
{
    /// <summary>
    /// A page whose content is its page table's layout (CTWizardUserPageControl): texts, images,
    /// choices, media and wait animations. A choice changes the variables, so the wizard applies
    /// its data again; with AutoNext Yes the wizard moves on as soon as Next is allowed.
    /// </summary>
    public class CUserPage : CTWizardPage
    {
        private CTWizardUserPageControl m_ctrlLayout = new CTWizardUserPageControl();
        private CPageTable m_pageTable;
        private bool m_bAutoNext;

        public override void init(CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);
            m_pageTable = a_PageTable;
            var autoNext = a_PageTable.getLayoutEntryByType(CTWizardLayoutEntryType.AutoNext);
            m_bAutoNext = autoNext != null && (NextMode)autoNext.Value.entryValue == NextMode.Yes;
            m_ctrlLayout.choiceChangedEvent += (s, e) => m_wizardWindow.onApplyData();
            Content = m_ctrlLayout;
        }

        internal override string titleText
        {
            get { return ((CTWizardDataModel)m_pageTable.dataModel).mainTable.title.rawValue; }
        }

        internal override void rebuildContent()
        {
            m_ctrlLayout.init(m_pageTable, m_wizardWindow, m_wizardWindow.valueResolver, m_strDirectory);
        }

        internal override void onEnterPage()
        {
            rebuildContent();
            base.onEnterPage();
            if (m_bAutoNext && m_wizardWindow.getWizardPageByName(Name).allowMoveNext)
                m_wizardWindow.moveNext();
        }

        internal override void update()
        {
            base.update();
            if (m_bActivePage && m_bAutoNext && m_wizardWindow.getWizardPageByName(Name).allowMoveNext)
                m_wizardWindow.moveNext();
        }
    }
}

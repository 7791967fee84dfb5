/*
 * Abstract base for the wizard's pages. init names the page after its table and turns the table's
 * NextPage, PrevPage and PageID entries into condition evaluators and an id. update evaluates
 * those conditions and writes the navigation state onto the CWizardPage of the same name in the
 * wizard window. onEnterPage and onLeavePage toggle the active flag, and onPreviewLeavePage
 * follows the chosen next page past any pages whose autoSkipPage returns true. init must come
 * first, as it sets the window and invoker the rest use.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TWizard.DataModel;

using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;

using IXRIRIO.Res;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;

using IXRIRIO.PureBaseTools;
using System.Windows.Media;

namespace IXRIRIO.TWizard
{
	public abstract class CTWizardPage : UserControl, IDisposable
	{
		public int pageID { get; private set; }
		/// <summary>
		/// Parallel to m_nextPages: the condition at index i guards the page at index i.
		/// </summary>
		private List<CConditionEvaluator> m_nextPageConditions = new List<CConditionEvaluator>();
        private List<CPageTable> m_nextPages = new List<CPageTable>();
		private List<CConditionEvaluator> m_prevPageConditions = new List<CConditionEvaluator>();

		protected CTWizardWindow m_wizardWindow;
		protected CWPFInvokeWrapper m_invoker;
		protected string m_strDirectory;
		protected bool m_bActivePage = false;

		internal  abstract String titleText { get; }
		internal abstract void rebuildContent();

		public virtual void init(CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
		{
			Name = a_PageTable.name;
			m_strDirectory = a_strDirectory;
            m_wizardWindow = a_wizardWindow;

			m_invoker = new CWPFInvokeWrapper(this);

			foreach (CLayoutTableEntry entry in a_PageTable.layoutEntries)
			{
				this.parseEntry(entry);
			}
		}

		private void parseEntry(CLayoutTableEntry a_entry)
		{
			CConditionEvaluator ce = new CConditionEvaluator(a_entry.condition, m_wizardWindow);
			if (a_entry.layoutEntryType == CTWizardLayoutEntryType.NextPage)
			{
				m_nextPageConditions.Add(ce);
				m_nextPages.Add(((CPageTableLink)a_entry.Value.entryValue).link);
			}
			else if (a_entry.layoutEntryType == CTWizardLayoutEntryType.PrevPage)
			{
				// A PrevPage entry with value false adds no condition, so it never allows moving
				// back.
				if ((bool)a_entry.Value.entryValue)
					m_prevPageConditions.Add(ce);
			}
			else if (a_entry.layoutEntryType == CTWizardLayoutEntryType.PageID)
			{
				this.pageID = (int)a_entry.Value.entryValue;
			}
		}

		internal virtual String titleDesc
		{
			get
			{
				return String.Empty;
			}
		}
		internal virtual String bottomText
		{
			get
			{
				return String.Empty;
			}
		}

		internal virtual ImageSource logoImageSource
		{
			get
			{
				return null;
			}
		}

		internal virtual void update()
		{
			// Pages are matched to the wizard's pages by Name; with no match, the navigation state
			// is left untouched.
			CWizardPage currentPageOfWizard = m_wizardWindow.getWizardPageByName(this.Name);
			if (currentPageOfWizard == null)
				return;

			// parse next pages
			currentPageOfWizard.allowMoveNext = false;
			// Defaults: with no matching condition, Next is disabled and the next page points back
			// to this page.
			currentPageOfWizard.nextPage = currentPageOfWizard;
			int index = 0;
			// The first true condition whose link names an existing wizard page wins. For example,
			// with conditions [false, true, true], the second link is used.
			foreach (CConditionEvaluator pageCondition in m_nextPageConditions)
			{
				pageCondition.updateResult();
				if (pageCondition.currentValue && m_nextPages[index] != null)
				{
					String nextPageToTest = m_nextPages[index].name;

					CWizardPage nextPageToMove = m_wizardWindow.getWizardPageByName(nextPageToTest);
					if (nextPageToMove != null)
					{
						currentPageOfWizard.nextPage = nextPageToMove;
						currentPageOfWizard.allowMoveNext = true;

						break;
					}
				}
				index++;
			}

			// parse prev pages
			currentPageOfWizard.allowMovePrev = false;
			currentPageOfWizard.prevPage = currentPageOfWizard;
			foreach (CConditionEvaluator pageCondition in m_prevPageConditions)
			{
				pageCondition.updateResult();
				bool allowMovePrev = pageCondition.currentValue;
				if (allowMovePrev)
				{
					currentPageOfWizard.allowMovePrev = true;
					// Moving back goes to whatever getLastWindow reports, not to a page named in
					// the table.
					currentPageOfWizard.prevPage = m_wizardWindow.getLastWindow();
					break;
				}
			}

		}

        /// <summary>
        /// Starting at a_page, steps along nextPage while the current page's content reports
        /// autoSkipPage true, and returns the first page that does not. For example, if A skips and
        /// its next page B does not, B is returned.
        /// </summary>
        private CWizardBasePage autoSkipNextPages(CWizardPage a_page)
        {
            for (CTWizardPage currentContent = (CTWizardPage)a_page.innerContent; currentContent.autoSkipPage(); currentContent = (CTWizardPage)a_page.innerContent)
            {
                a_page = (CWizardPage)a_page.nextPage;
            }

            return a_page;
        }

		internal virtual void onEnterPage()
		{
			m_bActivePage = true;
			this.update();
		}
		internal virtual void onLeavePage()
		{
			m_bActivePage = false;
		}
        internal virtual void onPreviewLeavePage()
		{
            this.processNextPageToAutoSkipPages();
		}

        /// <summary>
        /// Acts only when Next is allowed to a known page, and replaces that next page with the end
        /// of the auto-skip chain.
        /// </summary>
        private void processNextPageToAutoSkipPages()
        {
            CWizardPage currentWizardPage = m_wizardWindow.getWizardPageByName(this.Name);

            if (currentWizardPage.nextPage == null)
                return;
            if (!currentWizardPage.allowMoveNext)
                return;

            currentWizardPage.nextPage = this.autoSkipNextPages((CWizardPage)currentWizardPage.nextPage);
        }

        /// <summary>
        /// Default: pages are never skipped; CDirPage overrides this.
        /// </summary>
        internal virtual bool autoSkipPage()
        {
            return false;
        }

		public virtual void Dispose()
		{
		}
	}
}

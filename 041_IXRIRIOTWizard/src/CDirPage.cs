/*
 * Wizard page that waits for the user to open one specific directory in the host application's
 * tree, then advances. init resolves the page table's DirTreeID link to a directory node in the
 * current tree table. onEnterPage subscribes to the host's directory-changed event, flashes that
 * node and fills the text; onLeavePage and Dispose remove the subscription. Each directory change,
 * and autoSkipPage, runs update, which keeps the base navigation result only while the host's
 * current directory is the target node. init must run before the other members, since it sets the
 * remote control and target node they use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.Res;
using IXRIRIO.CoreObjects;
using IXRIRIO.TWizard.DataModel;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;
using System.Windows.Media;

namespace IXRIRIO.TWizard
{
    public class CDirPage : CTWizardPage
    {
        /// <summary>The caller id under which the dir pages flash the host's tree nodes.</summary>
        private static readonly Guid FLASH_CALLER = new Guid("6f1c2a8e-3b9d-4c57-9e0a-2d4b7f1e5a63");
        /// <summary>
        /// Directory node resolved in init; update compares the host's current directory against it
        /// by reference.
        /// </summary>
        private IBaseTreeNode m_targetTreeNode;
        private IApplicationRemoteControl m_applicationRemoteControl;
        /// <summary>
        /// True between onEnterPage and onLeavePage, so Dispose unsubscribes only while a
        /// subscription is still held.
        /// </summary>
        private bool m_bWatchingDirChangedEvent = false;

        /// <summary>
        /// Set only when the page table has an AutoChangeDir entry; autoSkipPage then asks the host
        /// to open the target directory itself whenever m_autoChangeDirCondition is true.
        /// </summary>
        private bool m_bAutoChangeDir;
        private CConditionEvaluator m_autoChangeDirCondition;

        public override void init(CPageTable a_PageTable, String a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);

            // The host control is looked up by key among the database's additional values.
            m_applicationRemoteControl = m_wizardWindow.database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;

            if (a_PageTable.containsLayoutEntry(CTWizardLayoutEntryType.AutoChangeDir))
            {
                CLayoutTableEntry autoChangeDirEntry = a_PageTable.getLayoutEntryByType(CTWizardLayoutEntryType.AutoChangeDir);

                m_autoChangeDirCondition = new CConditionEvaluator(autoChangeDirEntry.condition, m_wizardWindow);
                m_bAutoChangeDir = (bool)autoChangeDirEntry.Value.entryValue;
            }
            
            // The DirTreeID entry must be a link. For example, a value "&x" whose link resolves to
            // "T42" passes the checks below and selects tree node 42, which must exist and be a
            // directory. Any other form throws ArgumentException.
            String strDirectoryTreeID = (String)a_PageTable.getLayoutEntryByType(CTWizardLayoutEntryType.DirTreeID).Value.entryValue;

            if (!strDirectoryTreeID.StartsWith("&"))
                throw new ArgumentException("DirTreeID Entry in CDirPage-Table:" + a_PageTable.name + " is not a link!");

            strDirectoryTreeID = m_wizardWindow.resolveLink(strDirectoryTreeID.Substring(1));

            if (!strDirectoryTreeID.StartsWith("T"))
                throw new ArgumentException("DirTreeID Entry in CDirPage-Table:" + a_PageTable.name + " is not a link to a Tree-Entry!");

            strDirectoryTreeID = strDirectoryTreeID.Substring(1);

            int tableID;
            if (!int.TryParse(strDirectoryTreeID, out tableID))
                throw new ArgumentException("DirTreeID Entry in CDirPage-Table:" + a_PageTable.name + " is not a number!");

            if (!m_wizardWindow.database.currentTreeTable.nodeDictionary.ContainsKey(tableID))
                throw new ArgumentException("ID " + tableID + " not found in the _TREE Table!");

            if (m_wizardWindow.database.currentTreeTable.nodeDictionary[tableID].treeItemType != TTreeItemTypes.typeDirectory)
                throw new ArgumentException("ID " + tableID + " does not layoutTableEntry to a Directory!");

            this.m_targetTreeNode = m_wizardWindow.database.currentTreeTable.nodeDictionary[tableID];


            // The page shows a single TextBlock, filled by rebuildContent, and loads the folder
            // image resources that logoImageSource looks up.
            this.Content = new TextBlock();
            this.Resources = new ResourceDictionary { Source = new Uri("pack://application:,,,/TWizard;Component/images/Folder.xaml") };
        }

        internal override ImageSource logoImageSource
        {
            get
            {
                return this.FindResource("openFolderImage") as ImageSource;
            }
        }
        internal override void onEnterPage()
        {
            base.onEnterPage();

            this.m_applicationRemoteControl.currentDirectoryChangedEvent += new EventHandler(m_applicationRemoteControl_currentDirectoryChangedEvent);
            this.m_bWatchingDirChangedEvent = true;

            // The fixed caller id lets onLeavePage send an empty flash list for the same caller.
            this.m_applicationRemoteControl.flashTreeNodes(new CFlashInfo[] { new CFlashInfo(this.m_targetTreeNode) }, FLASH_CALLER);

            // Asks the wizard window to move out of the screen rectangle the host reports for the
            // target node.
            this.m_wizardWindow.moveOutOfRect(this.m_applicationRemoteControl.getTreeNodeRect(this.m_targetTreeNode), false);

            this.rebuildContent();
        }
        internal override void onLeavePage()
        {
            base.onLeavePage();

            this.m_applicationRemoteControl.currentDirectoryChangedEvent -= new EventHandler(m_applicationRemoteControl_currentDirectoryChangedEvent);
            this.m_bWatchingDirChangedEvent = false;

            this.m_applicationRemoteControl.flashTreeNodes(new CFlashInfo[0], FLASH_CALLER);
        }

        private void m_applicationRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            // The work is queued through the page's invoke wrapper. The active check runs only
            // when the work executes, so a change that arrives after the page was left does
            // nothing. When update still allows Next, the wizard moves on by itself.
            MethodInvoker invoker = delegate
            {
                if (this.m_bActivePage)
                {
                    this.update();
                    CWizardPage wizPage = m_wizardWindow.getWizardPageByName(this.Name);
                    if (wizPage.allowMoveNext)
                    {
                        this.m_wizardWindow.moveNext();
                    }
                }
            };
            m_invoker.beginInvoke(invoker);
        }

        internal override void update()
        {
            base.update();

            CWizardPage wizPage = m_wizardWindow.getWizardPageByName(this.Name);

            // Only narrows the base result: Next stays allowed just when a NextPage condition
            // matched and the host's current directory is the very target node object.
            if (wizPage.allowMoveNext)
                wizPage.allowMoveNext = ((object)this.m_applicationRemoteControl.currentDirectory == (object)this.m_targetTreeNode);
        }

        internal override bool autoSkipPage()
        {
            // With AutoChangeDir set and its condition true, the host is asked to open the target
            // directory before the check below, so the page can be skipped at once.
            if (this.m_bAutoChangeDir)
            {
                CWPFInvokeWrapper invokeWrapper = new CWPFInvokeWrapper(Application.Current);
                invokeWrapper.invoke(new MethodInvoker(delegate
                {
                    this.m_autoChangeDirCondition.updateResult();
                    if (this.m_autoChangeDirCondition.currentValue)
                    {
                        this.m_applicationRemoteControl.openDirectory((ITV4DirectoryTreeNode)this.m_targetTreeNode);
                    }
                }));
            }

            // The page is skipped exactly when update leaves Next allowed, that is, when the
            // target directory is current.
            this.update();

            CWizardPage wizPage = m_wizardWindow.getWizardPageByName(this.Name);
            return wizPage.allowMoveNext;

        }



        internal override String titleText
        {
            get { return "$$$strDirPageTitle"; }
        }

        internal override String bottomText
        {
            get { return "$$$strDirPageBottom"; }
        }

        /// <summary>
        /// Fills the TextBlock created in init with the resolved content text, replacing
        /// $targetDir$ with the target directory's name.
        /// </summary>
        internal override void rebuildContent()
        {
            ((TextBlock)Content).Text = m_wizardWindow.valueResolver.parseText("$$$strDirPageContent", true)
                .Replace("$targetDir$", ((ITreeItem)this.m_targetTreeNode.treeItemDirectory).name);
        }

        public override void Dispose()
        {
            base.Dispose();

            // Covers disposal while the page is still active, when onLeavePage has not removed the
            // handler.
            if (m_bWatchingDirChangedEvent)
            {
                m_applicationRemoteControl.currentDirectoryChangedEvent -= new EventHandler(m_applicationRemoteControl_currentDirectoryChangedEvent);
                m_bWatchingDirChangedEvent = false;
            }
        }

    }
}

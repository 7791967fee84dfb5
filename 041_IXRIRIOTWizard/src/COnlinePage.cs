/*
 * Provides a wizard page that waits until the host application's online mode matches a target read
 * from the page table, and lets the wizard move on only then. init reads the target and an
 * optional automatic switch with its condition, and subscribes to the application's mode-change
 * event. Each change is queued through m_invoker and re-checked by update; on the active page the
 * wizard then advances when allowed. m_bWasInTarget records that the target was reached, and a
 * later change away from it reports a wizard error. onEnterPage and onLeavePage start and stop
 * flashing the toolbar button that switches the mode.
 */
namespace IXRIRIO.TWizard
{
    using System;
    using System.Windows.Media;
    using System.Windows.Controls;
    using IXRIRIO.TV4Interfaces;
    using System.Windows.Media.Animation;
    using System.Windows;
    using IXRIRIO.CommonWPFControls.Wizard;
    using IXRIRIO.BaseLayoutEngine;

    public class COnlinePage : CTWizardPage
    {
        IApplicationRemoteControl m_applicationRemoteControl;
        /// <summary>
        /// Mode the page requires: true for online, false for offline.
        /// </summary>
        private bool m_bTargetOnlineMode;
        /// <summary>
        /// Set once the target has been reached, by autoSkipPage or on leaving; after that, a
        /// change to the other mode is reported as an error.
        /// </summary>
        private bool m_bWasInTarget = false;

        private bool m_bAutoOnlineModeChange;
        /// <summary>
        /// Stays null when the page table has no automatic-change entry; m_bAutoOnlineModeChange is
        /// then false, which keeps update from touching it.
        /// </summary>
        private CConditionEvaluator m_AutoOnlineModeCondition;

        public override void init(IXRIRIO.TWizard.DataModel.CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);
            this.m_applicationRemoteControl = (m_wizardWindow.database.getAdditionalValue("ApplicationRemoteControl")) as IApplicationRemoteControl;
            this.m_bTargetOnlineMode = (bool)a_PageTable.getLayoutEntryByType((BaseLayoutEngine.DataModel.CLayoutEntryType)IXRIRIO.TWizard.DataModel.CTWizardLayoutEntryType.Online).Value.entryValue;

            if (a_PageTable.containsLayoutEntry((BaseLayoutEngine.DataModel.CLayoutEntryType)IXRIRIO.TWizard.DataModel.CTWizardLayoutEntryType.AutoOnlineModeChange))
            {
                BaseLayoutEngine.DataModel.CLayoutTableEntry autoOnline = a_PageTable.getLayoutEntryByType((BaseLayoutEngine.DataModel.CLayoutEntryType)IXRIRIO.TWizard.DataModel.CTWizardLayoutEntryType.AutoOnlineModeChange);
                m_AutoOnlineModeCondition = new CConditionEvaluator(autoOnline.condition, m_wizardWindow);
                this.m_bAutoOnlineModeChange = (bool)autoOnline.Value.entryValue;
            }



            // Removed again in Dispose; a new delegate for the same instance and method removes
            // this one, since delegates compare by target and method.
            this.m_applicationRemoteControl.isOnlineModeChangedEvent += new EventHandler(m_applicationRemoteControl_isOnlineModeChangedEvent);

            this.Content = new TextBlock();

            this.Resources = new ResourceDictionary() { Source = new Uri("pack://application:,,,/TWizard;Component/images/Online.xaml") };
        }

        void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            // The work is queued through m_invoker instead of running inside the event raised by
            // the application.
            this.m_invoker.beginInvoke(new PureBaseTools.MethodInvoker(() =>
            {
                if (m_bWasInTarget)
                    if (this.m_applicationRemoteControl.isOnlineMode != this.m_bTargetOnlineMode)
                        m_wizardWindow.reportError("$$$strOnlineOfflineWizardError", "$$$strOnlineOfflineWizardErrorDesc", true);

                if (this.m_bActivePage)
                {
                    this.update();
                    CWizardPage wizardPage = m_wizardWindow.getWizardPageByName(this.Name);
                    if (wizardPage.allowMoveNext)
                        m_wizardWindow.moveNext();
                }
            }));
        }

        internal override void rebuildContent()
        {
            ((TextBlock)this.Content).Text = m_wizardWindow.valueResolver.parseText("$$$strOnlinePageContent", true);
        }

        internal override ImageSource logoImageSource
        {
            get { return this.FindResource("OnlineImage") as ImageSource; }
        }

        internal override string titleText
        {
            get { return "$$$strOnlinePageTitle"; }
        }

        internal override string bottomText
        {
            get { return "$$$strOnlinePageBottom"; }
        }

        internal override void update()
        {
            base.update();

            CWizardPage wizardPage = m_wizardWindow.getWizardPageByName(this.Name);
            if (wizardPage == null)
                return;

            // Nothing changes when allowMoveNext is already false, so the page's other conditions
            // still block it.
            if (wizardPage.allowMoveNext)
            {
                if (m_bAutoOnlineModeChange)
                    m_AutoOnlineModeCondition.updateResult();
                // Example: with the target online, the application offline, automatic change on
                // and the condition true, goOnline is called and the move is allowed; with the
                // condition false, the move waits until the application reports online.
                if (m_bAutoOnlineModeChange && m_AutoOnlineModeCondition.currentValue == true)
                {
                    if (m_bTargetOnlineMode != m_applicationRemoteControl.isOnlineMode)
                    {
                        if (m_bTargetOnlineMode)
                            m_applicationRemoteControl.goOnline();
                        else
                            m_applicationRemoteControl.goOffline();
                    }
                    wizardPage.allowMoveNext = true;
                }
                else
                    wizardPage.allowMoveNext = (this.m_applicationRemoteControl.isOnlineMode == this.m_bTargetOnlineMode);
            }


        }

        internal override bool autoSkipPage()
        {
            this.update();
            // Reaching the target during a skip check also counts as having been in it.
            CWizardPage wizardPage = m_wizardWindow.getWizardPageByName(this.Name);
            if (wizardPage.allowMoveNext)
            {
                m_bWasInTarget = true;
                return true;
            }

            return false;
        }

        internal override void onEnterPage()
        {
            base.onEnterPage();
            m_applicationRemoteControl.flashGUIElements(new[] { "IXRIRIO.View4.CMainWindow.m_ctrlOnlineModeToolbarButton" });
            m_wizardWindow.moveOutOfRect(m_applicationRemoteControl.getGUIElementRect("IXRIRIO.View4.CMainWindow.m_ctrlOnlineModeToolbarButton"), false);
            this.rebuildContent();
        }

        internal override void onLeavePage()
        {
            base.onLeavePage();

            // Leaving in the other mode does not clear the flag once it is set.
            if (m_applicationRemoteControl.isOnlineMode == m_bTargetOnlineMode)
                m_bWasInTarget = true;

            // An empty list stops the flashing started in onEnterPage.
            m_applicationRemoteControl.flashGUIElements(new string[] { });

        }

        public override void Dispose()
        {
            base.Dispose();
            this.m_applicationRemoteControl.isOnlineModeChangedEvent -= new EventHandler(m_applicationRemoteControl_isOnlineModeChangedEvent);
        }

    }
}

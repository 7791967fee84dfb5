/*
 * Provides a wizard page that asks the user to reset the host application's layout. The page moves
 * on once the application raises its reset-layout event. The event is queued through m_invoker,
 * and only while the page is active does it re-run update and call moveNext when allowMoveNext
 * permits. Entering the page flashes the view menu item and moves the wizard window out of that
 * item's area. Leaving stops the flashing, and Dispose removes the event handler added in init.
 */
namespace IXRIRIO.TWizard
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using IXRIRIO.CommonWPFControls.Wizard;
    using IXRIRIO.TV4Interfaces;
    using IXRIRIO.BaseLayoutEngine;

    public class CResetLayoutPage : CTWizardPage
    {
        private IApplicationRemoteControl m_applicationRemoteControl;

        public override void init(IXRIRIO.TWizard.DataModel.CPageTable a_PageTable, string a_strDirectory, CTWizardWindow a_wizardWindow)
        {
            base.init(a_PageTable, a_strDirectory, a_wizardWindow);

            this.m_applicationRemoteControl = m_wizardWindow.database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            this.m_applicationRemoteControl.resetLayoutEvent += new EventHandler(m_applicationRemoteControl_resetLayoutEvent);

            this.Content = new TextBlock();

            this.Resources = new ResourceDictionary() { Source = new Uri("pack://application:,,,/TWizard;Component/images/Startup.xaml") };

        }

        void m_applicationRemoteControl_resetLayoutEvent(object sender, EventArgs e)
        {
            // Handled only on the active page; a reset while another page shows is ignored and not
            // remembered.
            this.m_invoker.beginInvoke(new PureBaseTools.MethodInvoker(() =>
            {
                if (this.m_bActivePage)
                {
                    this.update();
                    CWizardPage wizardPage = m_wizardWindow.getWizardPageByName(this.Name);
                    if (wizardPage.allowMoveNext)
                        m_wizardWindow.moveNext();
                }
            }));
        }

        internal override ImageSource logoImageSource
        {
            get { return this.FindResource("startupImage") as ImageSource; }
        }

        internal override void onEnterPage()
        {
            base.onEnterPage();
            this.rebuildContent();
            m_applicationRemoteControl.flashGUIElements(new[] { "IXRIRIO.View4.CMainWindow.m_ctrlViewMenuItem" });
            // Called after the flashing starts, so the wizard window does not cover the menu item
            // the user must use.
            m_wizardWindow.moveOutOfRect(m_applicationRemoteControl.getGUIElementRect("IXRIRIO.View4.CMainWindow.m_ctrlViewMenuItem"), false);
        }

        internal override void onLeavePage()
        {
            base.onLeavePage();
            m_applicationRemoteControl.flashGUIElements(new string[] { });
        }

        internal override void rebuildContent()
        {
            ((TextBlock)this.Content).Text = m_wizardWindow.valueResolver.parseText("$$$strResetLayoutPageContent", true);
        }

        internal override string titleText
        {
            get { return "$$$strResetLayoutPageTitle"; }
        }

        internal override string bottomText
        {
            get { return "$$$strResetLayoutPageBottom"; }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Delegates compare by target and method, so this new delegate removes the one added
            // in init.
            this.m_applicationRemoteControl.resetLayoutEvent -= new EventHandler(m_applicationRemoteControl_resetLayoutEvent);
        }

    }
}

/*
 * Builds a wizard shell in code and moves between linked pages when the buttons are clicked or
 * moveNext and movePrev are called. Every page change goes through showPage. It raises the old
 * page's leave event, swaps the hosted content, fades the new page in if asked, raises its enter
 * event and then refreshes the buttons and header from that page. A history list records each page
 * left by Next, and Back removes that entry only when it retraces the same step. Nothing moves
 * until start has been called, because every move returns early while no page is current.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace IXRIRIO.CommonWPFControls.Wizard
{
    /// <summary>
    /// Hosts wizard pages: a header with the page's title, description and logo, the page, and the
    /// buttons Back, Next (Finish on the last page) and Cancel. Next follows the page's nextPage,
    /// Back its prevPage; each is allowed only as the page's allowMoveNext/allowMovePrev say. Next
    /// on a page without a following page, and Cancel, raise finishEvent/cancelEvent.
    /// </summary>
    public class CWizardControl : UserControl
    {
        private ContentControl  m_ctrlPageHost  = new ContentControl();
        private Image           m_ctrlLogo      = new Image() { Width = 48, Height = 48, Margin = new Thickness(5) };
        private TextBlock       m_ctrlTitle     = new TextBlock() { FontWeight = FontWeights.Bold, Margin = new Thickness(5, 5, 5, 0) };
        private TextBlock       m_ctrlDesc      = new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(5) };
        private Button          m_ctrlBack      = new Button() { MinWidth = 75, Margin = new Thickness(5) };
        private Button          m_ctrlNext      = new Button() { MinWidth = 75, Margin = new Thickness(5), IsDefault = true };
        private Button          m_ctrlCancel    = new Button() { MinWidth = 75, Margin = new Thickness(5), IsCancel = true };
        /// <summary>
        /// Pages left by Next, oldest first. start clears it, and movePrev removes the last entry
        /// only when that entry is the prevPage being returned to.
        /// </summary>
        private List<CWizardBasePage> m_history = new List<CWizardBasePage>();

        public AnimationType    animationType   { get; set; } = AnimationType.Fade;
        /// <summary>
        /// Null until start is called. moveNext, movePrev and updateButtons all return early while
        /// it is null.
        /// </summary>
        public CWizardBasePage  currentPage     { get; private set; }

        /// <summary>The page shown before the current one, null on the first.</summary>
        public CWizardBasePage lastPage
        {
            get { return m_history.Count > 0 ? m_history[m_history.Count - 1] : null; }
        }

        /// <summary>Raised before Next is carried out; the page may still change its nextPage.</summary>
        public event EventHandler previewMoveNextEvent;
        public event EventHandler finishEvent;
        public event EventHandler cancelEvent;

        public CWizardControl()
        {
            StackPanel header = new StackPanel() { Orientation = Orientation.Horizontal };
            StackPanel texts = new StackPanel();
            texts.Children.Add(m_ctrlTitle);
            texts.Children.Add(m_ctrlDesc);
            header.Children.Add(m_ctrlLogo);
            header.Children.Add(texts);

            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(m_ctrlBack);
            buttons.Children.Add(m_ctrlNext);
            buttons.Children.Add(m_ctrlCancel);
            m_ctrlBack.Content = CWPFCommonLanguages.rm.getString(@"strBack");
            m_ctrlCancel.Content = CWPFCommonLanguages.rm.getString(@"strCancel");
            m_ctrlBack.Click += (s, e) => movePrev();
            m_ctrlNext.Click += (s, e) => moveNext();
            // Cancel only raises cancelEvent. The current page gets no leave event and stays
            // shown.
            m_ctrlCancel.Click += (s, e) => { if (cancelEvent != null) cancelEvent(this, EventArgs.Empty); };

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(header);
            panel.Children.Add(buttons);
            // Added last so that the DockPanel's last child fills the space left between the
            // header and the buttons.
            panel.Children.Add(m_ctrlPageHost);
            Content = panel;
        }

        /// <summary>Shows the first page and forgets the pages shown before.</summary>
        public void start(CWizardBasePage a_page)
        {
            m_history.Clear();
            showPage(a_page);
        }

        public void moveNext()
        {
            if (currentPage == null || !currentPage.allowMoveNext)
                return;
            // The preview runs after the allow check but before nextPage is read, so a handler can
            // still redirect, clear or fill the next page before the move.
            if (previewMoveNextEvent != null)
                previewMoveNextEvent(this, EventArgs.Empty);
            // Without a following page this is the finish. The page gets its leave event and
            // finishEvent is raised, but currentPage and the history stay as they are.
            if (currentPage.nextPage == null)
            {
                currentPage.raiseLeavePage();
                if (finishEvent != null)
                    finishEvent(this, EventArgs.Empty);
                return;
            }
            // A page whose nextPage is itself blocks Next. updateButtons disables the button in
            // the same case.
            if (currentPage.nextPage == currentPage)
                return;
            m_history.Add(currentPage);
            showPage(currentPage.nextPage);
        }

        public void movePrev()
        {
            if (currentPage == null || !currentPage.allowMovePrev || currentPage.prevPage == null || currentPage.prevPage == currentPage)
                return;
            // History is trimmed only when Back retraces the step that Next recorded. A prevPage
            // reached any other way leaves the history as it is.
            if (m_history.Count > 0 && m_history[m_history.Count - 1] == currentPage.prevPage)
                m_history.RemoveAt(m_history.Count - 1);
            showPage(currentPage.prevPage);
        }

        /// <summary>Shows the buttons as the current page allows them now.</summary>
        public void updateButtons()
        {
            if (currentPage == null)
                return;
            // The same conditions that movePrev checks, so the enabled state matches what a click
            // would do. If a page changes these properties later, updateButtons must be called
            // again.
            m_ctrlBack.IsEnabled = currentPage.allowMovePrev && currentPage.prevPage != null && currentPage.prevPage != currentPage;
            m_ctrlNext.IsEnabled = currentPage.allowMoveNext && currentPage.nextPage != currentPage;
            // The label reads Finish exactly when moveNext would raise finishEvent instead of
            // moving.
            m_ctrlNext.Content = CWPFCommonLanguages.rm.getString(currentPage.nextPage == null ? @"strFinish" : @"strNext");
            m_ctrlLogo.Source = currentPage.logoImageSource;
            // A plain CWizardBasePage has no title, so the header texts are cleared for it.
            CWizardPage page = currentPage as CWizardPage;
            m_ctrlTitle.Text = page != null ? page.titleText : null;
            m_ctrlDesc.Text = page != null ? page.titleDesc : null;
        }

        private void showPage(CWizardBasePage a_page)
        {
            // Leave is raised while the old page is still current, so its handlers still see the
            // wizard in that state.
            if (currentPage != null)
                currentPage.raiseLeavePage();
            currentPage = a_page;
            m_ctrlPageHost.Content = a_page;
            if (animationType == AnimationType.Fade)
                a_page.BeginAnimation(OpacityProperty, new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromMilliseconds(250))));
            // The enter event comes before updateButtons, so an enter handler can change
            // allowMoveNext, nextPage or the title and the buttons show it at once.
            a_page.raiseEnterPage();
            updateButtons();
        }
    }
}

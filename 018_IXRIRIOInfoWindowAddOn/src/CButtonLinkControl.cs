using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.BaseLayoutEngine;

namespace IXRIRIO.InfoWindowAddOn
{
    /// <summary>
    /// Holds one child element that acts on a link (the entry's link property): as a button
    /// (LinkButton) or as a plain container that reacts to a click (LinkContainer). Whether the
    /// link is editable and visible is asked of checkLinkCallback when the control is shown and
    /// whenever the link resolver applies new data; a click runs doLinkActionCallback.
    /// </summary>
    public class CButtonLinkControl : UserControl
    {
        private Button m_ctrlButton;
        private ILinkResolver m_linkResolver;

        public Action<CButtonLinkControl> checkLinkCallback { get; set; }
        public Action<CButtonLinkControl> doLinkActionCallback { get; set; }
        public string link { get; set; }
        public bool isLinkEditable { get; set; }
        public bool isLinkVisible { get; set; }

        public ILinkResolver linkResolver
        {
            get { return m_linkResolver; }
            set
            {
                if (m_linkResolver != null)
                    m_linkResolver.applyDataEvent -= linkResolver_applyDataEvent;
                m_linkResolver = value;
                if (m_linkResolver != null)
                    m_linkResolver.applyDataEvent += linkResolver_applyDataEvent;
            }
        }

        public CButtonLinkControl(bool a_bIsButton)
        {
            if (a_bIsButton)
            {
                m_ctrlButton = new Button();
                m_ctrlButton.Click += (s, e) => doLinkAction();
                Content = m_ctrlButton;
            }
            else
            {
                Cursor = Cursors.Hand;
                MouseLeftButtonUp += (s, e) => doLinkAction();
            }
            Loaded += (s, e) => checkLink();
        }

        /// <summary>The child goes into the button, or is the container's content.</summary>
        protected override void AddChild(object a_value)
        {
            if (m_ctrlButton != null)
                m_ctrlButton.Content = a_value;
            else
                Content = a_value;
        }

        private void linkResolver_applyDataEvent(object sender, EventArgs e)
        {
            if (Dispatcher.CheckAccess())
                checkLink();
            else
                Dispatcher.BeginInvoke(new Action(checkLink));
        }

        private void checkLink()
        {
            if (string.IsNullOrEmpty(link) || checkLinkCallback == null)
                return;
            checkLinkCallback(this);
            IsEnabled = isLinkEditable;
            Visibility = isLinkVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void doLinkAction()
        {
            if (!string.IsNullOrEmpty(link) && doLinkActionCallback != null && IsEnabled)
                doLinkActionCallback(this);
        }
    }
}

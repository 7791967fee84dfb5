/*
 * A toolbar button and a Device-menu entry, both set up by init from a CTWizardManager's _MAIN
 * table. Both open the wizard through the manager's start when clicked, and both follow the data
 * model's language changes. The shared image helper loads an optional 16 by 16 picture from the
 * wizard's directory; when there is none, the button shows the title text instead.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TWizard
{
    /// <summary>
    /// The wizard's toolbar button: in the toolbar _MAIN ToolBarName names (else the wizards' common toolbar; title ToolBarTitle),
    /// with the image Icon (ToolBarIcon for the toolbar) from the wizard's directory and the tooltip ToolTip.
    /// </summary>
    public class CTWizardAddOnToolbarButton : IAddOnToolBarItem, INotifyPropertyChanged
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each button gets a distinct name
        /// that is still a valid WPF element name.
        /// </summary>
        private Button m_ctrlButton = new Button() { Name = "m_ctrl" + Guid.NewGuid().ToString("N") };
        private CTWizardManager m_manager;

        internal void init(CTWizardManager a_manager)
        {
            m_manager = a_manager;
            order = a_manager.order;
            // The (object) cast lets the ?? operator pick either the Image or the title string as
            // the button's content.
            m_ctrlButton.Content = CTWizardAddOnMenuEntry.image(a_manager, a_manager.mainTable.toolBarIcon) ?? (object)a_manager.mainTable.title.value;
            m_ctrlButton.ToolTip = a_manager.mainTable.toolTip.value;
            m_ctrlButton.Click += (s, e) => m_manager.start();
            a_manager.dataModel.rm.languageChangedEvent += (s, e) =>
            {
                m_ctrlButton.ToolTip = a_manager.mainTable.toolTip.value;
                // The title is read through toolBarTitle, so raising PropertyChanged makes the
                // host fetch it again in the new language.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("toolBarTitle"));
            };
        }

        /// <summary>
        /// A wizard without a ToolBarName of its own lands in the one common toolbar, which all
        /// such wizards share.
        /// </summary>
        public string toolBarName { get { return m_manager.newToolBar ? m_manager.mainTable.toolBarName : "m_ctrlTWizardToolBar"; } }
        public string toolBarTitle { get { return m_manager.mainTable.toolBarTitle.value; } }
        public string nextName { get { return null; } }
        public int nextOffset { get { return 0; } }
        public int order { get; private set; }
        public FrameworkElement toolBarItem { get { return m_ctrlButton; } }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>The wizard's entry in the Device menu (after its separator), titled Title.</summary>
    public class CTWizardAddOnMenuEntry : IAddOnMenuItem
    {
        private MenuItem m_ctrlMenuItem = new MenuItem() { Name = "m_ctrl" + Guid.NewGuid().ToString("N") };

        internal void init(CTWizardManager a_manager)
        {
            // Example: order 3 gives 3 * 2 + 1001 = 1007, and the result is always odd.
            order = a_manager.order * 2 + 1001;
            m_ctrlMenuItem.Header = a_manager.mainTable.title.value;
            m_ctrlMenuItem.Icon = image(a_manager, a_manager.mainTable.icon);
            m_ctrlMenuItem.Click += (s, e) => a_manager.start();
            a_manager.dataModel.rm.languageChangedEvent += (s, e) => m_ctrlMenuItem.Header = a_manager.mainTable.title.value;
        }

        /// <summary>The image file beside the wizard definition, null if none is named or found.</summary>
        internal static System.Windows.Controls.Image image(CTWizardManager a_manager, string a_strFile)
        {
            if (string.IsNullOrEmpty(a_strFile))
                return null;
            string strPath = Path.Combine(a_manager.directory, a_strFile);
            if (!File.Exists(strPath))
                return null;
            // Width and Height fix the picture at 16 by 16, whatever the size of the file itself.
            return new System.Windows.Controls.Image() { Source = new BitmapImage(new Uri(strPath)), Width = 16, Height = 16 };
        }

        public string parentMenuItemName { get { return "m_ctrlDeviceMenuItem"; } }
        public string nextName { get { return null; } }
        public int nextOffset { get { return 0; } }
        public int order { get; private set; }
        public FrameworkElement menuItem { get { return m_ctrlMenuItem; } }
    }
}

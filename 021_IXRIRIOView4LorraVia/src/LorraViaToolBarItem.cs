/*
 * Toolbar button with order 2500 that opens the standalone export window through the base class,
 * as the menu item does. The button's Name doubles as the toolbar name reported to the host, and
 * its tooltip follows the add-on language.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Resources;

namespace IXRIRIO.View4.LorraVia
{
    internal class LorraViaToolBarItem : LorraViaItem, IAddOnToolBarItem, INotifyPropertyChanged
    {
        private Button m_toolBarButton;

        /// <inheritdoc cref="LorraViaItem" />
        public LorraViaToolBarItem(IBaseDatabase a_baseDatabase) : base(a_baseDatabase)
        {
            // Renaming this button also changes toolBarName, which returns this Name.
            this.m_toolBarButton = new Button
            {
                Content = new Image
                {
                    Height = 24,
                    Source = LorraViaResources.ExportDataIcon
                },
                Name = "m_ctrlRenvirexExportToolBarItem2",
                ToolTip = LorraViaResources.LanguageManager.getString("AddOnTitle")
            };

            // No command line arguments are passed, so no automatic export is started from here.
            this.m_toolBarButton.Click += delegate { this.OpenAddOnWindow(); };
        }

        /// <inheritdoc />
        internal override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Only the tooltip is re-translated; the image content has no text.
            this.m_toolBarButton.ToolTip = LorraViaResources.LanguageManager.getString("AddOnTitle");
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public string nextName =>
            null;

        /// <inheritdoc />
        public int nextOffset =>
            0;

        /// <inheritdoc />
        public int order =>
            2500;

        /// <inheritdoc />
        public FrameworkElement toolBarItem =>
            this.m_toolBarButton;

        /// <inheritdoc />
        public string toolBarName =>
            this.m_toolBarButton.Name;

        /// <inheritdoc />
        public string toolBarTitle =>
            "RenvirexExportToolBar";

        /// <summary>
        /// Invokes the <see cref="P:PropertyChanged" /> event to indicate
        /// that a property has changed.
        /// </summary>
        /// <param name="a_propertyName"> Name of the property. </param>
        private void OnPropertyChanged(string a_propertyName)
        {
            // Null-conditional, so nothing happens while no handler is attached.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(a_propertyName));
        }
    }
}

/*
 * Menu entry placed under the host's "m_ctrlDeviceMenuItem" menu with order 5001; clicking it
 * opens the standalone export window through the base class, and a language change updates both
 * the view model and the header.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Resources;

namespace IXRIRIO.View4.LorraVia
{
    internal class LorraViaMenuItem : LorraViaItem, IAddOnMenuItem
    {
        private MenuItem m_menuItem;

        /// <inheritdoc cref="LorraViaItem" />
        public LorraViaMenuItem(IBaseDatabase a_baseDatabase) : base(a_baseDatabase)
        {
            this.m_menuItem = new MenuItem
            {
                Header = LorraViaResources.LanguageManager.getString("AddOnTitle"),
                Icon = new Image
                {
                    Height = 16,
                    Source = LorraViaResources.ExportDataIcon
                },
                Name = "m_ctrlRenvirexExportMenuItem2"
            };

            // Passes no command line arguments, so opening from the menu never starts an automatic
            // export.
            this.m_menuItem.Click += delegate { this.OpenAddOnWindow(); };
        }

        /// <inheritdoc />
        internal override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Runs after the base call, which refreshes the view model's strings first.
            this.m_menuItem.Header = LorraViaResources.LanguageManager.getString("AddOnTitle");
        }

        /// <inheritdoc />
        public string parentMenuItemName =>
            "m_ctrlDeviceMenuItem";

        /// <inheritdoc />
        public string nextName =>
            null;

        /// <inheritdoc />
        public int nextOffset =>
            0;

        /// <inheritdoc />
        public int order =>
            5001;

        /// <inheritdoc />
        public FrameworkElement menuItem =>
            this.m_menuItem;
    }
}

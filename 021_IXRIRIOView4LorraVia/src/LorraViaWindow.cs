/*
 * Dockable host window for the add-on, created by LorraVia.setDatabase with the parsed command
 * line. Its constructor builds the export view at once, so the services, and any automatic export,
 * start when the add-on receives its database. The title follows the add-on language and raises
 * PropertyChanged when it changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.LorraVia.Resources;

namespace IXRIRIO.View4.LorraVia
{
    internal class LorraViaWindow : LorraViaItem, IAddOnWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Parsed into a Guid on every read of the guid property, so it must stay a valid GUID
        /// string. RenvirexExportView carries the same value in its Guid attribute.
        /// </summary>
        private const string LORRAVIA_WINDOW_GUID = "E220FE75-111D-4F37-B123-7C499E7B0CD8";

        /// <summary>
        /// Field initializers run before the base constructor, so this reads the language
        /// LorraVia.setDatabase set just before creating the window.
        /// </summary>
        private string m_windowTitle = LorraViaResources.LanguageManager.getString("AddOnTitle");

        public LorraViaWindow(IBaseDatabase a_baseDatabase, LorraViaCommandLineArguments a_addOnCommandLineArguments) : base(a_baseDatabase)
        {
            // Null arguments are allowed and mean no automatic export and no module-change mode.
            this.frameworkElement = this.CreateExportView(a_addOnCommandLineArguments);
        }

        internal override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            // Assigns through the property so that PropertyChanged is raised for the host.
            windowTitle = LorraViaResources.LanguageManager.getString("AddOnTitle");
        }

        /// <inheritdoc />
        public Guid guid =>
            new Guid(LORRAVIA_WINDOW_GUID);

        /// <inheritdoc />
        public TDockSituations defaultDock =>
            TDockSituations.TDockTop;

        /// <inheritdoc />
        public TDockSituations allowedDocking =>
            TDockSituations.TDockLeft | TDockSituations.TDockRight | TDockSituations.TDockTop |
            TDockSituations.TDockBottom | TDockSituations.TDockFloating;

        /// <inheritdoc />
        public Guid mergeWithWindow =>
            Guid.Empty;

        /// <inheritdoc />
        public int order =>
            0;

        /// <inheritdoc />
        public FrameworkElement frameworkElement { get; private set; }

        #region Title

        /// <inheritdoc />
        public string windowTitle
        {
            get => this.m_windowTitle;
            set
            {
                // Skips the event when the text is unchanged, for example when the new language
                // yields the same title.
                if (this.m_windowTitle != value)
                {
                    this.m_windowTitle = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(windowTitle)));
                }
            }
        }

        #endregion

        #region Size

        /// <inheritdoc />
        public Size requestedSize =>
            new Size(300, 300);

        #endregion

        #region Events

        /// <inheritdoc />
        public event EventHandler visiblityRequestedEvent;

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}

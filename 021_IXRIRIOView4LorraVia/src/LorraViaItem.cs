/*
 * Shared base for the add-on's window, menu item and toolbar item, each of which owns its own set
 * of services. CreateExportView first builds the services, then a view model over the data
 * manager, export and module services, then the view bound to it. OpenAddOnWindow wraps such a
 * view in a standalone window, keeps it in a field while open and, on close, disposes the
 * services, restores the host module state and saves the view model's toggle to user settings.
 * Language changes from the database reach OnLanguageChanged, which subclasses extend.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using Newtonsoft.Json;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using IXRIRIO.View4.LorraVia.ViewModels;
using IXRIRIO.View4.LorraVia.Views;

namespace IXRIRIO.View4.LorraVia
{
    /// <summary>
    /// The <see cref="LorraViaItem"/> class provides a base class for all
    /// elementary views of the RENVIREX Export AddOn.
    /// </summary>
    public abstract class LorraViaItem
    {
        private DataManagerService m_dataManagerService;

        /// <summary>
        /// Its owner changes over time: the main window when an export view loads, the standalone
        /// window when OpenAddOnWindow builds one.
        /// </summary>
        private DialogService m_dialogService;

        private DeveloperWindowView m_developerWindowView;

        private DeviceCommunicationService m_deviceCommunicationService;

        private ExportService m_exportService;

        private RenvirexExportViewModel m_exportWindowViewModel;

        /// <summary>
        /// Null whenever no standalone export window is open; OpenAddOnWindow uses this to decide
        /// between building a new window and showing the existing one.
        /// </summary>
        private RenvirexExportWindowView m_exportWindowView;

        private TrovisViewModuleService m_trovisViewModuleService;

        /// <summary>
        /// Gets the database.
        /// </summary>
        protected IBaseDatabase Database { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LorraViaItem"/> class.
        /// </summary>
        /// <param name="a_baseDatabase"> The base database. </param>
        public LorraViaItem(IBaseDatabase a_baseDatabase)
        {
            this.Database = a_baseDatabase ?? throw new ArgumentNullException("The base database may not be null!");

            // Dispatches virtually, so a subclass override also runs; before CreateExportView the
            // view model is null and the base part does nothing.
            a_baseDatabase.languageChangedEvent += delegate { this.OnLanguageChanged(); };
        }

        /// <summary>
        /// Creates and initializes the <see cref="RenvirexExportView"/>.
        /// </summary>
        /// <returns>The new <see cref="RenvirexExportView"/>.</returns>
        public RenvirexExportView CreateExportView(LorraViaCommandLineArguments a_commandLineArguments = null)
        {
            // Must come first, since the view model below takes three of the services this call
            // creates, and any automatic export starts here.
            this.CreateServices(a_commandLineArguments);

            // The toggle state is restored from user settings here and written back when the
            // standalone window closes.
            this.m_exportWindowViewModel = new RenvirexExportViewModel(this.m_dataManagerService, this.m_exportService,
                                                                     this.m_trovisViewModuleService)
            {
                IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked = Properties.Settings.Default.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked
            };

            RenvirexExportView l_renvirexExportView = new RenvirexExportView
            {
                DataContext = this.m_exportWindowViewModel
            };
            // Translates the view once at creation; later language switches go through the view
            // model's InitializeLanguageDependentStrings.
            LorraViaResources.LanguageManager.translateControl(l_renvirexExportView);

            l_renvirexExportView.Loaded += delegate
            {
                // The dialog service takes a Win32-style owner, so the host main window's handle
                // is wrapped; this runs on every Loaded event of the view.
                this.m_dialogService.Owner = new WindowWrapper(Application.Current.MainWindow);
            };

            return l_renvirexExportView;
        }

        /// <summary>
        /// Creates all required services.
        /// </summary>
        /// <param name="a_commandLineArguments"> The command line arguments. </param>
        private void CreateServices(LorraViaCommandLineArguments a_commandLineArguments = null)
        {
            // The database object must also implement IApplicationInfo; otherwise this cast throws
            // InvalidCastException.
            this.m_deviceCommunicationService = new DeviceCommunicationService((IApplicationInfo)this.Database);
            this.m_trovisViewModuleService = new TrovisViewModuleService(this.Database, a_commandLineArguments?.IsLaunchedByModuleChange ?? false);
            // The file is looked up in a LorraVia subfolder next to this assembly, not in
            // the working directory.
            string l_oracleDataManagerCredentialsFilePath =
                Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                             "LorraVia\\OracleConnectionCredentials.json");
            // Falls back to OracleDataManagerCredentials.Empty when the file is absent; a present
            // file is read and deserialized with Json.NET.
            OracleDataManagerCredentials l_oracleDataManagerCredentials =
                File.Exists(l_oracleDataManagerCredentialsFilePath) &&
                File.ReadAllText(l_oracleDataManagerCredentialsFilePath) is string l_json
                    ? JsonConvert.DeserializeObject<OracleDataManagerCredentials>(l_json)
                    : OracleDataManagerCredentials.Empty;
            this.m_dataManagerService = new DataManagerService
            {
                DataManager = new OracleDataManager(l_oracleDataManagerCredentials)
            };

            this.m_dialogService = new DialogService();
            // Receives all three other services, which is why they are built before it.
            this.m_exportService = new ExportService(this.m_dataManagerService, this.m_trovisViewModuleService,
                                                     this.m_deviceCommunicationService, this.m_dialogService);

            // The automatic export runs only for a serial number that parses as an int: "12345"
            // starts it, while "A12" or "99999999999" (above 2147483647) skip it without a
            // message.
            if (!string.IsNullOrWhiteSpace(a_commandLineArguments?.SerialNumber) &&
                int.TryParse(a_commandLineArguments.SerialNumber, out int l_serialNumberAsInteger))
            {
                // Not awaited, so CreateServices returns at once; the continuation clears the
                // module-change flag whether the export completes, faults or is canceled.
                _ = this.m_exportService.ExportDeviceDataFromSapAsync(l_serialNumberAsInteger)
                        .ContinueWith(delegate { this.m_trovisViewModuleService.IsModuleChangeActive = false; });
            }
        }

        /// <summary>
        /// Is called whenever the language changes.
        /// </summary>
        internal virtual void OnLanguageChanged()
        {
            this.m_exportWindowViewModel?.InitializeLanguageDependentStrings();
        }

        /// <summary>
        /// Opens the addon window.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal void OpenAddOnWindow(LorraViaCommandLineArguments a_commandLineArguments = null)
        {
            // Only one standalone window exists per item; later calls just show it again.
            if (this.m_exportWindowView == null)
            {
                // Each new window gets a fresh set of services, replacing the ones the previous
                // window disposed.
                RenvirexExportView l_renvirexExportView = this.CreateExportView(a_commandLineArguments);

                this.m_exportWindowView = new RenvirexExportWindowView
                {
                    Icon = LorraViaResources.ExportDataIcon,
                    Owner = Application.Current.MainWindow,
                    Title = LorraViaResources.LanguageManager.getString("AddOnTitle"),
                    Content = l_renvirexExportView
                };

                this.m_dialogService.Owner = this.m_exportWindowView;
                LorraViaResources.LanguageManager.translateControl(this.m_exportWindowView);

                this.m_exportWindowView.Loaded += delegate
                {
                };

                // Closing ends the window's lifetime: services are disposed and the field is
                // cleared, so the next OpenAddOnWindow call rebuilds everything.
                this.m_exportWindowView.Closed += delegate
                {
                    this.m_deviceCommunicationService.Dispose();
                    this.m_developerWindowView?.Close();
                    this.m_dataManagerService.Dispose();

                    this.m_exportWindowView = null;

                    // Returns the host to its state before the add-on: automated message box
                    // handling off and the user level restored.
                    this.m_trovisViewModuleService.DeactivateAutomatedMessageBoxProvider();
                    this.m_trovisViewModuleService.RestoreUserLevel();

                    Properties.Settings.Default.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked =
                        this.m_exportWindowViewModel.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked;
                    Properties.Settings.Default.Save();
                };
            }

            this.m_exportWindowView.Show();
        }

        /// <summary>
        /// Opens the developer window.
        /// </summary>
        [Conditional("DEBUG")]
        private void OpenDeveloperWindow()
        {
            // Being Conditional("DEBUG"), calls to this method are compiled only in DEBUG builds.
            if (this.m_developerWindowView == null)
            {
                this.m_developerWindowView = new DeveloperWindowView
                {
                    DataContext = new DeveloperWindowViewModel(this.m_dataManagerService, this.m_exportService,
                                                               this.m_trovisViewModuleService),
                    Icon = LorraViaResources.ExportDataIcon,
                    Owner = Application.Current.MainWindow,
                    Title = "LorraVia - Developer Window"
                };
                this.m_developerWindowView.Closed += delegate
                {
                    this.m_developerWindowView = null;
                };
            }
            else
            {
                // An already open developer window gets a new view model over the current
                // services, which may have been replaced since it opened.
                this.m_developerWindowView.DataContext = new DeveloperWindowViewModel(
                    this.m_dataManagerService, this.m_exportService, this.m_trovisViewModuleService);
            }

            this.m_developerWindowView.Show();
        }
    }
}

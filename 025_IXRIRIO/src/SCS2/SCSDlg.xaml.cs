/*
 * Hosts the window of a TCP server. On load it reads the command-line options and takes a named
 * mutex for the chosen port, so only one instance serves that port. It then starts CTCPServer and
 * shows the server's connections and monitoring functions. The server reports changes through
 * three events, which can arrive off the UI thread and are passed to the Dispatcher before any
 * control is touched. A one-second DispatcherTimer refreshes the logging caption and the version
 * display and, in self-terminate mode, closes the window once no connection or monitoring function
 * is left. addLogLine, the ILogging member handed to the server, queues entries into m_log, which
 * a ListView shows through a filtered default collection view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.ComponentModel;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreSCS;
using IXRIRIO.GenericSCM2;
using IXRIRIO.SbcSCS;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.SCS2
{
    /// <summary>
    /// Interaction logic for SCSDlg.xaml
    /// </summary>
    public partial class SCSDlg : Window, ILogging
    {
        /// <summary>
        /// TCP Server for the SCS2 protocol
        /// </summary>
        private CTCPServer m_server = null;

        /// <summary>
        /// Timer to detect connection activity and terminate the server in self terminate mode.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_Timer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Thrue if there was at least one connection
        /// </summary>
        private bool m_bWasConnected = false;

        /// <summary>
        /// Icon for task bar and window caption
        /// </summary>
        private System.Drawing.Icon m_appIcon     = null;
        /// <summary>
        /// Rotated variants of m_appIcon at 90, 180 and 270 degrees, loaded from App90.ico,
        /// App180.ico and App270.ico and shown in turn by rotateConnection on the tray icon.
        /// </summary>
        private System.Drawing.Icon m_appIcon90   = null;
        private System.Drawing.Icon m_appIcon180  = null;
        private System.Drawing.Icon m_appIcon270  = null;

        /// <summary>
        /// Icon for the system tray
        /// </summary>
        private System.Windows.Forms.NotifyIcon m_ctrlSystemTrayIcon = new System.Windows.Forms.NotifyIcon();

        /// <summary>
        /// if set to true this server instance terminates on idle
        /// </summary>
        private bool m_bSelfTerminate = false;

        /// <summary>
        /// Icon for the title bar (windows or wpf)
        /// </summary>
        private BitmapFrame m_appWPFIcon    = null;
        /// <summary>
        /// WPF counterparts of the rotated icons, used by rotateConnection for the caption icon
        /// when the window is not minimized.
        /// </summary>
        private BitmapFrame m_appWPFIcon90  = null;
        private BitmapFrame m_appWPFIcon180 = null;
        private BitmapFrame m_appWPFIcon270 = null;

        /// <summary>
        /// Translates control texts and supplies localized strings; it is created only in
        /// Window_Loaded, so handlers that can run earlier check it for null.
        /// </summary>
        private CWPFLanguageResourceManager m_rm = null;

        /// <summary>
        /// Named mutex for the chosen port; it stays null until Window_Loaded has applied the
        /// options, and m_ctrlOnlyLocalCheckbox_CheckChanged relies on that to tell loading from a
        /// user change.
        /// </summary>
        Mutex m_mutex = null;

        /// <summary>
        /// Set once the beta look has been applied, so updateVersionInfo returns at once on later
        /// timer ticks.
        /// </summary>
        bool m_bWasBeta = false;

        /// <summary>
        /// Log entries in arrival order, appended only on the UI thread. While logging runs, the
        /// first entry keeps an absolute millisecond timestamp and later entries store their offset
        /// from it.
        /// </summary>
        private List<CLogEntry> m_log = new List<CLogEntry>();

        /// <summary>
        /// Sources already added to the source filter combo box, so each source appears there only
        /// once.
        /// </summary>
        private HashSet<string> m_SourcesHashSet = new HashSet<string>();

        /// <summary>
        /// default constructor
        /// </summary>
        public SCSDlg()
        {
            // Builds the XAML controls only; everything that needs the server, the resources or
            // the icons waits for Window_Loaded.
            InitializeComponent();
        }

        /// <summary>
        /// LogEntry filter predicate
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private bool logFilter(object o)
        {
            // Called by the default collection view of m_log for each entry; returning true keeps
            // the entry visible.
            CLogEntry ce = (CLogEntry)o;

            // Priority filter index 1 hides every entry with a priority above 0; index 0 shows all
            // priorities.
            if (m_ctrlPriorityFilterComboxBox.SelectedIndex == 1)
            {
                if (ce.priority > 0) return false;
            }

            // Source filter index 0 shows every source; any other selection must equal the entry's
            // source string exactly.
            if (m_ctrlSourceFilterComboxBox.SelectedIndex == 0) return true;

            return m_ctrlSourceFilterComboxBox.SelectedItem.ToString() == ce.source;
        }

        /// <summary>
        /// event handler for window load event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // load resource manager
            m_rm = new CWPFLanguageResourceManager("SCS2Languages.xml");
            m_rm.translateControl(this);

            // Both filters start at their show-all entries, so logFilter lets every entry through
            // until the user changes them.
            m_ctrlPriorityFilterComboxBox.SelectedIndex = 0;
            m_ctrlSourceFilterComboxBox.SelectedIndex = 0;

            // load icons
            loadIcons();

            // The ListView is bound to m_log itself, and the filter is attached to its default
            // view, which is the view the ListView shows and the view the SelectionChanged
            // handlers refresh.
            Binding binding = new Binding();
            binding.Source = m_log;
            m_ctrlLoggingListView.SetBinding(ListView.ItemsSourceProperty, binding);

            CollectionViewSource.GetDefaultView(m_log).Filter = logFilter;

            // update vbersion info
            updateVersionInfo();

            // create addresses / network interface info
            //
            string a_strValue = "none";
            a_strValue = System.Environment.Version.ToString();
            m_ctrlCLRVersion.Text = a_strValue;

            string a_strTCPInfo = "";
            // Lists each interface that is up with its name, description and every unicast
            // address; blocks of later text are separated by a blank line.
            foreach (NetworkInterface a_interface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (a_strTCPInfo != "") a_strTCPInfo += System.Environment.NewLine + System.Environment.NewLine;

                if (a_interface.OperationalStatus == OperationalStatus.Up)
                {
                    a_strTCPInfo += a_interface.Name + ": " + a_interface.Description;

                    foreach (UnicastIPAddressInformation a_info in a_interface.GetIPProperties().UnicastAddresses)
                    {
                        a_strTCPInfo += System.Environment.NewLine + "   " + a_info.Address.AddressFamily.ToString() + ": " + a_info.Address.ToString();
                    }
                }
            }
            m_ctrlTCPInfo.Text = a_strTCPInfo;

            // setup window icons
            this.Icon = m_appWPFIcon;

            // setup system tray icon
            m_ctrlSystemTrayIcon.Icon = m_appIcon;
            // Clicking the tray icon restores the window that Window_StateChanged hid on minimize.
            m_ctrlSystemTrayIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(m_ctrlSystemTrayIcon_MouseClick);

            // setup default TCP port
            m_ctrlPortSlider.Value = 56000;

            // create TCP protocol server
            m_server = new CTCPServer(this);
            // These events can be raised off the UI thread, so each handler checks Dispatcher
            // access before touching controls.
            m_server.tcpConnectionEstablishedEvent += new EventHandler(m_server_tcpConnectionEstablishedEvent);
            m_server.tcpConnectionGoneEvent += new EventHandler(m_server_tcpConnectionGoneEvent);
            m_server.monitorFunctionsChangedEvent += new EventHandler(m_server_monitorFunctionsChangedEvent);

            // Turned on before loadSavedMonitoringFunctions is called further down, once the mutex
            // is owned.
            m_server.saveMonitoringFunctions = true;

            // setup monitoring timer
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
            // Ticks every 1000 ms to drive m_Timer_Tick.
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            m_Timer.IsEnabled = true;

            // parse command line arguments, the first one is the program itself
            bool bFirstArg = true;
            // Options are compared trimmed and lower-cased, so /OnlyLocal and /onlylocal match;
            // values after a colon keep their case, because Substring works on the argument that
            // is only trimmed.
            foreach (string arg in System.Environment.GetCommandLineArgs())
            {
                // GetCommandLineArgs begins with the program itself, so the first element is
                // skipped.
                if (bFirstArg) 
                {
                    bFirstArg = false;
                }
                else if (arg.ToLowerInvariant().Trim() == "/onlylocal")
                {
                    // Setting IsChecked raises CheckChanged, which leaves the start to the end of
                    // loading. The checkbox is then hidden so the value is fixed.
                    m_ctrlOnlyLocalCheckbox.IsChecked = true;
                    m_ctrlOnlyLocalCheckbox.Visibility = Visibility.Hidden;
                }
                else if (arg.ToLowerInvariant().Trim() == "/logging")
                {
                    // Checking the toggle raises its Checked handler, which clears m_log and, as
                    // m_rm exists by now, shows the stop caption with (0).
                    m_ctrlLoggingToggleButton.IsChecked = true;
                }
                else if (arg.ToLowerInvariant().Trim() == "/selfterminate")
                {
                    // Setting Minimized raises StateChanged, and Window_StateChanged then hides
                    // the window behind the tray icon.
                    m_bSelfTerminate = true;
                    this.WindowState = WindowState.Minimized;
                }
                else if (arg.ToLowerInvariant().Trim().StartsWith("/port:"))
                {
                    int a_nipPortNumber;

                    // The value starts after the six characters of "/port:", so "/port:56010"
                    // gives 56010 and replaces the default of 56000; a non-numeric value makes
                    // int.Parse throw.
                    a_nipPortNumber = int.Parse(arg.Trim().Substring(6));

                    m_ctrlPortSlider.Value = a_nipPortNumber;

                    // Hiding the slider, the Apply button and the label fixes the port for this
                    // run.
                    m_ctrlPortSlider.Visibility = Visibility.Hidden;
                    m_ctrlApplyButton.Visibility = Visibility.Hidden;
                    m_ctrlPortLabel.Visibility = Visibility.Hidden;

                }
                else if (arg.ToLowerInvariant().Trim().StartsWith("/readwritepassword:"))
                {
                    m_ctrlPasswordGroupBox.Visibility = Visibility.Visible;
                    // The read/write option switches the mode only when no-password mode is still
                    // selected, so a /readonlypassword given earlier keeps read-only mode.
                    if (m_ctrlNoPasswordRadioButton.IsChecked==true)
                    {
                        m_ctrlRWPasswordRadioButton.IsChecked = true;
                    }
                    // The password is what follows the 19-character prefix; updatePasswordControls
                    // passes it to the server after all options are read.
                    m_ctrlRWPassword.Password = arg.Trim().Substring(19);
                }
                else if (arg.ToLowerInvariant().Trim().StartsWith("/readonlypassword:"))
                {
                    m_ctrlPasswordGroupBox.Visibility = Visibility.Visible;
                    // Read-only mode is selected whatever was chosen before; its password follows
                    // the 18-character prefix.
                    m_ctrlReadOnlyPasswordRadioButton.IsChecked = true;
                    m_ctrlReadOnlyPassword.Password = arg.Trim().Substring(18);
                }
                else
                {
                    // Any other argument shows the option summary and closes the window before the
                    // mutex is taken and before the server is started.
                    MessageBox.Show("Command line options are:\r\n" + 
                        "/onlylocal    -> bind the m_server to 127.0.0.1.  With this option this setting is fixed and not changeable at runtime.\r\n" +
                        "/logging     -> enables logging at startup\r\n" +
                        "/port:XXXXX  -> bind the m_server to the port number XXXXX.(default is 56000). With this option the port is fixed and not changeable at runtime.\r\n" +
                        "/selfTerminate -> terminates the server when there no connection and not monitoring function. This starts the server minimized.\r\n" +
                        "/readWritePassword:XXXXX  -> sets a password for read/write access.\r\n" +
                        "/readOnlyPassword:XXXXX  -> sets a password for readonly access. (only valid if a readWritePassword is also set)", "IXRIRIO.SCS2");
                    Close();
                    return;
                }
            }//foreach

            // Pushes the password mode and passwords set by the options into m_server once, after
            // every argument has been applied.
            updatePasswordControls();

            // The mutex name includes the port, so instances on different ports can run side by
            // side. It is taken before the server binds the port, and its being set tells the
            // option handlers that loading is over.
            m_mutex = new Mutex(false, "SCS2_BA35E009-84E1-4992-B3F6-DE52838DD93D_Port:" + m_ctrlPortSlider.Value.ToString());
            // Waits up to 5000 ms for the mutex; while another instance on the same port holds it,
            // this one closes instead of binding that port.
            if (!m_mutex.WaitOne(5000))
            {
                this.Close(); // do not allow starting second instance
                return;
            }

            // Saved monitoring functions are loaded only once this instance owns the port's mutex;
            // then the listener starts and the lists are filled.
            m_server.loadSavedMonitoringFunctions();

            startTCPServer();
            updateMonitoringFunctions();
        }

        /// <summary>
        /// update version info in info textbox
        /// </summary>
        private void updateVersionInfo()
        {
            // if beta version is visible already return
            //
            if (m_bWasBeta) return;

            // Beta builds get an orange background (RGB 255, 200, 0) and a BETA prefix on the
            // version; setting m_bWasBeta stops later checks.
            if (isBetaVersion)
            {
                this.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 200, 0));

                m_ctrlSCSVersion.Text = "BETA " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
                m_ctrlBetaTextBlock.Text = "BETA Version";
                m_bWasBeta = true;
            }
            else
            {
                m_ctrlSCSVersion.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// stop and start TCP server
        /// </summary>
        private void startTCPServer()
        {
            // Stop any TCP connection and the listener
            m_server.stopServer();

            // Restart the listener on the new port
            m_server.startServer((int)m_ctrlPortSlider.Value, m_ctrlOnlyLocalCheckbox.IsChecked == true);
        }

        /// <summary>
        /// On the UI thread the list is refreshed directly; otherwise the refresh is queued on the
        /// Dispatcher, because WPF controls may only be used from their own thread.
        /// </summary>
        private void m_server_monitorFunctionsChangedEvent(object sender, EventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                this.updateMonitoringFunctions();
            }
            else
            {
                Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.updateMonitoringFunctions));
            }
        }

        /// <summary>
        /// A dropped connection changes both lists; the two queued calls run in the order they were
        /// queued.
        /// </summary>
        private void m_server_tcpConnectionGoneEvent(object sender, EventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                this.updateTCPConnections();
                this.updateMonitoringFunctions();
            }
            else
            {
                Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.updateTCPConnections));
                Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.updateMonitoringFunctions));
            }
        }

        /// <summary>
        /// load window icon
        /// </summary>
        private void loadIcons()
        {
            // Each icon resource is read twice from one stream, first as a WPF BitmapFrame for the
            // caption and then as a System.Drawing.Icon for the tray; rewinding to position 0 lets
            // the second reader start at the beginning.
            Stream a_iconstream = Application.GetResourceStream(new Uri("pack://application:,,,/App.ico")).Stream;
            m_appWPFIcon = BitmapFrame.Create(a_iconstream);
            a_iconstream.Seek(0, SeekOrigin.Begin);
            m_appIcon = new Icon(a_iconstream);

            Stream a_iconstream2 = Application.GetResourceStream(new Uri("pack://application:,,,/App90.ico")).Stream;
            m_appWPFIcon90 = BitmapFrame.Create(a_iconstream2);
            a_iconstream2.Seek(0, SeekOrigin.Begin);
            m_appIcon90 = new Icon(a_iconstream2);

            Stream a_iconstream3 = Application.GetResourceStream(new Uri("pack://application:,,,/App180.ico")).Stream;
            m_appWPFIcon180 = BitmapFrame.Create(a_iconstream3);
            a_iconstream3.Seek(0, SeekOrigin.Begin);
            m_appIcon180 = new Icon(a_iconstream3);

            Stream a_iconstream4 = Application.GetResourceStream(new Uri("pack://application:,,,/App270.ico")).Stream;
            m_appWPFIcon270 = BitmapFrame.Create(a_iconstream4);
            a_iconstream4.Seek(0, SeekOrigin.Begin);
            m_appIcon270 = new Icon(a_iconstream4);
        }

        /// <summary>
        /// unminimize from system tray
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlSystemTrayIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Show undoes the Hide from Window_StateChanged, and setting Normal makes that handler
            // hide the tray icon again.
            Show();
            WindowState = WindowState.Normal;
            Activate();
        }


        /// <summary>
        /// handle connection established event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_server_tcpConnectionEstablishedEvent(object sender, EventArgs e)
        {
            // rotateConnection is queued first, so the icon animation finishes before both lists
            // are refreshed.
            if (Dispatcher.CheckAccess())
            {
                this.rotateConnection();
                this.updateTCPConnections();
                this.updateMonitoringFunctions();
            }
            else
            {
                Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.rotateConnection));
                Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.updateTCPConnections));
                Dispatcher.BeginInvoke(new System.Windows.Forms.MethodInvoker(this.updateMonitoringFunctions));
            }
        }

		/// <summary>
		/// update monitoring function display 
		/// </summary>
		private void updateMonitoringFunctions()
		{
			// Returns early while m_server has not yet been created in Window_Loaded.
			if (m_server == null) return;

			string a_strMF = "";
			// Builds one line per function name; an empty list is shown as ---.
			foreach (CMonitorFunction a_monitorfunction in m_server.getMonitorFunctions())
			{
			    if (a_strMF != "") a_strMF += System.Environment.NewLine;
			    a_strMF += a_monitorfunction.onlineMonitorFunctionDesc.functionName;
			    // the last notification the core sent for it (CCoreSCS.notify raises the changed event)
			    if (a_monitorfunction.notification != null) a_strMF += ": " + a_monitorfunction.notification;
			}
			if (a_strMF == "") a_strMF = "---";

			m_ctrlMonitoring.Text = a_strMF;
		}

        /// <summary>
        /// update connection list
        /// </summary>
        private void updateTCPConnections()
        {
            if (m_server == null) return;

            string a_strTCP = "";
            // One line per connection in the form user@computer, for example user op on host PC1
            // gives op@PC1; with no connection the text is ---.
            foreach (TTCPConnectionInfo a_tcpinfo in m_server.getTCPConnections())
            {
                if (a_strTCP != "") a_strTCP += System.Environment.NewLine;
                a_strTCP += a_tcpinfo.clientUserName + "@" + a_tcpinfo.clientComputerName;
            }
            if (a_strTCP == "") a_strTCP = "---";

            m_ctrlTCPConnections.Text = a_strTCP;
        }

        /// <summary>
        /// rotate AppIcon a little
        /// </summary>
        private void rotateConnection()
        {
            // Steps through three rotated icons at 100 ms each, about 300 ms in total, and ends on
            // the unrotated icon. It uses the tray icon when minimized and the caption icon
            // otherwise. The sleeps run on the calling thread, which is the UI thread when this is
            // called through the Dispatcher.
            if (WindowState == WindowState.Minimized)
            {
                m_ctrlSystemTrayIcon.Icon = m_appIcon90;
                Thread.Sleep(100);
                m_ctrlSystemTrayIcon.Icon = m_appIcon180;
                Thread.Sleep(100);
                m_ctrlSystemTrayIcon.Icon = m_appIcon270;
                Thread.Sleep(100);
                m_ctrlSystemTrayIcon.Icon = m_appIcon;

            }
            else
            {
                this.Icon = m_appWPFIcon90;
                Thread.Sleep(100);
                this.Icon = m_appWPFIcon180;
                Thread.Sleep(100);
                this.Icon = m_appWPFIcon270;
                Thread.Sleep(100);
                this.Icon = m_appWPFIcon;
            }
        }

        /// <summary>
        /// Monitor for self terminate
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Timer_Tick(object sender, EventArgs e)
        {
            // Self-termination needs at least one connection first: until a client has connected,
            // an idle server keeps running.
            if (m_bSelfTerminate)
            {
                if (m_server.getTCPConnections().Count > 0)
                {
                    m_bWasConnected = true;
                }
                if (m_bWasConnected)
                {
                    // After that, the window closes at the first tick with no connection and no
                    // monitoring function; as both counts are zero, Window_Closing closes it
                    // without asking.
                    if ((m_server.getTCPConnections().Count == 0) && (m_server.getMonitorFunctions().Count == 0))
                    {
                        Close();
                        return;
                    }
                }
            }
            
            // While logging runs, the caption shows the stop text plus the entry count, so 12
            // entries give " (12)".
            if (m_ctrlLoggingToggleButton.IsChecked==true)
            {
                m_ctrlLoggingToggleButton.Content = m_rm.getString("m_ctrlLoggingToggleButton_Stop.Content") + " (" + m_log.Count + ")";
            }

            // The version is checked again every second, so a beta state that appears later still
            // changes the display.
            this.updateVersionInfo();
        }

        private bool isBetaVersion
        {
            get
            {
                return BetaVersionAttribute.isNightlyBuildAppDomain();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs after every close, including a self-termination, and stops the listener before
            // the server is closed.
            m_server.stopServer();
            m_server.close();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Minimizing swaps the window for the tray icon; any other state hides the tray icon
            // again.
            if(WindowState==WindowState.Minimized)
            {
                m_ctrlSystemTrayIcon.Visible = true;
                this.Hide();
            }
            else
            {
                m_ctrlSystemTrayIcon.Visible = false;
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switching tabs refreshes both lists from the server.
            this.updateTCPConnections();
            this.updateMonitoringFunctions();
        }

        /// <summary>
        /// ILogging member that can be called from any thread. The entry is built here with an
        /// absolute timestamp from CPerformanceCounter and passed to the UI thread, which decides
        /// whether to keep it.
        /// </summary>
        public void addLogLine(string a_strSource, string a_strMessage, int a_nPriority)
        {
            CLogEntry a_newEntry = new CLogEntry();
            a_newEntry.message = a_strMessage;
            a_newEntry.priority = a_nPriority;
            a_newEntry.source = a_strSource;
            a_newEntry.timestamp = CPerformanceCounter.getAbsoluteMS();

            this.Dispatcher.BeginInvoke((addLogEntryDelegate)((CLogEntry a_entry) => 
            { 
                // The toggle is read when the queued delegate runs, not when addLogLine was
                // called, so entries still queued when logging stops are dropped.
                if (m_ctrlLoggingToggleButton.IsChecked==true)
                {
                    // A source seen for the first time is added to the filter combo box once; the
                    // hash set saves a scan of the combo box items.
                    if(!m_SourcesHashSet.Contains(a_entry.source))
                    {
                        m_SourcesHashSet.Add(a_entry.source);
                        m_ctrlSourceFilterComboxBox.Items.Add(a_entry.source);
                    }

                    // Each later entry stores its offset from the first entry's absolute time: a
                    // first entry at 5000 ms and the next at 5250 ms give 250; the first keeps
                    // 5000 until logging stops.
                    if (m_log.Count > 0)
                    {
                        a_entry.timestamp -= m_log[0].timestamp;
                    }

                    m_log.Add(a_entry); 
                }
            }), a_newEntry);
        }

        private void m_ctrlPriorityFilterComboxBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Applies logFilter again to every entry after the filter selection changes.
            CollectionViewSource.GetDefaultView(m_log).Refresh();
        }

        private void m_ctrlSourceFilterComboxBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(m_log).Refresh();
        }

        private void m_ctrlLoggingToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if(m_log.Count>0)
            {
                // Stopping logging sets the first entry's timestamp to 0, so every shown or saved
                // timestamp is then relative to the first entry.
                m_log[0].timestamp = 0;
            }

            CollectionViewSource.GetDefaultView(m_log).Refresh();

            // This handler can run before Window_Loaded has created m_rm, so the caption is set
            // only once m_rm exists.
            if(m_rm!=null)
            {
                m_ctrlLoggingToggleButton.Content = m_rm.getString("m_ctrlLoggingToggleButton.Content");
            }
        }

        private void m_ctrlLoggingToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // Starting logging discards earlier entries, so the next entry becomes the new time
            // base.
            m_log.Clear();

            CollectionViewSource.GetDefaultView(m_log).Refresh();

            if (m_rm != null)
            {
                m_ctrlLoggingToggleButton.Content = m_rm.getString("m_ctrlLoggingToggleButton_Stop.Content") + " (0)";
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With open connections, or else active monitoring functions, the user is asked;
            // Button2 is the default, and any answer but the first button (Close) cancels closing.
            if (m_server.getTCPConnections().Count > 0)
            {
                e.Cancel = !(CMessageBox.Show(m_rm.getString("strCloseServer"), m_rm.getString("strCloseServerWithTCP"), "IXRIRIO Communication Server v2",
                    new string[] {m_rm.getString("strClose"), m_rm.getString("strDontClose")},
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, null) == MessageBoxResultEx.First);
            }
            else if (m_server.getMonitorFunctions().Count > 0)
            {
                e.Cancel = !(CMessageBox.Show(m_rm.getString("strCloseServer"), m_rm.getString("strCloseServerWithMonitoring"), "IXRIRIO Communication Server v2",
                    new string[] { m_rm.getString("strClose"), m_rm.getString("strDontClose") },
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, null) == MessageBoxResultEx.First);
 
            }
            else
            {
                // With no connection and no monitoring function the window closes without asking,
                // and the tray icon is hidden first.
                m_ctrlSystemTrayIcon.Visible = false;
            }
        }

        private void m_ctrlPasswordRadioButton_CheckedChanged(object sender, RoutedEventArgs e)
        {
            updatePasswordControls();
        }

        private void updatePasswordControls()
        {
            // Returns early while m_ctrlReadOnlyPassword has not been created yet.
            if (m_ctrlReadOnlyPassword == null) return;

            // The three checks are independent. For each checked mode the matching password boxes
            // are enabled, and the passwords that mode does not use are set to an empty string on
            // m_server.
            if(m_ctrlNoPasswordRadioButton.IsChecked==true)
            {
                m_ctrlRWPassword.IsEnabled = false;
                m_ctrlReadOnlyPassword.IsEnabled = false;

                m_server.rwPassword = "";
                m_server.readOnlyPassword = "";
            }

            if (m_ctrlRWPasswordRadioButton.IsChecked==true)
            {
                m_ctrlRWPassword.IsEnabled = true;
                m_ctrlReadOnlyPassword.IsEnabled = false;

                m_server.rwPassword = m_ctrlRWPassword.Password;
                m_server.readOnlyPassword = "";
            }

            // Read-only mode enables both boxes and sends both passwords to the server.
            if (m_ctrlReadOnlyPasswordRadioButton.IsChecked==true)
            {
                m_ctrlRWPassword.IsEnabled = true;
                m_ctrlReadOnlyPassword.IsEnabled = true;

                m_server.rwPassword = m_ctrlRWPassword.Password;
                m_server.readOnlyPassword = m_ctrlReadOnlyPassword.Password;
            }
        }

        /// <summary>
        /// After loading, toggling the box restarts the listener through startTCPServer, so the new
        /// local-only setting takes effect.
        /// </summary>
        private void m_ctrlOnlyLocalCheckbox_CheckChanged(object sender, RoutedEventArgs e)
        {
            // While the window loads (no mutex yet), Window_Loaded starts the server itself.
            if (m_mutex != null) startTCPServer();
        }

        /// <summary>
        /// Restarting binds the listener to the current slider value; the mutex keeps the port name
        /// it was given at load.
        /// </summary>
        private void m_ctrlApplyButton_Click(object sender, RoutedEventArgs e)
        {
            startTCPServer();
        }

        /// <summary>
        /// Each edit is copied to the server at once, whatever password mode is selected.
        /// </summary>
        private void m_ctrlRWPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            m_server.rwPassword = m_ctrlRWPassword.Password;
        }

        private void m_ctrlReadOnlyPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            m_server.readOnlyPassword = m_ctrlReadOnlyPassword.Password;
        }

        /// <summary>
        /// Signature used to pass the new entry through Dispatcher.BeginInvoke in addLogLine.
        /// </summary>
        private delegate void addLogEntryDelegate(CLogEntry a_entry);

        private void m_ctrlSaveLogMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Writes one line per entry in m_log, ignoring the filters, as timestamp, source and
            // message separated by tabs; any exception is shown in a message box.
            SaveFileDialog fileDlg = new SaveFileDialog();
            fileDlg.Filter = "*.log|*.log";
            if(fileDlg.ShowDialog()==true)
            {
                try
                {
                    StreamWriter writer = new StreamWriter(fileDlg.FileName);
                    foreach(CLogEntry entry in m_log)
                    {
                        writer.WriteLine(entry.timestamp + "\t" + entry.source + "\t" + entry.message);
                    }
                    writer.Close();
                }
                catch(Exception exc)
                {
                    CMessageBox.Show(exc);
                }
            }
        }
    }
}

/*
 * Connects the host application's parameter tree to emulator devices reached over IP. Each added
 * "address:port" connection becomes a virtual directory whose value parameters mirror the device's
 * named IOs, and a dictionary maps each such parameter to its CDeviceCommunication. Read,
 * online-read and write requests from the application are narrowed to the mapped parameters, which
 * are taken out of the request and served by readParameters or writeParameters. Online reads
 * repeat each second on a timer. The connection tree is saved as XML to a per-user default file
 * when the main window closes, to files the user picks, and base64-encoded inside the
 * application's own saved file. setDatabase must run before startAddOn and before any button
 * handler, because they use the remote-control object it fetches.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.EmulatorIOCommunication;
using System.Collections.ObjectModel;
using System.ComponentModel;
using IXRIRIO.PureBaseTools;
using Microsoft.Win32;
using System.IO;
using System.Windows.Threading;
using IXRIRIO.TurboDataSet;
using System.Windows.Input;
using IXRIRIO.TroFileManager;
using System.Globalization;

namespace IXRIRIO.View4.EmulatorIOCommunicationAddOn
{
  /// <summary>
  /// Interaction logic for CEmulatorIOCommunicationAddOnWindow.xaml
  /// </summary>
  public partial class CEmulatorIOCommunicationAddOnWindow : UserControl, IAddOnWindow, INotifyPropertyChanged
  {
    /// <summary>
    /// Fixed identity of this add-on window, returned by guid.
    /// </summary>
    private static readonly Guid GUID = new Guid("D3851227-9EED-402C-A9FD-F9EB9740865C");
    public Guid guid {
      get {
        return GUID;
      }
    }

    public TDockSituations defaultDock {
      get {
        return TDockSituations.docked_document;
      }
    }

    public TDockSituations allowedDocking {
      get {
        return TDockSituations.allowAny;
      }
    }

    public Guid mergeWithWindow {
      get {
        return Guid.Empty;
      }
    }

    public int order {
      get {
        return 3000;
      }
    }

    public FrameworkElement frameworkElement {
      get {
        return this;
      }
    }

    public string windowTitle {
      get {
        return "EmulatorIOCommunication";
      }
    }

    public Size requestedSize {
      get {
        return new Size(300, 300);
      }
    }

    public event EventHandler visiblityRequestedEvent;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Virtual directories created or loaded by this window, one per device connection. The list
    /// box binds to it through the DataContext set in the constructor.
    /// </summary>
    public ObservableCollection<ITV4DirectoryTreeNode> createdDirectoryTreeNodes { get; private set; }

    private IBaseDatabase m_database;
    private IApplicationRemoteControl m_applicationRemoteControl;

    /// <summary>
    /// Parameters captured by the last online-read request. The timer re-reads exactly this set on
    /// each tick until online mode ends.
    /// </summary>
    private IBaseParameter[] m_onlineParameters;

    /// <summary>
    /// Maps every virtual parameter created here to the device connection that serves it. Several
    /// parameters share one connection, and membership in this dictionary decides which requested
    /// parameters this window handles.
    /// </summary>
    private Dictionary<IBaseParameter, CDeviceCommunication> m_parametersCommDict = new Dictionary<IBaseParameter, CDeviceCommunication>();

    private DispatcherTimer m_onlineTimer = new DispatcherTimer();

    /// <summary>
    /// Start ID passed to every created parameter. It stays 0 unless startAddOn finds a
    /// ParameterStartID value in the registry.
    /// </summary>
    private int m_nParameterStartID = 0;
    private string m_strRegistryPath;

    public CEmulatorIOCommunicationAddOnWindow() {
      InitializeComponent();
      // The images are stored on the shared directory-type singleton, so every directory of this
      // type uses this window's resources.
      CEmulatorIOCommunicationDirectoryType.singelton.closedFolderImage = this.FindResource("closedIOFolderImage") as ImageSource;
      CEmulatorIOCommunicationDirectoryType.singelton.openFolderImage = this.FindResource("openIOFolderImage") as ImageSource;

      createdDirectoryTreeNodes = new ObservableCollection<ITV4DirectoryTreeNode>();
      // Binding to itself lets the XAML reach createdDirectoryTreeNodes directly.
      this.DataContext = this;
    }

    internal void setDatabase(IBaseDatabase a_database) {
      m_database = a_database;

      // The remote-control object is fetched from the database's additional values and cast
      // directly. Every later handler depends on it being set here.
      m_applicationRemoteControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
      m_applicationRemoteControl.readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(m_applicationRemoteControl_readParametersEvent);
      m_applicationRemoteControl.readOnlineParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(m_applicationRemoteControl_readOnlineParametersEvent);

      m_applicationRemoteControl.isOnlineModeChangedEvent += new EventHandler(m_applicationRemoteControl_isOnlineModeChangedEvent);

      m_applicationRemoteControl.writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(m_applicationRemoteControl_writeParametersEvent);

      m_onlineTimer.Tick += new EventHandler(m_onlineTimer_Tick);
      // The one-second interval sets the polling rate for online reads. The timer starts only when
      // an online-read request arrives.
      m_onlineTimer.Interval = TimeSpan.FromSeconds(1);
      m_onlineTimer.IsEnabled = false;

      // Lets other code trigger loading by command name. loadFromFile marshals itself onto the UI
      // thread because such a call may come from another thread.
      m_applicationRemoteControl.registerCommand("EmulatorIOCommunication.loadFromFile", new Action<string>(loadFromFile));

      m_applicationRemoteControl.startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(m_applicationRemoteControl_startLoadingFileEvent);

      m_applicationRemoteControl.saveFileEvent += new EventHandler<CFileOperationEventArgs>(m_applicationRemoteControl_saveFileEvent);
    }

    private void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e) {
      // Polling stops only when online mode turns off. Turning it on does not start the timer,
      // which waits for a readOnlineParametersEvent.
      if (!m_applicationRemoteControl.isOnlineMode)
        m_onlineTimer.Stop();

      enableDisableButtons();
    }

    private void m_onlineTimer_Tick(object sender, EventArgs e) {
      readParameters(m_onlineParameters);
    }

    private void m_applicationRemoteControl_writeParametersEvent(object sender, CParameterCommunicationEventArgs a_args) {
      // Only parameters owned by this window are taken. They are removed from the event's list, so
      // the list keeps only the parameters this window does not map.
      IBaseParameter[] myParameters = a_args.communicationParameters.Where(parameter => m_parametersCommDict.ContainsKey(parameter)).ToArray();
      foreach (IBaseParameter parameter in myParameters)
        a_args.communicationParameters.Remove(parameter);

      writeParameters(myParameters);
    }

    private void m_applicationRemoteControl_readParametersEvent(object sender, CParameterCommunicationEventArgs a_args) {
      IBaseParameter[] myParameters = a_args.communicationParameters.Where(parameter => m_parametersCommDict.ContainsKey(parameter)).ToArray();
      foreach (IBaseParameter parameter in myParameters)
        a_args.communicationParameters.Remove(parameter);

      readParameters(myParameters);
    }

    private void m_applicationRemoteControl_readOnlineParametersEvent(object sender, CParameterCommunicationEventArgs a_args) {
      // The filtered set replaces any earlier online set, so the timer always polls the most
      // recent request.
      m_onlineParameters = a_args.communicationParameters.Where(parameter => m_parametersCommDict.ContainsKey(parameter)).ToArray();
      foreach (IBaseParameter parameter in m_onlineParameters)
        a_args.communicationParameters.Remove(parameter);

      m_onlineTimer.Start();
    }

    /// <summary>
    /// Clears old errors, runs one exchange per distinct device, then copies each output IO's value
    /// into its parameter. A parameter whose device exchange threw keeps the exception message and
    /// gets no new value.
    /// </summary>
    private void readParameters(IEnumerable<IBaseParameter> a_myParameters) {
      foreach (ITV4Parameter parameter in a_myParameters)
        parameter.errorMessage = null;

      DateTime communicationReadTime = DateTime.Now;

      // GroupBy on the mapped device yields each connection once, so a device serving ten
      // parameters is contacted only once per read.
      foreach (CDeviceCommunication devComm in a_myParameters.GroupBy(parameter => m_parametersCommDict[parameter]).Select(gprs => gprs.Key)) {
        try {
          devComm.sendReceive(0, false, null);
        }
        catch (Exception ex) {
          // Every parameter of the failed device gets the error and the read time, even though its
          // value is not updated.
          foreach (ITV4Parameter parameter in a_myParameters.Where(p => m_parametersCommDict[p] == devComm)) {
            parameter.errorMessage = ex.Message;
            parameter.lastDeviceTime = communicationReadTime;
          }
        }
      }

      foreach (ITV4Parameter parameter in a_myParameters) {
        CDeviceCommunication devComm = m_parametersCommDict[parameter];

        // Values are read from non-input IOs matched by both unit and name. Parameters with no
        // matching output are left unchanged.
        IIOInfo ioInfo = devComm.IOs.FirstOrDefault(io => !io.isInput && io.unit == parameter.unit && io.name == parameter.name);
        if (ioInfo != null) {
          if (parameter.errorMessage == null) {
            // The "r" round-trip format with invariant culture keeps the full double precision and
            // a dot separator whatever the user's locale.
            string myValue = ioInfo.Value.ToString("r", CultureInfo.InvariantCulture);

            parameter.setValueAndParameterSource(myValue, TParameterDataSource.paramDataSource_fromDevice);
            parameter.lastDeviceTime = communicationReadTime;
          }
        }        
      }
    }

    /// <summary>
    /// Runs in two passes. First each parameter's value is copied into the matching input IO and
    /// collected per device. Then each device sends its collected IOs in one exchange.
    /// </summary>
    private void writeParameters(IEnumerable<IBaseParameter> a_myParameters) {
      DateTime communicationWriteTime = DateTime.Now;

      Dictionary<CDeviceCommunication, List<IIOInfo>> ioInfosDict = new Dictionary<CDeviceCommunication, List<IIOInfo>>();
      foreach (ITV4Parameter parameter in a_myParameters) {
        CDeviceCommunication devComm = m_parametersCommDict[parameter];
        // A device that is not connected gets an initial exchange first. If that throws, the
        // parameter records the error and is skipped, so it is never added to the send list.
        if (!devComm.isConnected) {
          try {
            devComm.sendReceive(0, false, null);
          }
          catch (Exception ex) {
            parameter.errorMessage = ex.Message;
            parameter.lastDeviceTime = communicationWriteTime;
            continue;
          }
        }

        // Writes go to input IOs, the opposite direction from readParameters. Parameters without a
        // matching input IO are neither changed nor sent.
        IIOInfo ioInfo = devComm.IOs.FirstOrDefault(io => io.isInput && io.unit == parameter.unit && io.name == parameter.name);
        if (ioInfo != null) {
          // The parameter is stamped as coming from the device before the send below. If the send
          // throws, the catch block overwrites only errorMessage and the time.
          ioInfo.Value = parameter.doubleValue;
          parameter.errorMessage = null;
          parameter.parameterSource = TParameterDataSource.paramDataSource_fromDevice;
          parameter.lastDeviceTime = communicationWriteTime;

          if (!ioInfosDict.ContainsKey(devComm))
            ioInfosDict.Add(devComm, new List<IIOInfo>());

          ioInfosDict[devComm].Add(ioInfo);
        }
      }

      foreach (CDeviceCommunication devComm in a_myParameters.GroupBy(parameter => m_parametersCommDict[parameter]).Select(gprs => gprs.Key)) {
        try {
          // Devices with nothing to send, for example because all of their parameters failed to
          // connect, are skipped without an exchange.
          if (!ioInfosDict.ContainsKey(devComm))
            continue;

          devComm.sendReceive(0, true, ioInfosDict[devComm]);
        }
        catch (Exception ex) {
          foreach (ITV4Parameter parameter in a_myParameters.Where(p => m_parametersCommDict[p] == devComm)) {
            parameter.errorMessage = ex.Message;
            parameter.lastDeviceTime = communicationWriteTime;
          }
        }
      }
    }


    private void m_ctrlAddButton_Click(object sender, RoutedEventArgs e) {
      try {
        addConnection(m_ctrlConnectionTextBox.Text);
      }
      catch (Exception ex) {
        CHandledExceptionDlg.show(ex);
      }
    }

    /// <summary>
    /// Connects to the device, creates a virtual directory titled with the server title, and adds
    /// one value parameter per distinct IO name. IOs sharing a name form an input/output pair
    /// behind one parameter. The address is stored as each parameter's communication item, and
    /// updateInternalData later parses it back.
    /// </summary>
    private void addConnection(string a_strServerAddress) {
      CDeviceCommunication cDeviceCommunication = createDeviceConnection(a_strServerAddress);

      ITV4DirectoryTreeNode directoryNode = null;
      // This exchange runs before any tree node exists, so an unreachable device throws before the
      // tree is changed.
      cDeviceCommunication.sendReceive(0, true, null);
      directoryNode = m_applicationRemoteControl.createVirtualDirectory((IBaseDirectoryTreeNode)m_database.currentTreeTable.rootNode, CEmulatorIOCommunicationDirectoryType.singelton);
      ((ITV4Directory)directoryNode.treeItemDirectory).currentLanguageName = cDeviceCommunication.serverTitle;

      foreach (var x in cDeviceCommunication.IOs.OrderBy(io => io.name).GroupBy(io => io.name)) {
        // Each name may cover at most two IOs, such as one input and one output. Three or more IOs
        // with the same name abort the whole connection.
        if (x.Count() > 2)
          throw new NotSupportedException("Mehrfache Benamung der IOs");

        bool hasIn = x.Any(x2 => x2.isInput);
        bool hasOut = x.Any(x2 => !x2.isInput);

        TTreeItemFlags flags = TTreeItemFlags.has_communicationItem;
        if (hasIn)
          flags |= TTreeItemFlags.parameter_input;
        if (hasOut)
          flags |= TTreeItemFlags.parameter_output;

        // A name with only an output IO cannot be written to the device, so its parameter is
        // flagged local-only.
        if (hasOut && !hasIn) {
          flags |= TTreeItemFlags.parameter_localOnly;
        }

        // Limits, unit and decimal places come from the input IO when there is one, otherwise from
        // the first IO of the group. For example, 2 decimal places produce the format "%0.2lf".
        IIOInfo ioInfoIn = x.FirstOrDefault(x2 => x2.isInput) ?? x.First();
        IIOInfo ioInfoOut = x.FirstOrDefault(x2 => !x2.isInput);
        string myFormat = "%0." + ioInfoIn.decimalPlaces + "lf";

        var parameterTreeNode = m_applicationRemoteControl.createVirtualValueParameter(ioInfoIn.name, directoryNode, flags,
                                                            "", "",
                                                            myFormat,
                                                            ioInfoIn.unit,
                                                            ioInfoIn.min, ioInfoIn.max, ioInfoIn.min, a_strServerAddress, m_nParameterStartID);
        // When the device reports an output, the parameter starts with that device value instead
        // of the minimum passed as its initial value.
        if (ioInfoOut != null) {
          parameterTreeNode.treeItemParameter.errorMessage = null;
          ((ITV4Parameter)parameterTreeNode.treeItemParameter).setValueAndParameterSource(ioInfoOut.Value.ToString("r", CultureInfo.InvariantCulture),
                                                                         TParameterDataSource.paramDataSource_fromDevice);
          ((ITV4Parameter)parameterTreeNode.treeItemParameter).lastDeviceTime = DateTime.Now;
        }

        m_parametersCommDict.Add(parameterTreeNode.treeItemParameter, cDeviceCommunication);
      }

      createdDirectoryTreeNodes.Add(directoryNode);

      // Raises the application's pending tree-change events once, after all parameters are
      // created.
      m_applicationRemoteControl.fireEvents(true);

      m_applicationRemoteControl.openDirectory(directoryNode);

      m_ctrlListBox.SelectedItem = directoryNode;
    }

    private CDeviceCommunication createDeviceConnection(string a_strServerAddress) {
      string strAddress = a_strServerAddress.Substring(0, a_strServerAddress.IndexOf(":"));
      string strPort = a_strServerAddress.Substring(a_strServerAddress.IndexOf(":") + 1);

      IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(strAddress), int.Parse(strPort));

      CWPFInvokeWrapper invokeWrapper = new CWPFInvokeWrapper(this);
      CDeviceCommunication cDeviceCommunication = new CDeviceCommunication(ipEndPoint, invokeWrapper, 1000, true);

      return cDeviceCommunication;
    }

    private void listBoxItem_DoubleClick(object sender, MouseButtonEventArgs e) {
      m_applicationRemoteControl.openDirectory((sender as ListBoxItem).Content as ITV4DirectoryTreeNode);
    }

    private void m_ctrlListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      enableDisableButtons();
    }

    /// <summary>
    /// In online mode every editing button is disabled. Remove also needs a selected connection.
    /// </summary>
    private void enableDisableButtons() {
      m_ctrlRemoveButton.IsEnabled = m_ctrlListBox.SelectedItem != null && !m_applicationRemoteControl.isOnlineMode;
      m_ctrlAddButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;

      m_ctrlNewButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
      m_ctrlOpenButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
      m_ctrlSaveAsButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
    }

    private void m_ctrlRemoveButton_Click(object sender, RoutedEventArgs e) {
      if (m_ctrlListBox.SelectedItem == null)
        return;

      // The view switches to the root before the selected directory is deleted.
      m_applicationRemoteControl.openDirectory(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode);

      removeConnection(m_ctrlListBox.SelectedItem as ITV4DirectoryTreeNode);
    }

    /// <summary>
    /// Unmaps every child parameter and disposes the device connection found through the children,
    /// then deletes the node. Removing the node from createdDirectoryTreeNodes is required by
    /// clear, which loops until that list is empty.
    /// </summary>
    private void removeConnection(ITV4DirectoryTreeNode a_TV4DirectoryTreeNode) {
      CDeviceCommunication cDeviceCommunication = null;
      foreach (IBaseTreeNode node in a_TV4DirectoryTreeNode.childNodes) {
        cDeviceCommunication = m_parametersCommDict[node.treeItemParameter];
        m_parametersCommDict.Remove(node.treeItemParameter);
      }

      // A directory without children finds no connection, so nothing is disposed.
      if (cDeviceCommunication != null)
        cDeviceCommunication.Dispose();

      m_applicationRemoteControl.deleteVirtualTreeNode(a_TV4DirectoryTreeNode);

      createdDirectoryTreeNodes.Remove(a_TV4DirectoryTreeNode);

      m_applicationRemoteControl.fireEvents(false);
    }

    internal void setRegistryPath(string a_strRegistryPath)  {
      m_strRegistryPath = a_strRegistryPath;
    }

    /// <summary>
    /// Reads the optional start ID from the machine registry and loads every connection file given
    /// on the command line. If no file is given there, the per-user default file is loaded instead.
    /// Connections are saved back to the default file when the main window closes.
    /// </summary>
    internal void startAddOn() {
      string strSubKey = "Software\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\";
      strSubKey += m_database.getAdditionalValue("ModuleFullKey") as string;
      strSubKey += "\\AddOns\\";
      strSubKey += m_strRegistryPath;

      RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strSubKey);
      if (registryKey != null) {
        try {
          object oParameterStartID = registryKey.GetValue("ParameterStartID");
          // The direct cast requires the registry value to be stored as an integer.
          if (oParameterStartID != null)
            m_nParameterStartID = (int)oParameterStartID;

        }
        finally {
          registryKey.Close();
        }
      }

      bool bLoadedFromCommandLine = false;
      foreach (string strArg in Environment.GetCommandLineArgs()) {
        if (strArg.ToLowerInvariant().StartsWith("/loademulatoriocommunication:")) {
          // 29 is the length of the "/loademulatoriocommunication:" prefix, so the rest of the
          // argument is the file path. Every matching argument is loaded in turn.
          loadFromFile(strArg.Substring(29));
          bLoadedFromCommandLine = true;
        }
      }

      if (!bLoadedFromCommandLine)
        loadDefaultConnections();

      Application.Current.MainWindow.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
    }

    private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
      // A close that another handler has already cancelled does not save.
      if (e.Cancel)
        return;

      saveDefaultConnections();
    }

    private void saveDefaultConnections() {
      saveToFile(Path.Combine(getUserFolderPath(), getDefaultFileName()));
    }

    private void saveToFile(string a_strFilename) {
      CTurboDataSet xmlDataSet = new CTurboDataSet();
      // Only the virtual tree of this add-on's directory type is written into the dataset.
      m_applicationRemoteControl.saveVirtualTreeToDataset(xmlDataSet, CEmulatorIOCommunicationDirectoryType.singelton);

      try {
        xmlDataSet.saveXml(a_strFilename);
      }
      catch (Exception ex) {
        CHandledExceptionDlg.show(ex);
      }
    }

    private void loadDefaultConnections() {
      loadFromFile(Path.Combine(getUserFolderPath(), getDefaultFileName()));
    }

    /// <summary>
    /// Loading a file that does not exist does nothing. A read or parse failure is shown in a
    /// dialog instead of being thrown.
    /// </summary>
    private void loadFromFile(string a_strFilename) {
      CWPFInvokeWrapper invokeWrapper = new CWPFInvokeWrapper(this);
      if (invokeWrapper.isInvokeRequired) {
        invokeWrapper.invoke(new Action<string>(loadFromFile), new object[] { a_strFilename });
        return;
      }

      if (File.Exists(a_strFilename)) {
        try {
          CTurboDataSet xmlDataSet = new CTurboDataSet();
          xmlDataSet.readXml(a_strFilename);
          m_applicationRemoteControl.loadVirtualTreeFromDataset(xmlDataSet, CEmulatorIOCommunicationDirectoryType.singelton);

          // Loading recreates the tree nodes, so the parameter-to-device mapping must be rebuilt
          // before events fire.
          updateInternalData();
          m_applicationRemoteControl.fireEvents();
        }
        catch (Exception ex) {
          CHandledExceptionDlg.show(ex);
        }
      }
    }

    /// <summary>
    /// Rebuilds both collections from the current tree. Each directory of this add-on's type is
    /// collected, and one new connection is created per distinct communication-item string, so all
    /// parameters stored with the same "address:port" share one device.
    /// </summary>
    private void updateInternalData() {
      createdDirectoryTreeNodes.Clear();
      m_parametersCommDict.Clear();

      Dictionary<string, CDeviceCommunication> deviceCommDict = new Dictionary<string, CDeviceCommunication>();
      foreach (var x in m_database.currentTreeTable.nodeList.Where(n => n.treeItemType == TTreeItemTypes.directory && (n as ITV4DirectoryTreeNode).directoryType == CEmulatorIOCommunicationDirectoryType.singelton)) {
        createdDirectoryTreeNodes.Add(x as ITV4DirectoryTreeNode);
        foreach (var y in x.childNodes) {
          if (!deviceCommDict.ContainsKey(y.treeItemParameter.communicationItem))
            deviceCommDict.Add(y.treeItemParameter.communicationItem, createDeviceConnection(y.treeItemParameter.communicationItem));
          m_parametersCommDict.Add(y.treeItemParameter, deviceCommDict[y.treeItemParameter.communicationItem]);
        }
      }
    }

    /// <summary>
    /// For module "M" at version 3 this gives "M_v3_EmulatorIOTree._EmulatorIOTree", whose
    /// extension matches the open and save dialog filters.
    /// </summary>
    private string getDefaultFileName() {
      return m_database.moduleName + "_v" + m_database.versionTable.currentVersionNr + "_EmulatorIOTree." + "_EmulatorIOTree";
    }

    private string getUserFolderPath() {
      // The folder is keyed by the module's full key and is created when missing, so saving the
      // default file never fails for lack of a folder.
      string userFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                                                     "IXRIRIO AG\\TROVIS-VIEW 4\\" + (m_database.getAdditionalValue("ModuleFullKey") as string));
      if (!Directory.Exists(userFolderPath))
        Directory.CreateDirectory(userFolderPath);
      return userFolderPath;
    }

    private void m_ctrlNewButton_Click(object sender, RoutedEventArgs e) {
      clear();
    }

    private void clear() {
      while (createdDirectoryTreeNodes.Count > 0)
        removeConnection(createdDirectoryTreeNodes[0]);
    }

    private void m_ctrlOpenButton_Click(object sender, RoutedEventArgs e) {
      OpenFileDialog dlg = new OpenFileDialog();

      dlg.Filter = "_EmulatorIOTree|*._EmulatorIOTree";
      bool? bDialogResult = dlg.ShowDialog();
      if (bDialogResult == true && bDialogResult != null) {
        // Existing connections are removed before the chosen file is loaded, so the two sets are
        // not merged.
        clear();
        loadFromFile(dlg.FileName);
      }
    }

    private void m_ctrlSaveAsButton_Click(object sender, RoutedEventArgs e) {
      SaveFileDialog dlg = new SaveFileDialog();

      dlg.Filter = "_EmulatorIOTree|*._EmulatorIOTree";
      bool? bDialogResult = dlg.ShowDialog();
      if (bDialogResult == true && bDialogResult != null)
        saveToFile(dlg.FileName);
    }

    /// <summary>
    /// Embeds this add-on's tree in the application's saved file as base64 XML. The first column
    /// holds the key "saveVirtualTreeToDataset" and the second holds the data, and
    /// startLoadingFileEvent reads them back by these same column names.
    /// </summary>
    private void m_applicationRemoteControl_saveFileEvent(object sender, CFileOperationEventArgs a_args) {
      if (a_args.cancel)
        return;

      CTurboDataSet xmlDataSet = new CTurboDataSet();
      m_applicationRemoteControl.saveVirtualTreeToDataset(xmlDataSet, CEmulatorIOCommunicationDirectoryType.singelton);
      MemoryStream xmlMemoryStream = new MemoryStream();
      xmlDataSet.saveXml(xmlMemoryStream);
      string strBase64Xml = Convert.ToBase64String(xmlMemoryStream.ToArray(), Base64FormattingOptions.InsertLineBreaks);

      CTurboDataTable turboDataTable = new CTurboDataTable("EmulatorIOCommunication");
      turboDataTable.addColumn("Value");
      turboDataTable.addColumn("Name");
      turboDataTable.addRow(new string[] { "saveVirtualTreeToDataset", strBase64Xml });
      a_args.troFile.dataSet.addTable(turboDataTable);
    }

    private void m_applicationRemoteControl_startLoadingFileEvent(object sender, CFileOperationEventArgs a_args) {
      if (a_args.cancel)
        return;

      CTurboDataTable turboDataTable = a_args.troFile.dataSet.getTable("EmulatorIOCommunication");
      // Files saved without this add-on's table are loaded with no change to the current
      // connections.
      if (turboDataTable == null)
        return;

      // Finds the row whose Value column holds the key and takes its base64 payload from the Name
      // column, which mirrors the layout written by saveFileEvent.
      string strBase64Xml = turboDataTable.getItem("Name", turboDataTable.findRowIndex("Value", "saveVirtualTreeToDataset"));
      MemoryStream xmlMemoryStream = new MemoryStream(Convert.FromBase64String(strBase64Xml));
      CTurboDataSet xmlDataSet = new CTurboDataSet();
      xmlDataSet.readXml(xmlMemoryStream);

      m_applicationRemoteControl.loadVirtualTreeFromDataset(xmlDataSet, CEmulatorIOCommunicationDirectoryType.singelton);
      updateInternalData();
      m_applicationRemoteControl.fireEvents();
    }
  }
}

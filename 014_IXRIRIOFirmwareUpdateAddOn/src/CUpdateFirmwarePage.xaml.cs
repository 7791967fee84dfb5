/*
 * Runs a device firmware update as a wizard page, stepping through a fixed sequence of actions
 * stored in m_currentAction. processNextStep moves that value one enum member forward and starts
 * the matching step. Each step either skips straight on when its input is not configured, or
 * starts asynchronous work whose callback, timer tick or device event calls processNextStep again.
 * A failed step ends the run in one of two ways: close() shuts the window, and processError moves
 * to the finish page with an error text. Both routes reach cleanup, which releases the log writer,
 * the flash manager, the event suspension and any open device connection. The input properties
 * must be set before the page is entered, because the enter handler and the steps read them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CommonWPFControls.Wizard;
using IXRIRIO.CoreObjects;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2Logic;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    /// <summary>
    /// Interaction logic for CUpdateFirmwarePage.xaml
    /// </summary>
    public partial class CUpdateFirmwarePage : CWizardPage
    {
        /// <summary>
        /// Each bit allows a device restart at one point of the sequence. The bits are checked by
        /// startPreBootloaderRestart, startPostResetRestart, startPostBackupRestart and
        /// startPreBootloaderRestart2. A restart also needs restartParameter to be non-null,
        /// including for the second-bootloader bit, even though that restart writes
        /// restartParameter2.
        /// </summary>
        [Flags]
        public enum RestartConditions
        {
            NONE                    = 0x0,
            PRE_BOOTLOADER          = 0x1,
            POST_RESET              = 0x2,
            POST_BACKUP_RESTORE     = 0x4,
            PRE_BOOTLOADER2         = 0x8
        }

        /// <summary>
        /// The member order is the run order, because processNextStep advances by adding one to the
        /// current value. Inserting or moving a member changes the sequence. startResetDelay also
        /// jumps back by assigning PostUpdate2Delay. Start is only the initial value and never has
        /// a case of its own.
        /// </summary>
        private enum CurrentAction
        {
            Start,
            CheckPreUpdate,
            ReadingBackup,
            PreUpdateWriteParameter,
            PostPreUpdateWriteParameterDelay,
            PreBootloaderRestart,
            FirmwareUpdate,
            PostUpdateDelay,
            PostRestartWriteParameter,
            PostUpdateRestartFinishCheck,
            PreUpdate2WriteParameter,
            PostPreUpdate2WriteParameterDelay,
            FirmwareUpdate2Message,
            PreBootloaderRestart2,
            FirmwareUpdate2,
            ConvertVersion,
            PostUpdate2Delay,
            PostRestart2WriteParameter,
            PostUpdate2RestartFinishCheck,
            Reset,
            ResetDelay,
            PostResetRestart,
            PostResetRestartDelay,
            PostResetRestartWriteParameter,
            PostResetRestartFinishCheck,
            NonVersionCheckedWriteParameters,
            PostNonVersionCheckWriteParametersDelay,
            RestoreBackup,
            PostBackupRestart,
            MoveToFinishPage
        }

        private CWPFLanguageResourceManager m_rm                                    = null;
        private IBaseDatabase               m_database                              = null;
        private IMessageBoxProvider         m_messageBoxProvider                    = null;

        /// <summary>
        /// Polls the flash manager's status once a second while either firmware image is being
        /// written. Both updates share this one timer and its single Tick handler.
        /// </summary>
        private DispatcherTimer             m_timer                                = new DispatcherTimer();
        /// <summary>
        /// Becomes the wizard's next page. processError puts its error text on it before moving
        /// forward.
        /// </summary>
        private CFinishPage                 m_finishPage                            = null;
        /// <summary>
        /// Used to run device-event handlers on this page's dispatcher, and handed to the
        /// communication adapter in writeParameterToDevice.
        /// </summary>
        private CWPFInvokeWrapper           m_invoker                               = null;
        /// <summary>
        /// Created for the first image on entering the page and for the second image in
        /// startPostUpdateDelay. After a successful flash it is disposed and set to null, so a
        /// leftover value only means a run that did not finish.
        /// </summary>
        private CFLoad2ControlManager       m_manager                               = null;
        private IApplicationRemoteControl   m_applicationRemoteControl              = null;
        /// <summary>
        /// Starts at Start, so the first processNextStep call lands on CheckPreUpdate.
        /// </summary>
        private CurrentAction               m_currentAction                         = CurrentAction.Start;
        /// <summary>
        /// Records that suspendEventSystem was called, so cleanup calls resumeEventSystem exactly
        /// once.
        /// </summary>
        private bool                        m_bEventSystemSuspended                 = false;
        /// <summary>
        /// Null before the page is entered and again after cleanup.
        /// </summary>
        private StreamWriter                m_logWriter                             = null;
        private DateTime                    m_startTime                             = new DateTime();
        /// <summary>
        /// Set once the window really closes. processNextStep checks it so that late timer ticks or
        /// callbacks do not start further steps.
        /// </summary>
        private bool                        m_bClosed                               = false;
        /// <summary>
        /// True from startDeviceRebooting until the device-changed event sees the bootloader.
        /// During that window an E_RESTART_REQUEST status is answered with a restart prompt instead
        /// of being treated as an error.
        /// </summary>
        private bool                        m_bRestartCommand                       = false;

        /// <summary>
        /// -1 means the database user level was never changed, so resetUserLevel leaves it alone.
        /// </summary>
        private int                         m_nOldUserLevel                         = -1;
        /// <summary>
        /// Shared index into the parallel arrays resetParameter, resetValue and resetDuration. It
        /// is advanced only in the startResetDelay timer.
        /// </summary>
        private int                         m_nResetParameterIndex                  = 0;
        private List<IBaseTreeNode>         m_NonVersionWriteTreeNodes              = new List<IBaseTreeNode>();
        /// <summary>
        /// One-based count of the nodes already started. writeNextNonVersionCheckedParameter
        /// increments it before use and reads element index-1.
        /// </summary>
        private int                         m_nNonVersionWriteTreeNodeIndex         = 0;
        /// <summary>
        /// True while a connection opened with m_connectGuid through beginConnectToDevice is open.
        /// cleanup disconnects it if it is still set.
        /// </summary>
        private bool                        m_bConnected                            = false;
        /// <summary>
        /// The same guid is passed to every connect and disconnect call of this page, so the two
        /// calls refer to one connection.
        /// </summary>
        private Guid                        m_connectGuid                           = Guid.NewGuid();

        #region Input-Members...
        /// <summary>
        /// Path of the first firmware image. It is loaded into the flash manager when the page is
        /// entered.
        /// </summary>
        public string                       fileName                                { get; set; }
        /// <summary>
        /// Applied to the flash manager through changeCommunication just before each reboot into
        /// the bootloader.
        /// </summary>
        public string                       connection                              { get; set; }
        public bool                         needsDataBackup                         { get; set; }
        public bool                         versionCheckOnBackupRestore             { get; set; }
        /// <summary>
        /// Parallel arrays read at the same index by the reset steps and by writeSettingLog, so all
        /// three are expected to have the same length. A null resetParameter skips the reset steps.
        /// </summary>
        public IBaseParameter[]             resetParameter                          { get; set; }
        public string[]                     resetValue                              { get; set; }
        public TimeSpan[]                   resetDuration                           { get; set; }
        public IBaseParameter               restartParameter                        { get; set; }
        public string                       restartValue                            { get; set; }
        public IBaseParameter               restartParameter2                       { get; set; }
        public string                       restartValue2                           { get; set; }
        public IBaseParameter               postBackupRestoreRestartParameter       { get; set; }
        public string                       postBackupRestoreRestartValue           { get; set; }
        public TimeSpan                     restartDuration                         { get; set; }
        /// <summary>
        /// Wait after a flash before the next step. It defaults to one second, and
        /// startPostUpdateDelay uses it after both images.
        /// </summary>
        public TimeSpan                     postUpdateDelay                         { get; set; } = new TimeSpan(0, 0, 0, 1);
        public TimeSpan                     postPreUpdateWriteParameterDelay        { get; set; }
        public TimeSpan                     postPreUpdate2WriteParameterDelay       { get; set; }
        public TimeSpan                     postNonVersionCheckWriteParametersDelay { get; set; }
        public IBaseParameter               preUpdateWriteParameter                 { get; set; }
        public string                       preUpdateWriteValue                     { get; set; }
        public IBaseParameter               preUpdate2WriteParameter                { get; set; }
        public string                       preUpdate2WriteValue                    { get; set; }
        public IBaseParameter               postRestartWriteParameter               { get; set; }
        public string                       postRestartWriteValue                   { get; set; }
        public RestartConditions            restartConditions                       { get; set; }
        public IEnumerable<IBaseParameter>  nonVersionCheckedWriteParameters        { get; set; }
        public IBaseParameter               preUpdateCheckParameter                 { get; set; }
        /// <summary>
        /// Inclusive range for the pre-update check value. With a minimum of 10 and a maximum of
        /// 50, a value of 50 passes and 50.1 fails.
        /// </summary>
        public double                       preUpdateMinValue                       { get; set; }
        public double                       preUpdateMaxValue                       { get; set; }
        public string                       preUpdateCheckErrorMessage              { get; set; }
        public IBaseParameter               restartCheckParameter                   { get; set; }
        /// <summary>
        /// Compared as a string with the value read from restartCheckParameter. Polling continues
        /// until the two are equal.
        /// </summary>
        public string                       restartCheckFinishValue                 { get; set; }
        public string                       firmwareUpdate2Message                  { get; set; }
        public string                       fileName2                               { get; set; }
        /// <summary>
        /// -1 keeps the current database user level. Any value of 0 or more is applied for the
        /// duration of the run and restored by cleanup.
        /// </summary>
        public int                          userLevel                               { get; set; } = -1;
        /// <summary>
        /// -1 or a value equal to the current version number skips startConvertVersion.
        /// </summary>
        public int                          updatedVERVersion                       { get; set; } = -1;
        #endregion

        /// <summary>
        /// Takes its message box provider and application remote control from the database's
        /// additional values. Wizard navigation stays locked until processError or moveFinish
        /// unlocks it.
        /// </summary>
        public CUpdateFirmwarePage(CWPFLanguageResourceManager a_rm, IBaseDatabase a_database)
        : base()
        {
            InitializeComponent();
            logoImageSource = this.FindResource("firmwareUpdateImage") as ImageSource;

            m_rm                    = a_rm;
            m_rm.translateControl(this);

            m_database              = a_database;
            m_messageBoxProvider    = m_database.getAdditionalValue(@"MessageBoxProvider") as IMessageBoxProvider;
            m_applicationRemoteControl = m_database.getAdditionalValue(@"ApplicationRemoteControl") as IApplicationRemoteControl;

            // The user cannot leave the page by the wizard buttons while the sequence runs.
            // processError and moveFinish set allowMoveNext before calling moveNext.
            allowMoveNext           = false;
            allowMovePrev           = false;

            enterPageEvent      += CUpdateFirmwarePage_enterPageEvent;
            leavePageEvent      += CUpdateFirmwarePage_leavePageEvent;

            m_finishPage                = new CFinishPage(m_rm, a_database);
            nextPage                    = m_finishPage;
            m_invoker                   = new CWPFInvokeWrapper(this);

            // Defaults: no backup and no reset steps. A caller turns these on by setting the
            // properties after construction.
            needsDataBackup             = false;
            resetParameter              = null;
            // Stays indeterminate until a firmware update step starts reporting numeric progress
            // through the timer.
            m_ctrlProgressBar.IsIndeterminate = true;
        }

        /// <summary>
        /// Detaches the Closing handler that the enter handler attached, so the abort prompt is not
        /// shown once the page is left.
        /// </summary>
        void CUpdateFirmwarePage_leavePageEvent(object sender, EventArgs e)
        {
            (this.getLogicalParentByType(typeof(Window)) as Window).Closing -= CUpdateFirmwarePage_Closing;
        }

        /// <summary>
        /// Asks the user to confirm. Only the first button (update now) continues, and any other
        /// answer closes the window before anything has been started. On confirmation it attaches
        /// the close guard, suspends the application's event system, applies the user level, loads
        /// the first image into a new flash manager, opens the log and starts the sequence.
        /// </summary>
        void CUpdateFirmwarePage_enterPageEvent(object sender, EventArgs e)
        {
            if (m_messageBoxProvider.Show(m_rm.getString(@"strUpdateNowMsg"), m_rm.getString(@"strUpdateNowMsgDesc"), m_rm.getString(@"strWarning"),
                new string[] { m_rm.getString(@"strUpdateNowButton"), m_rm.getString(@"strCancel") },
                ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button2) != ProviderMessageBoxResultEx.BTN1)
            {
                close();
                return;
            }

            (this.getLogicalParentByType(typeof(Window)) as Window).Closing += CUpdateFirmwarePage_Closing;
            // Events are turned on before the event system is suspended. m_bEventSystemSuspended
            // tells cleanup to resume it.
            m_applicationRemoteControl.fireEvents(true);
            m_applicationRemoteControl.suspendEventSystem();
            m_bEventSystemSuspended = true;

            if (userLevel >= 0)
            {
                m_nOldUserLevel = m_database.userLevel;
                m_database.userLevel = userLevel;
            }

            // The actual connection is applied later by changeCommunication in
            // startFirmwareUpdate.
            m_manager               = new CFLoad2ControlManager();
            m_manager.initialConnection = @"FAKE1";
            m_manager.loadFirmwareFiles(new string[] { fileName });
            // The device-changed handler starts the flash once the bootloader is reachable. The
            // finished handler then checks the outcome and advances the sequence, and the error
            // handler ends the run through processError.
            m_manager.currentDeviceManager.ignoreWrongBootloaders = true;
            m_manager.currentDeviceManager.communicationErrorEvent  += currentDeviceManager_communicationErrorEvent;
            m_manager.currentDeviceManager.deviceChangedEvent       += currentDeviceManager_deviceChangedEvent;
            m_manager.currentDeviceManager.firmwareUpdateFinishedEvent += currentDeviceManager_firmwareUpdateFinishedEvent;
            // The log goes to the application's local module files folder under a name built by
            // getDefaultFileName.
            string strFileName      = System.IO.Path.Combine(getUserFolderPath(), getDefaultFileName());
            m_logWriter             = new StreamWriter(strFileName);
            m_startTime             = DateTime.Now;
            writeSettingLog();

            processNextStep();
        }

        private string getUserFolderPath()
        {
            return m_applicationRemoteControl.localModuleFilesPath;
        }

        /// <summary>
        /// For a module named M at version 7, the result is M_v7_firmwareUpdate_ followed by the
        /// timestamp and .log.
        /// </summary>
        private string getDefaultFileName()
        {
            return m_database.moduleName + @"_v" + m_database.versionTable.currentVersionNr + @"_firmwareUpdate_" + System.DateTime.Now.ToString(@"yyyyMMddhhmmss") + @".log";
        }

        /// <summary>
        /// While closing is not yet allowed, the close is cancelled and the user is asked. The
        /// second button, abort update, lets it proceed. m_bInClosing lets close(), when called
        /// from a callback during that prompt, set m_bForceCloseInClosing so the close goes ahead
        /// instead of opening another close. A close that goes ahead marks the page closed and runs
        /// cleanup.
        /// </summary>
        void CUpdateFirmwarePage_Closing(object sender, CancelEventArgs e)
        {
            m_bInClosing = true;
            if (m_bAllowClose == false)
            {
                e.Cancel = true;
                if (m_messageBoxProvider.Show(m_rm.getString(@"strNotClosingMsg"), m_rm.getString(@"strNotClosingMsgDesc"), m_rm.getString(@"strWarning"),
                    new string[] { m_rm.getString(@"strContinueButton"), m_rm.getString(@"strAbortUpdateButton") },
                    ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1) == ProviderMessageBoxResultEx.BTN2)
                {
                    e.Cancel = false;
                }
               
                // Set by close() while this prompt was open, meaning the run has already ended on
                // its own.
                if (m_bForceCloseInClosing)
                    e.Cancel = false;
            }
            if (!e.Cancel)
            {
                m_bClosed = true;
                cleanup();
            }
            m_bInClosing = false;
        }

        /// <summary>
        /// Prefixes each entry with the whole milliseconds since the page was entered, giving lines
        /// such as 1532:Update-CurrentAction:ReadingBackup.
        /// </summary>
        private void writeLogLine(string a_strLogEntry)
        {
            m_logWriter.WriteLine((int)((DateTime.Now - m_startTime).TotalMilliseconds) + @":" + a_strLogEntry) ;
        }

        /// <summary>
        /// The single point where the sequence advances. Every step hands control back here, either
        /// directly when it has nothing to do or later from a callback. When advancing from
        /// MoveToFinishPage, no case matches and nothing happens.
        /// </summary>
        private void processNextStep()
        {
            if (m_bClosed) return;
            // Moves to the next enum member. For example, FirmwareUpdate becomes PostUpdateDelay.
            m_currentAction = (CurrentAction)(m_currentAction + 1);
            writeLogLine(@"Update-CurrentAction:" + m_currentAction.ToString());
            switch (m_currentAction)
            {
                case CurrentAction.CheckPreUpdate:
                    startPreUpdateCheck();
                    break;

                case CurrentAction.ReadingBackup:
                    startReadAllParametersForBackup();
                    break;

                case CurrentAction.PreUpdateWriteParameter:
                    startPreUpdateWriteParameter();
                    break;

                case CurrentAction.PostPreUpdateWriteParameterDelay:
                    startPostPreUpdateWriteParameterDelay(false);
                    break;

                case CurrentAction.PreBootloaderRestart:
                    startPreBootloaderRestart();
                    break;

                case CurrentAction.FirmwareUpdate:
                    startFirmwareUpdate();
                    break;

                case CurrentAction.PostUpdateDelay:
                    startPostUpdateDelay(false);
                    break;

                case CurrentAction.PostRestartWriteParameter:
                    startPostRestartWriteParameter();
                    break;

                case CurrentAction.PostUpdateRestartFinishCheck:
                    startRestartFinishCheck(false);
                    break;

                case CurrentAction.PreUpdate2WriteParameter:
                    startPreUpdate2WriteParameter();
                    break;

                case CurrentAction.PostPreUpdate2WriteParameterDelay:
                    startPostPreUpdateWriteParameterDelay(true);
                    break;

                case CurrentAction.FirmwareUpdate2Message:
                    showFirmwareUpdate2Message();
                    break;

                case CurrentAction.PreBootloaderRestart2:
                    startPreBootloaderRestart2();
                    break;

                case CurrentAction.FirmwareUpdate2:
                    startFirmwareUpdate2();
                    break;

                case CurrentAction.ConvertVersion:
                    startConvertVersion();
                    break;

                case CurrentAction.PostUpdate2Delay:
                    startPostUpdateDelay(true);
                    break;

                case CurrentAction.PostRestart2WriteParameter:
                    startPostRestartWriteParameter();
                    break;

                case CurrentAction.PostUpdate2RestartFinishCheck:
                    startRestartFinishCheck(true);
                    break;

                case CurrentAction.Reset:
                    startWriteResetParameter();
                    break;

                case CurrentAction.ResetDelay:
                    startResetDelay();
                    break;

                case CurrentAction.PostResetRestart:
                    startPostResetRestart();
                    break;

                case CurrentAction.PostResetRestartDelay:
                    startPostResetRestartDelay();
                    break;

                case CurrentAction.PostResetRestartWriteParameter:
                    startPostRestartWriteParameter();
                    break;

                case CurrentAction.PostResetRestartFinishCheck:
                    startRestartFinishCheck(true);
                    break;

                case CurrentAction.NonVersionCheckedWriteParameters:
                    startNonVersionCheckedWriteParameters();
                    break;
                case CurrentAction.PostNonVersionCheckWriteParametersDelay:
                    startPostNonVersionCheckWriteParametersDelay();
                    break;

                case CurrentAction.RestoreBackup:
                    startWriteAllParametersForRestore();
                    break;

                case CurrentAction.PostBackupRestart:
                    startPostBackupRestart();
                    break;

                case CurrentAction.MoveToFinishPage:
                    moveFinish();
                    break;
            }
        }

        /// <summary>
        /// Reads one parameter from the device and checks it against a range before anything is
        /// changed. It uses the first readable tree node of the parameter and throws if there is
        /// none.
        /// </summary>
        private void startPreUpdateCheck()
        {
            if (preUpdateCheckParameter!=null)
            {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartPreUpdateCheck");
                IBaseTreeNode treeNode = m_database.currentTreeTable.getParameterTreeNodes(preUpdateCheckParameter).Where(tn => tn.isItemReadable).FirstOrDefault();
                if (treeNode == null)
                    throw new Exception(@"Unable to read Parameter:" + preUpdateCheckParameter.id);

                m_applicationRemoteControl.beginReadTreeNodes(new IBaseTreeNode[] { treeNode }, false, false, true, false, CAsyncCommResult.wrap(preUpdateCheckParameterCallback), null);
            }
            else
                processNextStep();
        }

        /// <summary>
        /// A value outside preUpdateMinValue..preUpdateMaxValue shows preUpdateCheckErrorMessage
        /// and closes the window, so the device is left unchanged. A failed read also closes.
        /// </summary>
        private void preUpdateCheckParameterCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result == AsyncCommResult.SUCCEEDED)
            {
                if (preUpdateCheckParameter.doubleValue > preUpdateMaxValue || preUpdateCheckParameter.doubleValue < preUpdateMinValue)
                {
                    m_messageBoxProvider.Show(m_rm.getString(@"strPreUpdateCheckFailed"), preUpdateCheckErrorMessage, m_rm.getString(@"strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                    writeLogLine(@"preUpdateCheckFailed.");
                    close();
                    return;
                }
                processNextStep();
            }
            else
            {
                writeLogLine(@"preUpdateCheckFailed (a_result==" + a_result + @")");
                close();
            }
        }

        /// <summary>
        /// Reads the complete device so that its values can be saved to a file and written back in
        /// RestoreBackup.
        /// </summary>
        private void startReadAllParametersForBackup()
        {
            if (needsDataBackup)
            {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartReadAllParametersForBackup");
                m_applicationRemoteControl.beginReadCompleteDevice(CAsyncCommResult.wrap(readAllParametersForBackupCallback), null);
            }
            else
                processNextStep();
        }

        /// <summary>
        /// Builds the backup file name from the application's current file. For example, plant.tro
        /// becomes plant_ followed by the timestamp and .tro. Without a current file, it falls back
        /// to the module name, version and timestamp with a .tro extension.
        /// </summary>
        private string getTroFileName()
        {
            string strResult = System.IO.Path.GetFileName(m_applicationRemoteControl.fileName);
            if (string.IsNullOrEmpty(strResult))
                strResult = m_database.moduleName + @"_v" + m_database.versionTable.currentVersionNr + @"_firmwareUpdate_" + System.DateTime.Now.ToString(@"yyyyMMddhhmmss") + @".tro";
            else
                strResult = System.IO.Path.GetFileNameWithoutExtension(strResult) + @"_" + System.DateTime.Now.ToString(@"yyyyMMddhhmmss") + System.IO.Path.GetExtension(strResult);
            return strResult;
        }

        /// <summary>
        /// User abort or disapproval closes the window. Success saves the whole tree to the backup
        /// file and continues, and any other result closes.
        /// </summary>
        private void readAllParametersForBackupCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result == AsyncCommResult.ABORT_BY_USER || a_result == AsyncCommResult.DISAPPROVED)
            {
                writeLogLine(@"readAllParametersForBackup: Abort by user.");
                close();
                return;
            }
            
            if (a_result == AsyncCommResult.SUCCEEDED)
            {
                string strFileName  = System.IO.Path.Combine(getUserFolderPath(), getTroFileName());
                writeLogLine(@"write backup file:" + strFileName);
                string strOldName   = m_applicationRemoteControl.fileName;
                m_applicationRemoteControl.saveFileAs(strFileName, (IBaseDirectoryTreeNode)m_database.currentTreeTable.rootNode);
                // Puts the application's file name back to what it was before saveFileAs, so the
                // backup file does not stay the application's current file.
                m_applicationRemoteControl.fileName = strOldName;
                processNextStep();
            }
            else
            {
                writeLogLine(@"readAllParametersForBackup: a_result==" + a_result);
                close();
            }
        }

        /// <summary>
        /// Writes a single value through writeParameterToDevice, whose success handler advances the
        /// sequence.
        /// </summary>
        private void startPreUpdateWriteParameter()
        {
            if (preUpdateWriteParameter != null)
            {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartNonVersionCheckedWriteParameters");
                writeParameterToDevice(preUpdateWriteParameter.communicationItem, preUpdateWriteValue);
            }
            else
                processNextStep();
        }

        /// <summary>
        /// Shared by the delays after the first and second pre-update writes. a_bSecond selects
        /// which configured delay applies. A zero or negative delay continues at once. The one-shot
        /// timer stops itself before advancing, so it fires only once.
        /// </summary>
        private void startPostPreUpdateWriteParameterDelay(bool a_bSecond)
        {
            m_ctrlProgressBar.IsIndeterminate = true;
            TimeSpan delay = postPreUpdateWriteParameterDelay;
            if (a_bSecond)
                delay = postPreUpdate2WriteParameterDelay;
            if (delay.TotalSeconds > 0)
            {
                DispatcherTimer timer = new DispatcherTimer { Interval = delay };
                timer.Tick += delegate (object s, EventArgs e)
                {
                    timer.Stop();
                    processNextStep();
                };
                timer.Start();
            }
            else
                processNextStep();
        }

        /// <summary>
        /// Restarts the device only if PRE_BOOTLOADER is set and a restart parameter exists.
        /// Otherwise it continues at once.
        /// </summary>
        private void startPreBootloaderRestart()
        {
            if ((restartParameter != null) && ((restartConditions & RestartConditions.PRE_BOOTLOADER) == RestartConditions.PRE_BOOTLOADER))
                startRestartDevice();
            else
                processNextStep();
        }

        /// <summary>
        /// Switches the flash manager to the configured connection and asks the device to reboot.
        /// The bootloader showing up is reported through the device-changed event, which starts the
        /// actual flash. The timer polls status meanwhile. Any exception thrown while starting ends
        /// the run through processError.
        /// </summary>
        private void startFirmwareUpdate()
        {
            try
            {
                m_manager.currentDeviceManager.changeCommunication(this.connection);
                m_bRestartCommand = true;
                m_manager.currentDeviceManager.startDeviceRebooting();
                m_timer.Interval = TimeSpan.FromSeconds(1);
                // The Tick handler is added here once. startFirmwareUpdate2 removes it before
                // adding it again, so the shared timer never runs it twice per tick.
                m_timer.Tick += new EventHandler(m_timer_Tick);
                m_timer.Start();
                m_ctrlProgressBar.IsIndeterminate = false;
            }
            catch (Exception ex)
            {
                processError(ex.Message);
            }
        }

        /// <summary>
        /// Reflects the flash manager's status in the page. Any status other than E_DONE_SUCCESS
        /// stops polling. While the reboot is pending, E_RESTART_REQUEST asks the user to restart
        /// the device: OK leaves the timer stopped until the device-changed event restarts it, and
        /// Cancel ends the run. Any other error ends the run with the status text.
        /// </summary>
        void m_timer_Tick(object sender, EventArgs e)
        {
            if (m_manager.currentDeviceManager == null) return;
            CDeviceFunctionStatusInfo status = m_manager.currentDeviceManager.getDeviceFunctionStatus();
            if (status == null) return;
            if (status.errorEnum != EDeviceFunctionErrorEnum.E_DONE_SUCCESS)
            {
                m_timer.Stop();
                if (m_bRestartCommand && status.errorEnum == EDeviceFunctionErrorEnum.E_RESTART_REQUEST)
                {
                    if (m_messageBoxProvider.Show(m_rm.getString(@"strRestartMsg"), m_rm.getString(@"strRestartMsgDesc"), 
                        m_rm.getString(@"strInformation"), ProviderMessageBoxButtons.OKCancel, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1) 
                        == ProviderMessageBoxResultEx.CANCEL)
                    {
                        processError(m_rm.getString(@"strUserAbort"));
                        return;
                    }
                }
                else
                    processError(status.errorText);
            }
            else
            {
                // An empty step name shows the generic preparing text, because there is no step
                // name yet to display.
                if (status.name == "")
                    m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strPreparingUpdate");
                else
                    m_ctrlSubFunctionNameTextBlock.Text = status.name;
                m_ctrlProgressBar.Value = status.progress;
            }
        }

        /// <summary>
        /// Ends the run with an error shown on the finish page. It logs the text, unlocks forward
        /// navigation, moves the wizard on and releases resources, without closing the window.
        /// </summary>
        private void processError(string a_strError)
        {
            writeLogLine(@"processError: " + a_strError);
            m_finishPage.setErrorText(a_strError);
            
            allowMoveNext = true;
            (this.getLogicalParentByType(typeof(CWizardControl)) as CWizardControl).moveNext();
            cleanup();
        }

        /// <summary>
        /// Each resource is checked before release and then nulled or flagged, so a second call,
        /// for example from processError and later from window closing, does nothing more.
        /// </summary>
        private void cleanup()
        {
            if (m_logWriter != null)
            {
                m_logWriter.Close();
                m_logWriter.Dispose();
                m_logWriter = null;
            }
            m_timer.Stop();
            if (m_manager != null)
            {
                m_manager.Dispose();
                m_manager = null;
            }
            resetUserLevel();
            if (m_bEventSystemSuspended)
            {
                m_applicationRemoteControl.resumeEventSystem();
                m_bEventSystemSuspended = false;
            }
            if (m_bConnected)
            {
                m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGuid, null, null);
                m_bConnected = false;
            }
        }

        private void resetUserLevel()
        {
            if (m_nOldUserLevel >= 0)
                m_database.userLevel = m_nOldUserLevel;
        }

        /// <summary>
        /// Runs when the device connection changes during a flash. A missing device manager or no
        /// bootloader ends the run on the page's thread through m_invoker. With a bootloader
        /// present, it clears m_bRestartCommand so later restart requests count as errors, resumes
        /// polling and starts writing the image.
        /// </summary>
        void currentDeviceManager_deviceChangedEvent(object sender, EventArgs e)
        {
            if (m_manager.currentDeviceManager == null)
            {
                MethodInvoker mi = new MethodInvoker(delegate
                {
                    processError(m_rm.getString(@"strCommunicationError"));
                });
                m_invoker.invoke(mi);
                return;
            }

            if (m_manager.currentDeviceManager.isBootloaderConnected == false)
            {
                MethodInvoker mi = new MethodInvoker(delegate
                {
                    processError(@"Kein Gerät da bzw. kurz weg.");
                });
                m_invoker.invoke(mi);
                return;
            }

            // From here on, an E_RESTART_REQUEST status is treated like any other error in
            // m_timer_Tick.
            m_bRestartCommand = false;
            m_timer.Start();

            try
            {
                m_manager.currentDeviceManager.startFirmwareUpdate();
            }
            catch (Exception ex)
            {
                // The exception is handled on the page's thread: polling stops, the exception
                // dialog is shown and the run ends.
                MethodInvoker mi = new MethodInvoker(delegate
                {
                    m_timer.Stop();
                    CHandledExceptionDlg.show(ex);
                    processError(m_rm.getString(@"strCommunicationError"));
                });
                m_invoker.beginInvoke(mi);
            }
        }

        /// <summary>
        /// Communication failures reported by the flash manager stop polling and end the run on the
        /// page's thread. The exception dialog is shown first when the event carries an error text.
        /// </summary>
        void currentDeviceManager_communicationErrorEvent(object sender, CCommunicationErrorEventArgs e)
        {
            MethodInvoker mi = new MethodInvoker(delegate
            {
                m_timer.Stop();
                if (e.errorText != null)
                {
                    CHandledExceptionDlg.show(e.exception);
                }
                processError(m_rm.getString(@"strCommunicationError"));
            });
            m_invoker.beginInvoke(mi);
        }

        /// <summary>
        /// Runs on the page's thread after a flash completes. A null manager means cleanup already
        /// ran, so it does nothing. A status other than E_DONE_SUCCESS ends the run. Success
        /// disposes the manager, so startPostUpdateDelay can create a fresh one for the second
        /// image, and advances.
        /// </summary>
        void currentDeviceManager_firmwareUpdateFinishedEvent(object sender, EventArgs e)
        {
            MethodInvoker mi = new MethodInvoker(delegate
            {
                m_timer.Stop();
                if (m_manager == null)
                    return;
                CDeviceFunctionStatusInfo status = m_manager.currentDeviceManager.getDeviceFunctionStatus();
                if (status.errorEnum != EDeviceFunctionErrorEnum.E_DONE_SUCCESS)
                {
                    processError(status.errorText);
                    return;
                }
                m_manager.Dispose();
                m_manager = null;
                writeLogLine(@"firmwareUpdateFinishedEvent ok.");
                processNextStep();
            });
            m_invoker.beginInvoke(mi);
        }

        /// <summary>
        /// Same as the first pre-update write, but using the second parameter and value.
        /// </summary>
        private void startPreUpdate2WriteParameter()
        {
            if (preUpdate2WriteParameter != null)
            {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartNonVersionCheckedWriteParameters");
                writeParameterToDevice(preUpdate2WriteParameter.communicationItem, preUpdate2WriteValue);
            }
            else
                processNextStep();
        }

        /// <summary>
        /// Shows the optional message before the second flash and then continues whatever the user
        /// answers.
        /// </summary>
        private void showFirmwareUpdate2Message()
        {
            if (!string.IsNullOrEmpty(firmwareUpdate2Message))
                m_messageBoxProvider.Show(firmwareUpdate2Message, m_rm.getString(@"strInformation"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information);
            processNextStep();
        }

        /// <summary>
        /// Needs restartParameter to be set and the PRE_BOOTLOADER2 bit. startRestartDevice then
        /// writes restartParameter2 and restartValue2 for this action.
        /// </summary>
        private void startPreBootloaderRestart2()
        {
            if ((restartParameter != null) && ((restartConditions & RestartConditions.PRE_BOOTLOADER2) == RestartConditions.PRE_BOOTLOADER2))
                startRestartDevice();
            else
                processNextStep();
        }

        /// <summary>
        /// An empty fileName2 skips the second flash. Otherwise it reuses the flow of
        /// startFirmwareUpdate with the manager that startPostUpdateDelay created for fileName2.
        /// </summary>
        private void startFirmwareUpdate2()
        {
            if (string.IsNullOrEmpty(fileName2))
            {
                processNextStep();
                return;
            }
            
            try
            {
                m_manager.currentDeviceManager.changeCommunication(this.connection);
                m_bRestartCommand   = true;
                m_manager.currentDeviceManager.startDeviceRebooting();
                m_timer.Interval    = TimeSpan.FromSeconds(1);
                m_timer.Tick        -= new EventHandler(m_timer_Tick);
                m_timer.Tick        += new EventHandler(m_timer_Tick);
                m_timer.Start();
                m_ctrlProgressBar.IsIndeterminate = false;
            }
            catch (Exception ex)
            {
                processError(ex.Message);
            }
        }

        /// <summary>
        /// Converts the application's data to updatedVERVersion when that is set and differs from
        /// the current version. The message box provider is swapped for a COKMessageBoxProvider
        /// during the call and restored afterwards. A false result ends the run through
        /// processError.
        /// </summary>
        private void startConvertVersion()
        {
            if (updatedVERVersion != -1 && updatedVERVersion != m_database.versionTable.currentVersionNr)
            {
                IMessageBoxProvider oldProvider = (IMessageBoxProvider)m_database.getAdditionalValue(@"MessageBoxProvider");
                COKMessageBoxProvider arp = new COKMessageBoxProvider();
                m_database.setAdditionalValue(@"MessageBoxProvider", arp);
                bool bCancel, bRestartNeeded, bVerMismatch;
                bool bResult = m_applicationRemoteControl.convertVersion(updatedVERVersion, out bCancel, out bRestartNeeded, out bVerMismatch);
                m_database.setAdditionalValue(@"MessageBoxProvider", oldProvider);
                if (!bResult)
                {
                    processError(@"Version conversion failed!");
                    return;
                }
            }
            processNextStep();
        }

        /// <summary>
        /// After the first flash, with a second image configured, it prepares a flash manager for
        /// fileName2 and waits postUpdateDelay. Without a second image it continues at once, with
        /// no wait. After the second flash it always waits postUpdateDelay. The Reset loop in
        /// startResetDelay also lands after this step, not on it.
        /// </summary>
        private void startPostUpdateDelay(bool a_bSecond)
        {
            if (!a_bSecond)
            {
                if (!string.IsNullOrEmpty(fileName2))
                {
                    m_manager = new CFLoad2ControlManager();
                    m_manager.initialConnection = @"FAKE1";
                    m_manager.loadFirmwareFiles(new string[] { fileName2 });
                    m_manager.currentDeviceManager.ignoreWrongBootloaders = true;
                    m_manager.currentDeviceManager.communicationErrorEvent += currentDeviceManager_communicationErrorEvent;
                    m_manager.currentDeviceManager.deviceChangedEvent += currentDeviceManager_deviceChangedEvent;
                    m_manager.currentDeviceManager.firmwareUpdateFinishedEvent += currentDeviceManager_firmwareUpdateFinishedEvent;
                }
                else
                {
                    processNextStep();
                    return;
                }
            }
            m_ctrlProgressBar.IsIndeterminate = true;
            m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartPostUpdateDelay");
            DispatcherTimer timer = new DispatcherTimer { Interval = postUpdateDelay };
            timer.Tick += delegate (object s, EventArgs e)
            {
                timer.Stop();
                processNextStep();
            };
            timer.Start();
        }

        /// <summary>
        /// Shared by the three post-restart write steps, so the same parameter and value are
        /// written after each restart point reached.
        /// </summary>
        private void startPostRestartWriteParameter()
        {
            if (postRestartWriteParameter != null)
            {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartNonVersionCheckedWriteParameters");
                writeParameterToDevice(postRestartWriteParameter.communicationItem, postRestartWriteValue);
            }
            else
                processNextStep();
        }

        /// <summary>
        /// Writes the reset parameter at m_nResetParameterIndex. It sets the parameter's value from
        /// resetValue first and then writes the parameter's first writable tree node, throwing if
        /// there is none.
        /// </summary>
        private void startWriteResetParameter()
        {
            if (resetParameter != null)
            {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartWriteResetParameter");

                resetParameter[m_nResetParameterIndex].Value = resetValue[m_nResetParameterIndex];
                IBaseTreeNode treeNode = m_database.currentTreeTable.getParameterTreeNodes(resetParameter[m_nResetParameterIndex]).Where(tn => tn.isItemWriteable).FirstOrDefault();
                if (treeNode == null)
                    throw new Exception(@"Unable to write Parameter:" + resetParameter[m_nResetParameterIndex].id);
                writeLogLine(@"Writing:" + resetParameter[m_nResetParameterIndex].ToString() + @":" + resetParameter[m_nResetParameterIndex].Value);
                m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { treeNode }, false, false, false, false, CAsyncCommResult.wrap(writeResetParameterCallback), true, null);
            }
            else
                processNextStep();
        }

        /// <summary>
        /// Success moves on to ResetDelay. Any other result closes the window.
        /// </summary>
        private void writeResetParameterCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result == AsyncCommResult.SUCCEEDED)
                processNextStep();
            else
            {
                writeLogLine(@"writeResetParameter: a_result==" + a_result);
                close();
            }
        }

        /// <summary>
        /// Waits resetDuration at the current index, then moves to the next reset parameter. While
        /// parameters remain, m_currentAction is set to PostUpdate2Delay, so the increment in
        /// processNextStep lands on PostRestart2WriteParameter and the post-restart write, finish
        /// check, reset write and delay repeat. With two reset parameters, the index goes from 0 to
        /// 1 and loops, then from 1 to 2 and continues to PostResetRestart.
        /// </summary>
        private void startResetDelay()
        {
            if (resetParameter != null)
            {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartResetDelay");
                DispatcherTimer timer = new DispatcherTimer { Interval = resetDuration[m_nResetParameterIndex] };
                timer.Tick += delegate (object s, EventArgs e)
                {
                    timer.Stop();
                    m_nResetParameterIndex++;
                    if (m_nResetParameterIndex < resetParameter.Length)
                        m_currentAction = CurrentAction.PostUpdate2Delay;
                    processNextStep();
                };
                timer.Start();
            }
            else
                processNextStep();
        }

        /// <summary>
        /// Restarts the device only if POST_RESET is set and a restart parameter exists. Otherwise
        /// it continues at once.
        /// </summary>
        private void startPostResetRestart()
        {
            if ((restartParameter != null) && ((restartConditions & RestartConditions.POST_RESET) == RestartConditions.POST_RESET))
                startRestartDevice();
            else
                processNextStep();
        }

        /// <summary>
        /// Always waits restartDuration, including when startPostResetRestart skipped the restart.
        /// </summary>
        private void startPostResetRestartDelay()
        {
            m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartPostResetRestartDelay");
            DispatcherTimer timer = new DispatcherTimer { Interval = restartDuration };
            timer.Tick += delegate (object s, EventArgs e)
            {
                timer.Stop();
                processNextStep();
            };
            timer.Start();
        }

        /// <summary>
        /// Resolves every parameter to its first writable tree node before writing any of them. A
        /// missing list or no writable node throws. A null or empty input gives an empty list, and
        /// the sequence continues at once.
        /// </summary>
        private void startNonVersionCheckedWriteParameters()
        {
            m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartNonVersionCheckedWriteParameters");
            m_NonVersionWriteTreeNodes = new List<IBaseTreeNode>();
            if (nonVersionCheckedWriteParameters != null)
                foreach (IBaseParameter para in nonVersionCheckedWriteParameters)
                {
                    IList<IBaseTreeNode> treeNodeList = m_database.currentTreeTable.getParameterTreeNodes(para);
                    if (treeNodeList == null)
                        throw new Exception(@"Unable to write Parameter:" + para.id);
                    IBaseTreeNode treeNode = treeNodeList.Where(tn => tn.isItemWriteable).FirstOrDefault();
                    if (treeNode == null)
                        throw new Exception(@"Unable to write Parameter:" + para.id);
                    m_NonVersionWriteTreeNodes.Add(treeNode);
                }
            m_nNonVersionWriteTreeNodeIndex = 0;
            writeNextNonVersionCheckedParameter();
        }

        /// <summary>
        /// Writes the nodes one at a time, each started from the previous one's callback. With
        /// three nodes, the counter goes 1, 2, 3 for elements 0, 1, 2, and reaching 4 moves on to
        /// the next step.
        /// </summary>
        private void writeNextNonVersionCheckedParameter()
        {
            m_nNonVersionWriteTreeNodeIndex++;
            if (m_nNonVersionWriteTreeNodeIndex <= m_NonVersionWriteTreeNodes.Count)
            {
                writeLogLine(@"Writing:" + m_NonVersionWriteTreeNodes[m_nNonVersionWriteTreeNodeIndex - 1].treeItemParameter.ToString() + @":" + m_NonVersionWriteTreeNodes[m_nNonVersionWriteTreeNodeIndex - 1].treeItemParameter.Value);
                m_applicationRemoteControl.beginWriteTreeNodes(new IBaseTreeNode[] { m_NonVersionWriteTreeNodes[m_nNonVersionWriteTreeNodeIndex-1] }, false, false, false, false, CAsyncCommResult.wrap(nonVersionCheckedWriteCallback), false, null);
            }
            else
                processNextStep();
        }

        /// <summary>
        /// Success starts the next write. Any failure closes the window, leaving the remaining
        /// parameters unwritten.
        /// </summary>
        private void nonVersionCheckedWriteCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result == AsyncCommResult.SUCCEEDED)
                writeNextNonVersionCheckedParameter();
            else
            {
                writeLogLine(@"nonVersionCheckedWrite: a_result==" + a_result);
                close();
            }
        }

        /// <summary>
        /// A zero or negative delay continues at once. Otherwise a one-shot timer stops itself and
        /// advances.
        /// </summary>
        private void startPostNonVersionCheckWriteParametersDelay()
        {
            m_ctrlProgressBar.IsIndeterminate = true;
            if (postNonVersionCheckWriteParametersDelay.TotalSeconds > 0)
            {
                DispatcherTimer timer = new DispatcherTimer { Interval = postNonVersionCheckWriteParametersDelay };
                timer.Tick += delegate (object s, EventArgs e)
                {
                    timer.Stop();
                    processNextStep();
                };
                timer.Start();
            }
            else
                processNextStep();
        }

        /// <summary>
        /// Writes the backup back only when one was read. It clears the modified state and connects
        /// to the device, with versionCheckOnBackupRestore passed to the connect call.
        /// </summary>
        private void startWriteAllParametersForRestore()
        {
            if (needsDataBackup)
            {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartWriteAllParametersForRestore");
                m_applicationRemoteControl.clearModified();
                m_applicationRemoteControl.beginConnectToDevice(m_connectGuid, CAsyncCommResult.wrap(startWriteAllParametersForRestoreCallback), versionCheckOnBackupRestore, null);
            }
            else
                processNextStep();
        }

        /// <summary>
        /// Holds the message box provider that was replaced for the restore write. Being non-null
        /// tells writeParametersForRestoreCallback that it still has to put that provider back.
        /// </summary>
        private IMessageBoxProvider m_defaultProvider = null;

        /// <summary>
        /// A version-converted callback returns without advancing. On a successful connect it
        /// records the connection and swaps in a COKMessageBoxProvider for the complete-device
        /// write. writeParametersForRestoreCallback reads the recorded error from that provider
        /// afterwards.
        /// </summary>
        private void startWriteAllParametersForRestoreCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_bVersionConverted)
                return;
            if (a_result == AsyncCommResult.DISAPPROVED || a_result == AsyncCommResult.ABORT_BY_USER)
            {
                writeLogLine(@"startWriteAllParametersForRestore abort by user.");
                close();
                return;
            }
            if (a_result == AsyncCommResult.SUCCEEDED)
            {
                m_bConnected        = true;
                m_defaultProvider   = (IMessageBoxProvider)m_database.getAdditionalValue(@"MessageBoxProvider");
                COKMessageBoxProvider mbp = new COKMessageBoxProvider();
                m_database.setAdditionalValue(@"MessageBoxProvider", mbp);
                m_applicationRemoteControl.beginWriteCompleteDevice(CAsyncCommResult.wrap(writeParametersForRestoreCallback), null, false);
            }
            else
            {
                writeLogLine(@"startWriteAllParametersForRestore: a_result=="+a_result);
                close();
            }
        }

        /// <summary>
        /// Puts the original message box provider back first, so it is restored on every path
        /// below. An error recorded by the temporary provider ends the run with its message. Abort
        /// closes, success disconnects, and anything else closes.
        /// </summary>
        private void writeParametersForRestoreCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_bVersionConverted)
                return;
            if (m_defaultProvider != null)
            {
                COKMessageBoxProvider mbp = m_database.getAdditionalValue(@"MessageBoxProvider") as COKMessageBoxProvider;
                m_database.setAdditionalValue(@"MessageBoxProvider", m_defaultProvider);
                m_defaultProvider = null;

                if (mbp.hasError)
                {
                    processError(mbp.errorMessage);
                    return;
                }
            }

            if (a_result == AsyncCommResult.DISAPPROVED || a_result == AsyncCommResult.ABORT_BY_USER)
            {
                writeLogLine(@"writeParametersForRestore abort by user.");
                close();
                return;
            }
            if (a_result == AsyncCommResult.SUCCEEDED)
                m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGuid, CAsyncCommResult.wrap(writeParametersForRestoreDisconnectCallback), null);
            else
            {
                writeLogLine(@"writeParametersForRestore a_result=="+a_result);
                close();
            }
        }

        /// <summary>
        /// Clears m_bConnected before checking the result, so cleanup does not disconnect again.
        /// Only success advances.
        /// </summary>
        private void writeParametersForRestoreDisconnectCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            m_bConnected = false;
            if (a_result == AsyncCommResult.DISAPPROVED || a_result == AsyncCommResult.ABORT_BY_USER)
            {
                writeLogLine(@"writeParametersForRestoreDisconnect abort by user");
                close();
                return;
            }
            if (a_result == AsyncCommResult.SUCCEEDED)
                processNextStep();
            else
            {
                writeLogLine(@"writeParametersForRestoreDisconnect a_result=="+a_result);
                close();
            }
        }

        /// <summary>
        /// Restarts the device only if POST_BACKUP_RESTORE is set and a restart parameter exists.
        /// startRestartDevice prefers the post-backup parameter for this action when it is set.
        /// </summary>
        private void startPostBackupRestart()
        {
            if ((restartParameter != null) && ((restartConditions & RestartConditions.POST_BACKUP_RESTORE) == RestartConditions.POST_BACKUP_RESTORE))
                startRestartDevice();
            else
                processNextStep();
        }

        /// <summary>
        /// Successful end: it plays a sound, reloads defaults, clears the modified state, unlocks
        /// and moves to the finish page, then releases resources. The finish page receives no error
        /// text on this path.
        /// </summary>
        private void moveFinish()
        {
            writeLogLine(@"moveFinish()");
            SystemSounds.Asterisk.Play();
            m_applicationRemoteControl.loadDefaults();
            m_applicationRemoteControl.clearModified();
            allowMoveNext = true;
            (this.getLogicalParentByType(typeof(CWizardControl)) as CWizardControl).moveNext();
            cleanup();
        }

        /// <summary>
        /// Chooses the parameter to write from the current action. PreBootloaderRestart2 uses the
        /// second restart parameter. PostBackupRestart uses the post-backup parameter when it is
        /// set. All other cases use restartParameter.
        /// </summary>
        private void startRestartDevice()
        {
            m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartRestartDevice");
            if (m_currentAction == CurrentAction.PreBootloaderRestart2)
                writeParameterToDevice(restartParameter2.communicationItem, restartValue2);
            else if (m_currentAction == CurrentAction.PostBackupRestart && postBackupRestoreRestartParameter != null)
                writeParameterToDevice(postBackupRestoreRestartParameter.communicationItem, postBackupRestoreRestartValue);
            else
                writeParameterToDevice(restartParameter.communicationItem, restartValue);
        }

        /// <summary>
        /// Writes one value through the database's communication adapter. Both result handlers are
        /// attached before connecting, so an early result is not missed. On success it disconnects,
        /// disposes the adapter and advances. On error it does the same cleanup and ends the run
        /// with the adapter's error text. An exception from the connect or write call is not caught
        /// here.
        /// </summary>
        private void writeParameterToDevice(string a_strCommItem, string a_strCommValue)
        {
            bool bConnected = false;
            IEasyCommunicationAdapter communication = (IEasyCommunicationAdapter)m_database.getAdditionalValue(@"EasyCommunicationAdapter");
            communication.invokeObject = m_invoker;
            communication.writeAsyncResultEvent += delegate (object s, IWriteItemEventArg e)
            {
                writeLogLine(@"writeParameterToDevice():writeAsyncResultEvent() " + m_currentAction.ToString());
                communication.invokeObject = null;
                if (bConnected)
                    communication.getClientConnection().disconnectFromDevice();
                communication.Dispose();
                writeLogLine(@"writeParameterToDevice():disconnectFromDevice() " + m_currentAction.ToString());
                processNextStep();
            };
            communication.errorResultEvent += delegate (object s, IErrorEventArg e)
            {
                writeLogLine(@"writeParameterToDevice():errorResultEvent() " + m_currentAction.ToString());
                communication.invokeObject = null;
                if (bConnected)
                    communication.getClientConnection().disconnectFromDevice();
                communication.Dispose();
                writeLogLine(@"writeParameterToDevice():disconnectFromDevice() " + m_currentAction.ToString());
                processError(e.error);
            };
            writeLogLine(@"writeParameterToDevice():connectToDevice() " + m_currentAction.ToString());
            communication.getClientConnection().connectToDevice();
            // Set only after connectToDevice returns, so the handlers disconnect only a connection
            // that was actually opened.
            bConnected = true;
            writeLogLine(@"writeParameterToDevice():writeAsync(" + a_strCommItem + @"," + a_strCommValue + @") " + m_currentAction.ToString());
            communication.writeAsync(a_strCommItem, a_strCommValue);
        }

        /// <summary>
        /// The check after the first flash runs only when a second image exists. When
        /// restartCheckParameter is set, it connects and polls that parameter until it reports the
        /// finish value. Otherwise it continues at once.
        /// </summary>
        private void startRestartFinishCheck(bool a_bSecond)
        {
            if (!a_bSecond && string.IsNullOrEmpty(fileName2))
            {
                processNextStep();
                return;
            }
            if (restartCheckParameter != null)
            {
                m_ctrlSubFunctionNameTextBlock.Text = m_rm.getString(@"strStartRestartDevice");
                m_applicationRemoteControl.beginConnectToDevice(m_connectGuid, CAsyncCommResult.wrap(restartFinishConnectCallback), false, null);
            }
            else
                processNextStep();
        }

        /// <summary>
        /// Records the open connection before the first read, so cleanup can disconnect it if the
        /// run ends during polling.
        /// </summary>
        private void restartFinishConnectCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result == AsyncCommResult.ABORT_BY_USER || a_result == AsyncCommResult.DISAPPROVED)
            {
                writeLogLine(@"restartFinishConnect abort by user.");
                close();
                return;
            }
            if (a_result == AsyncCommResult.SUCCEEDED)
            {
                m_bConnected = true;
                readRestartCheckParameter();
            }
            else
            {
                writeLogLine(@"restartFinishConnect a_result=="+a_result);
                close();
            }
        }

        /// <summary>
        /// Reads the first readable tree node of restartCheckParameter, throwing if there is none.
        /// Its callback calls this method again until the value matches.
        /// </summary>
        private void readRestartCheckParameter()
        {
            IBaseTreeNode treeNode = m_database.currentTreeTable.getParameterTreeNodes(restartCheckParameter).Where(tn => tn.isItemReadable).FirstOrDefault();
            if (treeNode == null)
                throw new Exception(@"Unable to read Parameter:" + restartCheckParameter.id);

            m_applicationRemoteControl.beginReadTreeNodes(
                new IBaseTreeNode[] { treeNode }, false, false, false, false, CAsyncCommResult.wrap(restartFinishCallback), null);
        }
        
        /// <summary>
        /// Compares the read value with restartCheckFinishValue. With a finish value of "1", a read
        /// of "0" starts another read straight away with no pause, and "1" disconnects. Abort or a
        /// failed read closes the window.
        /// </summary>
        private void restartFinishCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result == AsyncCommResult.ABORT_BY_USER || a_result == AsyncCommResult.DISAPPROVED)
            {
                writeLogLine(@"restartFinish abort by user.");
                close();
                return;
            }
            if (a_result == AsyncCommResult.SUCCEEDED)
            {
                if (restartCheckParameter.Value == restartCheckFinishValue)
                {
                    m_applicationRemoteControl.beginDisconnectFromDevice(m_connectGuid, CAsyncCommResult.wrap(restartFinishDisconnectCallback), null);
                }
                else
                    readRestartCheckParameter();
            }
            else
            {
                writeLogLine(@"restartFinish a_result=="+a_result);
                close();
            }
        }
        
        /// <summary>
        /// On abort, m_bConnected stays true, so cleanup still disconnects. On any other result it
        /// is cleared first. Only success advances.
        /// </summary>
        private void restartFinishDisconnectCallback(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag)
        {
            if (a_result == AsyncCommResult.ABORT_BY_USER || a_result == AsyncCommResult.DISAPPROVED)
            {
                writeLogLine(@"restartFinishDisconnect abort by user.");
                close();
                return;
            }
            m_bConnected        = false;
            if (a_result == AsyncCommResult.SUCCEEDED)
                processNextStep();
            else
            {
                writeLogLine(@"restartFinishDisconnect a_result=="+a_result);
                close();
            }
        }

        /// <summary>
        /// Lets the Closing handler pass without the abort prompt once close() has been called.
        /// </summary>
        private bool m_bAllowClose = false;
        private bool m_bInClosing = false;
        private bool m_bForceCloseInClosing = false;
        /// <summary>
        /// Ends the run by closing the hosting window, and the Closing handler then runs cleanup.
        /// Inside that handler, calling Close again is avoided: close() only sets the force flag,
        /// and the handler lets the pending close go ahead.
        /// </summary>
        private void close()
        {
            if (m_bInClosing)
            {
                m_bForceCloseInClosing = true;
                return;
            }

            m_bAllowClose = true;

            m_timer.Stop();
            (this.getLogicalParentByType(typeof(Window)) as Window).Close();
        }

        /// <summary>
        /// Logs the effective inputs at the start of the run. Optional parameters are written only
        /// when set. The reset arrays are logged entry by entry using resetParameter's length as
        /// the bound.
        /// </summary>
        private void writeSettingLog()
        {
            writeLogLine(@"fileName:" + fileName);
            writeLogLine(@"connection:" + connection);
            writeLogLine(@"needsDataBackup:" + needsDataBackup);
            writeLogLine(@"versionCheckOnBackupRestore:" + versionCheckOnBackupRestore);
            writeLogLine(@"userLevel:" + userLevel);
            writeLogLine(@"updatedVERVersion:" + updatedVERVersion);
            if (resetParameter != null)
            {
                for (int i = 0; i < resetParameter.Length; i++)
                {
                    writeLogLine(@"resetParameter[" + i + @"]:" + resetParameter[i]);
                    writeLogLine(@"resetValue[" + i + @"]:" + resetValue[i]);
                    writeLogLine(@"resetDuration[" + i + @"]:" + resetDuration[i].TotalSeconds);
                }
            }
            if (restartParameter != null)
            {
                writeLogLine(@"restartParameter:" + restartParameter);
                writeLogLine(@"restartValue:" + restartValue);
            }
            if (restartParameter2 != null)
            {
                writeLogLine(@"restartParameter2:" + restartParameter2);
                writeLogLine(@"restartValue2:" + restartValue2);
            }
            if (postBackupRestoreRestartParameter != null)
            {
                writeLogLine(@"postBackupRestoreRestartParameter:" + postBackupRestoreRestartParameter);
                writeLogLine(@"postBackupRestoreRestartValue:" + postBackupRestoreRestartValue);
            }
            writeLogLine(@"restartDuration:" + restartDuration.TotalSeconds);
            writeLogLine(@"postUpdateDelay:" + postUpdateDelay.TotalSeconds);
            if (preUpdateWriteParameter != null)
            {
                writeLogLine(@"preUpdateWriteParameter:" + preUpdateWriteParameter);
                writeLogLine(@"preUpdateWriteValue:" + preUpdateWriteValue);
            }
            writeLogLine(@"postPreUpdateWriteParameterDelay:" + postPreUpdateWriteParameterDelay);
            if (preUpdate2WriteParameter != null)
            {
                writeLogLine(@"preUpdate2WriteParameter:" + preUpdate2WriteParameter);
                writeLogLine(@"preUpdate2WriteValue:" + preUpdate2WriteValue);
            }
            writeLogLine(@"postPreUpdate2WriteParameterDelay:" + postPreUpdate2WriteParameterDelay);
            if (postRestartWriteParameter != null)
            {
                writeLogLine(@"postRestartWriteParameter:" + postRestartWriteParameter);
                writeLogLine(@"postRestartWriteValue:" + postRestartWriteValue);
            }
            writeLogLine(@"restartConditions:" + restartConditions);
            if (nonVersionCheckedWriteParameters != null)
                foreach (IBaseParameter para in nonVersionCheckedWriteParameters)
                    writeLogLine(@"nonVersionCheckedWriteParameter:" + para);
            writeLogLine(@"postNonVersionCheckWriteParametersDelay:" + postNonVersionCheckWriteParametersDelay);
            if (preUpdateCheckParameter != null)
            {
                writeLogLine(@"preUpdateCheckParameter:" + preUpdateCheckParameter);
                writeLogLine(@"preUpdateMinValue:" + preUpdateMinValue);
                writeLogLine(@"preUpdateMaxValue:" + preUpdateMaxValue);
                writeLogLine(@"preUpdateCheckErrorMessage:" + preUpdateCheckErrorMessage);
            }
            if (restartCheckParameter != null)
            {
                writeLogLine(@"restartCheckParameter:" + restartCheckParameter);
                writeLogLine(@"restartCheckFinishValue:" + restartCheckFinishValue);
            }
            if (!string.IsNullOrEmpty(fileName2))
            {
                writeLogLine(@"fileName2:" + fileName2);
                writeLogLine(@"firmwareUpdate2Message:" + firmwareUpdate2Message);
            }
        }
    }
}

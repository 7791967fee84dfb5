/*
 * Reads and writes parameter values on a memory device by mapping each parameter to a
 * CCommunicationCommand and moving whole CEEpromBlock areas through a swappable transport, while
 * presenting itself as a local server connection. The constructor sets up two fixed blocks, and
 * setCommunicationParameters picks the transport, sets the mode flags and appends CRC blocks.
 * readGroupAsync and writeGroupAsync pick the blocks that hold the commands and run the transfer
 * on a thread-pool worker. Progress, error flags and the running and abort flags live in fields
 * shared by the caller and the worker, and getAsyncGroupState reads them. A new action first polls
 * every 20 ms until the previous worker clears m_bCurrentActionRunning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseResourceManager;
using Microsoft.Win32;

namespace IXRIRIO.SdcMemoryPen
{
    public class CSdcMemoryPen : IRemoteClientConnection, IClientConnection, IClientDeviceCommunication
    {
        #region IRemoteClientConnection Members

        private bool m_bIsServerConnected = false;
        /// <summary>
        /// Set from the "ParametersInLargeMempen" communication parameter and passed to every
        /// CCommunicationCommand built for a read or write.
        /// </summary>
        private bool m_bParametersInLargeMempen = false;

        /// <summary>
        /// Starts as the file transport and is replaced on every setCommunicationParameters call,
        /// so that call decides which transport is used afterwards.
        /// </summary>
        private IMemPenCommunication m_memPenCommunication = new CMemPenFileCommunication();

        private CBaseLanguageResourceManager m_rm = new CBaseLanguageResourceManager("SdcMemPenGUILanguages.xml");

        /// <summary>
        /// The first two entries always come from the constructor; setCommunicationParameters trims
        /// the list back to them before it appends blocks for the "CRC" keys, so repeated calls
        /// don't pile up blocks.
        /// </summary>
        private List<CEEpromBlock> m_eepromBlocks;

        public CSdcMemoryPen()
        {
            // These two blocks stay in the list whatever parameters are set later; their numeric
            // arguments are read by CEEpromBlock.
            m_eepromBlocks = new List<CEEpromBlock>
                                 {
                                     new CEEpromBlock( 0, 6, 6, false, m_rm),
                                     new CEEpromBlock( 8, 6, 14, false, m_rm)
                                 };
        }

        /// <summary>
        /// int.MaxValue is reported both ways, so callers see no transfer-rate limit.
        /// </summary>
        public int bytesPerSecondFromServer
        {
            get { return int.MaxValue; }
        }

        public int bytesPerSecondToServer
        {
            get { return int.MaxValue; }
        }

        /// <summary>
        /// The arguments are ignored; connecting only sets the flag.
        /// </summary>
        public void connectToServer(object[] a_args)
        {
            m_bIsServerConnected = true;
        }

        /// <summary>
        /// This also clears the device flag without calling the transport's disconnect, so a later
        /// setCommunicationParameters won't reconnect the device.
        /// </summary>
        public void disconnectFromServer()
        {
            m_bIsServerConnected = false;
            m_bConnectedToDevice = false;
        }

        public bool isServerConnected
        {
            get { return m_bIsServerConnected; }
        }

        public bool isLocalConnection
        {
            get { return true; }
        }

        /// <summary>
        /// A fixed 1 ms is reported because nothing is measured for a local connection.
        /// </summary>
        public System.TimeSpan pingTime
        {
            get { return System.TimeSpan.FromMilliseconds(1.0); }
        }

        public event RequestPasswordDelegate requestPasswordEvent;

        #endregion

        #region IRemoteItemSetContainer Members

        /// <summary>
        /// Both members are empty; there are no groups or type names to keep.
        /// </summary>
        public void clearAllGroups()
        {
        }

        public void setScmTypeName(string a_strTypeName)
        {
        }

        #endregion

        #region IClientDeviceCommunication Members

        /// <summary>
        /// The flag is set only after the transport's connect returns, so a throwing connect leaves
        /// m_bConnectedToDevice false.
        /// </summary>
        public void connectToDevice()
        {
            m_memPenCommunication.connectToDevice();
            m_bConnectedToDevice = true;
        }

        /// <summary>
        /// The flag is cleared before the transport is closed, so it is false even if the
        /// transport's disconnect throws.
        /// </summary>
        public void disconnectFromDevice()
        {
            m_bConnectedToDevice = false;
            m_memPenCommunication.disconnectFromDevice();
        }

        public string connection
        {
            get
            {
                return m_memPenCommunication == null ? "COM1" : m_memPenCommunication.connection;
            }
            set
            {
                m_memPenCommunication.connection = value;
            }
        }

        /// <summary>
        /// First fills COM0 to COM255 (256 names), then rebuilds the list from the serial ports in
        /// the registry. If the key can't be opened, comNumbers stays empty and the list is still
        /// cleared, so the result is empty. The 256-name list is returned only when an exception is
        /// thrown before Clear runs.
        /// </summary>
        public IList<string> getPossibleConnections()
        {
            var connections = new List<string>();
            for (int i = 0; i < 256; i++)
            {
                connections.Add("COM" + i.ToString());
            }

            try
            {
                var comNumbers = new List<int>();
                RegistryKey oRegKey64;
                oRegKey64 = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");
                if (oRegKey64 != null)
                {
                    string[] slNames = oRegKey64.GetValueNames();

                    foreach (string sKeyName in slNames)
                    {
                        // Each value under this key is a port name; only values starting with
                        // "COM" are kept.
                        string port = oRegKey64.GetValue(sKeyName).ToString();

                        if (port.StartsWith("COM"))
                        {
                            try
                            {
                                // For "COM12", Substring(3) gives "12" and yields 12. A suffix
                                // that Int32.Parse rejects skips just that value.
                                comNumbers.Add(Int32.Parse(port.Substring(3)));
                            }
                            catch (System.Exception)
                            {
                                continue;
                            }
                        }
                    }

                    oRegKey64.Close();
                }

                // Sorting the numbers rather than the strings puts COM2 before COM10.
                comNumbers.Sort();

                connections.Clear();
                foreach (var comNumber in comNumbers)
                {
                    connections.Add("COM" + comNumber.ToString());
                }

            }
            catch (System.Exception)
            {
                    //if not found use standard list
            }

            return connections;
        }

        /// <summary>
        /// Set from the "FillWithZero" parameter. In writeGroupAsync it replaces reading the partly
        /// used blocks with fillWithZero and drops their bytes from the progress total.
        /// </summary>
        private bool fillWithZeroMode
        {
            get;
            set;
        }

        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            // Removes the blocks added by earlier calls and keeps the constructor's two fixed
            // blocks.
            while (m_eepromBlocks.Count > 2)
            {
                m_eepromBlocks.RemoveAt(m_eepromBlocks.Count-1);
            }

            // The current port name is saved so the newly built transport takes it over.
            string currentCon = "COM1";

            if (m_memPenCommunication != null)
            {
                currentCon = m_memPenCommunication.connection;
            }

            // The old transport is closed before it is replaced, and the new one is reconnected at
            // the end.
            if (m_bConnectedToDevice)
            {
                m_memPenCommunication.disconnectFromDevice();
            }

            // Serial transport by default; a "filename" key in the loop swaps in the file
            // transport.
            m_memPenCommunication = new CMemPenCommunication(m_rm);

            foreach (var kvp in a_communicationParameters)
            {
                if (kvp.Key == "FillWithZero")
                {
                    // bool.Parse throws a FormatException for any text other than "true" or
                    // "false" (case ignored), and the exception leaves this method.
                    fillWithZeroMode = bool.Parse(kvp.Value);
                }

                if (kvp.Key.StartsWith("CRC"))
                {
                    // Every key starting with "CRC" adds one block built from its value.
                    // SortedList hands the keys over in sorted order, so the blocks are appended
                    // in that order.
                    m_eepromBlocks.Add(new CEEpromBlock(kvp.Value, m_rm));
                }

                // A "Filename" key selects file communication, whatever its position among the
                // keys; matched as the file transport reads it (case and spaces ignored).
                if (kvp.Key.ToLowerInvariant().Trim() == "filename")
                {
                    m_memPenCommunication = new CMemPenFileCommunication();
                }

                if (kvp.Key == "ParametersInLargeMempen")
                {
                    m_bParametersInLargeMempen = System.Boolean.Parse(kvp.Value);
                }
                    
            }

            // This runs after the loop, so it reaches whichever transport the keys chose. The
            // whole parameter list is then passed on for the transport to read its own settings.
            m_memPenCommunication.connection = currentCon;
            m_memPenCommunication.setCommunicationParameters(a_communicationParameters);

            if (m_bConnectedToDevice)
            {
                m_memPenCommunication.connectToDevice();
            }

        }

        /// <summary>
        /// The two getters below are not implemented and throw.
        /// </summary>
        public string getCommunicationParameter(string a_strParameterName)
        {
            throw new System.NotImplementedException();
        }

        public IList<string> getCommunicationParameterNames()
        {
            throw new System.NotImplementedException();
        }

        #endregion

        #region IRemoteServerConnection Members

        public TServerProperties getServerProperties()
        {
            // Advertises a single group with no item limit and reports this machine and user.
            return new TServerProperties
            {
                bAdditionalServices = false,
                bMultiSCM = false,
                bReadOnly = false, 
                bWebServer = false,
                nMaxGroups = 1,
                nMaxItems = int.MaxValue,
                nServerCommandDelay = 1,
                strComputerName = System.Environment.MachineName,
                strServer = "local Mempen Server",
                strUserName = System.Environment.UserName
            };
        }

        /// <summary>
        /// The language is stored in the resource manager that the blocks and the transport also
        /// get.
        /// </summary>
        public string language
        {
            get
            {
                return m_rm.currentLanguage;
            }
            set
            {
                m_rm.setLanguage(value);
            }
        }

        public void releaseAdditonalService(int a_nHandle)
        {
            throw new System.NotImplementedException();
        }

        public int requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams)
        {
            throw new System.NotImplementedException();
        }

        public string[] getNotificationMethod()
        {
            throw new System.NotImplementedException();
        }

        public void setNotificationMethod(string[] a_strParams)
        {
            throw new System.NotImplementedException();
        }

        public void testNotification()
        {
            throw new System.NotImplementedException();
        }

        #endregion

        #region IRemoteOnlineParameterSet Members

        public IList<TOnlineMonitoringFunctionDesc> getMonitorFunctions()
        {
            throw new System.NotImplementedException();
        }

        public void unregisterMonitorFunction(System.Guid a_functionDescGuid)
        {
            throw new System.NotImplementedException();
        }

        public void registerMonitorFunction(ref TOnlineMonitoringFunctionDesc a_monitorFunctionDesc)
        {
            throw new System.NotImplementedException();
        }

        #endregion

        #region IClientDeviceCommunication Members

        public string scmTypeName
        {
            get 
            {
                return "SdcMemoryPen";
            }
        }

        public string moduleName
        {
            get 
            {
                return "SdcMemoryPen";
            }
        }

        /// <summary>
        /// This asks the transport each time; it doesn't read m_bConnectedToDevice.
        /// </summary>
        public bool isDeviceConnected
        {
            get { return m_memPenCommunication.isMempenConnected; }
        }

        /// <summary>
        /// The group name is ignored. Only the shared progress and error state is reset.
        /// </summary>
        public void clearGroup(string a_strGroupName)
        {
            m_nCurrentProgress = 0;
            m_currentErrorState = RWParameterErrorEnum.noError;
        }

        /// <summary>
        /// Total bytes of all blocks in the current action, and bytes of the blocks already
        /// finished; progressCallback uses both.
        /// </summary>
        private int m_nCurrentActionBytesCount;
        private int m_nCurrentActionBytesDone;
        /// <summary>
        /// Remembers whether connectToDevice was called, so setCommunicationParameters can
        /// reconnect the new transport.
        /// </summary>
        private bool m_bConnectedToDevice;

        /// <summary>
        /// Passed to readBlock and writeBlock as their progress delegate. a_nByteProgress counts
        /// within the current block and is added to the bytes of earlier blocks. The factor 99
        /// keeps the value below 100 until the worker sets 100 itself: with 20 bytes in total, 6
        /// done and 4 in progress, 99 * 10 / 20 = 49. The abort flag is handed back on every call.
        /// </summary>
        private void progressCallback(int a_nByteProgress, out bool a_bAbort)
        {
            a_bAbort = m_bAbortCurrentAction;
            int bytesDone = m_nCurrentActionBytesDone + a_nByteProgress;

            m_nCurrentProgress = (byte)(99 * bytesDone / m_nCurrentActionBytesCount);
        }

        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            // Blocks the caller until the previous worker has set m_bCurrentActionRunning to
            // false.
            while (m_bCurrentActionRunning)
            {
                Thread.Sleep(20);
            }

            m_nCurrentProgress = 0;
            m_currentErrorState = RWParameterErrorEnum.noError;
            m_bAbortCurrentAction = false;

            // A single "isLargeMempen" parameter is answered at once from the transport, on the
            // calling thread with no worker, and progress is set straight to 100.
            if ((a_Parameters.Count == 1) && (a_Parameters[0].id == "isLargeMempen"))
            {
                try
                {
                    a_Parameters[0].data = m_memPenCommunication.isLargeMempen.ToString();
                    a_Parameters[0].errorEnum = RWParameterErrorEnum.noError;
                }
                catch (System.Exception ex)
                {
                    a_Parameters[0].errorText = ex.Message;
                    a_Parameters[0].errorEnum = RWParameterErrorEnum.generalDeviceFail;
                }
                a_Parameters[0].timeStamp = CPerformanceCounter.getAbsoluteMS();
                m_nCurrentProgress = 100;
                return;
            }

            var commands = new List<CCommunicationCommand>(a_Parameters.Count);
            foreach (var parameter in a_Parameters)
            {
                var comCommand = new CCommunicationCommand(parameter, m_bParametersInLargeMempen);
                commands.Add(comCommand);
            }

            // This is a deferred LINQ query. It runs again each time it is enumerated, here for
            // the duplicate check, the byte count and on the worker thread.
            var blocksToRead = m_eepromBlocks.Where(currentBlockToTest => commands.Any(command => currentBlockToTest.containsCommand(command)));

            // Two selected blocks with the same address, CRC address and large-EEPROM flag make
            // the method throw on the caller's thread. This happens before m_bCurrentActionRunning
            // is set, so no worker starts and later calls don't wait.
            var groups = blocksToRead.GroupBy(block => new {block.address, block.crcAddress, block.isInLargeEEProm}).Where(g =>g.Count() > 1).Select(g => g.Key);

            if (groups.Any()) throw new Exception("Duplicate block information. Please check CRC-Blocks-Information in _SDC_ Table. (do not include the default header of the 32 first bytes)");

            // The progress total is the sum of the selected blocks' lengths, so progressCallback
            // can scale against it.
            m_nCurrentActionBytesCount = 0;
            m_nCurrentActionBytesDone = 0;

            foreach (var currentBlockToRead in blocksToRead)
            {
                m_nCurrentActionBytesCount += currentBlockToRead.length;
            }

            WaitCallback dlgReadWork =
                delegate
                    {
                        try
                        {
                            foreach (var currentBlockToRead in blocksToRead)
                            {
                                // This query is deferred too and runs again in both the success
                                // and the error branch.
                                var blockToReadCommands = commands.Where(command => currentBlockToRead.containsCommand(command));

                                try
                                {
                                    // Abort is checked before and after each block's read.
                                    // Breaking after a read skips getData, so parameters of that
                                    // block keep their old values and timestamps.
                                    if (m_bAbortCurrentAction)
                                    {
                                        break;
                                    }

                                    currentBlockToRead.readBlock(m_memPenCommunication, progressCallback);

                                    if (m_bAbortCurrentAction)
                                    {
                                        break;
                                    }

                                    foreach (var commmand in blockToReadCommands)
                                    {
                                        // getData fills the parameter from the block's buffer, and
                                        // the timestamp marks it as done.
                                        currentBlockToRead.getData(commmand);
                                        commmand.rwParameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // A failing block marks only its own commands, and the loop
                                    // goes on with the next block.
                                    foreach (var commmand in blockToReadCommands)
                                    {
                                        m_currentErrorState |= RWParameterErrorEnum.generalDeviceFail;
                                        commmand.rwParameter.errorEnum = RWParameterErrorEnum.generalDeviceFail;
                                        commmand.rwParameter.errorText = ex.Message;
                                        commmand.rwParameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                                    }
                                }
                                finally
                                {
                                    // The block's bytes count even when it fails or aborts, so
                                    // later progress starts from the right base.
                                    m_nCurrentActionBytesDone += currentBlockToRead.length;
                                }
                            }

                            // A parameter whose timestamp is still 0 was not covered by any
                            // selected block. This check is skipped after an abort.
                            if(!m_bAbortCurrentAction)
                            {
                                foreach (var commmand in commands)
                                {
                                    if(commmand.rwParameter.timeStamp == 0)
                                    {
                                        m_currentErrorState |= RWParameterErrorEnum.generalDeviceFail;
                                        commmand.rwParameter.errorEnum = RWParameterErrorEnum.generalDeviceFail;
                                        commmand.rwParameter.errorText = "Parameter is not part of any EEprom area!";
                                        commmand.rwParameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                                    }
                                }
                            }

                            // This is also reached after an abort, so progress ends at 100 even
                            // when blocks were skipped.
                            m_nCurrentProgress = 100;
                        }
                        finally
                        {
                            // The flag is cleared in finally so waiting callers go on even if the
                            // worker throws.
                            m_bCurrentActionRunning = false;
                        }
                    };

            // The flag is set before queueing so any wait loop started right after this call sees
            // the action as running.
            m_bCurrentActionRunning = true;
            ThreadPool.QueueUserWorkItem( dlgReadWork );
        }

        private bool m_bAbortCurrentAction;
        private bool m_bCurrentActionRunning;
        private RWParameterErrorEnum m_currentErrorState;
        private byte m_nCurrentProgress;

        /// <summary>
        /// Sets the flag that the worker and progressCallback check, then waits for the worker to
        /// end. The group name is ignored. With no action running it returns at once, and the flag
        /// stays set until the next read or write clears it.
        /// </summary>
        public void abortAsyncGroupAction(string a_strGroupName)
        {
            m_bAbortCurrentAction = true;

            while (m_bCurrentActionRunning)
            {
                System.Threading.Thread.Sleep(20);
            }
        }
        
        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            while (m_bCurrentActionRunning)
            {
                Thread.Sleep(20);
            }

            m_nCurrentProgress = 0;
            m_currentErrorState = RWParameterErrorEnum.noError;
            m_bAbortCurrentAction = false;


            var commands = new List<CCommunicationCommand>(a_Parameters.Count);
            foreach (var parameter in a_Parameters)
            {
                var comCommand = new CCommunicationCommand(parameter, m_bParametersInLargeMempen);
                commands.Add(comCommand);
            }

            // Blocks selected by isPartelyUsedByCommands are read into their buffers first, or
            // zero-filled in fill-with-zero mode, before setData and writeBlock run on the blocks
            // that hold the commands.
            var blocksToRead = m_eepromBlocks.Where(currentBlockToTest => currentBlockToTest.isPartelyUsedByCommands(commands));
            var blocksToWrite = m_eepromBlocks.Where(currentBlockToTest => commands.Any(command => currentBlockToTest.containsCommand(command)));

            m_nCurrentActionBytesDone = 0;
            m_nCurrentActionBytesCount = 0;

            // The read bytes count toward the total only when the blocks are really read, not in
            // fill-with-zero mode.
            if (!fillWithZeroMode)
            {
                foreach (var currentBlockToRead in blocksToRead)
                {
                    m_nCurrentActionBytesCount += currentBlockToRead.length;
                }
            }

            foreach (var currentBlockToWrite in blocksToWrite)
            {
                m_nCurrentActionBytesCount += currentBlockToWrite.length;
            }

            WaitCallback dlgWriteWork =
                delegate
                    {
                        try
                        {
                            var readErrorBlocks = new List<CEEpromBlock>();

                            //read blocks partialy     
                            if (!fillWithZeroMode)
                            {
                                foreach (var blockToRead in blocksToRead)
                                {

                                    try
                                    {
                                        try
                                        {
                                            blockToRead.readBlock(m_memPenCommunication, progressCallback);
                                        }
                                        catch (System.Exception ex)
                                        {
                                            // A block that failed to read is remembered so the
                                            // write loop skips it and doesn't write it back. Its
                                            // commands get the error here.
                                            readErrorBlocks.Add(blockToRead);
                                            
                                            m_currentErrorState |= RWParameterErrorEnum.generalDeviceFail;
                                            var blockToReadCommands = commands.Where(command => blockToRead.containsCommand(command));

                                            foreach (var commmand in blockToReadCommands)
                                            {
                                                commmand.rwParameter.errorEnum = RWParameterErrorEnum.generalDeviceFail;
                                                commmand.rwParameter.errorText = ex.Message;
                                                commmand.rwParameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                                            }
                                        }
                                        
                                        // After an abort the worker returns right away. The
                                        // finally blocks still count bytes and clear the running
                                        // flag, but progress isn't set to 100.
                                        if (m_bAbortCurrentAction)
                                        {
                                            return;
                                        }
                                    }
                                    finally
                                    {
                                        m_nCurrentActionBytesDone += blockToRead.length;
                                    }
                                }
                            }
                            else
                            {
                                foreach (var blockToRead in blocksToRead)
                                {
                                    blockToRead.fillWithZero();
                                }
                            }

                            //after reading, write blocks and write back new values
                            foreach (var blockToWrite in blocksToWrite)
                            {
                                if (m_bAbortCurrentAction)
                                {
                                    return;
                                }

                                var blockToWriteCommands = commands.Where(command => blockToWrite.containsCommand(command));

                                try
                                {
                                    // continue runs inside the try, so the finally still adds the
                                    // skipped block's length.
                                    if (readErrorBlocks.Contains(blockToWrite)) continue;

                                    foreach (var commmand in blockToWriteCommands)
                                    {
                                        // Each command's value goes into the block buffer first;
                                        // the whole block is then written in one writeBlock call.
                                        blockToWrite.setData(commmand);
                                    }

                                    if (m_bAbortCurrentAction)
                                    {
                                        return;
                                    }

                                    blockToWrite.writeBlock(m_memPenCommunication, progressCallback);

                                    if (m_bAbortCurrentAction)
                                    {
                                        return;
                                    }

                                    // Timestamps are set only after the block was written, so an
                                    // aborted or failed block leaves them as they were or marks
                                    // them as errors.
                                    foreach (var commmand in blockToWriteCommands)
                                    {
                                        commmand.rwParameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // The error state is OR-combined, so one failed block sets
                                    // generalDeviceFail for the whole action while other blocks
                                    // may still succeed.
                                    m_currentErrorState |= RWParameterErrorEnum.generalDeviceFail;
                                    foreach (var commmand in blockToWriteCommands)
                                    {
                                        commmand.rwParameter.errorEnum = RWParameterErrorEnum.generalDeviceFail;
                                        commmand.rwParameter.errorText = ex.Message;
                                        commmand.rwParameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
                                    }
                                }
                                finally
                                {
                                    m_nCurrentActionBytesDone += blockToWrite.length;
                                }
                            }
                            
                            m_nCurrentProgress = 100;
                        }
                        finally
                        {
                            m_bCurrentActionRunning = false;
                        }
                    };
            // The flag is set before queueing, as in readGroupAsync.
            m_bCurrentActionRunning = true;
            ThreadPool.QueueUserWorkItem( dlgWriteWork );
        }

        
        /// <summary>
        /// Returns the shared fields as they are at this moment; the group name is ignored.
        /// </summary>
        public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
        {
            a_Error = m_currentErrorState;
            a_nProgress = m_nCurrentProgress;
        }

        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            throw new System.NotImplementedException();
        }

        public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}

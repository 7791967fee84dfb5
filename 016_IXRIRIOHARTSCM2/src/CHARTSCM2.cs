/*
 * Implements the module interface on top of one CHART link and routes device traffic through three
 * worker threads: queued writes, queued reads and a cyclic read list. Public calls only enqueue
 * work and then schedule selectRunningThread on the thread pool. Under the object lock, that
 * method parks every thread at its safe point and lets at most one run, preferring writes, then
 * reads, then cyclic reads. Workers call preCommandAction before talking to the device. The first
 * such call after connectToDevice identifies the device and, in remote IO mode, finds the
 * sub-device at the configured card and channel. Dispose stops the threads one after another and
 * then stops the link monitor.
 */
using System;
using System.Threading;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using IXRIRIO.HART;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.HARTSCM2
{
  /// <summary>
  /// Module to communicate with HART field devices
  /// </summary>
  public class CHARTSCM2 : ISCM, IDisposable
	{
		private CHART m_HART = new CHART();
		/// <summary>
		/// Set by connectToDevice and cleared by preCommandAction only after identification
		/// succeeds, so a failed identification is tried again on the next command.
		/// </summary>
		private bool m_bFirstCommand = false;
		private bool m_bConnected = false;
		private String m_strConnection;
		private CHARTWriteThread m_writeThread;
		private CHARTReadThread m_readThread;
		private CHARTCyclicThread m_cycleThread;
		/// <summary>
		/// Stored by setCommunicationParameter and loaded into the link only on the next
		/// connectToDevice.
		/// </summary>
		private String m_strDatabaseFileName = "";
		/// <summary>
		/// Window after the last received answer during which isDeviceConnected returns true
		/// without sending anything.
		/// </summary>
		private readonly TimeSpan IS_CONNECTED_DIST = new TimeSpan(0, 0, 2);

		/// <summary>
		/// Standard constructor.
		/// </summary>
		public CHARTSCM2()
		{
			System.Diagnostics.Trace.WriteLine("CHARTSCM2::CHARTSCM2()");

			// Each worker loop starts at safePoint and no worker holds permission yet, so all wait
			// there until selectRunningThread grants one.
			m_cycleThread = new CHARTCyclicThread(this);
			m_readThread = new CHARTReadThread(this);
			m_writeThread = new CHARTWriteThread(this);

			m_readThread.startThread();
			m_writeThread.startThread();
			m_cycleThread.startThread();
		}

		internal CHART HART
		{
			get
			{
				return m_HART;
			}
		}

		internal RWParameterErrorEnum preCommandAction(out String a_strErrorText)
		{
			a_strErrorText = "";

			if (!m_bConnected)
			{
				return RWParameterErrorEnum.NOTCONNECTED;
			}

			// Identification runs only on the first command after a connect. The device's expanded
			// type and serial are read with short addressing and stored on the link.
			if (m_bFirstCommand)
			{
				CReadWriteParameter serialNumber = new CReadWriteParameter();
				CReadWriteParameter expandedDeviceType = new CReadWriteParameter();

				serialNumber.id = "$$COMMAND0_SERIAL_NUMBER";
				expandedDeviceType.id = "$$COMMAND0_EXPANDED_DEVICE_TYPE";

				// In remote IO mode the remote IO unit itself is addressed first, and then its
				// sub-devices are searched.
				if (m_HART.useRemoteIO)
				{
					m_HART.useRemoteIO = false;
					m_HART.useShortAddressing = true;

					try
					{
						m_HART.readParametersFromDevice(new CReadWriteParameter[] { expandedDeviceType, serialNumber }, false, null);

						if (serialNumber.errorEnum != RWParameterErrorEnum.SUCCESSFUL)
						{
							a_strErrorText = serialNumber.errorText;
							return serialNumber.errorEnum;
						}

						m_HART.remoteIOExpandedDeviceType = UInt16.Parse(expandedDeviceType.data);
						// The serial data is read as six hex digits forming three bytes, high byte
						// first. For example, "0A1B2C" gives 0x0A<<16 | 0x1B<<8 | 0x2C = 0x0A1B2C.
						// Parse or Substring exceptions propagate to the caller, and the
						// workerMain catch blocks mark the parameters PARAMFAIL.
						m_HART.remoteIOSerialNr = Convert.ToInt32(serialNumber.data.Substring(0, 2), 16) << 16
							| Convert.ToInt32(serialNumber.data.Substring(2, 2), 16) << 8
							| Convert.ToInt32(serialNumber.data.Substring(4, 2), 16);
						m_HART.useShortAddressing = false;
						m_HART.expandedDeviceType = m_HART.remoteIOExpandedDeviceType;
						m_HART.serialNumber = m_HART.remoteIOSerialNr;

						m_HART.writeParametersToDevice(new CReadWriteParameter[] {
							new CReadWriteParameter() { id = "$$COMMAND106_FLUSH_DELAYED_RESPONSE_ID" }
							}, null);

						bool bFound = false;

						// Sub-device indices are tried from 1 upward. Each try writes the index,
						// then reads card, channel, serial and type. The loop stops at the first
						// match on the configured card and channel, or at the first failed card
						// read.
						for (ushort nSubDevice = 1; nSubDevice < UInt16.MaxValue; nSubDevice++)
						{
							CReadWriteParameter subDevIdx = new CReadWriteParameter() { id = "$$COMMAND84_SUB_DEVICE_INDEX" };

							subDevIdx.data = nSubDevice.ToString();

							m_HART.writeParametersToDevice(new CReadWriteParameter[] {
									subDevIdx
								}, null);

							CReadWriteParameter serial = new CReadWriteParameter() { id = "$$COMMAND84_SERIAL_NUMBER" };
							CReadWriteParameter expType = new CReadWriteParameter() { id = "$$COMMAND84_EXPANDED_DEVICE_TYPE" };
							CReadWriteParameter card = new CReadWriteParameter() { id = "$$COMMAND84_IO_CARD" };
							CReadWriteParameter channel = new CReadWriteParameter() { id = "$$COMMAND84_IO_CHANNEL" };
							m_HART.readParametersFromDevice(new CReadWriteParameter[] {
								card, channel, serial, expType
								}, false, null);

							if (card.errorEnum != RWParameterErrorEnum.SUCCESSFUL)
							{
								a_strErrorText = card.errorText;
								return card.errorEnum;
							}

							if (Byte.Parse(card.data) == m_HART.remoteIOCard
								&& Byte.Parse(channel.data) == m_HART.remoteIOChannel)
							{
								bFound = true;

								m_HART.expandedDeviceType = UInt16.Parse(expType.data);
								m_HART.serialNumber = Convert.ToInt32(serial.data.Substring(0, 2), 16) << 16
									| Convert.ToInt32(serial.data.Substring(2, 2), 16) << 8
									| Convert.ToInt32(serial.data.Substring(4, 2), 16);

								break;
							}
						}

						if (!bFound)
						{
							a_strErrorText = "No device found at RemoteID Card:" + m_HART.remoteIOCard + ", Channel:" + m_HART.remoteIOChannel;
							return RWParameterErrorEnum.PARAMFAIL;
						}
					}
					finally
					{
						// Remote IO mode is restored on every exit path, including early returns
						// and exceptions, so later commands run in remote IO mode again.
						m_HART.useShortAddressing = false;
						m_HART.useRemoteIO = true;
					}
				}
				else
				{
					m_HART.useShortAddressing = true;

					try
					{
						m_HART.readParametersFromDevice(new CReadWriteParameter[] { expandedDeviceType, serialNumber }, false, null);

						if (serialNumber.errorEnum != RWParameterErrorEnum.SUCCESSFUL)
						{
							a_strErrorText = serialNumber.errorText;
							return serialNumber.errorEnum;
						}

						m_HART.expandedDeviceType = UInt16.Parse(expandedDeviceType.data);
						m_HART.serialNumber = Convert.ToInt32(serialNumber.data.Substring(0, 2), 16) << 16
							| Convert.ToInt32(serialNumber.data.Substring(2, 2), 16) << 8
							| Convert.ToInt32(serialNumber.data.Substring(4, 2), 16);
					}
					finally
					{
						// Short addressing is turned off again on every exit path.
						m_HART.useShortAddressing = false;
					}
				}
			}

			// Reached only when no identification was needed or all of its steps succeeded.
			m_bFirstCommand = false;

			return RWParameterErrorEnum.SUCCESSFUL;
		}

    /// <summary>
    /// Name of module
    /// </summary>
    public string moduleName
		{
			get
			{
				return "HARTSCM2 for CEL-Devices";
			}
		}

		private bool compareFileNames(String a_strName1, String a_strName2)
		{
			// Compares file stems case-insensitively, ignoring folder and extension. For example,
			// "C:\db\Dev.XML" and "dev.xml" match. Two null or empty names also match.
			if (String.IsNullOrEmpty(a_strName1))
			{
				return String.IsNullOrEmpty(a_strName2);
			}

			if (String.IsNullOrEmpty(a_strName2))
			{
				return false;
			}

			return Path.GetFileNameWithoutExtension(a_strName1).ToLowerInvariant() == Path.GetFileNameWithoutExtension(a_strName2).ToLowerInvariant();
		}

    /// <summary>
    /// Connect to device
    /// </summary>
    public void connectToDevice()
		{
			System.Diagnostics.Trace.WriteLine("CHARTSCM2::connectToDevice()");

			// The database is reloaded only when the configured file's stem differs from the
			// loaded one. The configured file must have an .xml extension, in any case.
			if (!compareFileNames(m_HART.databaseFileName, m_strDatabaseFileName))
			{
				if (Path.GetExtension(m_strDatabaseFileName).ToLowerInvariant() != ".xml")
				{
					throw new ArgumentException("Illegal file format for a HART database file.");
				}

				String strName = m_strDatabaseFileName;

				m_HART.loadDatabase(strName);
			}

			m_bFirstCommand = true;

			// Threads are parked before opening, so none touches the link while it changes.
			// Selection afterwards runs on the thread pool.
			lock (this)
			{
				stopAllThreads();
				m_HART.openConnection();
				m_bConnected = true;
			}

			selectRunningThreadAsync();
		}

    /// <summary>
    /// Disonnect from device
    /// </summary>
    public void disconnectFromDevice()
		{
			System.Diagnostics.Trace.WriteLine("CHARTSCM2::disconnectFromDevice()");

			if (m_bConnected)
			{
				// All threads are parked before closing and are not restarted here. Later queued
				// work gets NOTCONNECTED from preCommandAction.
				lock (this)
				{
					stopAllThreads();
					m_HART.closeConnection();
					m_bConnected = false;
				}
			}
		}

    /// <summary>
    /// Connection description
    /// </summary>
    public String connection
		{
			set
			{
				m_strConnection = value;

				// The first ';'-separated part becomes the link's connection. Later parts are
				// name=value options, lowercased and trimmed. Unknown names and parts without '='
				// are ignored, and bad numbers throw from Byte.Parse. For example,
				// "COM3;RemoteIOPollingAddress=5;RemoteIOCard=2" sets connection "COM3", polling
				// address 5 and card 2, and turns remote IO on.
				String[] strParts = m_strConnection.Split(';');

				// Remote IO ends up on only if the string names a polling address.
				m_HART.useRemoteIO = false;

				for (int i = 1; i < strParts.Length; i++)
				{
					if (strParts[i].Contains("="))
					{
						String strParameterName = strParts[i].ToLowerInvariant().
							Substring(0, strParts[i].IndexOf("=")).Trim();

						String strParameterValue = strParts[i].ToLowerInvariant().
							Substring(strParts[i].IndexOf("=") + 1).Trim();

						switch (strParameterName)
						{
							case "remoteiopollingaddress":
								m_HART.remoteIOPollingAddress = Byte.Parse(strParameterValue);
								m_HART.useRemoteIO = true;
								break;
							case "remoteiocard":
								m_HART.remoteIOCard = Byte.Parse(strParameterValue);
								break;
							case "remoteiochannel":
								m_HART.remoteIOChannel = Byte.Parse(strParameterValue);
								break;
						}
					}
				}

				m_HART.connection = strParts[0];
			}

			get
			{
				return m_strConnection;
			}
		}

    /// <summary>
    /// Chosen language
    /// </summary>
    public String language
		{
			set
			{
				m_HART.language = value;
			}

			get
			{
				return m_HART.language;
			}
		}

    /// <summary>
    /// Object implementing interface for logging
    /// </summary>
    public ILogging log
		{
			set
			{
				m_HART.log = value;
			}
			get
			{
				return m_HART.log;
			}
		}

    /// <summary>
    /// Read a list of parameters from a field device asynchronous.
    /// </summary>
    /// <param name="a_strActionName">Name of action</param>
    /// <param name="a_ParameterList">List of parameters to read</param>
    /// <param name="a_progressDelegate">Delegate for progress instance</param>
    public void readParametersFromDeviceAsync(String a_strActionName,
      IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
		{
			System.Diagnostics.Trace.WriteLine("CHARTSCM2::readParametersFromDeviceAsync()");

			// This only enqueues the request. The read happens on the read thread once it is
			// selected, and results arrive in the parameters' error fields and timestamps.
			m_readThread.readParametersFromDevice(a_strActionName, a_ParameterList, a_progressDelegate);
			selectRunningThreadAsync();
		}

    /// <summary>
    /// Write a list of parameters to a field device asynchronous.
    /// Sets the errorEnum and errorText parameters of each parameter.
    /// The progress events are forwarded.
    /// </summary>
    /// <param name="a_strActionName">Name of action</param>
    /// <param name="a_ParameterList">List of parameters to write</param>
    public void writeParametersToDeviceAsync(string a_strActionName,
      IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
		{
			System.Diagnostics.Trace.WriteLine("CHARTSCM2::writeParametersToDeviceAsync()");

			m_writeThread.writeParametersToDeviceAsync(a_strActionName, a_ParameterList, a_progressDelegate);
			selectRunningThreadAsync();
		}

    /// <summary>
    /// Read measurement values cyclic from a field device (none blocking function).
    /// Sets some flags of errorEnum of each parameter.
    /// </summary>
    /// <param name="a_ParameterList">List of parameters to read</param>
    public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
		{
			System.Diagnostics.Trace.WriteLine("CHARTSCM2::readParametersCyclic()");

			m_cycleThread.readParametersCyclic(a_ParameterList);
			selectRunningThreadAsync();
		}

		private bool isDeviceConnectedInternal(bool a_bWaitForSafePoint)
		{
			System.Diagnostics.Trace.WriteLine("CHARTSCM2::isDeviceConnectedInternal()");

			if (!m_bConnected)
			{
				return false;
			}

			// Any answer within the last two seconds counts as proof of connection, so no probe is
			// sent.
			if (m_HART.lastAswerReceived + IS_CONNECTED_DIST > DateTime.Now)
			{
				return true;
			}

			CReadWriteParameter par = new CReadWriteParameter();
			// The probe reads the first parameter of the link's fastest read command.
			par.id =  "$[Command:" + m_HART.fastestReadCommand.id + "]$" + m_HART.fastestReadCommand.Struct.parameters[0].id;

			// When waiting for a safe point, the probe is queued on the read thread so it runs in
			// turn with other traffic. Otherwise it is sent directly on the calling thread.
			if (a_bWaitForSafePoint)
			{
				m_readThread.readParametersFromDevice(null, new CReadWriteParameter[] { par }, null);
				selectRunningThreadAsync();
			}
			else
			{
				m_HART.readParametersFromDevice(new CReadWriteParameter[] { par }, false, null);
			}

			// A zero timestamp means the probe has not finished. The loop polls every 20 ms until
			// one is set.
			while (par.timeStamp == 0)
			{
				Thread.Sleep(20);
			}

			// Only a timeout returns false. Any other result, including other errors, returns
			// true.
			return (par.errorEnum != RWParameterErrorEnum.TIMEOUT);
		}

    /// <summary>
    /// Check, if a device is connected
    /// </summary>
    /// <returns>True, if a device is connected, else false.</returns>
    public bool isDeviceConnected()
    {
			System.Diagnostics.Trace.WriteLine("CHARTSCM2::isDeviceConnected()");
			return isDeviceConnectedInternal(true);
		}

    /// <summary>
    /// Get a list of all available connection strings.
    /// </summary>
    /// <returns>List of possible connections</returns>
    public IList<String> getPossibleConnections()
    {
			System.Diagnostics.Trace.WriteLine("CHARTSCM2::getPossibleConnections()");
			List<String> ret = new List<String>();

			try
			{
				log.addLogLine("HARTSCM2", "Enum Ports...", 0);
				// If enumeration fails, the list falls back to COM0 through COM15. The default
				// string sort then places COM10 to COM15 between COM1 and COM2.
				ret.AddRange(CHART.provider.getPossibleConnections().Select(c => c.connection));
			}
			catch (Exception e)
			{
				addLogLine("getPossibleConnection Exception: " + e.ToString(), 0);

				ret.Clear();

				for (int i = 0; i < 16; i++)
				{
					ret.Add("COM" + i);
				}
				
				ret.Sort();
			}

			return ret;
    }

		internal void addLogLine(String a_strMessage, int a_nPriority)
		{
			m_HART.log.addLogLine("HARTSCM", a_strMessage, a_nPriority);
		}
    /// <summary>
    /// Set a single communication parameter.
    /// </summary>
    /// <param name="a_strParameterName">Name of parameter to set</param>
    /// <param name="a_strParameterValue">Value of parameter to set</param>
    public void setCommunicationParameter(String a_strParameterName, String a_strParameterValue)
		{
			System.Diagnostics.Trace.WriteLine("CHARTSCM2::setCommunicationParameter()");

			// Names match case-insensitively. Unknown names are ignored, and bad numbers throw
			// from Parse. celhart becomes true only for "true" in any case.
			switch (a_strParameterName.ToLowerInvariant())
			{
				case "baud":
					m_HART.baud = Int32.Parse(a_strParameterValue);
					break;
				case "busaddress":
					m_HART.busAddress = Byte.Parse(a_strParameterValue);
					break;
				case "databasefilename":
					// Only stored here. connectToDevice loads the file.
					m_strDatabaseFileName = a_strParameterValue;
					break;
				case "maxerrorretries":
					m_HART.maxErrorRetries = Int32.Parse(a_strParameterValue);
					break;
				case "maxbusyretries":
					m_HART.maxBusyRetries = Int32.Parse(a_strParameterValue);
					break;
				case "busywait":
					m_HART.busyWait = Int32.Parse(a_strParameterValue);
					break;
				case "celhart":
					m_HART.enableCELOptimization = a_strParameterValue.ToLowerInvariant() == "true";
					break;
			}
		}
    /// <summary>
    /// Get a single communication parameter.
    /// </summary>
    /// <param name="a_strParameterName">Name of parameter to get</param>
    /// <returns>Value of parameter</returns>
    public String getCommunicationParameter(String a_strParameterName)
		{
      System.Diagnostics.Trace.WriteLine("CHARTSCM2::getCommunicationParameter()");

			// Unknown names return an empty string.
			switch (a_strParameterName.ToLowerInvariant())
			{
				case "baud":
					return m_HART.baud.ToString();
				case "busaddress":
					return m_HART.busAddress.ToString();
				case "databasefilename":
					return m_strDatabaseFileName;
				case "maxerrorretries":
					return m_HART.maxErrorRetries.ToString();
				case "maxbusyretries":
					return m_HART.maxBusyRetries.ToString();
				case "busywait":
					return m_HART.busyWait.ToString();
				case "celhart":
					return m_HART.enableCELOptimization.ToString();
				default:
					return "";
			}
		}
    /// <summary>
    /// Get names of all communication parameters in a well defined order.
    /// This order is used for parameterlist commands.
    /// </summary>
    /// <returns>List of parameter names</returns>
    public IList<String> getCommunicationParameterNames()
    {
      // Every name accepted by setCommunicationParameter, in the order used for parameter list
      // commands.
      return new String[] { "baud", "busaddress", "databasefilename", "maxerrorretries",
				"maxbusyretries", "busywait", "celhart"};
    }

    /// <summary>
    /// Check, if given communication parameter set is compatible with this scm/device.
    /// </summary>
    /// <param name="a_ParameterSet">Parameter set to be checked</param>
    /// <returns>True, if the set is compatible, else false</returns>
    public bool isCommunicationParameterSetCompatible(SortedList<String, String> a_ParameterSet)
    {
      System.Diagnostics.Trace.WriteLine("CHARTSCM2::isCommunicationParameterSetCompatible()");

			// Only baud, bus address and celhart are checked, by string equality with the current
			// values. celhart ignores case, but the others must match exactly, so "09600" does not
			// match 9600. Any other key is ignored.
			foreach (KeyValuePair<String, String> parameter in a_ParameterSet)
			{
        switch (parameter.Key.ToLowerInvariant())
        {
          case "baud":
            if (parameter.Value != m_HART.baud.ToString()) return false;
            break;

          case "busaddress":
            if (parameter.Value != m_HART.busAddress.ToString()) return false;
            break;

					case "celhart":
						if (parameter.Value.ToLower() != m_HART.enableCELOptimization.ToString().ToLower()) return false;
						break;
        }
      }

      return true;
    }

		private void selectRunningThreadAsync()
		{
			// Runs off the calling thread because selection blocks until the running worker
			// reaches its safe point.
			ThreadPool.QueueUserWorkItem((o) =>
			{
				selectRunningThread();
			});
		}

		private void stopAllThreads()
		{
			lock (this)
			{
				// The null checks cover the state during Dispose, which clears the thread fields
				// one at a time.
				if (m_writeThread == null)
				{
					return;
				}

				if (m_readThread == null)
				{
					return;
				}

				if (m_cycleThread == null)
				{
					return;
				}

				// Each call blocks until that thread is parked or terminating, so on return none
				// of them is using the link.
				m_writeThread.allowRunning(false);
				m_readThread.allowRunning(false);
				m_cycleThread.allowRunning(false);
			}
		}

		/// <summary>
		/// Called from the thread pool and from each worker's safePoint. lock(this) is re-entrant,
		/// so the nested lock in stopAllThreads does not block. safePoint sets its in-safe flag
		/// before calling here, so stopping the calling worker does not wait on itself.
		/// </summary>
		internal void selectRunningThread()
		{
			lock (this)
			{
				if (m_writeThread == null)
				{
					return;
				}

				if (m_readThread == null)
				{
					return;
				}

				if (m_cycleThread == null)
				{
					return;
				}

				stopAllThreads();

				// Pending writes win, then queued reads, then the cyclic list. With no work, no
				// thread gets permission.
				if (m_writeThread.hasWork)
				{
					m_writeThread.allowRunning(true);
				}
				else if (m_readThread.hasWork)
				{
					m_readThread.allowRunning(true);
				}
				else if (m_cycleThread.hasWork)
				{
					m_cycleThread.allowRunning(true);
				}
			}
		}

		public void Dispose()
		{
			CMyBaseWorkerThread theThread = null;

			// Each thread is stopped under the lock but awaited outside it, because a worker may
			// be inside safePoint calling selectRunningThread, which needs the same lock. The
			// field is nulled first so such a call returns early.
			lock (this)
			{
				if (m_readThread != null)
				{
					theThread = m_readThread;
					theThread.stopThread();

					m_readThread = null;
				}
			}

			if (theThread != null)
			{
				theThread.waitForTerminate();
				theThread = null;
			}

			lock (this)
			{
				if (m_writeThread != null)
				{
					theThread = m_writeThread;
					theThread.stopThread();

					m_writeThread = null;
				}
			}

			if (theThread != null)
			{
				theThread.waitForTerminate();
				theThread = null;
			}

			lock (this)
			{
				if (m_cycleThread != null)
				{
					theThread = m_cycleThread;
					theThread.stopThread();

					m_cycleThread = null;
				}
			}

			if (theThread != null)
			{
				theThread.waitForTerminate();
				theThread = null;
			}

			// Stopped only after all three threads have terminated.
			m_HART.stopMonitor();
		}

		internal void doDelayOperationsAtSafePoint()
		{
		}
	}
}

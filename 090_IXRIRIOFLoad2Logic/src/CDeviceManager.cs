using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.FirmwareBootloader;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2SspLib;

namespace IXRIRIO.FLoad2Logic
{
	/// <summary>
	/// The device on one connection: restarts it into its bootloader, waits for the bootloader and flashes the
	/// loaded images into its areas, one per image, checking each against its CRC-16 from the area's firmware
	/// description. Works on its own thread; the events come from that thread.
	/// </summary>
	public class CDeviceManager
	{
		public const int BOOTLOADER_PROTOCOL_VERSION = 2;
		private const int BLOCK_SIZE = 256;

		private object m_lock = new object();
		/// <summary>The stop flag of the running function; each function gets its own, so a stopped thread stays stopped.</summary>
		private bool[] m_stop = new bool[] { false };
		private CDeviceFunctionStatusInfo m_status = new CDeviceFunctionStatusInfo(EDeviceFunctionErrorEnum.E_DONE_SUCCESS, null, "", 0);

		internal IList<CFirmwareImage> images = new List<CFirmwareImage>();

		public string connection { get; private set; }
		public bool ignoreWrongBootloaders { get; set; }
		public bool isBootloaderConnected { get; private set; }
		/// <summary>How long to wait for the bootloader after the restart.</summary>
		public TimeSpan bootloaderTimeout { get; set; } = TimeSpan.FromSeconds(60);

		public event EventHandler<CCommunicationErrorEventArgs> communicationErrorEvent;
		public event EventHandler deviceChangedEvent;
		public event EventHandler firmwareUpdateFinishedEvent;

		public void changeCommunication(string a_strConnection)
		{
			stop();
			connection = a_strConnection;
			isBootloaderConnected = false;
		}

		public CDeviceFunctionStatusInfo getDeviceFunctionStatus()
		{
			lock (m_lock)
				return m_status;
		}

		/// <summary>Restarts the device into its bootloader; deviceChangedEvent tells when it is there (or not).</summary>
		public void startDeviceRebooting()
		{
			start(reboot);
		}

		/// <summary>Flashes the loaded images; firmwareUpdateFinishedEvent tells the end, the status how it ended.</summary>
		public void startFirmwareUpdate()
		{
			if (!isBootloaderConnected)
				throw new InvalidOperationException("No bootloader connected.");
			if (images.Count == 0)
				throw new InvalidOperationException("No firmware file loaded.");
			start(flash);
		}

		/// <summary>Stops the running function at its next step; it raises no more events. No wait: its handlers may be waiting for the caller's thread.</summary>
		internal void stop()
		{
			lock (m_lock)
				m_stop[0] = true;
		}

		private void start(Action<bool[]> a_work)
		{
			bool[] stopFlag = new bool[] { false };
			lock (m_lock)
			{
				m_stop[0] = true;
				m_stop = stopFlag;
			}
			setStatus(EDeviceFunctionErrorEnum.E_DONE_SUCCESS, null, "", 0);
			new Thread(() => a_work(stopFlag)) { IsBackground = true, Name = "FLoad2 " + connection }.Start();
		}

		private void setStatus(EDeviceFunctionErrorEnum a_error, string a_strErrorText, string a_strName, double a_progress)
		{
			lock (m_lock)
				m_status = new CDeviceFunctionStatusInfo(a_error, a_strErrorText, a_strName, a_progress);
		}

		private void reboot(bool[] a_stop)
		{
			try
			{
				setStatus(EDeviceFunctionErrorEnum.E_DONE_SUCCESS, null, "Restart", 0);
				CBootloaderDevice device = CBootloaderDevice.onPort(connection);
				if (device == null || !device.inBootloader && !device.restartToBootloader())
					setStatus(EDeviceFunctionErrorEnum.E_RESTART_REQUEST, "Please restart the device.", "Restart", 0);

				DateTime end = DateTime.Now + bootloaderTimeout;
				while (!a_stop[0] && (device == null || !device.inBootloader))
				{
					if (DateTime.Now > end)
						throw new TimeoutException("No bootloader on " + connection + ".");
					Thread.Sleep(100);
					device = CBootloaderDevice.onPort(connection);
				}
				if (a_stop[0])
					return;
				isBootloaderConnected = device.protocolVersion == BOOTLOADER_PROTOCOL_VERSION || ignoreWrongBootloaders;
				if (isBootloaderConnected)
					setStatus(EDeviceFunctionErrorEnum.E_DONE_SUCCESS, null, "Bootloader", 0);
				else
					setStatus(EDeviceFunctionErrorEnum.E_WRONG_BOOTLOADER, "Wrong bootloader (protocol " + device.protocolVersion + ").", "Bootloader", 0);
				deviceChangedEvent?.Invoke(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				if (!a_stop[0])
					communicationError(ex);
			}
		}

		private void flash(bool[] a_stop)
		{
			try
			{
				CBootloaderDevice device = CBootloaderDevice.onPort(connection);
				if (device == null)
					throw new TimeoutException("No device on " + connection + ".");
				int nBlocks = 0, nBlocksDone = 0;
				foreach (CFirmwareImage image in images)
					nBlocks += (image.data.Length + BLOCK_SIZE - 1) / BLOCK_SIZE;

				for (int nArea = 0; nArea < images.Count && !a_stop[0]; nArea++)
				{
					CFirmwareImage image = images[nArea];
					TSspFirmwareDescription description = readDescription(device, nArea);
					if (nArea >= description.areasCount || image.data.Length > device.readAreaCapacity(nArea))
					{
						finish(EDeviceFunctionErrorEnum.E_IMAGE_TOO_LARGE, "The firmware " + image.fileName + " does not fit the device.");
						return;
					}
					setStatus(EDeviceFunctionErrorEnum.E_DONE_SUCCESS, null, "Erase", 100.0 * nBlocksDone / nBlocks);
					device.erase(nArea);
					for (int nOffset = 0; nOffset < image.data.Length && !a_stop[0]; nOffset += BLOCK_SIZE)
					{
						byte[] block = new byte[Math.Min(BLOCK_SIZE, image.data.Length - nOffset)];
						Array.Copy(image.data, nOffset, block, 0, block.Length);
						device.writeBlock(nArea, description.startAddress + (uint)nOffset, block);
						setStatus(EDeviceFunctionErrorEnum.E_DONE_SUCCESS, null, "Flash", 100.0 * ++nBlocksDone / nBlocks);
					}
					if (a_stop[0])
						return;
					device.finishArea(nArea, DateTime.Now);
					description = readDescription(device, nArea);
					if (description.length != image.data.Length || BitConverter.ToUInt32(description.crc, 0) != image.crc)
					{
						finish(EDeviceFunctionErrorEnum.E_VERIFY_ERROR, "The firmware " + image.fileName + " was not stored correctly (CRC).");
						return;
					}
				}
				if (a_stop[0])
					return;
				device.startApplication();
				isBootloaderConnected = false;
				finish(EDeviceFunctionErrorEnum.E_DONE_SUCCESS, null);
			}
			catch (Exception ex)
			{
				if (!a_stop[0])
					communicationError(ex);
			}
		}

		/// <summary>The CRC comes big-endian; the description keeps it reversed, so its first two bytes are the CRC-16.</summary>
		private static TSspFirmwareDescription readDescription(CBootloaderDevice a_device, int a_nArea)
		{
			string[] s = a_device.readFirmwareDescription(a_nArea);
			return TSspFirmwareDescription.parse(s[0], s[1], s[2], s[3], s[4], s[5], s[6], s[7]);
		}

		private void finish(EDeviceFunctionErrorEnum a_error, string a_strErrorText)
		{
			setStatus(a_error, a_strErrorText, a_error == EDeviceFunctionErrorEnum.E_DONE_SUCCESS ? "Done" : "Error", 100);
			firmwareUpdateFinishedEvent?.Invoke(this, EventArgs.Empty);
		}

		private void communicationError(Exception a_ex)
		{
			setStatus(EDeviceFunctionErrorEnum.E_COMMUNICATION_ERROR, a_ex.Message, "Error", 0);
			communicationErrorEvent?.Invoke(this, new CCommunicationErrorEventArgs(a_ex.Message, a_ex));
		}
	}
}

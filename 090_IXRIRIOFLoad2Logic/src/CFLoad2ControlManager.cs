using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2Logic
{
	/// <summary>
	/// The flash engine: holds the firmware images to load (one per flash area, each with its CRC-16) and the
	/// device manager that restarts the device into its bootloader and flashes them.
	/// </summary>
	public class CFLoad2ControlManager : IDisposable
	{
		private CDeviceManager m_deviceManager = new CDeviceManager();

		public CDeviceManager currentDeviceManager
		{
			get { return m_deviceManager; }
		}

		/// <summary>The connection the device manager starts on (e.g. "COM3"; a name no device is on keeps it idle).</summary>
		public string initialConnection
		{
			get { return m_deviceManager == null ? null : m_deviceManager.connection; }
			set { m_deviceManager.changeCommunication(value); }
		}

		public void loadFirmwareFiles(string[] a_files)
		{
			List<CFirmwareImage> images = new List<CFirmwareImage>();
			foreach (string strFile in a_files)
			{
				byte[] data = File.ReadAllBytes(strFile);
				images.Add(new CFirmwareImage(strFile, data, CCrc16.calculate(data)));
			}
			m_deviceManager.images = images;
		}

		public void Dispose()
		{
			if (m_deviceManager != null)
			{
				m_deviceManager.stop();
				m_deviceManager = null;
			}
		}
	}

	public class CFirmwareImage
	{
		public string fileName { get; private set; }
		public byte[] data { get; private set; }
		public ushort crc { get; private set; }

		public CFirmwareImage(string a_strFileName, byte[] a_data, ushort a_nCrc)
		{
			fileName = a_strFileName;
			data = a_data;
			crc = a_nCrc;
		}
	}

	public enum EDeviceFunctionErrorEnum
	{
		/// <summary>No error: the function runs or has finished.</summary>
		E_DONE_SUCCESS,
		/// <summary>The device did not restart by itself; the user must restart it.</summary>
		E_RESTART_REQUEST,
		E_COMMUNICATION_ERROR,
		E_WRONG_BOOTLOADER,
		E_IMAGE_TOO_LARGE,
		E_VERIFY_ERROR
	}

	public class CDeviceFunctionStatusInfo
	{
		public EDeviceFunctionErrorEnum errorEnum { get; private set; }
		public string errorText { get; private set; }
		public string name { get; private set; }
		public double progress { get; private set; }

		public CDeviceFunctionStatusInfo(EDeviceFunctionErrorEnum a_errorEnum, string a_strErrorText, string a_strName, double a_progress)
		{
			errorEnum = a_errorEnum;
			errorText = a_strErrorText;
			name = a_strName;
			progress = a_progress;
		}
	}

	public class CCommunicationErrorEventArgs : EventArgs
	{
		public string errorText { get; private set; }
		public Exception exception { get; private set; }

		public CCommunicationErrorEventArgs(string a_strErrorText, Exception a_exception)
		{
			errorText = a_strErrorText;
			exception = a_exception;
		}
	}
}

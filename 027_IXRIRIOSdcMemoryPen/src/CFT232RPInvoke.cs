using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXRIRIO.BasicSerialComm
{
	/// <summary>
	/// FTDI D2XX driver (ftd2xx.dll) declarations used by CFtdiIICCommunication (Windows only;
	/// these calls do not resolve under Mono on Linux). Belongs to IXRIRIO.BasicSerialComm (004),
	/// which is not in the build yet; kept internal here until 004 builds and holds it.
	/// </summary>
	internal static class CFT232RPInvoke
	{
		internal enum FT_STATUS : uint
		{
			FT_OK = 0,
			FT_INVALID_HANDLE,
			FT_DEVICE_NOT_FOUND,
			FT_DEVICE_NOT_OPENED,
			FT_IO_ERROR,
			FT_INSUFFICIENT_RESOURCES,
			FT_INVALID_PARAMETER,
			FT_INVALID_BAUD_RATE,
			FT_DEVICE_NOT_OPENED_FOR_ERASE,
			FT_DEVICE_NOT_OPENED_FOR_WRITE,
			FT_FAILED_TO_WRITE_DEVICE,
			FT_EEPROM_READ_FAILED,
			FT_EEPROM_WRITE_FAILED,
			FT_EEPROM_ERASE_FAILED,
			FT_EEPROM_NOT_PRESENT,
			FT_EEPROM_NOT_PROGRAMMED,
			FT_INVALID_ARGS,
			FT_NOT_SUPPORTED,
			FT_OTHER_ERROR
		}

		private const string DLL = "ftd2xx.dll";

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_CreateDeviceInfoList(out uint lpdwNumDevs);

		// The last argument is the device's handle slot in the driver's list.
		[DllImport(DLL, CharSet = CharSet.Ansi)]
		internal static extern FT_STATUS FT_GetDeviceInfoDetail(uint dwIndex, out uint lpdwFlags, out uint lpdwType, out uint lpdwID, out uint lpdwLocId, StringBuilder pcSerialNumber, StringBuilder pcDescription, out uint ftHandle);

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_Open(int iDevice, out IntPtr ftHandle);

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_Close(IntPtr ftHandle);

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_ResetDevice(IntPtr ftHandle);

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_SetBitMode(IntPtr ftHandle, byte ucMask, byte ucMode);

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_GetQueueStatus(IntPtr ftHandle, out uint lpdwAmountInRxQueue);

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_Read(IntPtr ftHandle, byte[] lpBuffer, uint dwBytesToRead, out uint lpdwBytesReturned);

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_Write(IntPtr ftHandle, byte[] lpBuffer, uint dwBytesToWrite, out uint lpdwBytesWritten);

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_SetUSBParameters(IntPtr ftHandle, uint dwInTransferSize, uint dwOutTransferSize);

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_SetChars(IntPtr ftHandle, byte uEventCh, byte uEventChEn, byte uErrorCh, byte uErrorChEn);

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_SetTimeouts(IntPtr ftHandle, uint dwReadTimeout, uint dwWriteTimeout);

		[DllImport(DLL)]
		internal static extern FT_STATUS FT_SetLatencyTimer(IntPtr ftHandle, byte ucTimer);
	}
}

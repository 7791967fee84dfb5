/*
 * Declares the D2XX entry points used to find, open, configure, read and write FTDI USB serial
 * chips, each bound by name to ftd2xx.dll. Every call returns an FT_STATUS that callers compare
 * with FT_OK. A session starts with FT_Open, which fills the handle that all later calls take, and
 * ends with FT_Close.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXRIRIO.BasicSerialComm
{
    /// <summary>
    /// FTDI D2XX driver functions (ftd2xx.dll, Windows only).
    /// </summary>
    public static class CFT232RPInvoke
    {
        /// <summary>
        /// Values follow the driver's numeric codes: FT_OK is 0 and the next seven members run from
        /// 1 to 7. A returned code with no member here still converts to this type and shows as its
        /// number.
        /// </summary>
        public enum FT_STATUS : uint
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_OTHER_ERROR = 18,
        }

        private const string DLL = "ftd2xx.dll";

        [DllImport(DLL)]
        public static extern FT_STATUS FT_CreateDeviceInfoList(out uint lpdwNumDevs);

        /// <summary>
        /// The driver fills the two StringBuilder arguments, so they must be created with enough
        /// capacity for the serial number and description text.
        /// </summary>
        [DllImport(DLL)]
        public static extern FT_STATUS FT_GetDeviceInfoDetail(uint dwIndex, out uint lpdwFlags, out uint lpdwType, out uint lpdwID, out uint lpdwLocId, StringBuilder pcSerialNumber, StringBuilder pcDescription, out uint ftHandle);

        /// <summary>
        /// iDevice is an index from 0 to one less than the count FT_CreateDeviceInfoList reported.
        /// </summary>
        [DllImport(DLL)]
        public static extern FT_STATUS FT_Open(int iDevice, out IntPtr ftHandle);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_Close(IntPtr ftHandle);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_ResetDevice(IntPtr ftHandle);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_SetBitMode(IntPtr ftHandle, byte ucMask, byte ucMode);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_SetBaudRate(IntPtr ftHandle, uint dwBaudRate);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_SetDataCharacteristics(IntPtr ftHandle, byte uWordLength, byte uStopBits, byte uParity);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_Purge(IntPtr ftHandle, uint dwMask);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_GetQueueStatus(IntPtr ftHandle, out uint lpdwAmountInRxQueue);

        /// <summary>
        /// lpdwBytesReturned holds the number of bytes actually read. It can be fewer than
        /// requested when the read timeout set by FT_SetTimeouts passes, even when the call returns
        /// FT_OK.
        /// </summary>
        [DllImport(DLL)]
        public static extern FT_STATUS FT_Read(IntPtr ftHandle, byte[] lpBuffer, uint dwBytesToRead, out uint lpdwBytesReturned);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_Write(IntPtr ftHandle, byte[] lpBuffer, uint dwBytesToWrite, out uint lpdwBytesWritten);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_SetUSBParameters(IntPtr ftHandle, uint dwInTransferSize, uint dwOutTransferSize);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_SetChars(IntPtr ftHandle, byte uEventCh, byte uEventChEn, byte uErrorCh, byte uErrorChEn);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_SetTimeouts(IntPtr ftHandle, uint dwReadTimeout, uint dwWriteTimeout);

        [DllImport(DLL)]
        public static extern FT_STATUS FT_SetLatencyTimer(IntPtr ftHandle, byte ucTimer);
    }
}

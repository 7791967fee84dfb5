using System;
using System.Runtime.InteropServices;

namespace IXRIRIO.BasicSerialComm
{
	/// <summary>
	/// kernel32 serial-port declarations used by CSerialIICCommunication (Windows only; these
	/// calls do not resolve under Mono on Linux). Belongs to IXRIRIO.BasicSerialComm (004), which
	/// is not in the build yet; kept internal here until 004 builds and holds it.
	/// </summary>
	internal static class CSerialPInvoke
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct DCB
		{
			public uint DCBlength;
			public uint BaudRate;
			public uint fPackedData;
			public ushort wReserved;
			public ushort XonLim;
			public ushort XoffLim;
			public byte ByteSize;
			public byte Parity;
			public byte StopBits;
			public byte XonChar;
			public byte XoffChar;
			public byte ErrorChar;
			public byte EofChar;
			public byte EvtChar;
			public ushort wReserved1;
		}

		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		internal static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool CloseHandle(IntPtr hObject);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool PurgeComm(IntPtr hFile, uint dwFlags);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool GetCommState(IntPtr hFile, out DCB lpDCB);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool SetCommState(IntPtr hFile, ref DCB lpDCB);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool EscapeCommFunction(IntPtr hFile, uint dwFunc);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool GetCommModemStatus(IntPtr hFile, out uint lpModemStat);
	}
}

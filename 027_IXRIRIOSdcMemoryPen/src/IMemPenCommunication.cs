using System.Collections.Generic;

namespace IXRIRIO.SdcMemoryPen
{
	/// <summary>
	/// Reads and writes runs of bytes of the stick's small or large EEPROM. Implemented by the
	/// two-wire protocol (CMemPenCommunication) and the file stand-in (CMemPenFileCommunication).
	/// </summary>
	public interface IMemPenCommunication
	{
		string connection { get; set; }
		void connectToDevice();
		void disconnectFromDevice();
		/// <summary>Returns null when the progress callback asked to abort.</summary>
		byte[] read(int a_nAddress, int a_nLength, bool a_bInLargeEEProm, progressDelegate a_progressDelegate);
		void write(int a_nAddress, byte[] a_nData, bool a_bInLargeEEProm, progressDelegate a_progressDelegate);
		bool isMempenConnected { get; }
		bool isLargeMempen { get; }
		void setCommunicationParameters(SortedList<string, string> a_communicationParameters);
	}

	/// <summary>
	/// Reports the bytes done so far; setting a_bAbort stops the transfer.
	/// </summary>
	public delegate void progressDelegate(int a_nByteProgress, out bool a_bAbort);

	/// <summary>
	/// Data type of a memory pen parameter; its number is the type field of the parameter id
	/// (see CCommunicationCommand), 1 (Byte) when the id names none.
	/// </summary>
	public enum DataType
	{
		Byte = 1,
		SByte,
		Int16Intel,
		Int16Motorola,
		Int32Intel,
		Int32Motorola,
		UInt16Intel,
		UInt16Motorola,
		UInt32Intel,
		UInt32Motorola,
		Float32Intel,
		Float32Motorola,
		Float64Intel,
		Float64Motorola,
		Text,
		ByteArray
	}
}

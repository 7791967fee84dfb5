using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.SdcMemoryPen
{
	/// <summary>
	/// Byte-level access to the stick's two-wire bus: start, stop, one byte out with its ACK, and a
	/// run of bytes in. Implemented by the serial (bit-banged) and the FTDI transport.
	/// </summary>
	public interface IIICCommunication
	{
		void openConnection(string a_strConnection);
		void closeConnection();
		bool isDeviceConnected { get; }
		/// <summary>Returns true when the receiver acknowledged the byte.</summary>
		bool sendByte(byte a_nValue);
		void sendStart();
		void sendStop();
		/// <summary>Returns null when the progress callback asked to abort.</summary>
		byte[] receiveBytes(int a_nLength, progressDelegate a_progressDelegate);
		CBaseLanguageResourceManager rm { get; set; }
	}
}

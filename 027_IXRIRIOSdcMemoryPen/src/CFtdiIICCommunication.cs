/*
 * Drives an FTDI USB adapter as a byte-level I2C master for the MemPen. openConnection picks the
 * Nth adapter whose description and device ID match, reopens it after a reset, applies transfer,
 * timeout and bit-mode settings, checks the link with two echo tests and a pin-state probe, and
 * keeps the handle in m_hDevice for every other member. sendStart, sendByte, receiveBytes and
 * sendStop then write prebuilt command sequences, with data bytes travelling bitwise inverted in
 * both directions. closeConnection releases the handle, and rm must be set first because every
 * error message is fetched through it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.BasicSerialComm;

namespace IXRIRIO.SdcMemoryPen
{
	internal class CFtdiIICCommunication : IIICCommunication
	{
		/// <summary>
		/// Handle returned by FT_Open. closeConnection and the failure path inside openConnection
		/// reset it to IntPtr.Zero.
		/// </summary>
		IntPtr m_hDevice = IntPtr.Zero;
		/// <summary>
		/// Passed to FT_SetTimeouts as both the read and the write timeout.
		/// </summary>
		private const uint TIMEOUT = 50000;
		private const int COMMAND_REPEAT = 20;
		/// <summary>
		/// Upper bound on the bytes fetched per round trip in receiveBytes. Its value 128 (0x80) is
		/// also written as the first byte of every three-byte group in the start, stop and read
		/// sequences.
		/// </summary>
		private const int BLOCK_READ_SIZE = 128;

		/// <summary>
		/// Expects a connection string whose characters after the first three are a zero-based
		/// index among the matching adapters. A non-numeric tail makes int.Parse throw before any
		/// device is touched.
		/// </summary>
		public void openConnection(string a_strConnection)
		{
			// For example "USB1" gives 1: the first matching adapter decrements the counter to 0,
			// and the second matching adapter is opened.
			int nDeviceNumber = int.Parse(a_strConnection.Substring(3));
			int nFoundMempenIndex = -1;
			// look for the MemPen.
			uint nNumDevs = 0;

			CFT232RPInvoke.FT_STATUS ftStatus = CFT232RPInvoke.FT_CreateDeviceInfoList(out nNumDevs);
			if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
				throw new Exception(rm.getString("strUnableToOpenConnection"));

			uint nDeviceType = uint.MaxValue;

			//Look for the correct MemPen (implies umltiple MemPens can be connected).
			for (int nLoop = 0; nLoop < nNumDevs; nLoop++)
			{
				UInt32 nFlags;
				UInt32 nDeviceID;
				UInt32 nLCID;
				UInt32 nDeviceLocation;
				StringBuilder sbSerial = new StringBuilder(128);
				StringBuilder sbDescription = new StringBuilder(128);
				ftStatus = CFT232RPInvoke.FT_GetDeviceInfoDetail((uint)nLoop, out nFlags, out nDeviceType, out nDeviceID, out nLCID, sbSerial, sbDescription, out nDeviceLocation);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK
					|| sbDescription.ToString().ToUpperInvariant() != "IXRIRIO USB ADAPTER")
				{
					continue;
				}
				// The status, the description and the exact device ID must all pass. Adapters
				// failing any of them are not counted toward nDeviceNumber.
				if (nDeviceID != 0x0403B4F3)
					continue;

				if (nDeviceNumber == 0)
				{
					nFoundMempenIndex = nLoop;
					break;
				}
				nDeviceNumber--;
			}

			if (nFoundMempenIndex < 0)
				throw new Exception(rm.getString("strUnableToOpenConnection"));

			//Open the device.
			ftStatus = CFT232RPInvoke.FT_Open(nFoundMempenIndex, out m_hDevice);
			if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
				throw new Exception(rm.getString("strUnableToOpenConnection"));

			// From here on the device is open, so every failure goes through the catch block,
			// which releases the handle before rethrowing.
			try
			{
				// The loop ended on the break, so nDeviceType is the type of the matched device.
				if (nDeviceType != 8)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				ftStatus = CFT232RPInvoke.FT_SetBitMode(m_hDevice, 0, 0);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				// Bit mode is cleared and the device reset, then the handle is closed and the same
				// index reopened, so configuration starts on a fresh handle.
				ftStatus = CFT232RPInvoke.FT_ResetDevice(m_hDevice);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				ftStatus = CFT232RPInvoke.FT_Close(m_hDevice);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				//reopen after reset.
				ftStatus = CFT232RPInvoke.FT_Open(nFoundMempenIndex, out m_hDevice);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				UInt32 nRxBytes;
				//Check whether any input data available and clear it.
				ftStatus = CFT232RPInvoke.FT_GetQueueStatus(m_hDevice, out nRxBytes);
				// Leftover input is drained so the echo tests below do not read stale bytes. The
				// status of this read is not checked.
				if (ftStatus == CFT232RPInvoke.FT_STATUS.FT_OK && nRxBytes > 0)
				{
					byte[] data = new byte[nRxBytes];
					CFT232RPInvoke.FT_Read(m_hDevice, data, nRxBytes, out nRxBytes);
				}

				ftStatus = CFT232RPInvoke.FT_SetUSBParameters(m_hDevice, 0x10000, 0x10000);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				ftStatus = CFT232RPInvoke.FT_SetChars(m_hDevice, 0, 0, 0, 0);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				ftStatus = CFT232RPInvoke.FT_SetTimeouts(m_hDevice, TIMEOUT, TIMEOUT);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				ftStatus = CFT232RPInvoke.FT_SetLatencyTimer(m_hDevice, 16);    // Note: latency must be set to 16 (the minumum), otherwise the system seems to mess up the timing!
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				ftStatus = CFT232RPInvoke.FT_SetBitMode(m_hDevice, 0, 0);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				// Bit mode is set back to 0 before switching to mode 2, the mode in which the echo
				// tests and command writes below are sent.
				ftStatus = CFT232RPInvoke.FT_SetBitMode(m_hDevice, 0, 2);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				//We check if talking works (test with 2 different commands, so we can determine the communication).
				testWithBadCommand(0xAA);
				testWithBadCommand(0xAB);

				//Send FTDI bit bang command for clock inversion (rising edge).
				byte[] sendData2 = { 0x8A, 0x97, 0x8D };
				ftStatus = CFT232RPInvoke.FT_Write(m_hDevice, sendData2, (UInt32)sendData2.Length, out nRxBytes);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				//Send FTDI command for read data (normal, rising clock edge).
				byte[] sendData = { 0x82, 0x00, 0x02, 0x80, 0x00, 0x03, 0x86, 0x95, 0x00 };

				//Send command to MemPen requesting the pin state.
				ftStatus = CFT232RPInvoke.FT_Write(m_hDevice, sendData, (UInt32)sendData.Length, out nRxBytes);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));

				Thread.Sleep(20);// Note: wait at least 16 millisec and add some extra just for safety. !!! Ignoring this causes the system too loose passively data on a low rate, due to bad internal timing !!!: causing also to loose data.
			

				//Send command for: I2C state report
				byte[] sendData4 = { 0x85 };

				ftStatus = CFT232RPInvoke.FT_Write(m_hDevice, sendData4, (UInt32)sendData4.Length, out nRxBytes);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
					throw new Exception(rm.getString("strUnableToOpenConnection"));
				Thread.Sleep(30);

				// isDeviceConnected sends its own pin query. A false result means the adapter
				// answered but no pen did, and it is reported with a different message from the
				// other failures.
				if (!isDeviceConnected)
					throw new Exception(rm.getString("strNoAnswerFromMempen"));


			}
			catch (Exception)
			{
				// The status of each cleanup call is ignored, and throw then rethrows the original
				// exception with its stack trace intact.
				CFT232RPInvoke.FT_SetBitMode(m_hDevice, 0, 0);
				CFT232RPInvoke.FT_ResetDevice(m_hDevice);
				CFT232RPInvoke.FT_Close(m_hDevice);
				m_hDevice = IntPtr.Zero;
				throw;
			}
		}

		/// <summary>
		/// Writes one command byte and succeeds only if the queued reply contains the byte 0xFA
		/// immediately followed by that same command byte. Anything else throws.
		/// </summary>
		private void testWithBadCommand(Byte a_nCommand)
		{
			uint nBytesWritten;

			CFT232RPInvoke.FT_STATUS ftStatus = CFT232RPInvoke.FT_Write(m_hDevice, new byte[] { a_nCommand }, 1, out nBytesWritten);

			if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK || nBytesWritten != 1)
				throw new Exception(rm.getString("strUnableToOpenConnection"));

			uint nBytesQueued;

			// Spins without delay until at least one byte is queued or the status call fails.
			do
			{
				ftStatus = CFT232RPInvoke.FT_GetQueueStatus(m_hDevice, out nBytesQueued);
			} while (nBytesQueued == 0 && ftStatus == CFT232RPInvoke.FT_STATUS.FT_OK);

			// If the loop stopped on a failed status with nothing queued, this buffer is empty,
			// nBufferSize stays below 2, and the method throws below.
			byte[] buffer = new byte[nBytesQueued];

			uint nBufferSize;
			ftStatus = CFT232RPInvoke.FT_Read(m_hDevice, buffer, nBytesQueued, out nBufferSize);
			if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK)
				throw new Exception(rm.getString("strUnableToOpenConnection"));

			// Every adjacent pair is checked, so extra bytes around the reply are tolerated. For
			// example {0x00, 0xFA, 0xAB} passes for 0xAB, while {0xFA} alone fails.
			if (nBufferSize >= 2)
			{
				for (int i = 0; i < nBufferSize - 1; i++)
				{
					if (buffer[i] == 0xFA && buffer[i + 1] == a_nCommand)
						return;
				}
			}
			throw new Exception(rm.getString("strUnableToOpenConnection"));
		}

		/// <summary>
		/// Same teardown as the failure path of openConnection. No status is checked, and m_hDevice
		/// is left at zero.
		/// </summary>
		public void closeConnection()
		{
			CFT232RPInvoke.FT_SetBitMode(m_hDevice, 0, 0);
			CFT232RPInvoke.FT_ResetDevice(m_hDevice);
			CFT232RPInvoke.FT_Close(m_hDevice);
			m_hDevice = IntPtr.Zero;
		}

		/// <summary>
		/// Each access sends command byte 0x83 and waits for a one-byte reply, so it costs a round
		/// trip to the adapter. Any write or read failure yields false rather than an exception.
		/// </summary>
		public bool isDeviceConnected
		{
			get
			{
				uint nBytesWritten;
				CFT232RPInvoke.FT_STATUS ftStatus = CFT232RPInvoke.FT_Write(m_hDevice, new byte[] { 0x83 }, 1, out nBytesWritten);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK || nBytesWritten != 1)
					return false;

				uint nBytesQueued;
				do
				{
					ftStatus = CFT232RPInvoke.FT_GetQueueStatus(m_hDevice, out nBytesQueued);
				} while (nBytesQueued == 0 && ftStatus == CFT232RPInvoke.FT_STATUS.FT_OK);

				byte[] buffer = new byte[1];
				ftStatus = CFT232RPInvoke.FT_Read(m_hDevice, buffer, 1, out nBytesQueued);
				if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK || nBytesQueued != 1)
					return false;

				// The pen counts as connected when bit 0x04 of the reply is clear: 0x00 or 0xFB
				// give true, while 0x04 or 0xFF give false.
				return ((buffer[0] & 0x04) == 0x04) ? false : true;
			}
		}

		/// <summary>
		/// Sends one byte and reports whether the receiver acknowledged it. Every failure returns
		/// false instead of throwing, which lets callers use it to probe for a device.
		/// </summary>
		public bool sendByte(byte a_nValue)
		{
			byte[] sendData = { 0x10, 0x00, 0x00, 0x00/*byte to send (inverted)*/, 0x80, 0x01, 0x03, 0x26, 0x00, 0x87 };

			// The byte travels inverted, so 0xA0 is placed as 0x5F. receiveBytesInternal undoes
			// the same inversion on incoming data.
			sendData[3] = (byte)(~a_nValue);

			UInt32 nRxBytes;
			UInt32 nBytesWritten;
			CFT232RPInvoke.FT_STATUS ftStatus = CFT232RPInvoke.FT_Write(m_hDevice, sendData, (UInt32)sendData.Length, out nBytesWritten);

			if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK || nBytesWritten != sendData.Length)
				return false;

			// The reply is read into the first element of sendData, reusing the command array as a
			// one-byte buffer.
			ftStatus = CFT232RPInvoke.FT_Read(m_hDevice, sendData, 1, out nRxBytes);

			if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK || nRxBytes != 1)
				return false;

			if ((sendData[0] & 0x01) != 0x01) //Check if we the I2C was acknowledged from the receiver.
				return false;

			return true;
		}

		/// <summary>
		/// Built once by the static constructor and shared by all instances. sendStart and sendStop
		/// write them unchanged.
		/// </summary>
		private static byte[] m_nStartCommandBytes;
		private static byte[] m_nStopCommandBytes;
		/// <summary>
		/// Each sequence is a run of three-byte groups, with each pattern repeated COMMAND_REPEAT
		/// times in a row. Raising COMMAND_REPEAT lengthens every step of both sequences.
		/// </summary>
		static CFtdiIICCommunication()
		{
			List<byte> listCommands = new List<byte>();
			for (int i = 0; i < COMMAND_REPEAT; i++)
			{
				listCommands.Add(BLOCK_READ_SIZE);
				listCommands.Add(0x00);
				listCommands.Add(0x03);
			}
			for (int i = 0; i < COMMAND_REPEAT; i++)
			{
				listCommands.Add(BLOCK_READ_SIZE);
				listCommands.Add(0x02);
				listCommands.Add(0x03);
			}
			// Start sequence length: (20 + 20 + 1) groups x 3 bytes = 123 bytes.
			listCommands.Add(BLOCK_READ_SIZE);
			listCommands.Add(0x03);
			listCommands.Add(0x03);

			m_nStartCommandBytes = listCommands.ToArray();
			listCommands.Clear();

			for (int i = 0; i < COMMAND_REPEAT; i++)
			{
				listCommands.Add(BLOCK_READ_SIZE);
				listCommands.Add(0x03);
				listCommands.Add(0x03);
			}
			for (int i = 0; i < COMMAND_REPEAT; i++)
			{
				listCommands.Add(BLOCK_READ_SIZE);
				listCommands.Add(0x02);
				listCommands.Add(0x03);
			}
			for (int i = 0; i < COMMAND_REPEAT; i++)
			{
				listCommands.Add(BLOCK_READ_SIZE);
				listCommands.Add(0x00);
				listCommands.Add(0x03);
			}

			// Stop sequence length: 60 groups x 3 bytes = 180 bytes. It steps through 0x03, 0x02
			// and 0x00, the reverse of the start order.
			m_nStopCommandBytes = listCommands.ToArray();

		}

		/// <summary>
		/// Writes the whole start sequence in one call and throws when the write fails or is short.
		/// sendStop below works the same way with the stop sequence.
		/// </summary>
		public void sendStart()
		{
			UInt32 nBytesWritten;
			CFT232RPInvoke.FT_STATUS ftStatus = CFT232RPInvoke.FT_Write(m_hDevice, m_nStartCommandBytes, (UInt32)m_nStartCommandBytes.Length, out nBytesWritten);
			if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK || nBytesWritten != m_nStartCommandBytes.Length)
				throw new Exception(rm.getString("strNoAnswerFromMempen"));
		}

		public void sendStop()
		{
			UInt32 nBytesWritten;
			CFT232RPInvoke.FT_STATUS ftStatus = CFT232RPInvoke.FT_Write(m_hDevice, m_nStopCommandBytes, (UInt32)m_nStopCommandBytes.Length, out nBytesWritten);
			if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK || nBytesWritten != m_nStopCommandBytes.Length)
				throw new Exception(rm.getString("strNoAnswerFromMempen"));
		}

		/// <summary>
		/// Reads a_nLength bytes in chunks of at most BLOCK_READ_SIZE, reports progress before each
		/// chunk and once at the end, and returns null if the delegate cancels. For example, 300
		/// bytes are fetched as 128, 128 and 44, with progress 0, 128, 256 and 300, and only the
		/// 44-byte chunk is flagged as last. A length of 0 skips the loop and returns an empty
		/// array after one progress call.
		/// </summary>
		public byte[] receiveBytes(int a_nLength, progressDelegate a_progressDelegate)
		{
			byte[] buffer = new byte[a_nLength];
			bool bCanceled;
			int nCurrentOffset = 0;
			while (nCurrentOffset < a_nLength)
			{
				// The delegate is invoked without a null check, so callers must supply one.
				a_progressDelegate(nCurrentOffset, out bCanceled);
				if (bCanceled)
					return null;

				int bytesToRead = a_nLength - nCurrentOffset;
				if (bytesToRead > BLOCK_READ_SIZE)
					bytesToRead = BLOCK_READ_SIZE;

				receiveBytesInternal(buffer, nCurrentOffset, bytesToRead, (bytesToRead + nCurrentOffset == a_nLength));
				nCurrentOffset += bytesToRead;
			}

			a_progressDelegate(a_nLength, out bCanceled);
			if (bCanceled)
				return null;

			return buffer;
		}


		/// <summary>
		/// Builds one write holding nine command bytes per requested byte plus a closing three-byte
		/// group. It then reads back exactly a_nSize bytes and stores them inverted at a_nOffset,
		/// and any short write or read throws.
		/// </summary>
		private void receiveBytesInternal(byte[] a_buffer, int a_nOffset, int a_nSize, bool a_bLast)
		{
			// For a full chunk of 128 bytes this is 128 x 9 + 3 = 1155 bytes.
			byte[] sendData = new byte[a_nSize * 9 + 3];
			int nOffset = 0;

			for (int i = 0; i < a_nSize; i++)
			{
				sendData[nOffset++] = BLOCK_READ_SIZE;
				sendData[nOffset++] = 0x01;
				sendData[nOffset++] = 0x03;

				sendData[nOffset++] = 0x24;
				sendData[nOffset++] = 0x00;
				sendData[nOffset++] = 0x00;
				sendData[nOffset++] = 0x12;
				sendData[nOffset++] = 0x00;

				// if last byte to read: terminate communication, else acknowledge the received byte.
				if (a_bLast && i == a_nSize - 1)
					sendData[nOffset++] = 0x00;
				else
					sendData[nOffset++] = BLOCK_READ_SIZE;

			}

			// send stop command
			sendData[nOffset++] = BLOCK_READ_SIZE;
			sendData[nOffset++] = 0x02;
			sendData[nOffset++] = 0x03;

			UInt32 nBytesWritten;
			CFT232RPInvoke.FT_STATUS ftStatus = CFT232RPInvoke.FT_Write(m_hDevice, sendData, (UInt32)sendData.Length, out nBytesWritten);

			if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK || nBytesWritten != sendData.Length)
				throw new Exception(rm.getString("strNoAnswerFromMempen"));


			byte[] pBuffer = new byte[a_nSize];
			uint nBytes;

			ftStatus = CFT232RPInvoke.FT_Read(m_hDevice, pBuffer, (UInt32)pBuffer.Length, out nBytes);

			if (ftStatus != CFT232RPInvoke.FT_STATUS.FT_OK || nBytes != a_nSize)
				throw new Exception(rm.getString("strNoAnswerFromMempen"));

			// Undoes the inversion, so a received 0x5F is stored as 0xA0.
			for (int i = 0; i < a_nSize; i++)
				a_buffer[a_nOffset + i] = (byte)~pBuffer[i];

		}

		/// <summary>
		/// Must be assigned before use, because every exception in this class takes its message
		/// from here.
		/// </summary>
		public CBaseLanguageResourceManager rm{ get; set; }
	}
}

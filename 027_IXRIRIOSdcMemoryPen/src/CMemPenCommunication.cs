/*
 * Reads and writes an I2C EEPROM in the MemPen through an IIICCommunication chosen from the
 * connection string. Each read or write first probes address 0x82; if that acknowledges, the port
 * device there is configured and switched according to a_bLargeEEprom. The EEPROM address is then
 * sent in write mode until acknowledged, after which bytes are read following a repeated start or
 * written page by page. connectToDevice must come before data calls, and m_bIsOpen guards against
 * opening or closing twice.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseResourceManager;
using System.Collections;

namespace IXRIRIO.SdcMemoryPen
{
	public class CMemPenCommunication : IMemPenCommunication
	{
		private const byte PORT_DEVICE_ADDRESS = 0x82;
		private const byte PORT_CFG_REGISTER = 3;
		private const byte PORT_INIT = 0xFE;
		private const byte PORT_OUT_REGISTER = 1;
		private const byte PORT_OUT_BASE = 0xFF;

		private IIICCommunication m_iic;
		private bool m_bIsOpen;
		private bool m_bExpandedMemoryPen;
		private CBaseLanguageResourceManager m_rm;
		private string m_strConnection = "COM1";
		/// <summary>
		/// Starts with the serial implementation, which matches the default "COM1" connection.
		/// </summary>
		public CMemPenCommunication(CBaseLanguageResourceManager a_rm)
		{
			m_rm = a_rm;
			m_iic = new CSerialIICCommunication();
			m_iic.rm = a_rm;
		}


		public string connection
		{
			get
			{
				return m_strConnection;
			}
			// The implementation is replaced only when the value differs by ordinal comparison,
			// while the "USB" prefix test ignores case, so "usb0" also selects the FTDI class. rm
			// is reassigned on every set.
			set
			{
				if (m_strConnection != value)
				{
					m_strConnection = value;

					if (m_strConnection.ToUpperInvariant().StartsWith("USB"))
					{
						m_iic = new CFtdiIICCommunication();
					}
					else
					{
						m_iic = new CSerialIICCommunication();
					}
				}
				m_iic.rm = m_rm;
			}
		}

		public void connectToDevice()
		{
			if (m_bIsOpen)
				throw new Exception("Connection already open!");

			// m_bIsOpen is set only after openConnection returns, so a failed open leaves the
			// object closed.
			m_iic.openConnection(m_strConnection);
			m_bIsOpen = true;
		}

		public void disconnectFromDevice()
		{
			if (!m_bIsOpen)
				throw new Exception("Connection not open!");

			m_iic.closeConnection();
			m_bIsOpen = false;
		}

		public byte[] read(int a_nAddress, int a_nLength, bool a_bLargeEEprom, progressDelegate a_progressDelegate)
		{

			// The probe runs on every read and every write, rather than being stored once at
			// connect time.
			m_bExpandedMemoryPen = isExpandedMemopen();
			if (m_bExpandedMemoryPen)
			{
				initExpandedMemopen();
				switchExpandedMemopenMode(a_bLargeEEprom);
			}

			return readEEPromCore(a_nAddress, a_nLength, a_bLargeEEprom, a_progressDelegate);
		}

		private void initExpandedMemopen()
		{
			m_iic.sendStart();

			sendByteWithException(PORT_DEVICE_ADDRESS);
			sendByteWithException(PORT_CFG_REGISTER); //CFG register
			sendByteWithException(PORT_INIT);

			m_iic.sendStop();
		}

		private void sendByteWithException(byte a_nValue)
		{
			if (!m_iic.sendByte(a_nValue))
			{
				throw new Exception(m_rm.getString("strNoAnswerFromMempen"));
			}
		}


		private void switchExpandedMemopenMode(bool a_bExpandedMode)
		{
			m_iic.sendStart();
			sendByteWithException(PORT_DEVICE_ADDRESS);
			sendByteWithException(PORT_OUT_REGISTER);

			if (a_bExpandedMode)
				sendByteWithException(PORT_INIT);
			else
				sendByteWithException(PORT_OUT_BASE);

			m_iic.sendStop();
		}


		/// <summary>
		/// Sends the address in write mode until acknowledged, then issues a new start with the
		/// read bit set (base | 1) so the read begins at that address. The stop is sent even when
		/// receiveBytes returns null after a cancel. For example, a small-part address 0x5A3 gives
		/// (0x5A3 &amp; 0x700) &gt;&gt; 8 = 5 and base 0xA0 | 0x0A = 0xAA, so the read byte is
		/// 0xAB.
		/// </summary>
		private byte[] readEEPromCore(int a_nAddress, int a_nLength, bool a_bLargeEEprom, progressDelegate a_progressDelegate)
		{
			byte nBaseAddress;
			sendAddressUntilAcknowledged(a_nAddress, a_bLargeEEprom);
			if (a_bLargeEEprom)
			{
				nBaseAddress = 0xA0;
			}
			else
			{
				int nA8_A10 = (a_nAddress & 0x700) >> 8;
				nBaseAddress = (byte)(0xA0 | (nA8_A10 << 1));
			}

			m_iic.sendStart();

			//Write the address to the IIC for read


			//Send device address (for reading).
			sendByteWithException((byte)(nBaseAddress | 0x1));
			byte[] buffer = m_iic.receiveBytes(a_nLength, a_progressDelegate);
			m_iic.sendStop();
			return buffer;
		}

		/// <summary>
		/// Sends a start and the address for writing until the EEPROM acknowledges it. This polls for
		/// an ACK while a previous page is being written internally, and gives up after 102 attempts.
		/// </summary>
		private void sendAddressUntilAcknowledged(int a_nAddress, bool a_bLargeEEprom)
		{
			bool bSuccess = false;
			int nRetry = 0;
			// Only a missing acknowledge of the device byte causes a retry; failures on the
			// following address bytes throw at once from sendByteWithException. Each retry issues
			// a fresh start without a stop in between.
			while (!bSuccess)
			{
				if (nRetry > 100)
				{
					throw new Exception(m_rm.getString("strNoAnswerFromMempen"));
				}

				m_iic.sendStart();
				if (a_bLargeEEprom)
				{
					bSuccess = sendLargeAddress(a_nAddress, true);
				}
				else
				{
					bSuccess = sendSmallAddress(a_nAddress, true);
				}
				nRetry++;
			}
		}

		/// <summary>
		/// Two address bytes follow the device byte 0xA0 (0xA1 when a_bWrite is false). For
		/// example, 0x1234 is sent as 0x12 then 0x34, and bits above 15 are masked off.
		/// </summary>
		private bool sendLargeAddress(int a_nAddress, bool a_bWrite)
		{
			int nWrite = 0;
			if (!a_bWrite)
				nWrite = 1;

			int nUpper = (a_nAddress & 0xFF00) >> 8;
			int nLower = a_nAddress & 0xFF;

			if (!m_iic.sendByte((Byte)(0xA0 + nWrite)))
				return false;

			sendByteWithException((Byte)nUpper);
			sendByteWithException((Byte)nLower);

			return true;
		}

		/// <summary>
		/// One address byte follows a device byte that carries address bits 8 to 10 shifted left by
		/// one, covering 0 to 0x7FF. For example, 0x2FF sends 0xA4 then 0xFF.
		/// </summary>
		private bool sendSmallAddress(int a_nAddress, bool a_bWrite)
		{
			int nWrite = 0;
			if (!a_bWrite)
				nWrite = 1;
			int nA8_A10 = (a_nAddress & 0x700) >> 8;
			if (!m_iic.sendByte((Byte)(0xA0 + (nA8_A10 << 1) + nWrite)))
				return false;

			sendByteWithException((Byte)(a_nAddress & 0xFF));
			return true;
		}


		/// <summary>
		/// Returns whether anything acknowledged address 0x82; the stop is sent either way.
		/// </summary>
		private bool isExpandedMemopen()
		{
			bool bExpandedMemoryPen = false;
			m_iic.sendStart();

			//Try to communicate with the device address.
			bExpandedMemoryPen = m_iic.sendByte(PORT_DEVICE_ADDRESS);
			m_iic.sendStop();
			return bExpandedMemoryPen;
		}


		public void write(int a_nAddress, byte[] a_nData, bool a_bLargeEEprom, progressDelegate a_progressDelegate)
		{
			m_bExpandedMemoryPen = isExpandedMemopen();
			if (m_bExpandedMemoryPen)
			{
				initExpandedMemopen();
				switchExpandedMemopenMode(a_bLargeEEprom);
			}

			writeEEPromCore(a_nAddress, a_nData, a_bLargeEEprom, a_progressDelegate);
		}

		/// <summary>
		/// Example with page size 16, start address 14 and five bytes: bytes go to 14 and 15, and
		/// the stop at 16 commits that page. The address 16 is then sent again, bytes 16 to 18
		/// follow, and the final stop after the loop covers the partial page.
		/// </summary>
		private void writeEEPromCore(int a_nAddress, byte[] a_nData, bool a_bLargeEEprom, progressDelegate a_progressDelegate)
		{
			int nCurAddress = a_nAddress;
			bool bStart = true;

			// Pages are 16 bytes for small parts and 128 for large ones, and a new address phase
			// starts at every page boundary.
			int nPageSize = 16;
			if (a_bLargeEEprom)
				nPageSize = 128;


			foreach (Byte nByte in a_nData)
			{
				// send I2C bus start command to initialize/restart writing
				if (bStart || nCurAddress % nPageSize == 0)
				{
					sendAddressUntilAcknowledged(nCurAddress, a_bLargeEEprom);
					bStart = false;
				}
				//send I2C write command
				sendByteWithException(nByte);
				nCurAddress++;
				bool bCanceled;
				// Progress is the count of bytes written so far, starting at 1.
				a_progressDelegate(nCurAddress - a_nAddress, out bCanceled);
				if (bCanceled)
					return;

				// send I2C bus stop command to write data into the EEPROM, when every block of n bytes was received
				if (nCurAddress % nPageSize == 0)
				{
					m_iic.sendStop();
				}
			}
			if (nCurAddress % nPageSize != 0)
			{
				m_iic.sendStop();
			}

		}

		public bool isMempenConnected
		{
			get
			{
				return m_iic.isDeviceConnected;
			}
		}

		/// <summary>
		/// Runs the bus probe on every access instead of returning the stored m_bExpandedMemoryPen.
		/// </summary>
		public bool isLargeMempen
		{
			get
			{
				return isExpandedMemopen();
			}
		}

		public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
		{
		}
	}
}

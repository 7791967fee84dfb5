/*
 * Emulates the pen with a local file. setCommunicationParameters supplies the file name, and
 * connectToDevice opens that file or creates it with a length of 2048 bytes. read and write then
 * seek to the address and transfer bytes directly, and the large-EEPROM option is rejected.
 * Progress is reported a_nLength + 1 times with a 50 ms pause each, and the connection string is
 * only stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace IXRIRIO.SdcMemoryPen
{
	class CMemPenFileCommunication : IMemPenCommunication
	{
		private string m_strConnection = "COM1";
		public string connection
		{
			get
			{
				return m_strConnection;
			}
			set
			{
				m_strConnection = value;
			}
		}
		public void connectToDevice()
		{
			// setCommunicationParameters must have supplied a file name first.
			if (m_strFilename == null)
				throw new ArgumentException("Unable to open file.");

			if (m_fileStream != null)
				throw new ArgumentException("File already open!");

			if (File.Exists(m_strFilename))
			{
				m_fileStream = File.Open(m_strFilename, FileMode.Open, FileAccess.ReadWrite);
			}
			else
			{
				m_fileStream = File.Create(m_strFilename);
				m_fileStream.SetLength(2048);
			}
		}

		public void disconnectFromDevice()
		{
			if (m_fileStream == null)
				throw new ArgumentException("File not open!");

			m_fileStream.Close();
			m_fileStream = null;
		}

		public byte[] read(int a_nAddress, int a_nLength, bool a_bInLargeEEProm, progressDelegate a_progressDelegate)
		{
			if (a_bInLargeEEProm)
				throw new Exception("Wrong EEPROM");

			m_fileStream.Seek(a_nAddress, SeekOrigin.Begin);
			byte[] buffer = new byte[a_nLength];
			m_fileStream.Read(buffer, 0, a_nLength);
			// Progress runs from 0 through a_nLength inclusive with a 50 ms pause per step, so 100
			// bytes give 101 calls and about five seconds. Unlike the hardware class, this class
			// accepts a null delegate.
			for (int i = 0; i <= a_nLength; i++)
			{
				if (a_progressDelegate != null)
				{
					bool bCanceled;
					a_progressDelegate(i, out bCanceled);
					if (bCanceled)
						return null;
				}

				Thread.Sleep(50);
			}
			return buffer;
		}

		public void write(int a_nAddress, byte[] a_nData, bool a_bInLargeEEProm, progressDelegate a_progressDelegate)
		{
			if (a_bInLargeEEProm)
				throw new Exception("Wrong EEPROM");

			m_fileStream.Seek(a_nAddress, SeekOrigin.Begin);
			m_fileStream.Write(a_nData, 0, a_nData.Length);
			for (int i = 0; i <= a_nData.Length; i++)
			{
				if (a_progressDelegate != null)
				{
					bool bCanceled;
					a_progressDelegate(i, out bCanceled);
					if (bCanceled)
						return;
				}

				Thread.Sleep(50);
			}
		}

		public bool isMempenConnected
		{
			get
			{
				return true;
			}
		}

		public bool isLargeMempen
		{
			get
			{
				return false;
			}
		}

		string m_strFilename;
		FileStream m_fileStream;
		public void setCommunicationParameters(SortedList<string,string> a_communicationParameters)
		{
			// Keys are matched after lowercasing and trimming, so "FileName" also matches. If
			// several keys match, the last one in sort order wins.
			foreach (KeyValuePair<string, string> item in a_communicationParameters)
			{
				if (item.Key.ToLowerInvariant().Trim() == "filename")
				{
					m_strFilename = item.Value;
				}
			}
		}
	}
}

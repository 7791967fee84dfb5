// Stand-in for a device on a port (e.g. "COM3") with its firmware bootloader; the bootloader's wire protocol is
// not in this code. In application mode the device restarts into its bootloader on command (or, with
// restartsOnCommand false, only when powerCycle() is called). The bootloader reports its protocol version and
// one description per flash area, erases an area, stores the blocks it is sent and computes the area's CRC-16
// over what it stored; startApplication() leaves the bootloader. Tests can make it stop answering at a block
// (failAtBlock) or store one block wrongly (corruptBlock).
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.Common;
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FirmwareBootloader
{
	public class CBootloaderDevice
	{
		private static Dictionary<string, CBootloaderDevice> s_devices = new Dictionary<string, CBootloaderDevice>();

		public class CArea
		{
			public uint startAddress;
			public uint capacity;
			public byte[] image = new byte[0];
			public ushort version;
			public byte updateCount;
			public uint minutesSince2000 = uint.MaxValue;
		}

		public List<CArea> areas { get; } = new List<CArea>();
		public bool inBootloader { get; private set; }
		public bool restartsOnCommand { get; set; } = true;
		public int protocolVersion { get; set; } = 2;
		public int failAtBlock { get; set; } = -1;
		public int corruptBlock { get; set; } = -1;
		private int m_nBlocksReceived = 0;

		public static void attach(string a_strPort, CBootloaderDevice a_device)
		{
			lock (s_devices)
				s_devices[a_strPort] = a_device;
		}

		public static CBootloaderDevice onPort(string a_strPort)
		{
			lock (s_devices)
			{
				CBootloaderDevice device;
				s_devices.TryGetValue(a_strPort ?? "", out device);
				return device;
			}
		}

		/// <summary>The application's restart command; false if the application does not restart by itself.</summary>
		public bool restartToBootloader()
		{
			if (restartsOnCommand)
				inBootloader = true;
			return restartsOnCommand;
		}

		public void powerCycle()
		{
			inBootloader = true;
		}

		public void startApplication()
		{
			checkBootloader();
			inBootloader = false;
		}

		/// <summary>Area count, version, start, length, CRC (hex, 4 bytes), status, minutes since 2000-01-01, update count.</summary>
		public string[] readFirmwareDescription(int a_nArea)
		{
			checkBootloader();
			CArea area = areas[a_nArea];
			uint nCrc = area.image.Length == 0 ? 0u : CCrc16.calculate(area.image);
			return new string[] { areas.Count.ToString(), area.version.ToString(), area.startAddress.ToString(),
				area.image.Length.ToString(), CHexEncoding.getString(new byte[] { 0, 0, (byte)(nCrc >> 8), (byte)nCrc }),
				area.image.Length == 0 ? "0" : "1", area.minutesSince2000.ToString(), area.updateCount.ToString() };
		}

		public uint readAreaCapacity(int a_nArea)
		{
			checkBootloader();
			return areas[a_nArea].capacity;
		}

		public void erase(int a_nArea)
		{
			checkBootloader();
			areas[a_nArea].image = new byte[0];
		}

		public void writeBlock(int a_nArea, uint a_nAddress, byte[] a_data)
		{
			checkBootloader();
			if (m_nBlocksReceived++ == failAtBlock)
				throw new TimeoutException("The bootloader does not answer.");
			CArea area = areas[a_nArea];
			uint nOffset = a_nAddress - area.startAddress;
			if (nOffset + a_data.Length > area.capacity)
				throw new IOException("Address out of the area.");
			byte[] image = area.image;
			if (image.Length < nOffset + a_data.Length)
				Array.Resize(ref image, (int)nOffset + a_data.Length);
			Array.Copy(a_data, 0, image, nOffset, a_data.Length);
			if (m_nBlocksReceived - 1 == corruptBlock)
				image[nOffset] ^= 0xFF;
			area.image = image;
		}

		public void finishArea(int a_nArea, DateTime a_now)
		{
			checkBootloader();
			CArea area = areas[a_nArea];
			area.updateCount++;
			area.minutesSince2000 = (uint)(a_now - new DateTime(2000, 1, 1)).TotalMinutes;
		}

		private void checkBootloader()
		{
			if (!inBootloader)
				throw new TimeoutException("The bootloader does not answer.");
		}
	}
}

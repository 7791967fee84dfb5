/*
 * Drives the firmware flash engine end to end against simulated bootloader devices and checks
 * three outcomes: success, a failed verification and a communication failure. The helper update
 * writes the image to a temporary file and attaches the simulated device to a port name. It then
 * wires the device manager's events so that a device change starts the flash, and either the
 * finished event or the error event releases the waiting test thread. Each case uses its own port
 * name and a fresh device, so the attached simulations and image files do not collide.
 */
using System;
using System.IO;
using System.Threading;
using IXRIRIO.FirmwareBootloader;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2Logic;
using Xunit;

namespace IXRIRIO.Tests.FirmwareUpdate
{
	public class FirmwareUpdateTests
	{
		/// <summary>
		/// 014's flash steps (CUpdateFirmwarePage startFirmwareUpdate, deviceChangedEvent, firmwareUpdateFinishedEvent)
		/// through the flash engine: the device restarts into its bootloader, the image is flashed and checked against
		/// its CRC-16 in the area's firmware description, the device runs its application again.
		/// </summary>
		private static CDeviceFunctionStatusInfo update(string a_strPort, CBootloaderDevice a_device, byte[] a_image, out string a_strCommError)
		{
			// The port name is part of the file name, so each case writes its own image file.
			string strFile = Path.Combine(Path.GetTempPath(), "FirmwareUpdateTests_" + a_strPort + ".bin");
			File.WriteAllBytes(strFile, a_image);
			CBootloaderDevice.attach(a_strPort, a_device);
			string strCommError = null;
			ManualResetEvent done = new ManualResetEvent(false);
			CFLoad2ControlManager manager = new CFLoad2ControlManager();
			manager.initialConnection = "FAKE1";
			manager.loadFirmwareFiles(new string[] { strFile });
			manager.currentDeviceManager.ignoreWrongBootloaders = true;
			// A communication error also sets the event, so a failure ends the wait at once
			// instead of running to the 20-second limit; the error text goes back to the caller.
			manager.currentDeviceManager.communicationErrorEvent += (s, e) => { strCommError = e.errorText; done.Set(); };
			// All handlers are attached before the port is changed and the reboot is requested, so
			// no event raised by those calls is missed.
			manager.currentDeviceManager.deviceChangedEvent += (s, e) => manager.currentDeviceManager.startFirmwareUpdate();
			manager.currentDeviceManager.firmwareUpdateFinishedEvent += (s, e) => done.Set();
			manager.currentDeviceManager.changeCommunication(a_strPort);
			manager.currentDeviceManager.startDeviceRebooting();
			// Twenty seconds bounds the whole reboot and flash cycle; a timeout fails the test
			// before the status is read.
			Assert.True(done.WaitOne(20000));
			// The status is read before Dispose, while the manager still exists.
			CDeviceFunctionStatusInfo status = manager.currentDeviceManager.getDeviceFunctionStatus();
			manager.Dispose();
			File.Delete(strFile);
			a_strCommError = strCommError;
			return status;
		}

		private static CBootloaderDevice device()
		{
			CBootloaderDevice device = new CBootloaderDevice();
			// One area of 4096 bytes at 0x8000, large enough for the 1000-byte test image.
			device.areas.Add(new CBootloaderDevice.CArea { startAddress = 0x8000, capacity = 4096 });
			return device;
		}

		[Fact]
		public void firmwareIsFlashedAndChecked()
		{
			byte[] image = new byte[1000];
			// A fixed seed makes the image the same on every run.
			new Random(5).NextBytes(image);
			CBootloaderDevice good = device();
			string strError;
			CDeviceFunctionStatusInfo status = update("COM41", good, image, out strError);
			Assert.Null(strError);
			Assert.Equal(EDeviceFunctionErrorEnum.E_DONE_SUCCESS, status.errorEnum);
			Assert.Equal(100, status.progress);
			Assert.Equal(image, good.areas[0].image);
			Assert.False(good.inBootloader);
			Assert.Equal(1, good.areas[0].updateCount);

			// a block stored wrongly: the CRC in the description does not match the file's
			CBootloaderDevice bad = device();
			// With block 2 stored wrongly, the flash ends in a verify error and the device is left
			// in its bootloader.
			bad.corruptBlock = 2;
			status = update("COM42", bad, image, out strError);
			Assert.Equal(EDeviceFunctionErrorEnum.E_VERIFY_ERROR, status.errorEnum);
			Assert.NotEqual(CCrc16.calculate(image), CCrc16.calculate(bad.areas[0].image));
			Assert.True(bad.inBootloader);

			// the bootloader stops answering: a communication error
			CBootloaderDevice silent = device();
			// The device stops answering at block 1, so an error text must come through the
			// communication error event.
			silent.failAtBlock = 1;
			status = update("COM43", silent, image, out strError);
			Assert.Equal(EDeviceFunctionErrorEnum.E_COMMUNICATION_ERROR, status.errorEnum);
			Assert.NotNull(strError);
		}
	}
}

/*
 * Checks the CRC-16 helper against a bitwise reference, and checks the file finder's search from a
 * nested working directory. The finder test moves the process's current directory and puts it
 * back.
 */
using System;
using System.IO;
using System.Text;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.PureBaseTools;
using Xunit;

namespace IXRIRIO.Tests.BaseTools
{
    // Changes the current directory, so it runs alone.
    [CollectionDefinition("CurrentDirectory", DisableParallelization = true)]
    public class CurrentDirectoryCollection { }

    [Collection("CurrentDirectory")]
    public class BaseToolsTests
    {
        // CRC-16/MODBUS computed bitwise here, independently of CCrc16.
        private static ushort modbusCrc(byte[] a_data)
        {
            // This is the reflected CRC-16 with polynomial 0xA001 and start value 0xFFFF and no
            // final XOR, so an empty input returns 0xFFFF.
            int crc = 0xFFFF;
            foreach (byte b in a_data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return (ushort)crc;
        }

        [Fact]
        public void crc16CalculatesModbusCrc()
        {
            // 0x4B37 is the well-known CRC-16/MODBUS check value for the ASCII string "123456789".
            Assert.Equal(0x4B37, CCrc16.calculate(Encoding.ASCII.GetBytes("123456789")));
            byte[] data = { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A, 0xFF, 0x80 };
            Assert.Equal(modbusCrc(data), CCrc16.calculate(data));
            Assert.Equal(0xFFFF, CCrc16.calculate(new byte[0]));
        }

        [Fact]
        public void fileFinderFindsFileInParentSubdirectory()
        {
            string root = Path.Combine(Path.GetTempPath(), "ff" + Guid.NewGuid().ToString("N"));
            string deep = Path.Combine(root, "a", "b");
            Directory.CreateDirectory(deep);
            Directory.CreateDirectory(Path.Combine(root, "data"));
            File.WriteAllText(Path.Combine(root, "data", "x.txt"), "x");
            string old = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = deep;
                // Starting in root/a/b, the finder reaches root/data two levels up and returns the
                // path relative to the working directory, with backslash separators.
                string found = CFileFinder.findFile("x.txt", "data");
                Assert.Equal("..\\..\\data\\x.txt", found);
                Assert.True(File.Exists(found));
                // A name that is not found comes back unchanged.
                Assert.Equal("none.txt", CFileFinder.findFile("none.txt", "data"));
            }
            finally
            {
                // The old directory is set first, so root is no longer the working directory when
                // it is deleted.
                Environment.CurrentDirectory = old;
                Directory.Delete(root, true);
            }
        }
    }
}

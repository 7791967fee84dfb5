/*
 * Checks three parts of the base framework: parsing a firmware description from text fields,
 * switching languages in an XML-loaded string resource manager, and the start and stop handshake
 * of a worker thread. Each test builds its own objects.
 */
using System;
using System.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.FLoad2SspLib;
using IXRIRIO.PureBaseTools;
using Xunit;

namespace IXRIRIO.Tests.BaseFramework
{
    public class BaseFrameworkTests
    {
        [Fact]
        public void firmwareDescriptionParsesAreaStrings()
        {
            // The asserts below show the mapping: the third and fourth strings give the end
            // address 4096 + 8192 − 1 = 12287, and the hex CRC "0A1B2C3D" comes back as bytes in
            // reverse order, 3D 2C 1B 0A.
            TSspFirmwareDescription d = TSspFirmwareDescription.parse("2", "513", "4096", "8192", "0A1B2C3D", "1", "1440", "7");
            Assert.Equal(2, d.areasCount);
            Assert.Equal(513, d.version);
            Assert.Equal(4096u + 8192u - 1, d.endAddress);
            Assert.Equal(new byte[] { 0x3D, 0x2C, 0x1B, 0x0A }, d.crc);
            Assert.Equal(new DateTime(2000, 1, 2), d.lastUpdate);
            Assert.Equal(7, d.updateCount);
            // uint.MaxValue in the seventh field yields DateTime.MinValue instead of a date, while
            // 1440 above yields 2 January 2000.
            Assert.Equal(DateTime.MinValue, TSspFirmwareDescription.parse("1", "1", "0", "1", "00000000", "0", uint.MaxValue.ToString(), "0").lastUpdate);
            // A CRC of three bytes is refused.
            Assert.Throws<ArgumentException>(() => TSspFirmwareDescription.parse("1", "1", "0", "1", "0A1B2C", "0", "0", "0"));
        }

        [Fact]
        public void languageManagerSwitchesLanguage()
        {
            CBaseLanguageResourceManager rm = new CBaseLanguageResourceManager();
            rm.loadFromXMLFile("SbcSCSClientLanguages.xml");
            rm.setLanguage("eng");
            Assert.Equal("Not connected to the communication server.", rm.getString("strNotConnectedException"));
            rm.setLanguage("deu");
            Assert.Equal("deu", rm.getLanguage());
            Assert.Equal("Keine Verbindung zum Kommunikationsserver.", rm.getString("strNotConnectedException"));

            // The constructor that takes a file name loads it right away and starts with "eng" as
            // the current language, so no setLanguage call is needed.
            CBaseLanguageResourceManager pen = new CBaseLanguageResourceManager("SdcMemPenGUILanguages.xml");
            Assert.Equal("eng", pen.currentLanguage);
            Assert.Equal("The memory pen does not answer.", pen.getString("strNoAnswerFromMempen"));
        }

        private class CCountingThread : CMyBaseWorkerThread
        {
            /// <summary>
            /// Volatile so the test thread sees the count that the worker thread raises.
            /// </summary>
            public volatile int m_nLoops = 0;

            protected override int workerMain()
            {
                // Runs until the base class raises m_bTerminate; the 1 ms sleep keeps the loop
                // from spinning.
                while (!m_bTerminate)
                {
                    m_nLoops++;
                    Thread.Sleep(1);
                }
                return 0;
            }
        }

        [Fact]
        public void workerThreadRunsUntilStopped()
        {
            // Stopping and waiting on a thread that was never started must return instead of
            // blocking.
            CCountingThread never = new CCountingThread();
            never.stopThread();
            never.waitForTerminate();

            CCountingThread thread = new CCountingThread();
            thread.startThread();
            // Waits at most 5000 ms for three loops, so the thread is known to be running before
            // it is stopped.
            SpinWait.SpinUntil(() => thread.m_nLoops > 2, 5000);
            Assert.True(thread.isRunning);
            thread.stopThread();
            thread.waitForTerminate();
            Assert.False(thread.isRunning);
            Assert.True(thread.m_nLoops > 2);
        }
    }
}

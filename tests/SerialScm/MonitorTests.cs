/*
 * Opens the SSP and HART monitors' windows, feeds each one a sent, a received, a noise and a
 * timeout event, and reads back the rows their list views show. rowsOf reaches the dialog through
 * private members by reflection and reads the list on the dialog's own thread. ensureDisplay gives
 * the windows an X server when no DISPLAY is set.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;
using IXRIRIO.HARTMonitor;
using IXRIRIO.HartCommunicationDatabase;
using IXRIRIO.SSPMonitor;
using Xunit;

namespace IXRIRIO.Tests.SerialScm
{
    public class MonitorTests
    {
        /// <summary>Without a display an Xvfb started here serves the windows; it ends with this process.</summary>
        private static void ensureDisplay()
        {
            if (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                return;
            }

            // Xvfb writes its display number to stdout once it accepts clients.
            string strWatch = "Xvfb -displayfd 1 -nolisten tcp & x=$!; while kill -0 " + Process.GetCurrentProcess().Id + " 2>/dev/null; do sleep 1; done; kill $x";
            // The shell starts Xvfb, loops while this test process is alive, and kills Xvfb once
            // the process is gone.
            Process xvfb = Process.Start(new ProcessStartInfo("sh", "-c \"" + strWatch + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // ReadLine blocks until Xvfb prints its display number, which then becomes DISPLAY
            // with a leading colon.
            Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine().Trim());
        }

        private static string[] rowsOf(object a_monitor, int a_nCount)
        {
            object thread = a_monitor.GetType().GetField("m_monitorThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(a_monitor);
            PropertyInfo dlgProperty = thread.GetType().GetProperty("monitorDlg", BindingFlags.NonPublic | BindingFlags.Instance);
            Form dlg = null;

            // The dialog may not exist yet, so its property is polled up to 1000 × 10 ms; if it is
            // still null, the next line throws.
            for (int i = 0; i < 1000 && dlg == null; i++, Thread.Sleep(10)) dlg = (Form)dlgProperty.GetValue(thread);
            return new Func<string[]>(() =>
            {
                ListView list = dlg.Controls.OfType<ListView>().First();
                // Waits up to 300 × 10 ms for the expected row count, then reads the items through
                // Invoke because the list belongs to the dialog's thread.
                for (int i = 0; i < 300 && list.Items.Count < a_nCount; i++) Thread.Sleep(10);
                // Each row joins its cells after the first with '|', as in "Sent|00-02-00|cmdP1";
                // rows without a command leave the last cell empty.
                return (string[])dlg.Invoke(new Func<string[]>(() => list.Items.Cast<ListViewItem>().Select(r => String.Join("|", r.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(s => s.Text))).ToArray()));
            })();
        }

        [Fact]
        public void MonitorsShowSentReceivedNoiseAndTimeoutInTheirWindows()
        {
            ensureDisplay();

            CSSPMonitor ssp = new CSSPMonitor();
            ssp.start();
            // A count of 0 only waits for the window to appear; the count of 1 below waits until
            // the Sent row is listed before the next events go in.
            rowsOf(ssp, 0);
            ssp.onSendData(new byte[] { 0, 2, 0 }, 10, 11, new CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>() { id = "cmdP1" });
            rowsOf(ssp, 1);
            ssp.onReceivedData(new byte[] { 0x2A }, 12, 13);
            ssp.onNoiseData(new byte[] { 0xFF });
            ssp.onTimeout();
            Assert.Equal(new[] { "Sent|00-02-00|cmdP1", "Received|2A|", "Noise|FF|", "Timeout||" }, rowsOf(ssp, 4));
            ssp.stop();

            CHARTMonitor hart = new CHARTMonitor();
            hart.start();
            rowsOf(hart, 0);
            hart.onSendData(new byte[] { 0x82, 0x03 }, 1, 2, new CCommunicationCommand<CHartReadCommand, CHartWriteCommand>() { id = "3" });
            rowsOf(hart, 1);
            hart.onReceivedData(new byte[] { 0x86 }, 3, 4);
            hart.onNoiseData(new byte[] { 0x00 });
            hart.onTimeout();
            Assert.Equal(new[] { "Sent|82-03|3", "Received|86|", "Noise|00|", "Timeout||" }, rowsOf(hart, 4));
            hart.stop();
        }
    }
}

/*
 * Takes HART traffic events from the engine's thread and shows them as rows in a monitor window
 * that runs on its own STA thread. start and stop create and tear down that thread, and a volatile
 * flag tells the callbacks whether a window may be used. Each callback fetches the window through
 * the dialog property and skips the event when there is none. Rows are posted to the window's
 * thread with BeginInvoke, so the engine thread does not wait for the UI.
 */
using System.Threading;
using System.Windows.Forms;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.HartCommunicationDatabase;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.HARTMonitor
{
  /// <summary>
  /// Feeds what the HART engine sends and receives to a monitor window on its own STA thread.
  /// </summary>
  public class CHARTMonitor
  {
    private CHARTMonitorThread m_monitorThread;
    /// <summary>
    /// Read by callbacks on other threads; volatile makes them see changes from start and stop
    /// without caching.
    /// </summary>
    private volatile bool m_bWorking;

    public void start()
    {
      // A second start while running keeps the existing thread and window.
      if (!m_bWorking)
      {
        m_monitorThread = new CHARTMonitorThread(this);
        m_monitorThread.apartment = ApartmentState.STA;
        m_monitorThread.startThread();
      }

      // Set after the thread is started. Callbacks that arrive before this line see no dialog and
      // drop their event.
      m_bWorking = true;
    }

    public void stop()
    {
      if (m_bWorking)
      {
        // Waits for the thread to end before the reference is dropped, so a later start cannot
        // overlap it.
        m_monitorThread.stopThread();
        m_monitorThread.waitForTerminate();
        m_monitorThread = null;
      }

      m_bWorking = false;
    }

    private CHARTMonitorDlg dialog
    {
      get
      {
        // Copied once into a local, so a concurrent stop that nulls the field cannot change it
        // between the null check and the use.
        CHARTMonitorThread thread = m_monitorThread;

        return m_bWorking && thread != null ? thread.monitorDlg : null;
      }
    }

    public void onTimeout()
    {
      CHARTMonitorDlg dlg = dialog;

      // Timeout and noise rows are stamped with the current time, while sent and received rows use
      // the times passed in.
      if (dlg != null) dlg.addRow(CPerformanceCounter.getAbsoluteMS(), "Timeout", null, null);
    }

    public void onNoiseData(byte[] a_nNoiseData)
    {
      CHARTMonitorDlg dlg = dialog;

      if (dlg != null) dlg.addRow(CPerformanceCounter.getAbsoluteMS(), "Noise", a_nNoiseData, null);
    }

    public void onSendData(byte[] a_CommandBytes, long a_nSendStart, long a_nSendEnd, CCommunicationCommand<CHartReadCommand, CHartWriteCommand> a_Command)
    {
      CHARTMonitorDlg dlg = dialog;

      // The sent frame is wrapped with both send times and its command, but the row shows only the
      // start time.
      if (dlg != null) dlg.addSendData(new CMonitorDataset(a_CommandBytes, a_nSendStart, a_nSendEnd, a_Command));
    }

    public void onReceivedData(byte[] a_ResponseBytes, long a_nReceiveStart, long a_nReceiveEnd)
    {
      CHARTMonitorDlg dlg = dialog;

      if (dlg != null) dlg.addRow(a_nReceiveStart, "Received", a_ResponseBytes, null);
    }
  }

  /// <summary>
  /// Lists the captured frames: time, direction, bytes as hex and the command; rows are added on
  /// the window's own thread.
  /// </summary>
  internal class CHARTMonitorDlg : Form
  {
    private ListView m_frameList = new ListView();

    public CHARTMonitorDlg()
    {
      Text = "HART Monitor";
      Width = 800;
      Height = 400;
      m_frameList.Dock = DockStyle.Fill;
      m_frameList.View = View.Details;
      m_frameList.Columns.Add("Time [ms]", 90);
      m_frameList.Columns.Add("Direction", 80);
      m_frameList.Columns.Add("Data", 450);
      m_frameList.Columns.Add("Command", 150);
      Controls.Add(m_frameList);
      // The handle exists before the monitor thread hands the dialog out, so rows can be
      // posted to it at once.
      CreateHandle();
    }

    public CHARTMonitor monitor { get; set; }

    public void addSendData(CMonitorDataset a_data)
    {
      // A frame without a command shows an empty command cell.
      addRow(a_data.startTime, "Sent", a_data.data, a_data.command == null ? null : a_data.command.id);
    }

    internal void addRow(long a_nTime, string a_strDirection, byte[] a_nData, string a_strCommand)
    {
      // Formatted on the calling thread as dash-separated hex pairs, for example bytes 2, 128 and
      // 0 give "02-80-00". Null data gives an empty cell.
      string strData = a_nData == null ? "" : System.BitConverter.ToString(a_nData);

      // Queues the row on the window's thread and returns at once. This relies on the handle that
      // the constructor creates.
      BeginInvoke((System.Windows.Forms.MethodInvoker)delegate
      {
        m_frameList.Items.Add(new ListViewItem(new string[] { a_nTime.ToString(), a_strDirection, strData, a_strCommand ?? "" }));
      });
    }
  }
}

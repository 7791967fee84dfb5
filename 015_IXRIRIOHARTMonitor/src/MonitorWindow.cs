/*
 * Shows a HART monitor dialog from a worker thread and defines a record of one monitored exchange.
 * The worker thread creates the dialog, gives it the monitor, and pumps its window messages until
 * termination is requested, then closes and disposes it. The dataset pairs data bytes and start
 * and end times with their command.
 */
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.HartCommunicationDatabase;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.HARTMonitor
{
  internal class CHARTMonitorThread : CMyBaseWorkerThread
  {
    private CHARTMonitorDlg m_dlg;
    private CHARTMonitor m_monitor;

    public CHARTMonitorThread(CHARTMonitor a_monitor)
    {
      m_monitor = a_monitor;
    }
    /// <summary>
    /// Null until workerMain has created the dialog.
    /// </summary>
    internal CHARTMonitorDlg monitorDlg { get { return m_dlg; } }

    protected override int workerMain()
    {
      m_dlg = new CHARTMonitorDlg();
      m_dlg.monitor = m_monitor;
      m_dlg.Show();

      while (!m_bTerminate)
      {
        // Pumps messages for the dialog created on this thread, so termination is noticed within
        // about 50 ms.
        System.Windows.Forms.Application.DoEvents();
        System.Threading.Thread.Sleep(50);
      }

      m_dlg.Close();
      m_dlg.Dispose();

      return 0;
    }
  }

  internal class CMonitorDataset
  {
    private CCommunicationCommand<CHartReadCommand, CHartWriteCommand> m_command;
    private byte[] m_nData;
    private long m_nStartTime;
    private long m_nEndTime;

    public CMonitorDataset(byte[] a_nData, long a_nStartTime, long a_nEndTime, CCommunicationCommand<CHartReadCommand, CHartWriteCommand> a_command)
    {
      // The array is kept by reference, so later changes by the caller show through data.
      m_nData = a_nData;
      m_nStartTime = a_nStartTime;
      m_nEndTime = a_nEndTime;
      m_command = a_command;
    }
    public CCommunicationCommand<CHartReadCommand, CHartWriteCommand> command { get { return m_command; } }
    public byte[] data { get { return m_nData; } }
    public long startTime { get { return m_nStartTime; } }
    public long endTime { get { return m_nEndTime; } }
  }
}

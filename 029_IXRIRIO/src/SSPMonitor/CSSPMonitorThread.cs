/*
 * Shows the monitor dialog on a worker thread and pumps its window messages by hand until the
 * terminate flag is set, then closes and disposes it there.
 */
using System.Threading;
using System.Windows.Forms;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SSPMonitor
{
   // CSSPMonitorThread 

   internal class CSSPMonitorThread : CMyBaseWorkerThread
   {
      // m_dlg 

      private CSSPMonitorDlg m_dlg;

      // monitor 

      private CSSPMonitor m_monitor;

      public CSSPMonitorThread(CSSPMonitor a_monitor)
      {
         m_monitor = a_monitor;
      }

      // m_dlg 

      internal CSSPMonitorDlg monitorDlg
      {
         get
         {
            // Null until workerMain has created the dialog.
            return m_dlg;
         }
      }

      // workerMain 

      protected override int workerMain()
      {
         m_dlg = new CSSPMonitorDlg();

         m_dlg.monitor = m_monitor;

         m_dlg.Show();

         while (m_bTerminate == false)
         {
            // This thread runs no Application.Run loop, so this keeps the dialog responsive.
            Application.DoEvents();

            Thread.Sleep(50);
            }

         m_dlg.Close();

         m_dlg.Dispose();

         return 0;
      }

   }
}

using System;
using System.Windows.Forms;

namespace IXRIRIO.SSPMonitor
{
    /// <summary>
    /// Lists the captured frames: time, direction, bytes as hex and the command. The add methods
    /// may be called from any thread; they hand over to the window's own thread.
    /// </summary>
    internal class CSSPMonitorDlg : Form
    {
        private ListView m_frameList = new ListView();

        public CSSPMonitorDlg()
        {
            Text = "SSP Monitor";
            Width = 800;
            Height = 400;
            m_frameList.Dock = DockStyle.Fill;
            m_frameList.View = View.Details;
            m_frameList.FullRowSelect = true;
            m_frameList.Columns.Add("Time [ms]", 90);
            m_frameList.Columns.Add("Direction", 80);
            m_frameList.Columns.Add("Data", 450);
            m_frameList.Columns.Add("Command", 150);
            Controls.Add(m_frameList);
            // The handle exists before the monitor thread hands the dialog out, so rows can be
            // posted to it at once.
            CreateHandle();
        }

        public CSSPMonitor monitor { get; set; }

        public void addTimeout(long a_nTime)
        {
            addRow(a_nTime, "Timeout", "", "");
        }

        public void addNoise(CMonitorDataset a_data)
        {
            addRow(a_data.startTime, "Noise", BitConverter.ToString(a_data.data), "");
        }

        public void addSendData(CMonitorDataset a_data)
        {
            addRow(a_data.startTime, "Sent", BitConverter.ToString(a_data.data), a_data.command == null ? "" : a_data.command.id);
        }

        public void addReceivedData(CMonitorDataset a_data)
        {
            addRow(a_data.startTime, "Received", BitConverter.ToString(a_data.data), "");
        }

        public void updateSSPSettings(ISSPSettings a_settings)
        {
            string strText = "SSP Monitor - " + a_settings.connection + ", " + a_settings.baud + " Bd";

            BeginInvoke((System.Windows.Forms.MethodInvoker)delegate { Text = strText; });
        }

        private void addRow(long a_nTime, string a_strDirection, string a_strData, string a_strCommand)
        {
            BeginInvoke((System.Windows.Forms.MethodInvoker)delegate
            {
                m_frameList.Items.Add(new ListViewItem(new string[] { a_nTime.ToString(), a_strDirection, a_strData, a_strCommand }));
            });
        }
    }
}

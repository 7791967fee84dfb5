/*
 * Relays communication events (sends, receives, noise, timeouts and settings updates) to a monitor
 * dialog that runs on its own background thread. start creates and launches that thread, and stop
 * signals it and waits for it to finish. Every event handler first takes a local snapshot of the
 * thread reference. It then silently drops the event when monitoring is off or when the thread or
 * its dialog does not exist yet. Only then does it forward a CMonitorDataset or timestamp to the
 * dialog.
 */
using System;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;
using System.Windows.Forms;

using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SSPMonitor
{
    public class CSSPMonitor : ISSPMonitor
    {
        private CSSPMonitorThread m_monitorThread;
        /// <summary>
        /// Volatile because the event handlers read it from whatever thread raises them, while
        /// start and stop change it.
        /// </summary>
        private volatile bool m_bWorking;
        private CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand> m_database;

        public CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand> database
        {
            get { return m_database; }
            set { m_database = value; }
        }

        /**
         * \brief monitor 를 시작한다.
         */
        public void start()
        {
            // A second start while monitoring is running does nothing, so at most one monitor
            // thread exists.
            if (m_bWorking == false)
            {
                m_monitorThread = new CSSPMonitorThread(this);
                // Windows Forms UI requires a single-threaded apartment, and the apartment is
                // assigned before the thread is started.
                m_monitorThread.apartment = System.Threading.ApartmentState.STA; 
                m_monitorThread.startThread();
            }

            // Set only after the thread is launched, so events that arrive during startup are
            // dropped by the handlers' m_bWorking check.
            m_bWorking = true;
        }

        /**
         * \brief monitor 를 종료한다.
         */
        public void stop()
        {
            if (m_bWorking == true)
            {
                m_monitorThread.stopThread();
                // Blocks until the thread ends, so no dialog outlives stop.
                m_monitorThread.waitForTerminate();
                // Clearing the reference makes any handler that reads it afterwards return early.
                m_monitorThread = null;
            }

            m_bWorking = false;
        }

        /*!
         * \brief    타임아웃 이벤트가 들어 왔을 때 처리해야 함.
         * \date     2013/11/05
         */
        public void onTimeout()
        {
            // The field is read once into a local so a concurrent stop that nulls it cannot cause
            // a null dereference between the check and the call.
            CSSPMonitorThread monitorThread = m_monitorThread;
            if (m_bWorking == false || monitorThread == null) return;
            // The dialog is created by the monitor thread and may not exist yet just after start.
            if (monitorThread.monitorDlg == null) return;

            // A timeout carries no bytes, only the moment it was observed.
            monitorThread.monitorDlg.addTimeout(CPerformanceCounter.getAbsoluteMS());
        }

        /**
         * onNoiseData
         * \brief noise data 가 들어 왔을 때 처리해야 함.
         */
        public void onNoiseData(byte[] a_nNoiseData)
        {
            CSSPMonitorThread monitorThread = m_monitorThread;
            if (m_bWorking == false || monitorThread == null) return;
            if (monitorThread.monitorDlg == null) return;

            // Noise has no caller-supplied timing, so both times are read from the performance
            // counter at arrival. The two separate calls may differ slightly.
            monitorThread.monitorDlg.addNoise(new CMonitorDataset(a_nNoiseData, CPerformanceCounter.getAbsoluteMS(), CPerformanceCounter.getAbsoluteMS(),null));
        }

        public void onSendData(byte[] a_CommandBytes, Int64 a_nSendStart, Int64 a_nSendEnd, CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> a_Command)
        {
            CSSPMonitorThread monitorThread = m_monitorThread;
            if (m_bWorking == false || monitorThread == null) return;
            if (monitorThread.monitorDlg == null) return;

            // Only send events carry the command, which links the bytes to the request that
            // produced them.
            monitorThread.monitorDlg.addSendData(new CMonitorDataset(a_CommandBytes, a_nSendStart, a_nSendEnd, a_Command));
        }

        /**
         * onReceivedData
         * \brief  응답 데이터를 받았을 때 처리해야 함.
         */
        public void onReceivedData(byte[] a_ResponseBytes, Int64 a_nReceiveStart, Int64 a_nReceiveEnd)
        {
            CSSPMonitorThread monitorThread = m_monitorThread;
            if (m_bWorking == false || monitorThread == null) return;
            if (monitorThread.monitorDlg == null) return;

            // The response bytes are recorded with the caller's receive window and no command.
            monitorThread.monitorDlg.addReceivedData(new CMonitorDataset(a_ResponseBytes, a_nReceiveStart, a_nReceiveEnd, null));
        }

        /*!
         * \brief    SSP의 명령을 보낼 때마다 갱신되어야 한다.
         * \date     2013/07/18
         */
        public void updateSSPSettings(ISSPSettings a_SSPObject)
        {
            CSSPMonitorThread monitorThread = m_monitorThread;
            if (m_bWorking == false || monitorThread == null) return;
            if (monitorThread.monitorDlg == null) return;

            monitorThread.monitorDlg.updateSSPSettings(a_SSPObject);
        }

        /*!
         * \brief    CSSP settings 를 변경할 목적으로 이 함수를 호출해도 되나 꼭 필요하진 않다.
         *           updateSSPSettings가 SSP의 모든 명령을 등록하고 있기 때문이다.
         * \date     2013/08/26
         */
        public void setCommunicationParameter(string a_strName, string a_strValue)
        {
        }
    }
}

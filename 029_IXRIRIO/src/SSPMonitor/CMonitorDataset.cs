/*
 * An immutable record of one monitored communication event: its raw bytes, its start and end
 * timestamps, and the command that produced it, when there is one. CSSPMonitor builds one per
 * send, receive or noise event and hands it to the monitor dialog.
 */
using System;
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.SSPMonitor
{
    internal class CMonitorDataset
    {
        /// <summary>
        /// Only send events supply a command. Noise and received-data datasets are built with null
        /// here, so readers must check for null.
        /// </summary>
        private CCommunicationCommand<IXRIRIO.CommunicationDatabase.SSP.CSSPReadCommand, IXRIRIO.CommunicationDatabase.SSP.CSSPWriteCommand> m_command;
        /// <summary>
        /// Holds the caller's array reference, not a copy, so later changes by the caller to that
        /// array show through the data property.
        /// </summary>
        private byte[] m_nData;
        private Int64 m_nStartTime;
        private Int64 m_nEndTime;

        public CMonitorDataset(
            byte[] a_nData, 
            Int64 a_nStartTime, 
            Int64 a_nEndTime, 
            CCommunicationCommand<IXRIRIO.CommunicationDatabase.SSP.CSSPReadCommand, IXRIRIO.CommunicationDatabase.SSP.CSSPWriteCommand> a_command)
        {
            m_nData = a_nData;
            m_nStartTime = a_nStartTime;
            m_nEndTime = a_nEndTime;

            m_command = a_command;
        }

        public CCommunicationCommand<IXRIRIO.CommunicationDatabase.SSP.CSSPReadCommand, IXRIRIO.CommunicationDatabase.SSP.CSSPWriteCommand> command
        {
            get
            {
                return m_command;
            }
        }

        public byte[] data
        {
            get
            {
                return m_nData;
            }
        }

        public Int64 startTime
        {
            get
            {
                return m_nStartTime;
            }
        }

        public Int64 endTime
        {
            get
            {
                return m_nEndTime;
            }
        }
    }
}

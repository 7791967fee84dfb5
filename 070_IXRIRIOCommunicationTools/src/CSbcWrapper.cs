/*
 * Binds all reads and writes to the one stream number given at construction, so callers of the
 * IfSbc name only the value and its node name. Writing fills the stream's output buffer item by
 * item until writeBuffer is called. Reading starts with readBuffer, which waits until data is
 * available; the read methods then take values from the input buffer, and dropCurrentBlock
 * discards the current block. Most members use sbc directly and so need it set; only
 * stillConnected and closeAll accept a null sbc.
 */
using System;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.CommunicationUtils.Exceptions;

namespace IXRIRIO.CommunicationTools
{
    /// <summary>
    /// One stream of an IfSbc behind a typed, named API. A bool travels as a Byte node.
    /// </summary>
    public class CSbcWrapper
    {
        private int m_nStream;

        public CSbcWrapper(int a_nStream)
        {
            m_nStream = a_nStream;
        }

        /// <summary>May be null while a server thread still waits for a connection.</summary>
        public IfSbc sbc { get; set; }

        public void clearWriteBuffer()
        {
            sbc.clearWriteBuffer(m_nStream);
        }

        /// <summary>
        /// Virtual, so a subclass can take over the point where the collected output for this
        /// stream is written.
        /// </summary>
        public virtual void writeBuffer()
        {
            sbc.writeBuffer(m_nStream);
        }

        /// <summary>Waits for the next block; throws when none came in time.</summary>
        public void readBuffer(int a_nTimeout)
        {
            // A false result has two causes, told apart by isConnected. A lost connection throws
            // CConnectionLostException carrying this wrapper; otherwise a TimeoutException is
            // thrown. When data is there, the method returns without reading any value.
            if (!sbc.isDataAvailable(m_nStream, a_nTimeout))
            {
                if (!sbc.isConnected)
                    throw new CConnectionLostException(this);
                throw new TimeoutException("No answer within " + a_nTimeout + " ms.");
            }
        }

        public bool isDataAvailable(int a_nTimeout)
        {
            return sbc.isDataAvailable(m_nStream, a_nTimeout);
        }

        public bool stillConnected()
        {
            // Checks sbc for null first, so it can be polled before a server thread has assigned a
            // connection.
            return sbc != null && sbc.isConnected;
        }

        public void closeAll()
        {
            // Closes every stream of the IfSbc, not only this wrapper's, since closeAll takes no
            // stream number.
            if (sbc != null)
                sbc.closeAll();
        }

        public void dropCurrentBlock()
        {
            sbc.dropCurrentBlockInInputBuffer(m_nStream);
        }

        public void writeBYTEToSendBuffer(byte a_nValue, string a_strName) { sbc.writeBYTEToOutputBuffer(m_nStream, a_nValue, a_strName); }
        /// <summary>
        /// A bool is sent as one byte, 1 for true and 0 for false, so the peer can read it with
        /// readBOOLFromInputBuffer or readBYTEFromInputBuffer.
        /// </summary>
        public void writeBOOLToSendBuffer(bool a_bValue, string a_strName) { sbc.writeBYTEToOutputBuffer(m_nStream, (byte)(a_bValue ? 1 : 0), a_strName); }
        public void writeInt32ToSendBuffer(int a_nValue, string a_strName) { sbc.writeInt32ToOutputBuffer(m_nStream, a_nValue, a_strName); }
        public void writeStringToSendBuffer(string a_strValue, string a_strName) { sbc.writeStringToOutputBuffer(m_nStream, a_strValue, a_strName); }
        public void writeBYTEArrayToSendBuffer(byte[] a_Values, string a_strName) { sbc.writeBYTEArrayToOutputBuffer(m_nStream, a_Values, a_strName); }
        public void writeInt32ArrayToSendBuffer(int[] a_Values, string a_strName) { sbc.writeInt32ArrayToOutputBuffer(m_nStream, a_Values, a_strName); }
        public void writeStringArrayToSendBuffer(string[] a_Values, string a_strName) { sbc.writeStringArrayToOutputBuffer(m_nStream, a_Values, a_strName); }

        public byte readBYTEFromInputBuffer(string a_strName) { return sbc.readBYTEFromInputBuffer(m_nStream, a_strName); }
        /// <summary>
        /// Any non-zero byte reads as true, so both 1 from writeBOOLToSendBuffer and, for example,
        /// 255 give true.
        /// </summary>
        public bool readBOOLFromInputBuffer(string a_strName) { return sbc.readBYTEFromInputBuffer(m_nStream, a_strName) != 0; }
        public int readInt32FromInputBuffer(string a_strName) { return sbc.readInt32FromInputBuffer(m_nStream, a_strName); }
        public string readStringFromInputBuffer(string a_strName) { return sbc.readStringFromInputBuffer(m_nStream, a_strName); }
        public byte[] readBYTEArrayFromInputBuffer(string a_strName) { return sbc.readBYTEArrayFromInputBuffer(m_nStream, a_strName); }
        public int[] readInt32ArrayFromInputBuffer(string a_strName) { return sbc.readInt32ArrayFromInputBuffer(m_nStream, a_strName); }
        public string[] readStringArrayFromInputBuffer(string a_strName) { return sbc.readStringArrayFromInputBuffer(m_nStream, a_strName); }
    }
}

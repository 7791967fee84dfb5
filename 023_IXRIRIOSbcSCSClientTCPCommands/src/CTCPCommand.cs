/*
 * Forms the base of every request in the protocol. execute stores the connection, checks it, and
 * under a lock on the connection object runs executeInternal. That method writes the command byte,
 * lets the subclass append its fields, sends the buffer, and waits for the reply. It then checks
 * the status byte before letting the subclass read its own fields. Subclasses supply commandCode
 * and override send, read and getWaitTimeout as needed, and their field order must mirror the
 * server's. A status of 0 turns the server's error message into a thrown exception.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;
    using System.Reflection;

    internal abstract class CTCPCommand
    {
        /// <summary>
        /// Set by each execute call, so send and read always use the connection of the current
        /// call.
        /// </summary>
        protected CTCPClientConnection m_tcpClientConnection;

        protected abstract Byte commandCode { get; }

        protected virtual void executeInternal()
        {
            // write the command code:
            m_tcpClientConnection.sbc.clearWriteBuffer();
            // The command byte goes first after clearing, so the server can tell which fields
            // follow.
            m_tcpClientConnection.sbc.writeBYTEToSendBuffer(commandCode, "Command");
            this.send();
            m_tcpClientConnection.sbc.writeBuffer();

            // receive the response:
            m_tcpClientConnection.sbc.readBuffer(this.getWaitTimeout());
            Byte returnValue = m_tcpClientConnection.sbc.readBYTEFromInputBuffer("ReturnValue");
            // A status of 0 means failure, with an error message and exception type name
            // following. Any other value means the subclass's reply fields follow.
            if (returnValue == 0)
            {
                String errorMessage = m_tcpClientConnection.sbc.readStringFromInputBuffer("ErrorMessage");
                string exceptionType = m_tcpClientConnection.sbc.readStringFromInputBuffer("ExceptionType");
                // Type.GetType returns null for a name it cannot resolve. Both unresolved names
                // and types that are not exceptions fall back to Exception.
                Type type = Type.GetType(exceptionType) ?? typeof(Exception);
                if (!typeof(Exception).IsAssignableFrom(type))
                {
                    type = typeof(Exception);
                }
                // Only a public constructor taking a single string is used. Types without one get
                // a plain Exception carrying the same message.
                ConstructorInfo constructor = type.GetConstructor(new[] { typeof(string) });
                if (constructor != null)
                {
                    // We have a matching constructor. Use it.
                    throw (Exception)constructor.Invoke(new object[] { errorMessage });
                }
                // Could not find constructor with single string as argument.  Use fallback.
                throw new Exception(errorMessage);
            }
            this.read();
        }

        protected virtual int getWaitTimeout()
        {
            return (int)CTCPClientConnection.DEFAULT_TIMEOUT.TotalMilliseconds;
        }

        protected virtual void send()
        {

        }

        protected virtual void read()
        {

        }

        internal void execute(CTCPClientConnection a_tcpClientConnection)
        {
            this.m_tcpClientConnection = a_tcpClientConnection;
            // With no buffer object, the connection is torn down before throwing; the message text
            // comes from the resource lookup.
            if (m_tcpClientConnection.sbc == null)
            {
                this.m_tcpClientConnection.disconnectFromServer();
                throw new Exception(m_tcpClientConnection.rm.getString("strNotConnectedException"));
            }
            // Locking the connection object keeps one command's request and reply from
            // interleaving with another's on the same buffers.
            lock (m_tcpClientConnection)
            {
                // Checked again because sbc is read afresh after waiting for the lock. This path
                // throws without calling disconnect.
                if (m_tcpClientConnection.sbc == null)
                {
                    throw new Exception(m_tcpClientConnection.rm.getString("strNotConnectedException"));
                }
                this.executeInternal();
            }
        }
    }
}

/*
 * Asks the server to create a group from a list of parameters. After the command byte it sends the
 * group name, a flag, and the parameter ids. It sends the parameters' data values only when the
 * flag is set. The reply carries nothing beyond the shared status byte.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;
    using System.Collections.Generic;
    using IXRIRIO.BaseInterfacesAndTypes;

    internal class CAddGroupCommand : CTCPCommand
    {
        internal String groupName { private get; set; }

        internal bool sendData { private get; set; }

        internal IList<CReadWriteParameter> parameters { get; set; }


        protected override Byte commandCode
        {
            get { return 19; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(groupName, "groupName");
            m_tcpClientConnection.sbc.writeBOOLToSendBuffer(sendData, "sendData");
            // parameters must be set before execute, since its Count is used here. ids[i] and
            // data[i] come from the same parameter, so the two arrays stay index-aligned; for
            // example, parameters {A, B} give ids {A.id, B.id}.
            string[] ids = new string[parameters.Count];
            string[] data = new String[parameters.Count];
            int i = 0;
            foreach (CReadWriteParameter parameter in parameters)
            {
                ids[i] = parameter.id;
                data[i] = parameter.data;
                i++;
            }
            m_tcpClientConnection.sbc.writeStringArrayToSendBuffer(ids, "parameterIDs");
            // The flag written above tells the server whether this array follows, so the two must
            // agree.
            if (this.sendData)
            {
                m_tcpClientConnection.sbc.writeStringArrayToSendBuffer(data, "data");
            }
        }
    }
}

/*
 * Builds SSP read commands that fetch many parameters with one GET_VAR request, and indexes which
 * existing single-parameter reads can be merged that way. generateCELOptLookup decodes each
 * qualifying read into a key with the source address in the upper 16 bits and the command address
 * in the lower 16. It records the parameter id and access time under that key. createNewCELCommand
 * takes such keys, with a dictionary from key to parameter name, and packs them into one grouped
 * request.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;

namespace IXRIRIO.SSP
{
    class CCELSSPCommunicationDatabaseManager : CCELCommunicationDatabaseManager<CSSPReadCommand, CSSPWriteCommand>
    {
        //Separate Instance for SSP
        //by default SSP parameter have 50ms read timeout, so substract this value
        private const int DEFAULT_READ_DELAY = 50;

        protected override int maxDataAccessTime
        {
            get { return 1000; }
        }

        protected override int maxCommandSize
        {
            get
            {
                return 240;
            }
        }

        protected override int maxStructSize
        {
            get
            {
                return 240;
            }
        }

        /// <summary>
        /// The request is the GET_VAR byte and a count of source groups, then for each group the
        /// source address (low byte first), a count of command addresses, and those addresses (low
        /// byte first). A new group opens whenever the source differs from the previous key, so
        /// only consecutive keys share a group. Keys 0x00010005, 0x00010006, 0x00020003 give
        /// GET_VAR, 2, 01 00, 2, 05 00, 06 00, 02 00, 1, 03 00.
        /// </summary>
        protected override CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> createNewCELCommand(SortedList<int, string> a_celOptDict, IEnumerable<int> a_parametersInThisStruct)
        {
            CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand> newCommand = new CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>();
            newCommand.isGenerated = true;
            newCommand.isFixed = true;
            newCommand.isWriteable = false;
            newCommand.isReadable = true;
            List<byte> data = new List<byte>();
            data.Add((byte)CSSPCommand.ECommand.GET_VAR);

            data.Add(0);                                  //Number of CELOpts follows

            int lastSrcAddr = -1;
            int srcIndex = -1;

            CStruct<CSSPReadCommand, CSSPWriteCommand> celStruct = new CStruct<CSSPReadCommand, CSSPWriteCommand>();

            foreach (int opt in a_parametersInThisStruct)
            {
                int srcAddr = opt >> 16;
                int cmdAddr = opt & 0xFFFF;

                if (srcAddr != lastSrcAddr)
                {
                    data[1]++; //Add one addr
                    data.Add((byte)(srcAddr & 0xFF));
                    data.Add((byte)(srcAddr >> 8));
                    lastSrcAddr = srcAddr;
                    // srcIndex marks the placeholder count byte added next, which each key of this
                    // group then increments.
                    srcIndex = data.Count;
                    data.Add(0);
                }
                data[srcIndex]++;
                data.Add((byte)(cmdAddr & 0xFF));
                data.Add((byte)(cmdAddr >> 8));
                // Parameters are added in the same order as their addresses in the request.
                celStruct.addParameter(parameterDict[a_celOptDict[opt]]);
            }

            newCommand.readCommand = new CSSPReadCommand() { isVirtualCommand = false, command = data.ToArray() };

            newCommand.Struct = celStruct;
            newCommand.readTimeout = 1500;

            // Response codes come from the first registered command, and First throws if
            // commandsDict is empty.
            newCommand.respCodeTable = commandsDict.First().Value.respCodeTable;

            return newCommand;
        }

        protected override void generateCELOptLookup()
        {
            m_celOptNameDict = new Dictionary<string, int>();
            m_celDataAccessTimeDict = new Dictionary<int, int>();
            foreach (var item in commandsDict.Values)
            {
                // Only readable, non-virtual commands whose struct is an item struct with a
                // fixed-size first parameter qualify; a parameter id seen before keeps its first
                // key.
                if (item.isReadable
                    && !((CSSPCommand)item.readCommand).isVirtualCommand
                    && item.Struct is CItemStruct<CSSPReadCommand, CSSPWriteCommand>)
                {

                    CParameter<CSSPReadCommand, CSSPWriteCommand> param = item.Struct.parameters[0];
                    if (param.isFixedSize && !m_celOptNameDict.ContainsKey(param.id))
                    {
                        // The read must be six bytes of GET_VAR with byte 3 equal to 1; bytes 1
                        // and 2 hold the source, and bytes 4 and 5 hold the command address, both
                        // low byte first.
                        if (((CSSPCommand)item.readCommand).size == 6 && ((CSSPCommand)item.readCommand).command[0] == (byte)CSSPCommand.ECommand.GET_VAR && ((CSSPCommand)item.readCommand).command[3] == (byte)1)
                        {
                            int sourceAddr = (int)((CSSPCommand)item.readCommand).command[1];
                            sourceAddr |= (int)((CSSPCommand)item.readCommand).command[2] << 8;
                            int cmdAddr = (int)((CSSPCommand)item.readCommand).command[4];
                            cmdAddr |= (int)((CSSPCommand)item.readCommand).command[5] << 8;

                            m_celOptNameDict.Add(param.id, (sourceAddr << 16) | cmdAddr);
                            // Access time is the read delay minus the 50 ms default; a delay of 80
                            // gives 30, one below 50 gives a negative value. Parameters sharing an
                            // address share the key, and the first one's access time is kept.
                            if (!m_celDataAccessTimeDict.ContainsKey((sourceAddr << 16) | cmdAddr))
                                m_celDataAccessTimeDict.Add((sourceAddr << 16) | cmdAddr, item.readDelay - DEFAULT_READ_DELAY);
                        }
                    }
                }
            }
        }
    }
}

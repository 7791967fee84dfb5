using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// A protocol command whose encoded length is known.
    /// </summary>
    public interface ICELCommand
    {
        int size { get; }
    }

    /// <summary>
    /// CEL optimisation: packs reads of single variables into combined commands. The protocol
    /// part says which parameters qualify (a key per parameter, m_celOptNameDict) and how a
    /// combined command is built; this part groups the requested parameters in key order within
    /// the size and access-time limits.
    /// </summary>
    public abstract class CCELCommunicationDatabaseManager<R, W> where R : ICELCommand
    {
        protected Dictionary<string, CParameter<R, W>> parameterDict;
        protected Dictionary<string, CCommunicationCommand<R, W>> commandsDict;
        /// <summary>Parameter id to its CEL key.</summary>
        protected Dictionary<string, int> m_celOptNameDict;
        /// <summary>CEL key to the device's data access time in ms.</summary>
        protected Dictionary<int, int> m_celDataAccessTimeDict;
        private int m_nGeneratedCount;

        /// <summary>
        /// The database whose commands are packed; setting it builds the lookup.
        /// </summary>
        public CCommunicationDatabase<R, W> database
        {
            set
            {
                parameterDict = value.parameters;
                commandsDict = value.commands;
                generateCELOptLookup();
            }
        }

        protected abstract int maxDataAccessTime { get; }
        protected abstract int maxCommandSize { get; }
        protected abstract int maxStructSize { get; }
        protected abstract CCommunicationCommand<R, W> createNewCELCommand(SortedList<int, string> a_celOptDict, IEnumerable<int> a_parametersInThisStruct);
        protected abstract void generateCELOptLookup();

        /// <summary>
        /// Combined read commands for those of the given parameters that qualify; parameters
        /// that don't are left to their own commands.
        /// </summary>
        public IList<CCommunicationCommand<R, W>> createCELCommands(IEnumerable<string> a_parameterIds)
        {
            SortedList<int, string> celOptDict = new SortedList<int, string>();

            foreach (string strId in a_parameterIds)
            {
                int nKey;

                if (m_celOptNameDict.TryGetValue(strId, out nKey) && !celOptDict.ContainsKey(nKey))
                {
                    celOptDict.Add(nKey, strId);
                }
            }

            List<CCommunicationCommand<R, W>> commands = new List<CCommunicationCommand<R, W>>();
            List<int> group = new List<int>();

            foreach (int nKey in celOptDict.Keys)
            {
                group.Add(nKey);

                if (group.Count > 1 && !fits(celOptDict, group))
                {
                    group.RemoveAt(group.Count - 1);
                    commands.Add(createCommand(celOptDict, group));
                    group = new List<int>() { nKey };
                }
            }

            if (group.Count > 0)
            {
                commands.Add(createCommand(celOptDict, group));
            }

            return commands;
        }

        private bool fits(SortedList<int, string> a_celOptDict, List<int> a_group)
        {
            if (a_group.Sum(k => m_celDataAccessTimeDict[k]) > maxDataAccessTime)
            {
                return false;
            }

            CCommunicationCommand<R, W> command = createNewCELCommand(a_celOptDict, a_group);

            return command.readCommand.size <= maxCommandSize && command.Struct.size <= maxStructSize;
        }

        private CCommunicationCommand<R, W> createCommand(SortedList<int, string> a_celOptDict, List<int> a_group)
        {
            CCommunicationCommand<R, W> command = createNewCELCommand(a_celOptDict, a_group);

            command.id = "CEL" + (m_nGeneratedCount++);

            return command;
        }
    }
}

using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// A device parameter inside a command's response structure; R and W are the protocol's read
    /// and write command types.
    /// </summary>
    public class CParameter<R, W>
    {
        public string id { get; set; }
        /// <summary>Bytes the parameter takes in a response.</summary>
        public int size { get; set; }
        public bool isFixedSize { get; set; }
    }

    /// <summary>
    /// The ordered parameters that a command's response carries.
    /// </summary>
    public class CStruct<R, W>
    {
        private List<CParameter<R, W>> m_parameters = new List<CParameter<R, W>>();

        public IList<CParameter<R, W>> parameters
        {
            get { return m_parameters; }
        }

        public void addParameter(CParameter<R, W> a_parameter)
        {
            m_parameters.Add(a_parameter);
        }

        /// <summary>Response size in bytes.</summary>
        public int size
        {
            get { return m_parameters.Sum(p => p.size); }
        }
    }

    /// <summary>
    /// A structure holding a single item (one variable).
    /// </summary>
    public class CItemStruct<R, W> : CStruct<R, W>
    {
        public CItemStruct(CParameter<R, W> a_parameter)
        {
            addParameter(a_parameter);
        }
    }

    /// <summary>
    /// One command of the database: its protocol bytes and the structure of its response.
    /// </summary>
    public class CCommunicationCommand<R, W>
    {
        public string id { get; set; }
        /// <summary>True for commands made at run time (CEL combined reads).</summary>
        public bool isGenerated { get; set; }
        public bool isFixed { get; set; }
        public bool isReadable { get; set; }
        public bool isWriteable { get; set; }
        public R readCommand { get; set; }
        public CStruct<R, W> Struct { get; set; }
        /// <summary>Milliseconds to wait for the answer.</summary>
        public int readTimeout { get; set; }
        /// <summary>Milliseconds the device needs before its data can be read.</summary>
        public int readDelay { get; set; }
        /// <summary>Device response code to its text.</summary>
        public IDictionary<int, string> respCodeTable { get; set; }
    }

    /// <summary>
    /// The commands a device understands and the parameters they carry, by id.
    /// </summary>
    public class CCommunicationDatabase<R, W>
    {
        private Dictionary<string, CCommunicationCommand<R, W>> m_commands = new Dictionary<string, CCommunicationCommand<R, W>>();
        private Dictionary<string, CParameter<R, W>> m_parameters = new Dictionary<string, CParameter<R, W>>();

        public Dictionary<string, CCommunicationCommand<R, W>> commands
        {
            get { return m_commands; }
        }

        public Dictionary<string, CParameter<R, W>> parameters
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// Registers the command and every parameter of its structure.
        /// </summary>
        public void addCommand(CCommunicationCommand<R, W> a_command)
        {
            m_commands.Add(a_command.id, a_command);

            foreach (CParameter<R, W> parameter in a_command.Struct.parameters)
            {
                m_parameters[parameter.id] = parameter;
            }
        }
    }
}

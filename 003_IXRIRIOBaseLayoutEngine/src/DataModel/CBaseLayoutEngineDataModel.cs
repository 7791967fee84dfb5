using System.Collections.ObjectModel;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// The layout tables of one definition and the language manager that translates their texts.
    /// A derived model loads the tables of its own kind.
    /// </summary>
    public class CBaseLayoutEngineDataModel
    {
        public ObservableCollection<CLayoutTable> layoutTables { get; private set; }
        public CWPFLanguageResourceManager rm { get; protected set; }

        public CBaseLayoutEngineDataModel()
        {
            layoutTables = new ObservableCollection<CLayoutTable>();
        }

        /// <summary>The table of that name, null if there is none.</summary>
        public CLayoutTable getLayoutTableFromName(string a_strName)
        {
            foreach (CLayoutTable table in layoutTables)
            {
                if (table.name == a_strName)
                    return table;
            }
            return null;
        }
    }
}

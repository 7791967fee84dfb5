using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisView4Logic.Database
{
	/// <summary>
	/// A module's fixed settings (&lt;module&gt;_TV4Settings.xml): table SETTINGS with columns ID (a
	/// parameter id) and VALUE. Each value becomes the parameter's value and default in the current
	/// version when loaded and again on every version change, so loading defaults keeps it.
	/// </summary>
	public class CSettingsDatabase
	{
		private readonly Dictionary<int, string> m_values = new Dictionary<int, string>();

		public CSettingsDatabase(string a_strDBFileName, CTV4BaseDatabase a_database)
		{
			database = a_database;
			CTurboDataSet dataSet = new CTurboDataSet();
			dataSet.readXml(a_strDBFileName);
			CTurboDataTable table = dataSet.getTable("SETTINGS");
			for (int i = 0; i < table.rowCount; i++)
			{
				m_values[int.Parse(table.getItem("ID", i))] = table.getItem("VALUE", i);
			}
			onInitialized();
		}

		public CTV4BaseDatabase database { get; private set; }

		protected virtual void onInitialized()
		{
			applyValuesToCurrentVersion();
		}

		/// <summary>Sets the stored values on the parameters of the current version that have them.</summary>
		public void applyValuesToCurrentVersion()
		{
			foreach (KeyValuePair<int, string> entry in m_values)
			{
				IBaseParameter parameter;
				if (database.currentParameterTable.parameters.TryGetValue(entry.Key, out parameter))
				{
					database.currentParameterTable.defaultValues[entry.Key] = entry.Value;
					parameter.Value = entry.Value;
				}
			}
		}
	}
}

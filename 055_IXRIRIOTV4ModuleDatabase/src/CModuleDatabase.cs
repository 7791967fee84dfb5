/*
 * Loads a device module from its XML dataset, checks that the dataset's own name matches the
 * requested module name, then fills the directories, separators, actions and user levels from
 * their tables and creates the version table, selecting the first version. For one version,
 * createTables builds the parameter, main, menu and tree tables from only the rows that
 * rowsOfVersion lets through for that version's number. Parameters are created by their TYPE cell,
 * each _MAIN row is dispatched by its TYPE into the main or menu table, and tree rows become
 * directory, parameter or separator nodes. Text cells of the form "$n" are resolved through text,
 * which directory and separator names call on every read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TV4ModuleDatabase
{
	/// <summary>
	/// The database of a device module, read from its module file &lt;name&gt;.xml (a TurboDataSet) in the
	/// module directory, beside its &lt;name&gt;_version.xml and language files &lt;name&gt;_&lt;lang&gt;.xml. Tables:
	/// _VERSION (VER, NAME, MIN, MAX, COMPAT, GROUP), _MAIN (TYPE, VALUE, VERSIONS; ICON rows list the icon files), _PARAMETER (see
	/// CBaseParameterTable, plus TYPE VALUE/COMBO/STRING, VERSIONS and ICONS, a combo's icon index per entry), _DIRECTORY (ID, NAME, SIF,
	/// SIFASSEMBLY, CYCLIC, INDIVIDUAL), _SEPARATOR (ID, NAME), _LEVEL (ID, NAME: the user levels), _ACTION (see CModuleAction; a parameter's hook cells (POSTEDIT, ...)
	/// cell and a MENU row "name;needs communication;action" name one) and _TREE (ID, PARENT, TYPE D/P/S, ITEM,
	/// READ, WRITE, LOCKED, VISIBLE, HELP, VERSIONS). A row whose VERSIONS cell is empty belongs to every
	/// version, else to the listed version numbers ("1,2"). A text cell "$12" is text 12 of the language file.
	/// </summary>
	public class CModuleDatabase : CTV4BaseDatabase
	{
		/// <summary>Opens the module a full key ("family\module") names, as the settings (040) locate it, in a language ("eng", "deu").</summary>
		public CModuleDatabase(string a_strModuleFullKey, string a_strLanguage)
			: this(CSettingsManager.getModuleDirectory(a_strModuleFullKey, true), CSettingsManager.getModuleDatabaseName(a_strModuleFullKey), a_strLanguage)
		{
			// These two are assigned only here, after the chained constructor has finished
			// loading, so a database opened with the directory and name constructor leaves them
			// unset; "family\module" gives moduleKey "module".
			moduleFullKey = a_strModuleFullKey;
			moduleKey = a_strModuleFullKey.Split('\\').Last();
		}

		public CModuleDatabase(string a_strModuleDirectory, string a_strModuleName, string a_strLanguage)
		{
			moduleDirectory = a_strModuleDirectory;
			moduleName = a_strModuleName;
			moduleFile = new CTurboDataSet();
			moduleFile.readXml(Path.Combine(a_strModuleDirectory, a_strModuleName + ".xml"));
			// A mismatch stops the load with InvalidDataException before any table is read.
			if (moduleFile.name != a_strModuleName)
			{
				throw new InvalidDataException("The module file " + a_strModuleName + ".xml holds the module '" + moduleFile.name + "'");
			}
			// The language is set before the loops below, because the level names on the _LEVEL
			// lines already go through text.
			languageFilePath = a_strModuleDirectory;
			language = a_strLanguage;

			CTurboDataTable directories = moduleFile.getTable("_DIRECTORY");
			for (int i = 0; i < directories.rowCount; i++)
			{
				CModuleDirectory directory = new CModuleDirectory(this, directories, i);
				// Dictionary.Add throws on a repeated ID, so a duplicate directory ID (and
				// likewise a duplicate separator or action ID below) aborts the whole load.
				directoryTable.directories.Add(directory.id, directory);
			}
			CTurboDataTable separators = moduleFile.getTable("_SEPARATOR");
			for (int i = 0; i < separators.rowCount; i++)
			{
				CModuleSeparator separator = new CModuleSeparator(this, separators, i);
				separatorTable.separators.Add(separator.id, separator);
			}
			CTurboDataTable actionRows = moduleFile.getTable("_ACTION");
			// Only _ACTION may be missing from the file; _DIRECTORY, _SEPARATOR and _LEVEL are
			// used without a null check.
			for (int i = 0; actionRows != null && i < actionRows.rowCount; i++)
			{
				actions.Add(int.Parse(actionRows.getItem("ID", i)), new CModuleAction(this, actionRows, i));
			}
			CTurboDataTable levels = moduleFile.getTable("_LEVEL");
			// ids and names are built from the same row order, so ids[k] and names[k] describe the
			// same level.
			currentLevelTable.ids = Enumerable.Range(0, levels.rowCount).Select(i => int.Parse(levels.getItem("ID", i))).ToArray();
			currentLevelTable.names = Enumerable.Range(0, levels.rowCount).Select(i => text(levels.getItem("NAME", i))).ToArray();
			versionTable = new CModuleVersionTable(this);
			// Index 0 is the first _VERSION row in file order, whatever its VER number.
			versionTable.setCurrentVersionIndex(0);
		}

		public CTurboDataSet moduleFile { get; private set; }

		/// <summary>The device module's actions (_ACTION table) by ID.</summary>
		public IDictionary<int, CModuleAction> actions { get; } = new Dictionary<int, CModuleAction>();

		/// <summary>The text of a "$12" cell, else the cell itself.</summary>
		internal string text(string a_strCell)
		{
			int nID;
			// "$12" returns translateString(12); "12", "$abc" and null come back unchanged.
			if (a_strCell != null && a_strCell.StartsWith("$") && CMathHelper.tryParseInt(a_strCell.Substring(1), out nID))
			{
				return translateString(nID);
			}
			return a_strCell;
		}

		/// <summary>The rows of a table that belong to a version, as a table of their own.</summary>
		internal CTurboDataTable rowsOfVersion(string a_strTable, int a_nVersionNr)
		{
			// The result gets every column of the source, so getItem by column name works on it
			// exactly as on the full table.
			CTurboDataTable source = moduleFile.getTable(a_strTable);
			CTurboDataTable result = new CTurboDataTable(a_strTable);
			foreach (string strColumn in source.columns)
			{
				result.addColumn(strColumn);
			}
			for (int i = 0; i < source.rowCount; i++)
			{
				// A table without a VERSIONS column keeps all of its rows.
				string strVersions = source.containsColumn("VERSIONS") ? source.getItem("VERSIONS", i) : "";
				// Entries are compared whole after trimming: "1, 3" matches versions 1 and 3 but
				// not 13.
				if (string.IsNullOrEmpty(strVersions) || strVersions.Split(',').Select(s => s.Trim()).Contains(a_nVersionNr.ToString()))
				{
					result.addRow(source.getRow(i));
				}
			}
			return result;
		}
	}

	public class CModuleVersionTable : CTV4VersionTable
	{
		public CModuleVersionTable(CModuleDatabase a_database) : base(a_database)
		{
			CTurboDataTable versions = a_database.moduleFile.getTable("_VERSION");
			for (int i = 0; i < versions.rowCount; i++)
			{
				// Entries are added in row order, so a version's index in m_versions is its row
				// index, not its VER number; createTables maps the index back to VER.
				m_versions.Add(new CVersionEntry
				{
					versionNr = int.Parse(versions.getItem("VER", i)),
					name = a_database.text(versions.getItem("NAME", i)),
					minDeviceVersion = int.Parse(versions.getItem("MIN", i)),
					maxDeviceVersion = int.Parse(versions.getItem("MAX", i)),
					compatibleMaxDeviceVersion = int.Parse(versions.getItem("COMPAT", i)),
					conversionGroup = versions.getItem("GROUP", i)
				});
			}
		}

		protected override CVersionTables createTables(int a_nVersionIndex)
		{
			CModuleDatabase database = (CModuleDatabase)m_database;
			int nVersionNr = m_versions[a_nVersionIndex].versionNr;

			CBaseParameterTable parameters = new CBaseParameterTable(database, database.rowsOfVersion("_PARAMETER", nVersionNr));
			for (int i = 0; i < parameters.rows.rowCount; i++)
			{
				string strType = parameters.rows.getItem("TYPE", i);
				// An unknown TYPE throws; i is the row index in the filtered table, not in the
				// file.
				CBaseParameter parameter = strType == "VALUE" ? new CModuleValueParameter(parameters)
				                         : strType == "COMBO" ? new CModuleComboParameter(parameters)
				                         : strType == "STRING" ? (CBaseParameter)new CModuleStringParameter(parameters)
				                         : throw new InvalidDataException("Parameter row " + i + " has the unknown type '" + strType + "'");
				// The parameter is tied to its row by its index in this version's filtered rows.
				parameters.addParameter(parameter, i);
			}

			CVersionTables tables = new CVersionTables
			{
				parameterTable = parameters,
				mainTable = new CBaseMainTable(database),
				menuTable = new CModuleMenuTable(database)
			};
			CTurboDataTable main = database.rowsOfVersion("_MAIN", nVersionNr);
			List<string[]> help = new List<string[]>();
			List<string[]> menu = new List<string[]>();
			List<string> icons = new List<string>();
			for (int i = 0; i < main.rowCount; i++)
			{
				string strValue = main.getItem("VALUE", i);
				// VALUE is split once for every row type, though only PROTOCOL,
				// FILENAME_PARAMETERS, HELP and MENU use the parts.
				string[] parts = strValue.Split(';');
				switch (main.getItem("TYPE", i))
				{
					case "PROTOCOL":
						// The layout is "name;library;source;key=value;...": "P;lib;src;baud=9600"
						// sets communicationParameters["baud"] to "9600", and a repeated key keeps
						// its last value.
						CBaseSdcTable protocol = new CBaseSdcTable { protocolName = parts[0], library = parts[1], dataSource = parts[2] };
						foreach (string strParameter in parts.Skip(3))
						{
							string[] nameValue = strParameter.Split('=');
							protocol.communicationParameters[nameValue[0]] = nameValue[1];
						}
						tables.mainTable.sdcProtocolTables.Add(protocol);
						break;
					// These rows hold a parameter ID that is looked up in this version's parameter
					// table, which is why parameters are built first.
					case "VERSION_PARAMETER": tables.mainTable.versionParameter = parameters.parameters[int.Parse(strValue)]; break;
					case "ADDRESS": tables.mainTable.address = parameters.parameters[int.Parse(strValue)]; break;
					case "INVALID_VERSION": tables.mainTable.invalidVersion = database.text(strValue); break;
					case "AUTO_TREE_DEP": tables.mainTable.autoTreeDep = bool.Parse(strValue); break;
					// "3;7" gives an array of the parameters with IDs 3 and 7, in that order.
					case "FILENAME_PARAMETERS": tables.mainTable.fileNameParameters = parts.Select(s => parameters.parameters[int.Parse(s)]).ToArray(); break;
					case "HELP": help.Add(parts); break;
					case "MENU": menu.Add(parts); break;
					case "ICON": icons.Add(strValue); break;
					default: throw new InvalidDataException("_MAIN row " + i + " has the unknown type '" + main.getItem("TYPE", i) + "'");
				}
			}
			// HELP rows read "group;name;file"; only the name is translated.
			tables.mainTable.helpGroups = help.Select(h => h[0]).ToArray();
			tables.mainTable.helpNames = help.Select(h => database.text(h[1])).ToArray();
			tables.mainTable.helpFiles = help.Select(h => h[2]).ToArray();
			tables.mainTable.iconFilenames = icons.ToArray();
			tables.menuTable.names = menu.Select(m => m[0]).ToArray();
			// MENU rows read "name;needs communication;action": "Read;True;5" needs communication
			// and runs action 5, while "Read" alone gives false and an empty action ID, which
			// executeEntry treats as doing nothing.
			tables.menuTable.needsCommunication = menu.Select(m => m.Length > 1 && bool.Parse(m[1])).ToArray();
			((CModuleMenuTable)tables.menuTable).actionIDs = menu.Select(m => m.Length > 2 ? m[2] : "").ToArray();

			// The tree is built last, from the parameter table filled above.
			tables.treeTable = new CModuleTreeTable(database, parameters, database.rowsOfVersion("_TREE", nVersionNr));
			return tables;
		}
	}

	public class CModuleTreeTable : CTV4TreeTable
	{
		public CModuleTreeTable(CModuleDatabase a_database, CBaseParameterTable a_parameters, CTurboDataTable a_rows) : base(a_database)
		{
			parameterTable = a_parameters;
			List<CBaseTreeNode> nodes = new List<CBaseTreeNode>();
			for (int i = 0; i < a_rows.rowCount; i++)
			{
				int nID = int.Parse(a_rows.getItem("ID", i));
				int nParent = int.Parse(a_rows.getItem("PARENT", i));
				int nItem = int.Parse(a_rows.getItem("ITEM", i));
				string strRead = a_rows.getItem("READ", i), strWrite = a_rows.getItem("WRITE", i);
				string strLocked = a_rows.getItem("LOCKED", i), strVisible = a_rows.getItem("VISIBLE", i);
				// An empty HELP cell gives a node without a link resolver.
				CBaseLinkResolver help = string.IsNullOrEmpty(a_rows.getItem("HELP", i)) ? null : new CBaseLinkResolver(a_rows.getItem("HELP", i));
				switch (a_rows.getItem("TYPE", i))
				{
					case "D": nodes.Add(new CTV4DirectoryTreeNode(nID, nParent, nItem, strRead, strWrite, strLocked, strVisible, help, 0, a_database)); break;
					case "P": nodes.Add(new CTV4ParameterTreeNode(nID, nParent, nItem, strRead, strWrite, strLocked, strVisible, help, 0, a_database)); break;
					case "S": nodes.Add(new CTV4SeparatorTreeNode(nID, nParent, nItem, strRead, strWrite, strLocked, strVisible, help, 0, a_database)); break;
					// As with parameters, an unknown TYPE aborts with the filtered row index.
					default: throw new InvalidDataException("Tree row " + i + " has the unknown type '" + a_rows.getItem("TYPE", i) + "'");
				}
			}
			// buildTree receives the nodes in row order.
			buildTree(nodes);
		}
	}

	public class CModuleDirectory : CTV4Directory
	{
		private readonly string m_strName;

		public CModuleDirectory(CModuleDatabase a_database, CTurboDataTable a_rows, int a_nRow) : base(a_database)
		{
			id = int.Parse(a_rows.getItem("ID", a_nRow));
			m_strName = a_rows.getItem("NAME", a_nRow);
			SIFClassName = a_rows.getItem("SIF", a_nRow);
			SIFAssemblyName = a_rows.getItem("SIFASSEMBLY", a_nRow);
			int nCyclic;
			// The parse result is ignored, so an empty or non-numeric CYCLIC cell does not throw.
			CMathHelper.tryParseInt(a_rows.getItem("CYCLIC", a_nRow), out nCyclic);
			cyclicTime = nCyclic;
			// The comparison is case sensitive: only "True" sets the flag, while "true" does not.
			individualFlag = a_rows.getItem("INDIVIDUAL", a_nRow) == "True";
		}

		public override string name
		{
			// The name is translated on every read, so it follows the current language of the
			// database.
			get { return ((CModuleDatabase)m_database).text(m_strName); }
		}

		/// <summary>
		/// The directory's own view, which the printer (034) calls by name: a module directory has none
		/// beside its list, so the database's wpfFrameworkElement stays empty.
		/// </summary>
		public void view()
		{
		}
	}

	public class CModuleSeparator : CTV4Separator
	{
		private readonly string m_strName;

		public CModuleSeparator(CModuleDatabase a_database, CTurboDataTable a_rows, int a_nRow) : base(a_database)
		{
			id = int.Parse(a_rows.getItem("ID", a_nRow));
			m_strName = a_rows.getItem("NAME", a_nRow);
		}

		public override string name
		{
			get { return ((CModuleDatabase)m_database).text(m_strName); }
		}
	}

	public class CModuleStringParameter : CTV4StringParameter
	{
		public CModuleStringParameter(CBaseParameterTable a_table) : base(a_table)
		{
		}

		/// <summary>
		/// Each hook reads its own cell and passes it to CModuleAction.run; an empty cell succeeds
		/// without running anything.
		/// </summary>
		public override IActionResult preRead(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("PREREAD"), a_delayedOperations); }
		public override IActionResult postRead(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("POSTREAD"), a_delayedOperations); }
		public override IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("PREWRITE"), a_delayedOperations); }
		public override IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("POSTWRITE"), a_delayedOperations); }
		public override IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("PREEDIT"), a_delayedOperations); }

		public override IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("POSTEDIT"), a_delayedOperations); }
	}
}

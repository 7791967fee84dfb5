/*
 * Provides the tree entries the user creates: folders and separators whose names are kept per
 * language, and tree nodes that carry them. Linked variants show an item of the module, forwarding
 * its SIF, parameter, rights or real tree id, while the name stays the user's own. The tree nodes
 * pass empty texts, null and 0 to their base constructors and supply their items only through
 * overrides.
 */
using System.Collections.Generic;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
	/// <summary>A user's folder in the tree: its name per language (languageDict), the name it was created with otherwise.</summary>
	internal class CVirtualDirectory : CTV4Directory
	{
		private readonly string m_strName;

		public CVirtualDirectory(CTV4BaseDatabase a_database, string a_strName) : base(a_database)
		{
			m_strName = a_strName;
		}

		public Dictionary<string, string> languageDict { get; } = new Dictionary<string, string>();

		public override string name
		{
			get
			{
				string strName;
				// The current language's entry wins; a null language or a missing entry falls back
				// to originalName. Example: with languageDict {"ger": "A"}, language "ger" gives
				// "A", and "eng" gives originalName.
				return m_database.language != null && languageDict.TryGetValue(m_database.language, out strName) ? strName : originalName;
			}
		}

		/// <summary>The name shown in a language the user has not renamed it in.</summary>
		protected virtual string originalName
		{
			get { return m_strName; }
		}

		public override string currentLanguageName
		{
			get { return name; }
			// A null language stores under "eng", but the getter ignores languageDict while the
			// language is null, so that name shows only once the language is "eng".
			set { languageDict[m_database.language ?? "eng"] = value; }
		}

		public override bool isNameEditable
		{
			get { return true; }
		}
	}

	/// <summary>A user's folder that shows a directory of the module: its name (until renamed) and its SIF are the original's.</summary>
	internal class CVirtualLinkedDirectory : CVirtualDirectory
	{
		private readonly CTV4Directory m_original;

		/// <summary>
		/// The base keeps the original's name at creation time, but originalName reads
		/// m_original.name live. Until the user renames the folder in the current language, it
		/// follows later changes to the original's name.
		/// </summary>
		public CVirtualLinkedDirectory(CTV4BaseDatabase a_database, CTV4Directory a_original) : base(a_database, a_original.name)
		{
			m_original = a_original;
		}

		protected override string originalName
		{
			get { return m_original.name; }
		}

		/// <summary>
		/// The four SIF members all come from the original, so the folder shows the original's SIF.
		/// </summary>
		public override string SIFClassName { get { return m_original.SIFClassName; } }
		public override string SIFAssemblyName { get { return m_original.SIFAssemblyName; } }
		public override ISIFDataCoreWrapper sif { get { return m_original.sif; } }
		public override CWPF_SIFWrapper sifGUI { get { return m_original.sifGUI; } }
	}

	internal class CVirtualSeparator : CTV4Separator
	{
		private readonly string m_strName;

		public CVirtualSeparator(CTV4BaseDatabase a_database, string a_strName) : base(a_database)
		{
			m_strName = a_strName;
		}

		public Dictionary<string, string> languageDict { get; } = new Dictionary<string, string>();

		public override string name
		{
			get
			{
				string strName;
				// Unlike CVirtualDirectory there is no originalName override point; the fallback
				// is always the name stored at construction.
				return m_database.language != null && languageDict.TryGetValue(m_database.language, out strName) ? strName : m_strName;
			}
		}

		public override string currentLanguageName
		{
			get { return name; }
			set { languageDict[m_database.language ?? "eng"] = value; }
		}

		public override bool isNameEditable
		{
			get { return true; }
		}
	}

	internal class CVirtualLinkedSeparator : CVirtualSeparator
	{
		/// <summary>
		/// Only the original's name at creation time is copied, and nothing else of the original is
		/// kept.
		/// </summary>
		public CVirtualLinkedSeparator(CTV4BaseDatabase a_database, CTV4Separator a_original) : base(a_database, a_original.name)
		{
		}
	}

	internal class CVirtualDirectoryTreeNode : CTV4DirectoryTreeNode
	{
		private readonly CVirtualDirectory m_directory;
		private readonly IDirectoryType m_directoryType;

		/// <summary>
		/// The base receives empty texts, null and 0; the directory and its type come only from the
		/// overrides below.
		/// </summary>
		public CVirtualDirectoryTreeNode(int a_nID, int a_nParentID, int a_nDirectoryID, CTV4BaseDatabase a_database, CVirtualDirectory a_directory, IDirectoryType a_directoryType)
			: base(a_nID, a_nParentID, a_nDirectoryID, "", "", "", "", null, 0, a_database)
		{
			m_directory = a_directory;
			m_directoryType = a_directoryType;
		}

		public override IBaseDirectory treeItemDirectory { get { return m_directory; } }
		public override IDirectoryType directoryType { get { return m_directoryType; } }
	}

	public class CVirtualLinkedDirectoryTreeNode : CTV4DirectoryTreeNode
	{
		private readonly CVirtualDirectory m_directory;
		private readonly IDirectoryType m_directoryType;

		/// <summary>
		/// The node shows the virtual directory, while its real tree id comes from the linked
		/// module node.
		/// </summary>
		internal CVirtualLinkedDirectoryTreeNode(int a_nID, int a_nParentID, int a_nDirectoryID, CTV4DirectoryTreeNode a_linkedTreeNode, CTV4BaseDatabase a_database, CVirtualDirectory a_directory, IDirectoryType a_directoryType)
			: base(a_nID, a_nParentID, a_nDirectoryID, "", "", "", "", null, 0, a_database)
		{
			linkedTreeNode = a_linkedTreeNode;
			m_directory = a_directory;
			m_directoryType = a_directoryType;
		}

		public CTV4DirectoryTreeNode linkedTreeNode { get; private set; }
		public override IBaseDirectory treeItemDirectory { get { return m_directory; } }
		public override IDirectoryType directoryType { get { return m_directoryType; } }
		public override int realTreeID { get { return linkedTreeNode.realTreeID; } }
	}

	internal class CVirtualParameterTreeNode : CTV4ParameterTreeNode
	{
		private readonly IBaseParameter m_parameter;

		public CVirtualParameterTreeNode(int a_nID, int a_nParentID, int a_nParameterID, CTV4BaseDatabase a_database, IBaseParameter a_parameter, TTreeItemFlags a_treeItemFlags)
			: base(a_nID, a_nParentID, a_nParameterID, "", "", "", "", null, 0, a_database)
		{
			m_parameter = a_parameter;
			// The flags are stored on the node and can be changed later through the setter.
			treeItemFlags = a_treeItemFlags;
		}

		public TTreeItemFlags treeItemFlags { get; set; }
		public override IBaseParameter treeItemParameter { get { return m_parameter; } }
	}

	/// <summary>A user's entry that shows a parameter node of the module, with the original's rights.</summary>
	public class CVirtualLinkedParameterTreeNode : CTV4ParameterTreeNode
	{
		/// <summary>
		/// Parameter id -1 is passed to the base, because the parameter, the four rights and the
		/// real tree id all come from linkedTreeNode.
		/// </summary>
		public CVirtualLinkedParameterTreeNode(int a_nID, int a_nParentID, CTV4ParameterTreeNode a_linkedTreeNode, CTV4BaseDatabase a_database)
			: base(a_nID, a_nParentID, -1, "", "", "", "", null, 0, a_database)
		{
			linkedTreeNode = a_linkedTreeNode;
		}

		public CTV4ParameterTreeNode linkedTreeNode { get; private set; }
		public override IBaseParameter treeItemParameter { get { return linkedTreeNode.treeItemParameter; } }
		public override bool isTreeNodeReadable { get { return linkedTreeNode.isTreeNodeReadable; } }
		public override bool isTreeNodeWriteable { get { return linkedTreeNode.isTreeNodeWriteable; } }
		public override bool isTreeNodeLocked { get { return linkedTreeNode.isTreeNodeLocked; } }
		public override bool isTreeNodeVisible { get { return linkedTreeNode.isTreeNodeVisible; } }
		public override int realTreeID { get { return linkedTreeNode.realTreeID; } }
	}

	internal class CVirtualSeparatorTreeNode : CTV4SeparatorTreeNode
	{
		private readonly CVirtualSeparator m_separator;

		public CVirtualSeparatorTreeNode(int a_nID, int a_nParentID, int a_nSeparatorID, CTV4BaseDatabase a_database, CVirtualSeparator a_separator)
			: base(a_nID, a_nParentID, a_nSeparatorID, "", "", "", "", null, 0, a_database)
		{
			m_separator = a_separator;
		}

		public override IBaseSeparator treeItemSeparator { get { return m_separator; } }
	}

	internal class CVirtualLinkedSeparatorTreeNode : CTV4SeparatorTreeNode
	{
		private readonly CVirtualSeparator m_separator;

		public CVirtualLinkedSeparatorTreeNode(int a_nID, int a_nParentID, int a_nSeparatorID, CTV4SeparatorTreeNode a_linkedTreeNode, CTV4BaseDatabase a_database, CVirtualSeparator a_separator)
			: base(a_nID, a_nParentID, a_nSeparatorID, "", "", "", "", null, 0, a_database)
		{
			linkedTreeNode = a_linkedTreeNode;
			m_separator = a_separator;
		}

		public CTV4SeparatorTreeNode linkedTreeNode { get; private set; }
		public override IBaseSeparator treeItemSeparator { get { return m_separator; } }
	}
}

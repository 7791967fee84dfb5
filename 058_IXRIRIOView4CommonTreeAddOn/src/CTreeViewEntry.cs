using System.ComponentModel;
using System.Windows.Media;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.CommonTreeAddOn
{
	/// <summary>
	/// The header of one folder in an add-on's tree: its image (from the folder's directory type) and its
	/// name. Setting the name renames a folder whose name is editable (a user's folder).
	/// </summary>
	public class CTreeViewEntry : INotifyPropertyChanged
	{
		public CTreeViewEntry(ITV4DirectoryTreeNode a_treeNode)
		{
			treeNode = a_treeNode;
		}

		public ITV4DirectoryTreeNode treeNode { get; private set; }

		public ImageSource image
		{
			get { return treeNode.directoryType != null ? treeNode.directoryType.closedFolderImage : null; }
		}

		public string text
		{
			get
			{
				ITV4Directory directory = treeNode.treeItemDirectory as ITV4Directory;
				return directory != null ? directory.currentLanguageName : treeNode.treeItemDirectory.name;
			}
			set
			{
				ITV4Directory directory = treeNode.treeItemDirectory as ITV4Directory;
				if (directory != null && directory.isNameEditable)
				{
					directory.currentLanguageName = value;
				}
				refresh();
			}
		}

		/// <summary>Shows the name again, e.g. after a language change.</summary>
		public void refresh()
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("text"));
				PropertyChanged(this, new PropertyChangedEventArgs("image"));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}

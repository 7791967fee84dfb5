using System.Windows.Media;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
	/// <summary>
	/// The images the main window shows beside a parameter, handed to the database printer (034) for its
	/// rows: the window's list shows none (name, value, unit), so each is null, no image.
	/// </summary>
	public class CParameterImageProvider : ITV4ParameterImageProvider
	{
		public ImageSource getParameterImage(IBaseTreeNode a_treeNode) { return null; }
		public ImageSource getParameterOverlayImage(IBaseTreeNode a_treeNode) { return null; }
		public ImageSource getDataSourceOverlayImage(IBaseTreeNode a_treeNode) { return null; }
		public ImageSource getParameterValueImage(IBaseTreeNode a_treeNode) { return null; }

		public ImageSource getDataSourceImage(IBaseTreeNode a_treeNode, bool a_bOnlineMode, out bool a_bConnected)
		{
			a_bConnected = false;
			return null;
		}
	}
}

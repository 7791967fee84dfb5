using System.Windows.Media;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// Hands out the images the host shows beside a parameter tree node (the parameter's own image,
	/// its data source and its value state), each with an optional overlay that takes precedence;
	/// the database printer (034) draws the same images into its parameter rows. Null means no image.
	/// </summary>
	public interface ITV4ParameterImageProvider
	{
		ImageSource getParameterImage(IBaseTreeNode a_treeNode);
		ImageSource getParameterOverlayImage(IBaseTreeNode a_treeNode);
		ImageSource getDataSourceImage(IBaseTreeNode a_treeNode, bool a_bOnlineMode, out bool a_bConnected);
		ImageSource getDataSourceOverlayImage(IBaseTreeNode a_treeNode);
		ImageSource getParameterValueImage(IBaseTreeNode a_treeNode);
	}
}

/*
 * A single shared IDirectoryType instance, created in the static constructor, describes the trend
 * viewer's directories: hidden from the normal tree, yet printable, searchable, shown in
 * navigation and open to drag-move, cut, paste and delete. The two folder images start out null
 * until code in this assembly sets them through the internal setters.
 */
using System.Windows.Media;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>
    /// The type of the virtual directories that hold one trend each; they stay out of the normal tree.
    /// </summary>
    internal class CTrendViewerDirectoryType : IDirectoryType
    {
        static CTrendViewerDirectoryType()
        {
            singelton = new CTrendViewerDirectoryType();
        }
        /// <summary>
        /// Private, so only the static constructor creates an instance.
        /// </summary>
        private CTrendViewerDirectoryType()
        { }

        internal static CTrendViewerDirectoryType singelton { get; set; }

        public bool isPrintable { get { return true; } }
        public bool isVisibleInNormalTree { get { return false; } }
        public bool isSearchable { get { return true; } }
        public ImageSource closedFolderImage { get; internal set; }
        public ImageSource openFolderImage { get; internal set; }
        public bool isInNavigation { get { return true; } }
        public bool isDragAndDropMoveAllowed { get { return true; } }
        public bool isCutable { get { return true; } }
        public bool isPasteable { get { return true; } }
        public bool isDeleteable { get { return true; } }
    }
}

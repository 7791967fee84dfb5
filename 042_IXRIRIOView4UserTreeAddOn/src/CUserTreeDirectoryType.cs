/*
 * Supplies one shared description of a directory type whose nodes can be printed, searched, shown
 * in navigation, moved by drag and drop, cut, pasted and deleted, but are kept out of the normal
 * tree.
 */
using System.Windows.Media;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.UserTreeAddOn
{
    /// <summary>
    /// Singelton Class _ UserTreeAddOn
    /// </summary>
    internal class CUserTreeDirectoryType : IDirectoryType
    {
        /// <summary>
        /// Runs once before the type is first used, so the instance exists before anything reads
        /// it.
        /// </summary>
        static CUserTreeDirectoryType()
        {
            singelton = new CUserTreeDirectoryType();
        }
        private CUserTreeDirectoryType()
        { }

        internal static CUserTreeDirectoryType singelton { get; set; }

        public bool isPrintable { get { return true; } }
        /// <summary>
        /// This is the only flag that returns false.
        /// </summary>
        public bool isVisibleInNormalTree { get { return false; } }
        public bool isSearchable { get { return true; } }
        /// <summary>
        /// Both folder images stay null until code in the same assembly sets them.
        /// </summary>
        public ImageSource closedFolderImage { get; internal set; }
        public ImageSource openFolderImage { get; internal set; }
        public bool isInNavigation { get { return true; } }
        public bool isDragAndDropMoveAllowed { get { return true; } }
        public bool isCutable { get { return true; } }
        public bool isPasteable { get { return true; } }
        public bool isDeleteable { get { return true; } }
    }
}

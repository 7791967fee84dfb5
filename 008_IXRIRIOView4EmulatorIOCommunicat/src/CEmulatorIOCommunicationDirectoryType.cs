/*
 * Describes a directory kind through IDirectoryType as one shared instance whose fixed flags allow
 * printing, the normal tree, search and navigation but forbid drag-and-drop moves, cut, paste and
 * delete.
 */
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.EmulatorIOCommunicationAddOn
{
    class CEmulatorIOCommunicationDirectoryType : IDirectoryType
    {
        /// <summary>
        /// Runs once before the type is first used, so singelton is filled before any caller reads
        /// it.
        /// </summary>
        static CEmulatorIOCommunicationDirectoryType()
        {
            singelton = new CEmulatorIOCommunicationDirectoryType();
        }

        /// <summary>
        /// Private, so outside code gets the instance through singelton.
        /// </summary>
        private CEmulatorIOCommunicationDirectoryType()
        {

        }

        public static CEmulatorIOCommunicationDirectoryType singelton { get; set; }
        
        public bool isPrintable
        {
            get { return true; }
        }

        public bool isVisibleInNormalTree
        {
            get { return true; }
        }

        public bool isSearchable
        {
            get { return true; }
        }

        public bool isInNavigation
        {
            get { return true; }
        }

        public bool isDragAndDropMoveAllowed
        {
            get { return false; }
        }

        /// <summary>
        /// Both folder images stay null until a caller assigns them.
        /// </summary>
        public System.Windows.Media.ImageSource closedFolderImage { get; set; }

        public System.Windows.Media.ImageSource openFolderImage { get; set; }

        public bool isCutable
        {
            get { return false; }
        }

        public bool isPasteable
        {
            get { return false; }
        }

        public bool isDeleteable
        {
            get { return false; }
        }
    }
}

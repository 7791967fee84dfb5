/*
 * A directory type whose capabilities are fixed: printable, shown in the normal tree, searchable
 * and part of navigation, but drag-and-drop moving, cut, paste and delete are all refused. The
 * only per-instance state is the two folder images. The static constructor creates one shared
 * instance in singelton, and the private constructor stops other code from creating more, although
 * the property's public setter can still replace it.
 */
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic {
    public class CNormalDirectoryType : IDirectoryType {
        static CNormalDirectoryType() {
            singelton = new CNormalDirectoryType();
        }
        private CNormalDirectoryType() {
            
        }
        public static CNormalDirectoryType singelton {
            get;
            set;
        }

        public bool isPrintable {
            get {
                return true;
            }
        }

        public bool isVisibleInNormalTree {
            get {
                return true;
            }
        }

        public bool isSearchable {
            get {
                return true;
            }
        }

        public object closedFolderImage { get; set; }
        public object openFolderImage { get; set; }
        
        public bool isInNavigation {
            get {
                return true;
            }
        }

        public bool isDragAndDropMoveAllowed {
            get {
                return false;
            }
        }

        public bool isCutable {
            get {
                return false;
            }
        }

        public bool isPasteable {
            get {
                return false;
            }
        }

        public bool isDeleteable {
            get {
                return false;
            }
        }
    }
}

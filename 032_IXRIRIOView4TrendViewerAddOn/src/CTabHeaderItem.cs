using System.ComponentModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>
    /// Class for tab header items.
    /// </summary>
    public class CTabHeaderItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Resource manager.
        /// </summary>
        private CWPFLanguageResourceManager m_rm;

        /// <summary>
        /// Flag, if tab header item is in edit mode
        /// </summary>
        private bool m_bIsInEditMode = false;

        /// <summary>
        /// Flag, if tab header item is frozen.
        /// </summary>
        private bool m_bFrozen = false;

        /// <summary>
        /// Flag, if the frozen setting of the item is changeable.
        /// </summary>
        private bool m_bIsFreezableChangeable = true;     
   
        /// <summary>
        /// Tree node.
        /// </summary>
        public ITV4DirectoryTreeNode treeNode { get; internal set; }

        /// <summary>
        /// Gets and sets, if tab header item is in edit mode.
        /// </summary>
        public bool isInEditMode
        {   get
            {   return m_bIsInEditMode;
            }

            // The event is raised only on a real change, so setting the same value again causes no
            // redundant update.
            set
            {   if (value != m_bIsInEditMode)
                {   m_bIsInEditMode = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("isInEditMode"));
                }
            }
        }

        /// <summary>
        /// Gets and sets tab header item name.
        /// </summary>
        public string name
        {   get
            {   return treeNode.treeItemDirectory.name;
            }

            // The getter reads treeItemDirectory.name, but this writes currentLanguageName.
            // treeNode must be set and its directory must be an ITV4Directory, or this throws. The
            // event is raised even if the name is unchanged.
            set
            {   ((ITV4Directory)((IBaseTreeNode)treeNode).treeItemDirectory).currentLanguageName = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("name"));
            }
        }

        /// <summary>
        /// Signals, that language was changed.
        /// </summary>
        internal void signalChangedLanguage()
        {   if (PropertyChanged != null)
            {   PropertyChanged(this, new PropertyChangedEventArgs("name"));
                // The tooltip comes from the resource manager, so a language change must refresh
                // it as well as the name.
                PropertyChanged(this, new PropertyChangedEventArgs("tooltip"));
            }
        }

        /// <summary>
        /// Gets and sets, if tab header item is frozen.
        /// </summary>
        public bool isFrozen
        {   get
            {   return m_bFrozen;
            }
            set
            {   if (value != m_bFrozen)
                {   m_bFrozen = value;
                    if (PropertyChanged != null)
                    {   PropertyChanged(this, new PropertyChangedEventArgs("isFrozen"));
                        // The tooltip depends on both isFrozen and isFreezableChangeable, so both
                        // setters also raise "tooltip".
                        PropertyChanged(this, new PropertyChangedEventArgs("tooltip"));
                    }
                }
            }
        }

        /// <summary>
        /// Gets and sets, if freezable is changeable.
        /// </summary>
        public bool isFreezableChangeable
        {   get
            {   return m_bIsFreezableChangeable;
            }
            set
            {   if (m_bIsFreezableChangeable != value)
                {   m_bIsFreezableChangeable = value;
                    if (PropertyChanged != null)
                    {   PropertyChanged(this, new PropertyChangedEventArgs("isFreezableChangeable"));
                        PropertyChanged(this, new PropertyChangedEventArgs("tooltip"));
                    }
                }
            }
        }
        /// <summary>
        /// Gets tooltip of the tab header.
        /// </summary>
        public string tooltip
        {   get
            {   if (isFrozen)
                {    if (isFreezableChangeable) return m_rm.getString("strTabItemFrozen");
                     else return m_rm.getString("strTabItemFrozenAndDisabled");
                }
                else return m_rm.getString("strTabItemNotFrozen");
            }
        }
 
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_rm">IXRIRIO resource manager.</param>
        public CTabHeaderItem(CWPFLanguageResourceManager a_rm)
        {
            // The manager is not checked for null, and the tooltip getter requires it.
            m_rm = a_rm;
        }

        /// <summary>
        /// Event raised when a property is changed on a component.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

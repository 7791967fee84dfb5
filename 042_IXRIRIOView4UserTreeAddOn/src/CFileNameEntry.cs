using System;
using System.ComponentModel;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.UserTreeAddOn
{
    /// <summary>
    /// our file name entry class
    /// </summary>
    public class CFileNameEntry : INotifyPropertyChanged
    {
        /// <summary>
        /// our resource manager
        /// </summary>
        private CWPFLanguageResourceManager m_rm;
        /// <summary>
        /// our constructor
        /// </summary>
        /// <param name="a_rm">our resource manager</param>
        public CFileNameEntry(CWPFLanguageResourceManager a_rm)
            : base()
        {
            // A null resource manager is accepted here, but then only recent file entries can
            // produce a file name.
            m_rm = a_rm;
            if (m_rm != null)
            {
                // Subscribing lets the shown text follow the current language.
                m_rm.languageChangedEvent += new EventHandler(m_rm_languageChangedEvent);
            }
        }
        /// <summary>
        /// our language changed event handler
        /// </summary>
        /// <param name="sender">our sender</param>
        /// <param name="e">our events</param>
        private void m_rm_languageChangedEvent(object sender, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                // Both names are raised because the tooltip of a fixed entry is its translated
                // file name, so it changes with the language too.
                PropertyChanged(this, new PropertyChangedEventArgs("fileName"));
                PropertyChanged(this, new PropertyChangedEventArgs("toolTip"));
            }
        }
        /// <summary>
        /// the full file name
        /// </summary>
        public string fullFileName { get; set; }
        /// <summary>
        /// is this a recent file name entry
        /// </summary>
        public bool isRecentFileNameEntry { get; set; }
        /// <summary>
        /// checks for equality
        /// </summary>
        /// <param name="obj">our object</param>
        /// <returns>true if it our equal, false otherwise</returns>
        public override bool Equals(object obj)
        {
            // Equality depends only on the full file name, so entries for the same path match even
            // if their version or kind differ.
            return (obj is CFileNameEntry && fullFileName == (obj as CFileNameEntry).fullFileName);
        }
        /// <summary>
        /// gets our hash code
        /// </summary>
        /// <returns>our hash code</returns>
        public override int GetHashCode()
        {
            // Kept consistent with Equals; the full file name must be set before the entry is
            // hashed.
            return fullFileName.GetHashCode();
        }
        /// <summary>
        /// our file name that shows up in the list
        /// </summary>
        public string fileName
        {
            get
            {
                if (isRecentFileNameEntry)
                {
                    // For example, C:\work\report.txt is shown as report.
                    return System.IO.Path.GetFileNameWithoutExtension(fullFileName);
                }
                else
                {
                    // For fixed entries the full file name holds a resource key, and the text
                    // comes from the resource manager in the current language.
                    return m_rm.getString(fullFileName);
                }
            }
        }
        /// <summary>
        /// our tooltip
        /// </summary>
        public string toolTip
        {
            get
            {
                if (isRecentFileNameEntry)
                {
                    // Recent entries show only the short name, so the tooltip gives the whole
                    // path.
                    return fullFileName;
                }
                else
                {
                    return fileName;
                }
            }
        }
        /// <summary>
        /// our file version
        /// </summary>
        public int version { get; set; }
        /// <summary>
        /// our event when a property changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

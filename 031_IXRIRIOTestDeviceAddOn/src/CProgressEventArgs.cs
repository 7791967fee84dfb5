using System;

namespace IXRIRIO.TestDeviceAddOn
{
    /// <summary>
    /// Progress status object for progress event.
    /// </summary>
    internal class CProgressEventArgs : System.EventArgs
    {
        /// <summary>
        /// Text to show to user.
        /// </summary>
        public string progressText
        {
            // Null means the progress display should be cleared.
            get;
            set;
        }

        /// <summary>
        /// Creates an event args object for progress.
        /// </summary>
        public CProgressEventArgs()
        {
        }
    }
}

using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis500x_TV4
{
    // ==========================================================
    // COverviewWindowViewModel
    // ==========================================================
    /// <summary>
    /// The media overview: the parameters the check is called with (name, value, unit), for the user to confirm.
    /// </summary>
    public class COverviewWindowViewModel
    {
        public COverviewWindowViewModel(IApplicationInfo a_applicationInfo, IList<ITreeItem> a_parameters)
        {
            title = a_applicationInfo.applicationTitle;
            items = a_parameters;
        }

        public string title { get; private set; }

        public IList<ITreeItem> items { get; private set; }

        /// <summary>Raised when the overview is left without confirming; the window closes.</summary>
        public event EventHandler OnClosing;

        public void close()
        {
            OnClosing?.Invoke(this, EventArgs.Empty);
        }
    }
}

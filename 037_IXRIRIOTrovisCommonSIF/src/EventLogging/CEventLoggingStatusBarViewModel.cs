using System.ComponentModel;

namespace IXRIRIO.TrovisCommonSIF.EventLogging
{
    /// <summary>
    /// The status bar of the event-log view, owned by its control's view model.
    /// </summary>
    public class CEventLoggingStatusBarViewModel : INotifyPropertyChanged
    {
        public CEventLoggingStatusBarViewModel(CEventLoggingControlViewModel a_controlViewModel)
        {
            controlViewModel = a_controlViewModel;
        }

        public CEventLoggingControlViewModel controlViewModel { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>After a language switch every text of the status bar is read again.</summary>
        internal void updateLanguage()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}

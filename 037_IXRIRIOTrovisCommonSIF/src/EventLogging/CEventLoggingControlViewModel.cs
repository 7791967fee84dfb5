/*
 * Holds three on/off flags for an event logging control (filter active, online mode, reading) and
 * raises PropertyChanged for any flag whose value changes, so bound views can refresh. The
 * constructor builds a status bar view model and hands it this instance. A language update is
 * passed on to that status bar view model.
 */
using System.ComponentModel;

namespace IXRIRIO.TrovisCommonSIF.EventLogging
{
    public class CEventLoggingControlViewModel : INotifyPropertyChanged
    {
        private bool m_bIsFilterActive = false;

        public bool isFilterActive
        {
            get
            {
                return m_bIsFilterActive;
            }
            set
            {
                // Assigning the current value again raises no event, so listeners hear only about
                // real changes.
                if (value != m_bIsFilterActive)
                {
                    m_bIsFilterActive = value;
                    // The name string must match the property name exactly, or listeners that
                    // filter by name will not react.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isFilterActive"));
                }
            }
        }
        private bool m_bIsOnlineModeActive = false;

        public bool isOnlineModeActive
        {
            get
            {
                return m_bIsOnlineModeActive;
            }
            set
            {
                if (value != m_bIsOnlineModeActive)
                {
                    m_bIsOnlineModeActive = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isOnlineModeActive"));
                }
            }
        }

        private bool m_bIsReading = false;

        public bool isReading
        {
            get
            {
                return m_bIsReading;
            }
            set
            {
                if (value != m_bIsReading)
                {
                    m_bIsReading = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("isReading"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public CEventLoggingStatusBarViewModel statusBarViewModel { get; private set; } = null;

        public CEventLoggingControlViewModel() : base()
        {
            // The property is set here, so it is non-null after construction even though its
            // initializer is null.
            statusBarViewModel = new CEventLoggingStatusBarViewModel(this);
        }

        internal void updateLanguage()
        {
            statusBarViewModel.updateLanguage();
        }
    }
}

/*
 * Plays one media file in a small player control with play and pause buttons and a position
 * slider. A dispatcher timer, started by its constructor, copies the playback position into the
 * slider four times a second. Moving the slider by hand pauses playback and seeks to the new
 * position. The flag m_bInTimerTick marks slider changes made by code, so the slider's change
 * handler ignores them. The state property keeps one of the two buttons visible, openFile starts
 * playback, and media end or failure sets the state back to Paused.
 */
namespace IXRIRIO.TWizard
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    
    /// <summary>
    /// Interaction logic for CMediaPlayer.xaml
    /// </summary>
    public partial class CMediaPlayer 
    {
        private DispatcherTimer m_timer;
        /// <summary>
        /// Set while code, not the user, writes the slider, so m_ctrlSlider_ValueChanged does not
        /// turn those writes into seeks.
        /// </summary>
        private bool m_bInTimerTick;

        private TState state
        {
            get
            {
                return m_state;
            }
            set
            {
                // Buttons are only touched on a real change, so setting Paused right after
                // construction does nothing because m_state starts as Paused.
                if (this.m_state != value)
                {
                    this.m_state = value;
                    switch (this.m_state)
                    {
                        case TState.Playing:
                            this.m_ctrlPlayButton.Visibility = Visibility.Collapsed;
                            this.m_ctrlPauseButton.Visibility = Visibility.Visible;
                            break;
                        default:
                            this.m_ctrlPlayButton.Visibility = Visibility.Visible;
                            this.m_ctrlPauseButton.Visibility = Visibility.Collapsed;
                            break;
                    }
                }
            }
        }
        private TState m_state = TState.Paused;

        private enum TState { Playing, Paused }

        public CMediaPlayer()
        {
            InitializeComponent();
            // This constructor overload starts the timer at once, so ticks run every 250 ms for
            // the control's lifetime, whether or not a file is open.
            this.m_timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 250), DispatcherPriority.Normal, this.timer_tick, this.Dispatcher);
        }

        private void timer_tick(object sender, EventArgs a_args)
        {
            this.m_bInTimerTick = true;
            this.m_ctrlSlider.Value = this.m_ctrlMediaElement.Position.TotalSeconds;
            this.m_bInTimerTick = false;
        }

        public void openFile(string a_strFilename)
        {
            this.m_ctrlMediaElement.Source = new Uri(a_strFilename, UriKind.Absolute);
            this.m_ctrlMediaElement.Play();
            this.state = TState.Playing;
        }

        private void m_ctrlMediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            this.state = TState.Paused;
            this.m_ctrlMediaElement.Visibility = Visibility.Collapsed;
            this.m_ctrlErrorText.Text = e.ErrorException.Message;
            this.m_ctrlErrorText.Visibility = Visibility.Visible;
            this.m_ctrlPlayButton.Opacity = 0.5;
            this.m_ctrlSlider.IsEnabled = false;
        }

        private void m_ctrlMediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            this.m_bInTimerTick = true;
            // Slider units are seconds: a 90.5 s clip gives a range of 0 to 90.5, and the flag
            // keeps the reset to 0 from seeking.
            this.m_ctrlSlider.Maximum = this.m_ctrlMediaElement.NaturalDuration.TimeSpan.TotalSeconds;
            this.m_ctrlSlider.Value = 0;
            this.m_bInTimerTick = false;
        }

        private void m_ctrlSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.m_bInTimerTick)
                return;

            // A user drag, for example to 12.5, pauses playback and seeks to 12.5 s, and the user
            // must press Play to resume.
            this.m_ctrlMediaElement.Pause();
            this.state = TState.Paused;
            this.m_ctrlMediaElement.Position = TimeSpan.FromSeconds(this.m_ctrlSlider.Value);

        }

        private void m_ctrlPauseButton_Click(object sender, RoutedEventArgs e)
        {
            this.m_ctrlMediaElement.Pause();
            this.state = TState.Paused;
        }

        private void m_ctrlPlayButton_Click(object sender, RoutedEventArgs e)
        {
            // After the end the position equals the duration, so Play restarts from zero instead
            // of staying at the end.
            if (this.m_ctrlMediaElement.Position == this.m_ctrlMediaElement.NaturalDuration.TimeSpan)
                this.m_ctrlMediaElement.Position = new TimeSpan(0, 0, 0);
            this.m_ctrlMediaElement.Play();
            this.state = TState.Playing;
        }

        private void m_ctrlMediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            this.state = TState.Paused;
        }
    }
}

/*
 * Runs a countdown that the user sets from message, hours, minutes and seconds boxes and drives
 * through the Play, Pause and Rewind media commands bound in the window's markup. SetTimer checks
 * the boxes and loads the time into the countdownTimer element. StartTimer arms it and starts a
 * one-second DispatcherTimer whose Tick removes a second and shows the time left in the title.
 * When countdownTimer reports IsDone, the tick loops the bell sound and opens a modal
 * WinTimerNotify; closing it runs Pause, which stops the ticks and the sound. The ticks and the
 * bell both depend on state created in Window_Loaded, so every CanExecute handler first requires
 * IsLoaded.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Galrador.UI;
using PelteDex.Shared;
using System.Windows.Threading;
using System.Media;
using Galrador.WPF;
using System.IO;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinTimer.xaml
    /// </summary>
    public partial class WinTimer : Window
    {
        /// <summary>
        /// Title restored on pause; replaced by a localized string once the window has loaded.
        /// </summary>
        private string locTitle = "Timer";
        /// <summary>
        /// DispatcherTimer is used to update the appearance of the current window in real time
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Specifies the .Wav file to play when notifying the user that the timer is done
        /// </summary>
        private SoundPlayer player;
        /// <summary>
        /// Specifies whether or not the player is actively sounding its WAV so that it can be stopped 
        /// </summary>
        private bool isNotifying;

        /// <summary>
        /// Initializes player on first use (if necessary)
        /// </summary>
        private SoundPlayer NotificationPlayer
        {
            get
            {
                // Created on first access, so both Window_Loaded and StopNotification can use the
                // player without a null check.
                if (player == null)
                {
                    player = new SoundPlayer();
                }
                return player;
            }
            set
            {
                player = value;
            }
        }

        /// <summary>
        /// Creates a new WinTimer with the default time
        /// </summary>
        public WinTimer()
        {
            InitializeComponent();
            // Default time is five minutes (00:05:00).
            txtHours.Text = "00";
            txtMinutes.Text = "05";
            txtSeconds.Text = "00";
        }

        /// <summary>
        /// Creates a new WinTimer that will have a TimerMessage
        /// </summary>
        /// <param name="message">A user-defined string to preface the notification with</param>
        public WinTimer(string message)
            : this()
        {
            txtDescription.Text = message;
            // Selecting the preset message lets the user type over it at once.
            txtDescription.SelectAll();
        }

        /// <summary>
        /// Initializes the timer and related event handlers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Created here rather than in the constructor, so the command handlers that use it are
            // only enabled after IsLoaded.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += new EventHandler(timer_Tick);
            this.Closed += delegate { timer.Stop(); NotificationPlayer.Stop(); };

            string mediaLocation = String.Empty;
            try
            {
                // Grab the default sound file installed with InstaPing and try to load it
                mediaLocation = System.IO.Path.Combine(WPFUtils.GetApplicationPath(), "bell.wav");
                NotificationPlayer.SoundLocation = mediaLocation;
                // Loads in the background; if building the path or setting the location throws,
                // the alert shows the path that was tried.
                NotificationPlayer.LoadAsync();
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message + "\n" + mediaLocation, I18nUtils.GetString("Errors", "MediaError"));
            }
            this.locTitle = I18nUtils.GetString("Strings", "Timer");
        }

        /// <summary>
        /// Highlights the text box if the user clicks in it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_GotFocus(Object sender, EventArgs e)
        {
            // Shared by the three time boxes, so the sender is checked rather than assumed.
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                txt.Focus();
                txt.SelectAll();
            }
        }

        /// <summary>
        /// Decrements TimeRemaining once a second
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, EventArgs e)
        {
            // Nothing happens while disarmed, so paused ticks leave TimeRemaining alone.
            if (countdownTimer.IsArmed)
            {
                if (countdownTimer.IsDone)
                {
                    if (!isNotifying)
                    {
                        try
                        {
                            // Set before ShowDialog because the timer keeps ticking inside the
                            // dialog's nested message loop; without the flag each later tick would
                            // open another notice.
                            isNotifying = true;
                            // Notify the user
                            try
                            {
                                NotificationPlayer.PlayLooping();
                            }
                            catch (Exception playEx)
                            {
                                DialogBox.ShowAlert(this, playEx.Message, I18nUtils.GetString("Errors", "MediaError"));
                            }

                            // Create a WinTimerNotify that notifies the user when triggered 
                            WinTimerNotify winTimerNotify = new WinTimerNotify(txtDescription.Text, chkFullScreen.IsChecked == true);
                            // A failure to set the owner is ignored so that the notice still
                            // appears, only without an owner.
                            try
                            {
                                winTimerNotify.Owner = this;
                            }
                            catch { }
                            winTimerNotify.ShowDialog();

                            // When the user closes the WinTimerNotify notification, stop the bell sound
                            MediaCommands.Pause.Execute(null, this);
                        }
                        catch (Exception ex)
                        {
                            DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "MediaError"));
                        }
                    }
                }
                else
                {
                    // Decrement the time remaining
                    countdownTimer.TimeRemaining = countdownTimer.TimeRemaining.Subtract(TimeSpan.FromSeconds(1));
                    // Update the child window's title to include the time remaining as a live readout
                    this.Title = (txtDescription.Text + " - " + countdownTimer.TimeRemaining.Hours.ToString("00")) + ":"
                        + countdownTimer.TimeRemaining.Minutes.ToString("00") + ":" + countdownTimer.TimeRemaining.Seconds.ToString("00");
                }
            }
        }

        /// <summary>
        /// Handles MediaCommands.Play; Arms the timer and updates its appearance at a regular interval
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartTimer(Object sender, ExecutedRoutedEventArgs e)
        {
            // Re-reads the boxes every time, so Start after a pause begins again from the entered
            // time instead of going on from the time left. If any check fails, nothing is armed.
            if (SetTimer())
            {
                countdownTimer.IsArmed = true;
                timer.Start();
                if (!expTimeRemaining.IsExpanded) expTimeRemaining.IsExpanded = true;
            }
        }

        /// <summary>
        /// Handles MediaCommands.Pause; Pauses the countdown of the remaining time
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PauseTimer(Object sender, ExecutedRoutedEventArgs e)
        {
            // Stopping the DispatcherTimer and clearing IsArmed together keeps ticks from firing
            // and from changing TimeRemaining.
            timer.Stop();
            countdownTimer.IsArmed = false;

            StopNotification();
            this.Title = locTitle;
        }

        /// <summary>
        /// Handles MediaCommands.Rewind; Resets the timer to either zero or the value specified in the text boxes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetTimer(Object sender, ExecutedRoutedEventArgs e)
        {
            // Leaves IsArmed and the DispatcherTimer as they are, so a running countdown keeps
            // going from the newly entered time. If the check fails, TimeRemaining is left
            // unchanged.
            StopNotification();
            SetTimer();
        }

        /// <summary>
        /// Applies the values in the user-defined H:M:S fields to the countdown timer's TimeRemaining property
        /// </summary>
        /// <returns>Whether or not the new time has been set</returns>
        /// <remarks>Configures default values for H, M, and S; Checks for errors and range restrictions on input values </remarks>
        private bool SetTimer()
        {
            // An empty box keeps its zero. Hours "", minutes "5" and seconds "" give 00:05:00.
            int hours = 0, minutes = 0, seconds = 0;

            // Check for errors
            if (txtDescription.Text.Trim().Length == 0)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "MessageRequired"), I18nUtils.GetString("Errors", "Error"));
                txtDescription.Focus();
                txtDescription.SelectAll();
                return false;
            }
            if (txtHours.Text.Length > 0)
            {
                // Accepts 0 to 24. With the two-character limit, "-1" parses but is rejected by
                // the lower bound, and "25" by the upper one.
                if (!Int32.TryParse(txtHours.Text, out hours) || hours < 0 || hours > 24)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "HoursBetweenRequiredFmt", "0", "24"), I18nUtils.GetString("Errors", "Error"));
                    txtHours.Focus();
                    txtHours.SelectAll();
                    return false;
                }
            }
            if (txtMinutes.Text.Length > 0)
            {
                if (!Int32.TryParse(txtMinutes.Text, out minutes) || minutes < 0 || minutes > 59)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "MinutesBetweenRequiredFmt", "0", "59"), I18nUtils.GetString("Errors", "Error"));
                    txtMinutes.Focus();
                    txtMinutes.SelectAll();
                    return false;
                }
            }
            if (txtSeconds.Text.Length > 0)
            {
                if (!Int32.TryParse(txtSeconds.Text, out seconds) || seconds < 0 || seconds > 59)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "SecondsBetweenRequiredFmt",  "0", "59"), I18nUtils.GetString("Errors", "Error"));
                    txtSeconds.Focus();
                    txtSeconds.SelectAll();
                    return false;
                }
            }

            // Once error checking passes, apply the new timeRemaining value
            countdownTimer.TimeRemaining = new TimeSpan(hours, minutes, seconds);
            return true;
        }

        /// <summary>
        /// Stop an sound notification if one is active
        /// </summary>
        private void StopNotification()
        {
            // Called on both pause and reset. Clearing isNotifying lets the next finished
            // countdown ring again.
            try
            {
                // Stop the sound notification if it's currently active
                NotificationPlayer.Stop();
                this.isNotifying = false;
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "MediaError"));
            }
        }

        /// <summary>
        /// Updates the UI when a CanExecute event is triggered for MediaCommands.Play
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanStartTimer(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Start is disabled while a countdown is armed, so it cannot reset a countdown that is
            // running.
            e.CanExecute = (this.IsLoaded && !countdownTimer.IsArmed);
        }

        /// <summary>
        /// Updates the UI when a CanExecute event is triggered for MediaCommands.Pause
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanPauseTimer(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Once the countdown is done, Pause stays enabled only while isNotifying is true.
            e.CanExecute = (this.IsLoaded && countdownTimer.IsArmed && (!countdownTimer.IsDone || isNotifying));
        }

        /// <summary>
        /// Updates the UI when a CanExecute event is triggered for MediaCommands.Rewind
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanResetTimer(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Reset is available only while armed, whether or not the countdown is done.
            e.CanExecute = (this.IsLoaded && countdownTimer.IsArmed);
        }
    }
}

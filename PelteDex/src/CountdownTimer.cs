/*
 * The countdown readout WinTimer shows: holds the time left, whether the countdown is armed, and
 * whether it has run out, and shows the time left as H:M:S.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelteDex
{
    public class CountdownTimer : UserControl
    {
        private readonly TextBlock display = new TextBlock { FontSize = 36, HorizontalAlignment = HorizontalAlignment.Center };
        private TimeSpan timeRemaining = TimeSpan.Zero;

        public CountdownTimer()
        {
            Content = display;
            TimeRemaining = TimeSpan.Zero;
        }

        public bool IsArmed { get; set; }

        public bool IsDone
        {
            get { return timeRemaining <= TimeSpan.Zero; }
        }

        public TimeSpan TimeRemaining
        {
            get { return timeRemaining; }
            set
            {
                timeRemaining = value;
                display.Text = value.Hours.ToString("00") + ":" + value.Minutes.ToString("00") + ":" + value.Seconds.ToString("00");
            }
        }
    }
}

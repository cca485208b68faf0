/*
 * Dialog code for choosing the source and target days of a copy. SourceDate and TargetDate read
 * and write the two date pickers directly, so callers can preset them before showing the dialog
 * and read them afterwards. The Save command sets DialogResult to true only when both dates are
 * chosen; otherwise it shows an error and focuses the first empty picker. The dates are not
 * compared with each other. The Close command closes without setting a result.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Galrador.UI;
using PelteDex.Shared;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinCopyToDay.xaml
    /// </summary>
    public partial class WinCopyToDay
    {
        #region Properties

        /// <summary>
        /// Has no backing field; assigning null clears the picker.
        /// </summary>
        public DateTime? SourceDate
        {
            get
            {
                return fromDate.SelectedDate;
            }
            set
            {
                fromDate.SelectedDate = value;
            }
        }

        public DateTime? TargetDate
        {
            get
            {
                return toDate.SelectedDate;
            }
            set
            {
                toDate.SelectedDate = value;
            }
        }

        #endregion
        
        public WinCopyToDay()
        {
            InitializeComponent();
        }

        public WinCopyToDay(DateTime sourceDate)
            : this()
        {
            // Presets the From picker, so the user only has to pick the target day.
            SourceDate = sourceDate;
        }

        #region Command Implementation

        private void Save(object sender, ExecutedRoutedEventArgs e)
        {
            if (ValidateDates())
            {
                // Setting DialogResult closes a window shown with ShowDialog, which then returns
                // true; on a failed check the window stays open.
                DialogResult = true;
            }
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Close();
        }

        #endregion

        #region Helper Methods

        private bool ValidateDates()
        {
            bool valid = true;

            // The source date is checked first, so only one message appears per attempt.
            if (!fromDate.SelectedDate.HasValue)
            {                
                DialogBox.Show(this, I18nUtils.GetString("Errors", "SourceDateRequired"), I18nUtils.GetString("Errors", "Error"), DialogBoxType.Ok, DialogBoxIcon.Error);
                fromDate.Focus();
                valid = false;
            }
            else if (!toDate.SelectedDate.HasValue)
            {                
                DialogBox.Show(this, I18nUtils.GetString("Errors", "TargetDateIsRequired"), I18nUtils.GetString("Errors", "Error"), DialogBoxType.Ok, DialogBoxIcon.Error);
                toDate.Focus();
                valid = false;
            }

            return valid;
        }
        #endregion

        
    }
}

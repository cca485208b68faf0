/*
 * Stand-in for the Infralution Licensing System's EvaluationDialog: tells the user how many days of the
 * 30-day evaluation they have used, and lets them install a licence, continue evaluating (only while the
 * evaluation has days left and its data is valid) or exit. Closing the window counts as Exit.
 */
using System.Windows;
using System.Windows.Controls;

namespace Infralution.Licensing
{
    public class EvaluationDialog : Window
    {
        /// <summary>
        /// The evaluation's length; the program's own checks close it after the same 30 days.
        /// </summary>
        private const int TrialDays = 30;

        private EvaluationDialogResult result = EvaluationDialogResult.Exit;

        public enum EvaluationDialogResult
        {
            InstallLicense,
            Continue,
            Exit
        }

        public EvaluationDialog(EvaluationMonitor monitor)
        {
            bool expired = monitor.Invalid || monitor.DaysInUse > TrialDays;

            Title = "Evaluation";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            TextBlock message = new TextBlock { Margin = new Thickness(0, 0, 0, 12), MaxWidth = 360, TextWrapping = TextWrapping.Wrap };
            if (monitor.Invalid)
                message.Text = "The evaluation information on this computer is not valid. Please install a license to continue.";
            else if (expired)
                message.Text = string.Format("The {0} day evaluation period has ended. Please install a license to continue.", TrialDays);
            else
                message.Text = string.Format("This is day {0} of your {1} day evaluation.", monitor.DaysInUse, TrialDays);

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(MakeButton("Install License", EvaluationDialogResult.InstallLicense, true));
            Button continueButton = MakeButton("Continue", EvaluationDialogResult.Continue, !expired);
            continueButton.IsDefault = !expired;
            buttons.Children.Add(continueButton);
            buttons.Children.Add(MakeButton("Exit", EvaluationDialogResult.Exit, true));

            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(message);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public new EvaluationDialogResult ShowDialog()
        {
            base.ShowDialog();
            return result;
        }

        private Button MakeButton(string text, EvaluationDialogResult buttonResult, bool enabled)
        {
            Button button = new Button { Content = text, MinWidth = 90, Margin = new Thickness(6, 0, 0, 0), IsEnabled = enabled };
            button.Click += (s, e) =>
            {
                result = buttonResult;
                Close();
            };
            return button;
        }
    }
}

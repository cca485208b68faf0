using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Linq;
using Microsoft.Win32;

using PelteDex.Licensing;
using PelteDex.Shared;
using System.ComponentModel;
using PelteDex.Core;
using Spark;
using System.Windows.Controls;
using Utils = PelteDex.Core.Utils;

namespace PelteDex {
    public partial class WinAbout : Window {
        public WinAbout() {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            this.lblVersion.Text = Constants.GetVersion().ToString();
            // The build time is converted to UTC and formatted like "5/03/2012 14:07 UTC".
            this.lblDate.Text = Constants.BuildDate.ToUniversalTime().ToString("d/MM/yyyy HH:mm") + " UTC";
            // The end year is the current year but never earlier than 2010.
            this.txtCopyright.Text = String.Format("Copyright ©2009-{0} Harry Norleto", Math.Max(DateTime.Now.Year, 2010));

            this.ShowRegistrationData();
        }

        private void EnterRegistration(object sender, ExecutedRoutedEventArgs e) {
            PelteDexLicense.InstallLicense();
        }

        private void ShowRegistrationData() {
            // With no licence the window is in evaluation mode: the trial text shows days in use
            // against the total trial days, and only the unregistered panel with its registration
            // button is visible.
            if (PelteDexLicense.License == null) {
                Infralution.Licensing.EvaluationMonitor monitor = PelteDexLicense.GetEvaluationMonitor();

                this.lblTrialStatus.Text = I18nUtils.GetString("Strings", "EvaluationStatus", monitor.DaysInUse.ToString(), PelteDexLicense.TrialDays.ToString());

                this.stkRegistered.Visibility = Visibility.Collapsed;
                this.stkUnregistered.Visibility = Visibility.Visible;
            } else {
                // The registered user's name is read from the licence's product info.
                var licenseInfo = new PelteDexLicenseInfo(PelteDexLicense.License.ProductInfo);
                this.lblRegistration.Text = I18nUtils.GetString("Strings", "RegisteredToFmt", licenseInfo.RegisteredUser);

                this.stkRegistered.Visibility = Visibility.Visible;
                this.stkUnregistered.Visibility = Visibility.Collapsed;
            }
        }

        private void OpenURL(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            Utils.OpenUrl(e.Uri.ToString());
        }

        private void hnorleto_MouseDown(object sender, MouseEventArgs e) {
            // Holding any modifier key, such as Shift, Ctrl or Alt, while clicking triggers the
            // swap; a plain click does nothing.
            if(Keyboard.Modifiers != ModifierKeys.None) {
                this.imgLogo.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/images/hnorleto_cigar.png", UriKind.Absolute));;
            }
        }
    }
}

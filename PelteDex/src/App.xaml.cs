/*
 * Starts the app: it sets the cultures used for formatting and for localized resources, sends
 * unhandled UI-thread exceptions to a modal crash window, and starts DeskMetrics tracking. OnExit
 * stops that tracking, so it relies on OnStartup having created the Watcher.
 */
using System;
using System.Windows;
using Xceed.Wpf.DataGrid;
using System.Globalization;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;
using PelteDex.Core;
using PelteDex.Shared;
using DeskMetrics;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static Watcher Watcher { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY"; //Xceed license
            // WPF elements default to en-US for binding formats, so overriding Language here makes
            // numbers and dates shown through bindings follow the user's current culture.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
            base.OnStartup(e);
            // Localized strings use the language stored in settings, which can differ from the
            // system culture set above.
            LocalizeDictionary.Instance.Culture = new CultureInfo(PelteDex.Properties.Settings.Default.Language);

            this.Dispatcher.UnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

            //Start application usage tracking with DeskMetrics
            Watcher = new DeskMetrics.Watcher();
            // The version is passed as four parts, for example 1.2.0.0.
            Watcher.Start("YOUR-DESKMETRICS-APP-ID", Constants.GetVersion().ToString(4));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            Watcher.Stop();
        }

        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            WinUnhandledException win = new WinUnhandledException(e.Exception);
            win.ShowDialog();
        }
    }
}

/*
 * Shows one supplier as read-only text and fills its supplied-items tab in the background.
 * Assigning Supplier rebinds the whole grid, because grdData's DataContext is bound to it, and
 * runs Supplier_Changed. That callback queries SqLiteDal on a worker thread and then replaces
 * SuppliedItems, which the list box is bound to by element name. The website and email hyperlinks
 * raise routed commands that the XAML binds to OpenUrl and ShareEmail, and both read the current
 * Supplier.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.UI;
using SD = System.Diagnostics;
using Utils = PelteDex.Core.Utils;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for SupplierView.xaml
    /// </summary>
    public partial class SupplierView : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// The default value is a single ObservableSupplier instance shared by every SupplierView.
        /// The change callback does not run for a default value, so no items load until a supplier
        /// is assigned.
        /// </summary>
        public static readonly DependencyProperty SupplierProperty =
            DependencyProperty.Register("Supplier", typeof (ObservableSupplier), typeof (SupplierView),
                                        new UIPropertyMetadata(new ObservableSupplier(), Supplier_Changed));

        /// <summary>
        /// After each load SuppliedItems is replaced as a whole rather than cleared and refilled,
        /// so the list box picks up the new collection through its binding.
        /// </summary>
        public static readonly DependencyProperty SuppliedItemsProperty =
            DependencyProperty.Register("SuppliedItems", typeof(ObservableCollection<ISuppliedItem>), typeof(SupplierView),
                                        new UIPropertyMetadata(new ObservableCollection<ISuppliedItem>()));

        /// <summary>
        /// Gets or sets the supplier.
        /// </summary>
        /// <value>The supplier.</value>
        public ObservableSupplier Supplier
        {
            get { return GetValue(SupplierProperty) as ObservableSupplier; }
            set { SetValue(SupplierProperty, value); }
        }

        /// <summary>
        /// Gets or sets the items supplied by the supplier.
        /// </summary>
        /// <value>The supplied items.</value>
        public ObservableCollection<ISuppliedItem> SuppliedItems
        {
            get { return GetValue(SuppliedItemsProperty) as ObservableCollection<ISuppliedItem>; }
            set { SetValue(SuppliedItemsProperty, value); }
        }

        #endregion

        /// <summary>
        /// Represents a control tab that can be active.
        /// </summary>
        public enum Tabs
        {
            /// <summary>
            /// The general tab.
            /// </summary>
            General,
            /// <summary>
            /// The supplied items tab.
            /// </summary>
            SuppliedItems
        }

        /// <summary>
        /// Gets or sets the active tab.
        /// </summary>
        /// <value>The selected tab.</value>
        public Tabs SelectedTab
        {
            get
            {
                // Any selection other than the general tab, including no selection, reports
                // SuppliedItems.
                if (tbcTabs.SelectedItem == tabGeneral)
                {
                    // General tab is selected
                    return Tabs.General;
                }

                // Supplied items tab is selected
                return Tabs.SuppliedItems;
            }
            set
            {
                // Any value other than SuppliedItems, including an undefined cast enum value,
                // falls back to the general tab.
                switch (value)
                {
                    case Tabs.SuppliedItems:
                        tbcTabs.SelectedItem = tabSuppliedItems;
                        break;
                    default:
                        tbcTabs.SelectedItem = tabGeneral;
                        break;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SupplierView"/> class.
        /// </summary>
        public SupplierView()
        {
            InitializeComponent();
        }

        private static void Supplier_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SupplierView uc = d as SupplierView;
            ISupplier supp = e.NewValue as ISupplier;
            // A new value that is not an ISupplier, such as null, skips the load and leaves the
            // previous SuppliedItems in place.
            if (supp != null)
            {
                BackgroundWorker bw = new BackgroundWorker();

                // DoWork runs on a thread-pool thread, so it creates its own SqLiteDal and uses
                // only the captured supp, never the control.
                bw.DoWork += delegate(object s, DoWorkEventArgs dwe)
                                 {
                                     SqLiteDal dal = new SqLiteDal();
                                     dwe.Result = dal.GetSuppliedItems(supp.SupplierID);
                                 };
                bw.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
                                             {
                                                 // An exception thrown by GetSuppliedItems in DoWork
                                                 // arrives here as rwe.Error. A worker started on the
                                                 // UI thread runs this handler back on that thread,
                                                 // which is why it can set the dependency property
                                                 // directly. The alert's owner is the control's
                                                 // Parent only when that parent is a Window;
                                                 // otherwise it is null.
                                                 if (rwe.Error == null)
                                                 {
                                                     uc.SuppliedItems = new ObservableCollection<ISuppliedItem>(rwe.Result as List<ISuppliedItem>);
                                                 }
                                                 else
                                                 {
                                                     // Show error message
                                                     DialogBox.ShowAlert(uc.Parent as Window, rwe.Error.Message,
                                                                         I18nUtils.GetString("Errors", "Error"));
                                                 }
                                             };

                bw.RunWorkerAsync();
            }

            // This runs on every change, including a change to null, so the command-bound
            // hyperlinks requery whether they can execute.
            uc.RefreshCanExecute();
        }

        private void RefreshCanExecute()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        private void OpenUrl(object sender, ExecutedRoutedEventArgs e)
        {
            // A null or empty Url does nothing, so a blank website link has no effect.
            if (!string.IsNullOrEmpty(Supplier.Url))
            {
                // Open url
                Utils.OpenUrl(Supplier.Url);
            }
        }

        private void ShareEmail(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // A blank Email does nothing. Any exception raised here, including one from the
                // shell when Process.Start hands it the mailto URI, is shown as an error dialog
                // instead of propagating.
                if (!string.IsNullOrEmpty(Supplier.Email))
                {
                    SD.Process.Start("mailto:" + Supplier.Email);
                }
            }
            catch (System.Exception ex)
            {
                DialogBox.Show((Parent as Window), ex.Message, I18nUtils.GetString("Errors", "Error"), DialogBoxType.Standard, DialogBoxIcon.Error);
            }
        }
    }
}

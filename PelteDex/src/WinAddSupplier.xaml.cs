/*
 * Creates or edits a supplier in a dialog, through two-way bindings on the window's DataContext,
 * which holds an ObservableSupplier. The caller builds the window with or without an existing
 * supplier, shows it modally and then reads DialogResult. Save sets DialogResult to true only
 * after the name check passes; closing the window any other way makes ShowDialog return false.
 * Every text box except the name selects all of its text when focused, and separate commands open
 * the help page and a table of shortcut keys.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelteDex.Shared;
using Galrador.UI;
using Galrador.WPF;
using System.Windows.Documents;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinAddSupplier.xaml
    /// </summary>
    public partial class WinAddSupplier : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the supplier.
        /// </summary>
        /// <value>The supplier.</value>
        public ObservableSupplier Supplier
        {
            // The supplier is stored only in DataContext, so assigning a new one rebinds every
            // text box at once.
            get { return DataContext as ObservableSupplier; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WinAddSupplier"/> class.
        /// </summary>
        public WinAddSupplier() : this(new ObservableSupplier())
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WinAddSupplier"/> class.
        /// </summary>
        public WinAddSupplier(ISupplier supplier)
        {
            // InitializeComponent must run first so that the named controls exist. A supplier that
            // is already an ObservableSupplier is used directly, so edits go into the caller's own
            // object; any other ISupplier gets a new ObservableSupplier built from it.
            InitializeComponent();

            // Set context to observable 
            Supplier = supplier as ObservableSupplier ?? new ObservableSupplier(supplier);
            // A supplier that already has a company name is treated as an edit and gets the
            // localized edit title; a new supplier keeps the title from the XAML.
            if (supplier.Company.Length > 0)
                Title = I18nUtils.GetString("Strings", "EditSupplier");
        }

        private void txt_GotFocus(object sender, System.EventArgs e)
        {
            TextBox txt = sender as TextBox;

            // Only TextBox senders are handled; any other sender is ignored.
            if(txt != null)
            {
                // Select all
                txt.Focus();
                txt.SelectAll();
            }
        }

        private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ShowFullEditor(object sender, ExecutedRoutedEventArgs e)
        {
            // The command acts on the TextBox it was raised from, and does nothing when raised
            // from anything else.
            TextBox txt = e.OriginalSource as TextBox;

            if (txt == null)
                return;

            WinFullEditor winEd = new WinFullEditor(I18nUtils.GetString("Strings", "Editor"), txt.Text) { Owner = this };
            winEd.ShowDialog();

            // The text is copied back only when the editor was accepted; cancelling leaves the
            // field unchanged.
            if (winEd.DialogResult == true)
            {
                txt.Text = winEd.Text;
            }
        }

        private void IsParameterNull(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disable when no parameter is present
            e.CanExecute = IsLoaded && e.Parameter != null;
        }

        private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disable when no parameter is present
            e.CanExecute = IsLoaded && e.Parameter != null;
        }

        /// <summary>
        /// Setting DialogResult closes the modal window and makes ShowDialog return true. When
        /// validation fails, the window stays open with focus on the name box.
        /// </summary>
        private void Save(object sender, ExecutedRoutedEventArgs e)
        {
            // Validate input
            if (ValidateSupplier())
                DialogResult = true;
        }

        /// <summary>
        /// This checks the name box's own text rather than Supplier.Company. A TextBox binding
        /// pushes its value on lost focus, so this way the text on screen is judged even if the
        /// binding has not pushed it yet. A name made only of spaces passes the check.
        /// </summary>
        private bool ValidateSupplier()
        {
            bool valid = true;

            // Re-validate input when any validation errors are found
            if (string.IsNullOrEmpty(txtName.Text))
            {
                // Display error message
                DialogBox.Show(this, I18nUtils.GetString("Errors", "NameIsRequired"), 
                    I18nUtils.GetString("Errors", "Error"), DialogBoxType.Standard, DialogBoxIcon.Error);

                // Set focus on error
                tabGeneral.IsSelected = true;
                // The general tab is selected first so that the name box is visible and can take
                // focus.
                txtName.Focus();

                valid = false;
            }

            return valid;
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
        {
            WPFUtils.OpenHelp("Suppliers.html");
        }

        private void ShowShortcuts(object sender, ExecutedRoutedEventArgs e)
        {
            // <FlowDocument>
            FlowDocument doc = new FlowDocument();
            // The first pair supplies the column headings, and the remaining pairs appear as rows
            // in this order.
            List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>
                                                         {
                                                             new KeyValuePair<string, string>(I18nUtils.GetString("Strings", "ShortcutKey"), I18nUtils.GetString("Strings", "Action")),
                                                             new KeyValuePair<string, string>("Ctrl + S", I18nUtils.GetString("Strings", "SaveAndClose")),
                                                             new KeyValuePair<string, string>("F1", I18nUtils.GetString("Strings", "OpenHelpFile")),
                                                             new KeyValuePair<string, string>("Alt + F4", I18nUtils.GetString("Strings", "CloseWindow"))
                                                         };
            doc.Blocks.Add(Galrador.WPF.WPFUtils.GenerateFlowTable(data));
            doc.IsEnabled = false;
            DialogBox.Show(this, doc, I18nUtils.GetString("Strings", "ShortcutKeys"));
        }
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="strPropertyName">Name of the STR property.</param>
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            // raise the event
            if (PropertyChanged != null)
            {
                // The null check above skips raising the event when nothing has subscribed, which
                // avoids a null reference.
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        #endregion
    }
}

/*
 * A dialog for entering a new glossary term or editing an existing one. Definition is the window's
 * DataContext, so both text boxes bind straight into an ObservableDefinition that starts empty or
 * is built from the given definition. Save sets DialogResult to true only when both fields are
 * non-empty. That closes the window and signals the caller to read Definition. Cancel closes the
 * window without a result.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Microsoft.Win32;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.UI;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinAddDefinition.xaml
    /// </summary>
    public partial class WinAddDefinition : Window
    {
        public ObservableDefinition Definition
        {
            get { return this.DataContext as ObservableDefinition; }
            set { this.DataContext = value; }
        }

        public WinAddDefinition()
        {
            InitializeComponent();
            Definition = new ObservableDefinition();
        }

        public WinAddDefinition(IDefinition def)
        {
            InitializeComponent();
            Definition = new ObservableDefinition(def);
        }

        private void Save(object sender, ExecutedRoutedEventArgs e)
        {
            if (ValidateSubstitute())
                this.DialogResult = true;
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The term is checked first and the check stops at the first empty field. Only one message
        /// appears, and focus moves to the field that needs filling.
        /// </summary>
        private bool ValidateSubstitute()
        {
            bool valid = true;
            if (String.IsNullOrEmpty(txtTerm.Text))
            {
                DialogBox.Show(this, I18nUtils.GetString("Errors", "TermRequired"),  I18nUtils.GetString("Errors", "Error")); 
                txtTerm.Focus();
                valid = false;
            }
            else if (String.IsNullOrEmpty(txtDefinition.Text))
            {
                DialogBox.Show(this, I18nUtils.GetString("Errors", "DefinitionRequired"),  I18nUtils.GetString("Errors", "Error")); 
                txtDefinition.Focus();
                valid = false;
            }
            return valid;
        }
    }
}

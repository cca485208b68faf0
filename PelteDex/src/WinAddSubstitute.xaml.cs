/*
 * A dialog for entering a new ingredient substitution or editing an existing one, opened by
 * WinSubstitutions. Substitution is the window's DataContext: a copy of the given substitution, or
 * an empty one. Save sets DialogResult to true only when the ingredient and its substitutes are
 * filled in; the caller then reads Substitution.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PelteDex.Shared;
using Galrador.UI;

namespace PelteDex
{
    public partial class WinAddSubstitute : Window
    {
        public ObservableSubstitution Substitution
        {
            get { return this.DataContext as ObservableSubstitution; }
            set { this.DataContext = value; }
        }

        public WinAddSubstitute()
        {
            InitializeComponent();
            Substitution = new ObservableSubstitution();
        }

        public WinAddSubstitute(ISubstitution sub)
        {
            InitializeComponent();
            Substitution = new ObservableSubstitution(sub);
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

        private bool ValidateSubstitute()
        {
            bool valid = true;
            if (String.IsNullOrEmpty(txtIngredient.Text))
            {
                DialogBox.Show(this, I18nUtils.GetString("Errors", "IngredientNameRequired"), I18nUtils.GetString("Errors", "Error"));
                txtIngredient.Focus();
                valid = false;
            }
            else if (String.IsNullOrEmpty(txtSubstitutes.Text))
            {
                DialogBox.Show(this, I18nUtils.GetString("Errors", "SubstitutionRequired"), I18nUtils.GetString("Errors", "Error"));
                txtSubstitutes.Focus();
                valid = false;
            }
            return valid;
        }
    }
}

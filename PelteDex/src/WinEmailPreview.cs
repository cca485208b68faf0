/*
 * Previews a recipe as an HTML e-mail and sends it to a saved list of recipients. The message box
 * is bound to the Message dependency property, and its change callback redraws the preview in the
 * embedded browser. Setting Recipe redraws the preview the same way. Recipients are kept in an
 * observable collection inside the CollectionBinder held by the "recipientsProvider" resource.
 * That collection is filled from a semicolon-separated setting and written back to it just before
 * sending, and the send itself runs on a BackgroundWorker that keeps the Send command disabled
 * until it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using PelteDex.Core;
using static PelteDex.Core.Comparers;
using PelteDex.Core.Emailers;
using PelteDex.Properties;
using PelteDex.Services;
using PelteDex.Shared;
using FlickrNet;
using Galrador;
using Galrador.UI;
using Utils = PelteDex.Core.Utils;

namespace PelteDex
{
	/// <summary>
	/// Interaction logic for WinEmailPreview.xaml
	/// </summary>
	public partial class WinEmailPreview : Window
	{
		/// <summary>
		/// Stays null until the first send and is replaced on each send; IsWorkerBusy treats null
		/// as idle.
		/// </summary>
		private System.ComponentModel.BackgroundWorker _worker;

		#region Dependency Properties

		public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(WinEmailPreview), new PropertyMetadata(string.Empty, MessageChanged));

		/// <summary>
		/// The message box pushes its text on every keystroke, so this runs per keystroke and the
		/// preview follows the typing.
		/// </summary>
		private static void MessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var preview = d as WinEmailPreview;
			preview.UpdateMessage();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Reads and replaces the collection inside the same CollectionBinder that the recipient
		/// list box binds to, so adds and removes show in the list at once.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<string> Recipients
		{
			get
			{
				ObjectDataProvider op = this.FindResource("recipientsProvider") as ObjectDataProvider;
				return (op.ObjectInstance as Galrador.WPF.CollectionBinder).Collection;
			}
			set
			{
				ObjectDataProvider op = this.FindResource("recipientsProvider") as ObjectDataProvider;
				(op.ObjectInstance as Galrador.WPF.CollectionBinder).Collection = value;
			}
		}

		public string Message
		{
			get { return Convert.ToString(GetValue(MessageProperty)); }
			set { SetValue(MessageProperty, value); }
		}

		/// <summary>
		/// The recipe is stored as the DataContext, which also feeds the window title through its
		/// Name binding.
		/// </summary>
		public IRecipe Recipe
		{
			get { return DataContext as IRecipe; }
			set
			{
				DataContext = value;
				UpdateMessage();
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// InitializeComponent must run first so the resources and the browser exist before the
		/// Recipe setter redraws the preview, and the empty collection must be in place before the
		/// loop adds to Recipients.
		/// </summary>
		public WinEmailPreview(IRecipe recipe)
		{
			InitializeComponent();
			Recipe = recipe;
			txtSubject.Text = recipe.Name;

            ObjectDataProvider op = this.FindResource("recipientsProvider") as ObjectDataProvider;
            Galrador.WPF.CollectionBinder cb = op.ObjectInstance as Galrador.WPF.CollectionBinder;
			cb.Collection = new System.Collections.ObjectModel.ObservableCollection<string>();
			string[] recipients = Settings.Default.EmailRecipients.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			if (recipients.Length > 0)
			{
				foreach (string r in recipients)
				{
					Recipients.Add(r);
				}
			}
		}

		#endregion

		private void UpdateMessage()
		{
			// Only "\r\n" pairs become line breaks, so the plain-text line breaks still show in
			// the HTML preview.
			string body = EmailerBase.GetHtmlBody(Message.Replace("\r\n", "<br/>"), Recipe);
			brwPreview.NavigateToString(body);
		}

        private void SendEmail(object sender, ExecutedRoutedEventArgs e)
        {
            WPFConfiguration config = WPFConfiguration.GetConfig();
            // An empty username counts as no e-mail setup; answering Yes only opens the options,
            // and the user must press Send again.
            if (string.IsNullOrWhiteSpace(config.EmailParameters.Username))
            {
                if (DialogBox.Show(this, I18nUtils.GetString("Strings", "SetupEmailPrompt"), I18nUtils.GetString("Errors", "Error"), DialogBoxType.YesNoCancel, DialogBoxIcon.Warning, DialogBoxButton.Cancel) == DialogBoxButton.Yes)
                    SetupEmail(this, e);
            }
            else
            {
                if (this.Recipients.Count == 0)
                {
                    DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "NoRecipientsSelected"), I18nUtils.GetString("Errors", "Error"));
                    return;
                }

                //update the recipient list
                Settings.Default.EmailRecipients = Utils.Implode(this.Recipients, ";", true);
                Settings.Default.Save();

                _worker = new System.ComponentModel.BackgroundWorker();
                // Text, subject and recipe are read here on the UI thread, because DoWork runs on
                // a pool thread where controls may not be touched.
                string message = this.txtMessage.Text;
                string subject = this.txtSubject.Text;
                IRecipe recipe = this.Recipe;
                var recipients = new System.Collections.ObjectModel.ObservableCollection<string>(this.Recipients);
                _worker.DoWork += (s, dwe) =>
                    {
                        EmailerBase emailer = EmailerBase.GetInstance(config.EmailParameters);
                        emailer.Recipe = recipe;
                        emailer.Message = message;
                        emailer.Subject = subject;
                        emailer.SendMessage(subject, message, recipients);
                    };

                // This runs on the UI thread. An exception thrown in DoWork arrives here as
                // rwe.Error, and on success setting DialogResult closes a window shown with
                // ShowDialog.
                _worker.RunWorkerCompleted += (s, rwe) =>
                    {
                        if (rwe.Error != null) DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                        else DialogResult = true;
                    };

                _worker.RunWorkerAsync();
            }
        }

		private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
		{
			this.Close();
		}

		private void SetupEmail(object sender, ExecutedRoutedEventArgs e)
		{
			WinOptions win = new WinOptions();
			bool? result = win.ShowDialog();
			// The configuration is reloaded only when the options dialog is accepted.
			if (result.HasValue && result.Value)
				WPFConfiguration.LoadConfiguration();
		}

		private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
		{
			// Send is enabled only after the window has loaded and while no send is running, so
			// sends cannot overlap.
			e.CanExecute = this.IsLoaded && ((_worker == null) || !_worker.IsBusy);
		}

		/// <summary>
		/// A null message hides the status text and progress bar and unlocks the message box; any
		/// other value shows both and locks the box.
		/// </summary>
		private void SetStatus(string message)
		{
			bool canEdit;

			if (message == null)
			{
				this.prgStatus.Visibility = System.Windows.Visibility.Collapsed;
				this.lblStatus.Visibility = System.Windows.Visibility.Collapsed;
				canEdit = true;
			}
			else
			{
				this.prgStatus.Visibility = System.Windows.Visibility.Visible;
				this.lblStatus.Visibility = System.Windows.Visibility.Visible;
				this.lblStatus.Text = message;
				canEdit = false;
			}

			this.txtMessage.IsEnabled = canEdit;
		}

		private void IsRecipientSelected(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsLoaded && (this.lstRecipients.SelectedItem != null);
		}

		private void AddRecipient(object sender, ExecutedRoutedEventArgs e)
		{
			WinInputDialog win = new WinInputDialog(I18nUtils.GetString("Strings", "AddRecipient"), I18nUtils.GetString("Strings", "RecipientName"));
			win.Owner = this;
			bool? result = win.ShowDialog();
			if (result.HasValue && result.Value)
			{
				string name = win.UserInput;
				// A cancelled dialog or empty input adds nothing.
				if (!string.IsNullOrEmpty(name))
				{
					if (this.Recipients.Contains(name, new CaseInsensitiveStringComparer()))
					{
						DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "RecipientAlreadyExists"), I18nUtils.GetString("Errors", "Error"));
						return;
					}

					this.Recipients.Add(name);
				}
			}
		}

		private void DeleteRecipient(object sender, ExecutedRoutedEventArgs e)
		{
			string name = Convert.ToString(this.lstRecipients.SelectedItem);
			// Remove uses default string equality and drops the first exact match of the selected
			// text.
			if (!string.IsNullOrEmpty(name)) this.Recipients.Remove(name);
		}
	}
}

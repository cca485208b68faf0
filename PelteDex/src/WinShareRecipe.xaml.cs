/*
 * Uploads a recipe with its full-size photos to a web service and reports the outcome. The Save
 * command is gated by CanExecuteUpload. Upload checks the name on the UI thread, then a
 * BackgroundWorker calls the service, saves the returned links through SqLiteDal and passes the
 * parsed response to its completion handler. That handler restores the controls and shows either
 * the error or a summary. The worker field is the shared state that keeps a second upload from
 * starting while one runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;

using Galrador.UI;

using PelteDex.PelteDexDownload;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.WPF;
using Utils = PelteDex.Core.Utils;

namespace PelteDex
{
	/// <summary>
	/// Interaction logic for WinShareRecipe.xaml
	/// </summary>
	public partial class WinShareRecipe : Window
	{
		/// <summary>
		/// Null until the first upload; CanExecuteUpload reads its IsBusy flag.
		/// </summary>
		private BackgroundWorker worker;

	    public IRecipe SelectedRecipe { get; set; }

		public WinShareRecipe(IRecipe recipe)
		{
            InitializeComponent();
            SelectedRecipe = recipe;
		}

        void CanExecuteUpload(object sender, CanExecuteRoutedEventArgs e)
        {
            // Save stays disabled until both confirmations are ticked and no upload is running.
            e.CanExecute = IsLoaded &&
                chkNoLiability.IsChecked == true &&
                chkRecipeOwner.IsChecked == true &&
                (worker == null || !worker.IsBusy);
        }

		void Upload(object sender, ExecutedRoutedEventArgs e)
		{
		    if (SelectedRecipe == null)
		        return;

		    // The name is read here, on the UI thread, because the background work cannot touch
		    // txtName; after trimming it must be 1 to 100 characters.
		    string username = txtName.Text.Trim();
            if (username.Length == 0)
            {
                DialogBox.ShowAlert(this,
                                    I18nUtils.GetString("Errors", "MustEnterName"),
                                    I18nUtils.GetString("Errors", "Error"));

                return;
            }
            else if (username.Length > 100)
            {
                DialogBox.ShowAlert(this,
                                    I18nUtils.GetString("Errors", "StringTooLongFmt",
                                    I18nUtils.GetString("Strings", "YourNameHandle"), "100"),
                                    I18nUtils.GetString("Errors", "Error"));
                
                return;
            }

			worker = new BackgroundWorker();
			worker.DoWork += delegate(object s, DoWorkEventArgs dwe)
			{
				RecipeService service = new RecipeService();
				service.Url = Properties.Settings.Default.ShareUrl;

			    try
			    {
			        // Works on the argument passed to RunWorkerAsync, which is SelectedRecipe.
			        var recipe = new ObservableRecipe(dwe.Argument as IRecipe);
                    var snapshots = new List<byte[]>();
                    foreach (var s1 in recipe.Snapshots)
                    {
                        // Photo bytes are added in snapshot order; a missing file throws and is
                        // handled by the catch below.
                        var bytes = File.ReadAllBytes(s1.FullSizePath());
                        snapshots.Add(bytes);
                    }

                    var xmlDoc = recipe.ToXElement(username).ToXmlDocument();
                    XmlNode node = service.PutRecipe(xmlDoc, snapshots.ToArray());
                    XDocument resp = XDocument.Parse(Utils.GetXElement(node).ToString(SaveOptions.DisableFormatting));
                    var results = resp.ToMultipleAddRecipeResults();
                    using (var db = new SqLiteDal())
                    {
                        foreach (var result in results)
                        {
                            // A successful result's URL is saved to the local recipe; one that
                            // carries no URL gets a view link built from its recipe ID.
                            if (result.Status == AddRecipeResult.ResultStatus.Success)
                            {
                                recipe.Url = string.IsNullOrEmpty(result.Url) ? UrlHelper.GetViewRecipeUrl(result.RecipeID) : result.Url;
                                db.EditRecipe(recipe);
                            }
                        }
                    }
                    dwe.Result = resp;
			    }
			    catch(Exception ex)
			    {
			        Console.WriteLine("-----Error-----\n" + ex.Message + "\n" + ex.StackTrace);
			        // An exception thrown from DoWork reaches RunWorkerCompleted as rwe.Error, so
			        // this message is what the user sees.
			        throw new PelteDexException("The PelteDex recipe service is not available");
			    }
			};

			worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
			{
				btnSave.IsEnabled = chkNoLiability.IsChecked == true && chkRecipeOwner.IsChecked == true;
				busyIndicator.IsBusy = false;
				if (rwe.Error != null)
				{
                    DialogBox.ShowAlert(this,
                        I18nUtils.GetString("Errors", "ErrorUploadingRecipeFmt", rwe.Error.Message),
                        I18nUtils.GetString("Errors", "Error"));
				}
				else if (rwe.Result != null)
				{
					XDocument resp = rwe.Result as XDocument;
					if (resp != null)
					{
						// The service can answer with an error root element, compared
						// case-insensitively; its text is shown and the dialog stays open.
						if (resp.Root.Name.LocalName.ToLowerInvariant() == "error")
						{
							DialogBox.ShowAlert(this, resp.Root.Value, I18nUtils.GetString("Errors", "Error"));
							return;
						}

					    var results = resp.ToMultipleAddRecipeResults();
                        // Appends each result followed by a separator, then cuts the last two
                        // characters, so results A and B give "A, B".
                        string msg = results.Aggregate(new StringBuilder(),
                                       (sb, res) => sb.Append(res.ToString(true)).Append(", "),
                                       sb => sb.ToString(0, sb.Length - 2));

					    DialogBox.Show(this, msg, I18nUtils.GetString("Strings", "Information"));
						// Closes the dialog with a positive result.
						DialogResult = true;
					}
				}
			};
			btnSave.IsEnabled = false;
			busyIndicator.IsBusy = true;
			worker.RunWorkerAsync(SelectedRecipe);
			WPFUtils.WaitForWorker(worker);
			// Makes WPF query CanExecuteUpload again so Save reflects the worker state.
			CommandManager.InvalidateRequerySuggested();
		}
	}
}

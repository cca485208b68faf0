/*
 * Shows a recipe as a FlowDocument built by FlowDocumentPrinter in a page viewer, and prints that
 * same document through the system print dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PelteDex.Shared;
using Galrador.UI;

namespace PelteDex
{
	/// <summary>
	/// Recipe print preview
	/// </summary>
	public partial class WinRecipePrintPreview : Window
	{
		IRecipe _recipe;

		public WinRecipePrintPreview(IRecipe recipe)
		{
			this.InitializeComponent();

			_recipe = recipe;

			var recipeDoc = FlowDocumentPrinter.GenerateRecipeView(recipe);
			reader.Document = recipeDoc;
		}

		private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
		{
			Close();
		}

		private void Print(object sender, ExecutedRoutedEventArgs e)
		{
			var doc = reader.Document;
			try
			{
				System.Windows.Controls.PrintDialog pDialog = new System.Windows.Controls.PrintDialog();
				if (pDialog.ShowDialog() == true)
				{
					var printQueue = pDialog.PrintQueue;

					// set a .05 inch margin
					var margin = 5;
					// WPF units are 1/96 inch, so 5 is about .05 inch. The page is the printable
					// area less 10 units on each axis, so 816 wide becomes 806.
					var pageSize = new Size(
						pDialog.PrintableAreaWidth - margin * 2,
						pDialog.PrintableAreaHeight - margin * 2);
					doc.DocumentPaginator.PageSize = pageSize;

					// The recipe name becomes the print job's description.
					pDialog.PrintDocument(doc.DocumentPaginator, _recipe.Name);
				}
			}
			catch (Exception ex)
			{
				DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
			}
		}
	}
}

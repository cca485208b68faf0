/*
 * Manages the shopping list window: it first loads the measurement and ingredient name caches into
 * the two CollectionBinder providers, then loads every list into the left grid, sorted by name.
 * The right grid follows the selected list through the XAML binding on SelectedItem.Items. Every
 * database call runs on the single shared worker field. Each operation first calls WaitForWorker,
 * then replaces the field with a new BackgroundWorker whose completion handler reports errors and,
 * for some operations, reloads the lists. Row EditEnding handlers validate edits before the grid's
 * commit events save them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Galrador.UI;
using Galrador.WPF;
using PelteDex.DAL;
using PelteDex.Shared;
using Xceed.Wpf.DataGrid;

namespace PelteDex
{
	public partial class WinShoppingList : Window
	{
		#region Fields

		/// <summary>
		/// Set by InsertionRow_Loaded and null until then, which is why AddIngredient and
		/// Window_Closing check it before use.
		/// </summary>
		BetterInsertionRow insertionRow;
		/// <summary>
		/// The only worker the window holds; every operation overwrites it after WaitForWorker, and
		/// IsWorkerBusy reads its IsBusy flag.
		/// </summary>
		BackgroundWorker worker;
		
		#endregion

		#region Properties

		/// <summary>
		/// Looks the resource up on every call; yields null if the resource is not a
		/// DataGridCollectionViewSource.
		/// </summary>
		DataGridCollectionViewSource ShoppingListSource
		{
			get
			{
				return this.FindResource("shoppingListSource") as DataGridCollectionViewSource;
			}
		}

		DataGridCollectionViewSource ShoppingListItemSource
		{
			get
			{
				return this.FindResource("shoppingListItemSource") as DataGridCollectionViewSource;
			}
		}

		/// <summary>
		/// Reads and writes the Collection of the CollectionBinder behind measurementProvider; a
		/// NullReferenceException follows if the provider's instance is not a CollectionBinder.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<string> Measurements
		{
			get
			{
				var provider = this.FindResource("measurementProvider") as System.Windows.Data.ObjectDataProvider;
				var list = provider.ObjectInstance as CollectionBinder;
				return list.Collection;
			}
			set
			{
				var provider = this.FindResource("measurementProvider") as System.Windows.Data.ObjectDataProvider;
				var list = provider.ObjectInstance as CollectionBinder;
				list.Collection = value;
			}
		}

		/// <summary>
		/// Same pattern for ingredientsProvider; AddCachedIngredient appends new names through this
		/// getter.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<string> Ingredients
		{
			get
			{
				var provider = this.FindResource("ingredientsProvider") as System.Windows.Data.ObjectDataProvider;
				var list = provider.ObjectInstance as CollectionBinder;
				return list.Collection;
			}
			set
			{
				var provider = this.FindResource("ingredientsProvider") as System.Windows.Data.ObjectDataProvider;
				var list = provider.ObjectInstance as CollectionBinder;
				list.Collection = value;
			}
		}
		
		#endregion
		
		#region Constructors and Event Handlers

		public WinShoppingList()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Loading happens in two stages: first the name caches, then LoadShoppingLists from the
		/// completion handler. The lists therefore load after the caches and are loaded whether or
		/// not the first stage succeeded.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			worker = new BackgroundWorker();

			// Captured by both lambdas: DoWork assigns them, and RunWorkerCompleted reads them
			// only after DoWork has finished.
			IList<string> ingredients = null;
			IList<string> measurements = null;
			worker.DoWork += (s, dwe) =>
			{
				var dal = new SqLiteDal();
				measurements = dal.GetMeasurements();
				ingredients = dal.GetIngredients();
			};
			worker.RunWorkerCompleted += (s, rwe) =>
			{
				// The binders' collections are replaced only when no exception occurred and both
				// lookups returned a list; otherwise the old collections stay.
				if (rwe.Error == null && measurements != null && ingredients != null)
				{
					var measurementProvider = this.FindResource("measurementProvider") as System.Windows.Data.ObjectDataProvider;
					var measurementList = measurementProvider.ObjectInstance as CollectionBinder;
					measurementList.Collection = new System.Collections.ObjectModel.ObservableCollection<string>(measurements);

					var ingredientsProvider = this.FindResource("ingredientsProvider") as System.Windows.Data.ObjectDataProvider;
					var ingredientsList = ingredientsProvider.ObjectInstance as CollectionBinder;
					ingredientsList.Collection = new System.Collections.ObjectModel.ObservableCollection<string>(ingredients);
				}
				else
				{
					DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
				}

				LoadShoppingLists();
			};
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// A pending insertion row is committed before closing. If EndEdit throws, focus goes back
		/// to the row and the close is cancelled, so the typed values are not discarded.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (insertionRow != null && insertionRow.IsBeingEdited)
			{
				try
				{
					insertionRow.EndEdit();
				}
				catch
				{
					insertionRow.Focus();
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Selects the row that was right-clicked in whichever grid owns it, choosing the grid by
		/// the row's data type, so that commands like Delete then act on that row.
		/// </summary>
		private void dgCell_MouseRightButtonUp(object sender, MouseEventArgs e)
		{
			var cell = sender as DataCell;
			if (cell != null)
			{
				if (cell.ParentRow.DataContext is IShoppingList)
				{
					dgLists.SelectedItem = cell.ParentRow.DataContext;
					return;
				}
				if (cell.ParentRow.DataContext is IShoppingListItem)
				{
					dgShoppingList.SelectedItem = cell.ParentRow.DataContext;
					return;
				}
			}
		}
		
		#endregion
		
		#region Shopping List Item Management

		private void InsertionRow_Loaded(object sender, RoutedEventArgs e)
		{
			insertionRow = sender as BetterInsertionRow;
		}

		/// <summary>
		/// A half-typed new item is committed first. If that commit throws, the method stops and
		/// leaves the row as it is; otherwise editing starts in the first cell of the insertion
		/// row.
		/// </summary>
		private void AddIngredient(object sender, RoutedEventArgs e)
		{
			if (insertionRow != null)
			{
				if (insertionRow.IsBeingEdited)
				{
					try
					{
						insertionRow.EndEdit();
					}
					catch
					{
						return;
					}
				}
				insertionRow.Cells[0].BeginEdit();
			}
		}

		/// <summary>
		/// Gives the new row the selected list's ID as its ListID. When no list is selected,
		/// NewItem is left unset and the event is not marked handled.
		/// </summary>
		private void DataGridCollectionViewSource_CreatingNewItem(object sender, DataGridCreatingNewItemEventArgs e)
		{
			var list = dgLists.SelectedItem as IShoppingList;
			if (list == null)
			{
				return;
			}
			e.NewItem = new ObservableShoppingListItem { ListID = list.ID };
			e.Handled = true;
		}

		/// <summary>
		/// Validates the item, caches its name, and starts the database save. It then adds the item
		/// to the source collection immediately, without waiting for the save. For example, with 3
		/// existing items the Add makes Count 4, so Index is 3 and NewCount is 4.
		/// </summary>
		private void AddItem(object sender, DataGridCommittingNewItemEventArgs e)
		{
			// The selected list's Items collection; null if it is not an ObservableCollection of
			// IShoppingListItem.
			var collectionView = e.CollectionView.SourceCollection as System.Collections.ObjectModel.ObservableCollection<IShoppingListItem>;
			var newItem = e.Item as IShoppingListItem;

			if (ValidateItem(newItem) == false)
			{
				e.Cancel = true;
				return;
			}

			AddCachedIngredient(newItem.Name);

			WaitForWorker();
			this.worker = new BackgroundWorker();

			worker.DoWork += (s, dwe) =>
			{
				var dal = new SqLiteDal();
				dwe.Result = dal.AddShoppingListItems(new IShoppingListItem[] { newItem });
			};
			worker.RunWorkerCompleted += (s, rwe) =>
			{
				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSavingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
					return;
				}
				// Convert.ToBoolean treats a null result as false, so any result that does not
				// convert to true makes the grid reload from the database.
				if (!Convert.ToBoolean(rwe.Result))
				{
					LoadShoppingLists();
				}
			};
			worker.RunWorkerAsync();

			collectionView.Add(newItem);
			e.Index = collectionView.Count - 1;
			e.NewCount = collectionView.Count;
			e.Handled = true;
		}

		/// <summary>
		/// Alerts and returns false for the first rule that fails: the name is checked before the
		/// quantity. A quantity of 0 passes and only negative values are rejected; item must not be
		/// null.
		/// </summary>
		private bool ValidateItem(IShoppingListItem item)
		{
			bool valid = true;
			if (string.IsNullOrEmpty(item.Name))
			{
				DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "IngredientNameRequired"), I18nUtils.GetString("Errors", "Error"));
				valid = false;
			}
			else if (item.Quantity < 0)
			{
				DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "QuantityMustBeGreaterThanZero"), I18nUtils.GetString("Errors", "Error"));
				valid = false;
			}
			return valid;
		}

		/// <summary>
		/// Marking the cancelled item handled is enough, since nothing reaches the collection or
		/// the database before AddItem runs.
		/// </summary>
		private void CollectionView_CancelingNewItem(object sender, DataGridItemHandledEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Runs the same ValidateItem rules before an existing row's edit ends; cancelling keeps
		/// the edit from ending with invalid values.
		/// </summary>
		private void dgIngredientsRow_EditEnding(object sender, CancelRoutedEventArgs e)
		{
			var row = sender as DataRow;
			if (row != null)
			{
				var dgc = DataGridControl.GetDataGridContext(row);
				var item = dgc.GetItemFromContainer(row) as IShoppingListItem;
				if (ValidateItem(item) == false)
				{
					e.Cancel = true;
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Saves the already committed values in the background. On failure only an alert is shown;
		/// the grid keeps the edited values.
		/// </summary>
		private void EditItem(object sender, DataGridItemEventArgs e)
		{
			var item = (IShoppingListItem)e.Item;

			WaitForWorker();
			this.worker = new BackgroundWorker();

			worker.DoWork += (s, dwe) =>
			{
				var dal = new SqLiteDal();
				dal.EditShoppingListItem(item);
			};
			worker.RunWorkerCompleted += (s, rwe) =>
			{
				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSavingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
				}
			};
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Enabled only when the command's sender is a DataGridControl that has a selected row.
		/// </summary>
		private void CanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsLoaded && (sender is DataGridControl) && ((sender as DataGridControl).SelectedItem != null);
		}

		/// <summary>
		/// The item is the one the view reports as removed.
		/// The database delete then runs on the worker, and errors only raise an alert, with no
		/// reload.
		/// </summary>
		private void DeleteItem(object sender, DataGridRemovingItemEventArgs e)
		{
			var item = e.Item as IShoppingListItem;

			WaitForWorker();
			this.worker = new BackgroundWorker();

			worker.DoWork += (s, dwe) =>
			{
				var dal = new SqLiteDal();
				dal.DeleteShoppingListItem(item);
			};
			worker.RunWorkerCompleted += (s, rwe) =>
			{
				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
				}
			};
			worker.RunWorkerAsync();
		}

		private void CanExecuteDeleteAll(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsLoaded;
		}

		/// <summary>
		/// Asks for confirmation, clears every item of the selected list by its ID, and then
		/// reloads the lists even after an error, so the grid reflects the database.
		/// </summary>
		private void DeleteAll(object sender, ExecutedRoutedEventArgs e)
		{
			var lst = dgLists.SelectedItem as IShoppingList;
			if (lst == null)
			{
				return;
			}
			var result = DialogBox.Show(this, I18nUtils.GetString("Strings", "ClearShoppingListPrompt"), I18nUtils.GetString("Strings", "ClearShoppingList"), DialogBoxType.PlainText, DialogBoxIcon.Question, DialogBoxButton.YesNo);

			if (result != DialogBoxButton.Yes)
			{
				return;
			}

			WaitForWorker();
			this.worker = new BackgroundWorker();
			worker.DoWork += (s, dwe) =>
			{
				var dal = new SqLiteDal();
				dal.ClearShoppingList(lst.ID);
			};
			worker.RunWorkerCompleted += (s, rwe) =>
			{
				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
				}
				LoadShoppingLists();
			};
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Keeps the ingredient cache free of duplicates. The string comparison is exact, so a name
		/// that differs only in case is added as a new entry.
		/// </summary>
		private void AddCachedIngredient(string ingredientName)
		{
			if (!Ingredients.Contains(ingredientName))
			{
				Ingredients.Add(ingredientName);
			}
		}
		
		#endregion
		
		#region Shopping List Management

		private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void IsShoppingListSelected(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsLoaded && (dgLists.SelectedItem != null);
		}

		/// <summary>
		/// True when no worker exists yet or the current one has finished; this gates Refresh.
		/// </summary>
		private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsLoaded && ((worker == null) || (worker.IsBusy == false));
		}

		private void WaitForWorker()
		{
			WPFUtils.WaitForWorker(this.worker);
		}

		/// <summary>
		/// Prints the selected list's items under a localized title followed by the list name;
		/// exceptions from printing become an alert.
		/// </summary>
		private void Print(object sender, ExecutedRoutedEventArgs e)
		{
			var lst = dgLists.SelectedItem as IShoppingList;
			if (lst != null)
			{
				try
				{
					FlowDocumentPrinter.PrintShoppingList(lst.Items, I18nUtils.GetString("Strings", "ShoppingList") + " - " + lst.Name);
				}
				catch (Exception ex)
				{
					DialogBox.ShowAlert(this, ex.Message, I18nUtils.GetString("Errors", "Error"));
				}
			}
		}

		private void PrintPreview(object sender, ExecutedRoutedEventArgs e)
		{
			var shoppingList = dgLists.SelectedItem as IShoppingList;
			if (shoppingList != null)
			{
				var dlg = new WinShoppingListPrintPreview(shoppingList)
				{
					Owner = this
				};
				dlg.ShowDialog();
			}
		}

		private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
		{
			this.Close();
		}

		private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
		{
			WPFUtils.OpenHelp("Shopping.List.html");
		}

		/// <summary>
		/// The dialog's ValidateInput rejects any name that already belongs to a list. Only after
		/// the dialog is accepted is the new list saved on the worker, followed by a reload of all
		/// lists.
		/// </summary>
		private void AddList(object sender, ExecutedRoutedEventArgs e)
		{
			var dlg = new WinInputDialog(I18nUtils.GetString("Strings", "CreateShoppingList"), I18nUtils.GetString("Strings", "Name"))
			{
				Owner = this
			};
			dlg.ValidateInput += (() =>
			{
				var listName = dlg.UserInput;
				var valid = true;
				WaitForWorker();
				this.worker = new BackgroundWorker();
				worker.DoWork += (s, dwe) =>
				{
					var dal = new SqLiteDal();
					dwe.Result = dal.GetShoppingListByName(listName);
				};
				worker.RunWorkerCompleted += (s, rwe) =>
				{
					if (rwe.Error != null)
					{
						DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
						valid = false;
						return;
					}
					if (rwe.Result is IShoppingList)
					{
						valid = false;
						DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ShoppingListExists"), I18nUtils.GetString("Errors", "Error"));
					}
				};
				worker.RunWorkerAsync();
				// valid is changed only inside the completion handler, so the value returned
				// depends on that handler having run by the time WaitForWorker returns.
				WaitForWorker();
				return valid;
			});

			if (dlg.ShowDialog() == true)
			{
				var list = new ShoppingListBase
				{
					Name = dlg.UserInput
				};

				WaitForWorker();
				this.worker = new BackgroundWorker();

				worker.DoWork += (s, dwe) =>
				{
					var dal = new SqLiteDal();
					dal.AddShoppingLists(new ShoppingListBase[] { list });
				};
				worker.RunWorkerCompleted += (s, rwe) =>
				{
					if (rwe.Error != null)
					{
						DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
						return;
					}
					LoadShoppingLists();
				};
				worker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// A rename is checked in two steps. An empty name is rejected at once. Otherwise the list
		/// is looked up by name, and a match is a duplicate only if its ID differs. For example,
		/// renaming list 2 to a name held by list 5 is cancelled, while list 2 finding itself
		/// passes.
		/// </summary>
		private void dgListsRow_EditEnding(object sender, CancelRoutedEventArgs e)
		{
			var row = sender as DataRow;
			if (row != null)
			{
				var dgc = DataGridControl.GetDataGridContext(row);
				var item = dgc.GetItemFromContainer(row) as IShoppingList;
				if (string.IsNullOrEmpty(item.Name))
				{
					DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "NameIsRequired"), I18nUtils.GetString("Errors", "Error"));
					e.Cancel = true;
					e.Handled = true;
					return;
				}

				var valid = true;
				WaitForWorker();
				this.worker = new BackgroundWorker();
				worker.DoWork += (s, dwe) =>
				{
					var dal = new SqLiteDal();
					dwe.Result = dal.GetShoppingListByName(item.Name);
				};
				worker.RunWorkerCompleted += (s, rwe) =>
				{
					if (rwe.Error != null)
					{
						DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
						valid = false;
						return;
					}
					if (rwe.Result is IShoppingList && ((rwe.Result as IShoppingList).ID != item.ID))
					{
						valid = false;
						DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ShoppingListExists"), I18nUtils.GetString("Errors", "Error"));
					}
				};
				worker.RunWorkerAsync();
				WaitForWorker();
				// Read after the second WaitForWorker, for the same reason as in AddList's
				// validation.
				if (valid == false)
				{
					e.Cancel = true;
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Persists the committed rename; failures only raise an alert and do not reload the lists.
		/// </summary>
		private void EditList(object sender, DataGridItemEventArgs e)
		{
			var item = (IShoppingList)e.Item;

			WaitForWorker();
			this.worker = new BackgroundWorker();
			
			worker.DoWork += (s, dwe) =>
			{
				var dal = new SqLiteDal();
				dal.EditShoppingList(item);
			};
			worker.RunWorkerCompleted += (s, rwe) =>
			{
				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSavingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
				}
			};
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Shows a confirmation dialog, then takes the list the view reports as removed and
		/// deletes it on the worker; errors only raise an alert.
		/// </summary>
		private void DeleteList(object sender, DataGridRemovingItemEventArgs e)
		{
			if (DialogBox.Show(this, I18nUtils.GetString("Strings", "DeleteShoppingListConfirm"), I18nUtils.GetString("Strings", "ConfirmDeletion"), DialogBoxType.PlainText, DialogBoxIcon.Question, DialogBoxButton.YesNo) != DialogBoxButton.Yes)
			{
				e.Cancel = true;
				e.Handled = true;
				return;
			}

			var item = e.Item as IShoppingList;

			WaitForWorker();
			this.worker = new BackgroundWorker();

			worker.DoWork += (s, dwe) =>
			{
				var dal = new SqLiteDal();
				dal.DeleteShoppingList(item);
			};
			worker.RunWorkerCompleted += (s, rwe) =>
			{
				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
				}
			};
			worker.RunWorkerAsync();
		}

		private void Refresh(object sender, ExecutedRoutedEventArgs e)
		{
			LoadShoppingLists();
		}

		/// <summary>
		/// Reloads all lists and restores the selection by name rather than by ID. For example, if
		/// "Party" was selected at index 2 and now sorts first, SelectedIndex becomes 0. If the
		/// name is gone, nothing is selected.
		/// </summary>
		private void LoadShoppingLists()
		{
			WaitForWorker();
			var selectedShoppingList = dgLists.SelectedItem as IShoppingList;
			// Filled inside DoWork; it is bound to the grid only when the completion handler
			// assigns it to the source.
			var shoppingLists = new System.Collections.ObjectModel.ObservableCollection<IShoppingList>();

			this.worker = new BackgroundWorker();

			worker.DoWork += (s, dwe) =>
			{
				var dal = new SqLiteDal();

				// Each list is wrapped in an ObservableShoppingList, so the grids work with the
				// wrappers and not with the objects the DAL returns.
				var sls = dal.GetShoppingLists().ConvertAll<ObservableShoppingList>(l => new ObservableShoppingList(l));
				foreach (var sl in sls)
				{
					shoppingLists.Add(sl);
				}

				dwe.Result = shoppingLists;
			};
			worker.RunWorkerCompleted += (s, rwe) =>
			{
				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "ErrorSavingFmt", rwe.Error.Message), I18nUtils.GetString("Errors", "Error"));
					return;
				}
				if (rwe.Result is System.Collections.ObjectModel.ObservableCollection<IShoppingList>)
				{
					var source = ShoppingListSource;
					// Clearing first keeps sort descriptions from piling up across repeated
					// reloads.
					source.SortDescriptions.Clear();
					source.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
					source.Source = shoppingLists;
				}
			};
			worker.RunWorkerAsync();
			WaitForWorker();

			if (selectedShoppingList != null)
			{
				for (int i = 0; i < dgLists.Items.Count; i++)
				{
					if ((dgLists.Items[i] as IShoppingList).Name == selectedShoppingList.Name)
					{
						dgLists.SelectedIndex = i;
						break;
					}
				}
			}
		}

		#endregion
	}
}

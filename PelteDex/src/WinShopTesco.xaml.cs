/*
 * Keeps an on-screen copy of the shopper's server-side basket and sends every change back to the
 * server. Loading, adding, editing a quantity, deleting, clearing and replacing the basket all
 * follow one pattern on a single shared BackgroundWorker. The previous worker is awaited, inputs
 * are read on the UI thread, the search service is called in DoWork, and the completion handler
 * passes the returned Basket to ShowBasket. ShowBasket rebuilds ListItems and the totals.
 * ListItems lives in the ObjectDataProvider resource that the grid binds to. Grid edits flow from
 * the cell commit to the row commit and then to the server, while saved lists are written to a
 * local SQLite store instead.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using PelteDex.Services.Tesco;
using PelteDex.Shared;
using PelteDex.Core;
using PelteDex.Core.TescoSecureEndpoint;
using Galrador.UI;
using Galrador.WPF;
using PelteDex.Services;


namespace PelteDex
{
    public partial class WinShopTesco : Window
    {
        /// <summary>
        /// Bound in the window's markup with a currency StringFormat, so it only needs a plain
        /// number; ShowBasket sets it.
        /// </summary>
        public static readonly DependencyProperty BasketTotalProperty = 
			DependencyProperty.Register("BasketTotal", typeof(double), typeof(WinShopTesco));

		public static readonly DependencyProperty ClubcardPointsProperty =
			DependencyProperty.Register("ClubcardPoints", typeof(int), typeof(WinShopTesco));

		/// <summary>
		/// Bound to the BusyIndicator around the search box, which is shown while a load, delete or
		/// quantity save is running.
		/// </summary>
		public static readonly DependencyProperty IsBusyProperty =
			DependencyProperty.Register("IsBusy", typeof(bool), typeof(WinShopTesco),
			new PropertyMetadata(false));

		// Tesco.com worker
		private BackgroundWorker worker;
		private TescoSearch svc;

		/// <summary>
		/// Set only while dg_CellEditEnding commits the row itself. It stops the nested
		/// CellEditEnding raised by that commit from committing again.
		/// </summary>
		private bool isManualEditCommit = false;
		private DataRowView rowBeingEdited;

		public double BasketTotal
		{
			get { return (double)GetValue(BasketTotalProperty); }
			set { SetValue(BasketTotalProperty, value); }
		}

		/// <summary>
		/// Returns the Clubcard points required to buy the basket currently being viewed.
		/// </summary>
		public int ClubcardPoints
		{
			get { return (int)GetValue(ClubcardPointsProperty); }
			set { SetValue(ClubcardPointsProperty, value); }
		}

		/// <summary>
		/// If true, the UI is waiting on data from the Tesco.com server.
		/// </summary>
		public bool IsBusy
		{
			get { return (bool)GetValue(IsBusyProperty); }
			set { SetValue(IsBusyProperty, value); }
		}

		private Xceed.Wpf.DataGrid.DataGridCollectionViewSource ListItemsSource
		{
			get { return FindResource("ListItems") as Xceed.Wpf.DataGrid.DataGridCollectionViewSource; }
		}

		public ObservableCollection<ObservableTescoProduct> ListItems
		{
			// The grid's ItemsSource is the ListItems ObjectDataProvider, so the collection is
			// kept as its ObjectInstance rather than in a field.
			get
			{
				ObjectDataProvider src = FindResource("ListItems") as ObjectDataProvider;
				return src.ObjectInstance as ObservableCollection<ObservableTescoProduct>;
			}

			set
			{
				ObjectDataProvider src = FindResource("ListItems") as ObjectDataProvider;
				// Assigning a new instance makes the provider raise a data change, which rebinds
				// the grid.
				src.ObjectInstance = value;
			}
		}

		/// <summary>
		/// Initializes a new WinShopTesco.
		/// </summary>
		public WinShopTesco()
		{
			InitializeComponent();
			// This must come after InitializeComponent, because the setter looks up the ListItems
			// resource that the markup creates.
			this.ListItems = new ObservableCollection<ObservableTescoProduct>();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Routes through the Refresh command binding to LoadBasket, so the basket is fetched
			// as soon as the window appears.
			NavigationCommands.Refresh.Execute(null, this);
		}

		/// <summary>
		/// A non-null message shows it with the indeterminate progress bar; null hides both. Every
		/// worker completion handler calls this with null.
		/// </summary>
		void SetStatus(string message)
		{
			if (message != null)
			{
				prgStatus.Visibility = System.Windows.Visibility.Visible;
				lblStatus.Visibility = System.Windows.Visibility.Visible;
                lblStatus.Text = message;
			}
			else
			{
				prgStatus.Visibility = System.Windows.Visibility.Collapsed;
				lblStatus.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		#region DataGrid Stuff

		/// <summary>
		/// Focuses the right-clicked cell and selects its row.
		/// </summary>
		private void dgCell_MouseRightButtonUp(object sender, MouseEventArgs e)
		{
			// The click usually lands on an element inside the cell, so the loop climbs the visual
			// tree until it reaches the DataGridCell or runs out of parents.
			DependencyObject obj = (DependencyObject)e.OriginalSource;

			while (obj != null && !(obj is DataGridCell))
			{
				obj = VisualTreeHelper.GetParent(obj);
			}

			if (obj == null)
			{
				return;
			}

			if (obj is DataGridCell)
			{
				DataGridCell cell = obj as DataGridCell;
				cell.Focus();

				while (obj != null && !(obj is DataGridRow))
				{
					obj = VisualTreeHelper.GetParent(obj);
				}

				DataGridRow row = obj as DataGridRow;

				// The row is selected by hand so that commands reading SelectedItem, such as
				// Remove, act on the row that was right-clicked.
				this.dgLists.SelectedItem = row.DataContext;
			}
		}

		/// <summary>
		/// Simulate deleting a row.
		/// </summary>
		private void dg_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
            // The key is intercepted in preview so the grid's own Delete handling never sees it.
            if (e.Key == Key.Delete)
			{
				bool refresh = false;

				if (dgLists.SelectedItems.Count == 0)
				{
					return;
				}

				DialogBoxButton result = DialogBox.Show(this.Parent as Window,
					I18nUtils.GetString("Strings", "DeleteItemPrompt"),
                    I18nUtils.GetString("Strings", "ConfirmRemoval"),
					DialogBoxType.YesNoCancel, DialogBoxIcon.Question, DialogBoxButton.No);

				// Any answer but Yes reloads the basket from the server, discarding whatever the
				// grid shows.
				if (result != DialogBoxButton.Yes)
				{
					refresh = true;
				}

				e.Handled = true;

				if (refresh)
				{
					NavigationCommands.Refresh.Execute(null, this);
				}
				else
				{
					DeleteItem(this, null);
				}
			}
		}

		/// <summary>
		/// For tesco.com: deletes the selected item from the basket.
		/// </summary>
		private void RemoveItem(object sender, ExecutedRoutedEventArgs e)
		{
			DeleteItem(this, null);
		}

		/// <summary>
		/// Update tesco.com with a new quantity of zero for the seleted item.
		/// </summary>
		private void DeleteItem(object sender, ExecutedRoutedEventArgs e)
		{
			// Only an ITescoProduct row can be removed; nothing happens when no such row is
			// selected.
			var item = dgLists.SelectedItem as ITescoProduct;

			if(item == null)
            {
				return;
            }

			// Any answer but Yes reloads the basket and stops without contacting the server for a
			// delete.
			if (DialogBox.Show(this,
				I18nUtils.GetString("Strings", "DeleteItemPrompt"),
                I18nUtils.GetString("Strings", "ConfirmDeletion"),
				DialogBoxType.YesNoCancel, DialogBoxIcon.Question, DialogBoxButton.No) != DialogBoxButton.Yes)
			{
				if (e != null)
				{
					e.Handled = true;
				}
				NavigationCommands.Refresh.Execute(null, this);
				return;
			}

			WaitForWorker();
			worker = new BackgroundWorker();

			// The collection and service are captured here on the UI thread so that DoWork doesn't
			// have to touch the window.
			var newItems = ListItems;
			var service = WPFBLL.GetTescoSearchProvider(this);
			Basket newBasket = null;

			worker.DoWork += (s, dwe) =>
			{
				if (service == null)
				{
					return;
				}

				foreach (ObservableTescoProduct i in newItems)
				{
					i.NewQuantity = 0;
				}

				// The server returns the updated basket directly, so no separate GetBasket call is
				// needed here.
				newBasket = service.UpdateBasket(new[] { item });
			};

			worker.RunWorkerCompleted += (s, rwe) =>
			{
				SetStatus(null);
				IsBusy = false;

				// An exception thrown in DoWork arrives here as rwe.Error, and this handler runs
				// back on the UI thread.
				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this,
                        I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message),
                        I18nUtils.GetString("Errors", "Error"));
				}
				else if (newBasket != null)
				{
					// The grid is rebuilt only when a basket came back.
					this.ShowBasket(newBasket);
				}
			};

			SetStatus(I18nUtils.GetString("Errors", "Saving"));
			IsBusy = true;
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Signals if there is a valid item to delete.
		/// </summary>
		private void CanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
		{
			// Drives both the Remove button and the Delete command binding.
			e.CanExecute = this.IsLoaded && dgLists.SelectedItem != null;
		}

		private void CanExecuteDeleteAll(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsLoaded && this.ListItems.Any();
		}

		/// <summary>
		/// Save and Book Delivery are both enabled only when the basket has at least one line.
		/// </summary>
		private void HaveItems(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsLoaded && this.ListItems.Any(); ;
		}

		/// <summary>
		/// Update tesco.com with a new quantity of zero for all items.
		/// </summary>
		private void DeleteAll(object sender, ExecutedRoutedEventArgs e)
		{
			// Only an explicit Yes continues; No, Cancel and closing the dialog all leave the
			// basket unchanged.
			if (DialogBox.Show(this,
                I18nUtils.GetString("Strings", "ClearShoppingListPrompt"),
                I18nUtils.GetString("Strings", "ClearShoppingList"),
				DialogBoxType.YesNoCancel, DialogBoxIcon.Question, DialogBoxButton.No) != DialogBoxButton.Yes)
			{
				return;
			}

			WaitForWorker();

			var items = this.ListItems;
			Basket newBasket = null;

			var service = WPFBLL.GetTescoSearchProvider(this);

			worker = new BackgroundWorker();

			worker.DoWork += (s, dwe) =>
			{
				if (service == null)
				{
					return;
				}

				foreach (ObservableTescoProduct i in items)
				{
					i.NewQuantity = 0;
				}

                // ToArray copies the lines at this point, so the update sends a fixed set even if
                // ListItems later changes.
                newBasket = service.UpdateBasket(items.ToArray());
			};

			worker.RunWorkerCompleted += (s, rwe) =>
			{
				SetStatus(null);
				IsBusy = false;

				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, rwe.Error.Message,
                        I18nUtils.GetString("Errors", "Error"));
				}
                else
                {
                    ShowBasket(newBasket);
                }
			};

			SetStatus(I18nUtils.GetString("Strings", "Saving"));
			IsBusy = true;
			worker.RunWorkerAsync();
		}

		private void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void IsWorkerBusy(object sender, CanExecuteRoutedEventArgs e)
		{
			// Refresh is allowed only while no worker is running, so a reload can't start over an
			// unfinished update.
			e.CanExecute = this.IsLoaded && (worker == null || !worker.IsBusy);
		}

		private void WaitForWorker()
		{
			// Blocks until the current worker finishes. It is called before each new worker is
			// created so two workers never write to the shared field at once.
			WPFUtils.WaitForWorker(worker);
		}

		private void Print(object sender, ExecutedRoutedEventArgs e)
		{
			FlowDocumentPrinter.PrintShoppingList(BasketAsShoppingList().Items, this.Title);
		}

		private void PrintPreview(object sender, ExecutedRoutedEventArgs e)
		{
			new WinShoppingListPrintPreview(BasketAsShoppingList()) { Owner = this }.ShowDialog();
		}

		/// <summary>
		/// The basket's lines as a shopping list, which prints as WinShoppingList prints a list.
		/// </summary>
		private IShoppingList BasketAsShoppingList()
		{
			return new ShoppingListBase
			{
				Name = this.Title,
				Items = this.ListItems.Select(i => (IShoppingListItem)new ShoppingListItemBase { Name = i.Name, Quantity = i.Quantity }).ToList()
			};
		}

		/// <summary>
		/// Automatically commit changes when edit ends.
		/// </summary>
		private void dg_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
		{
			// A cancelled edit sends nothing; the cell template shows the bound Quantity again.
			if (e.EditAction != DataGridEditAction.Commit)
			{
				return;
			}

			WaitForWorker();

			ITescoProduct selected = this.dgLists.SelectedItem as ITescoProduct;

			if (selected == null)
			{
				return;
			}

			// The server is sent the typed value as the line's new quantity. For example, a line
			// with Quantity 3 edited to 5 goes out with NewQuantity 5.
			Product actualProd = (Product)selected.ToProduct();

			Basket newBasket = null;

			var service = WPFBLL.GetTescoSearchProvider(this);

			worker = new BackgroundWorker();
			worker.DoWork += (s, dwe) =>
			{
				if (service == null)
				{
					return;
				}

				service.UpdateBasket(new[] { actualProd });
				// The update's return value isn't used; the basket is fetched again so totals and
				// points come from the server.
				newBasket = service.GetBasket();
			};

			worker.RunWorkerCompleted += (s, rwe) =>
			{
				SetStatus(null);
				IsBusy = false;

				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this,
                        I18nUtils.GetString("Errors", "ErrorSavingFmt", rwe.Error.Message),
                        I18nUtils.GetString("Errors", "ErrorLoading"));
					return;
				}

				this.ShowBasket(newBasket);
			};

			SetStatus(I18nUtils.GetString("Strings", "Saving"));
			IsBusy = true;
			worker.RunWorkerAsync();
		}

		#region Mask a bug
		private void dg_CurrentCellChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Allow in-grid editing when return is pressed. Seems to eliminate an annoying initial
		/// loss of focus.
		/// </summary>
		private void dg_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			// Committing only the cell would leave the row in edit mode. Committing the row here
			// raises RowEditEnding, which sends the new quantity to the server at once.
			if (this.isManualEditCommit == false && e.EditAction == DataGridEditAction.Commit)
			{
				this.isManualEditCommit = true;

				DataGrid grid = (DataGrid)sender;
				grid.CommitEdit(DataGridEditingUnit.Row, true);

				// Cleared after the commit returns, so the next user edit is handled again.
				this.isManualEditCommit = false;
			}

			DataRowView editedItem = e.Row.Item as DataRowView;
			this.rowBeingEdited = editedItem;
		}
		#endregion

		#endregion

		private void Refresh(object sender, ExecutedRoutedEventArgs e)
		{
			LoadBasket();
		}

		/// <summary>
		/// The busy state is set before the worker starts, so the search box is covered while the
		/// basket loads.
		/// </summary>
		private void LoadBasket()
		{
			Basket newBasket = null;

			WaitForWorker();
			SetStatus(I18nUtils.GetString("Strings", "Loading"));
			IsBusy = true;

			var service = WPFBLL.GetTescoSearchProvider(this);

			worker = new BackgroundWorker();
			worker.DoWork += (s, dwe) =>
			{
				if (service == null)
				{
					return;
				}

				newBasket = service.GetBasket();
			};

			worker.RunWorkerCompleted += (s, rwe) =>
			{
				SetStatus(null);
				IsBusy = false;

				if (rwe.Error != null)
				{
					DialogBox.ShowAlert(this, rwe.Error.Message,
                        I18nUtils.GetString("Errors", "ErrorLoading"));
					return;
				}

				this.ShowBasket(newBasket);
			};

			worker.RunWorkerAsync();
		}

		private void ShowBasket(Basket basket)
		{
			// No basket comes back when there is no Tesco account to ask.
			if (basket == null) return;
			// A missing guide price shows as a zero total.
			this.BasketTotal = basket.BasketGuidePrice ?? 0;
			this.ClubcardPoints = basket.BasketTotalClubcardPoints;
			// The collection is cleared and refilled rather than replaced, so the grid keeps the
			// same binding and just receives collection-change events.
			this.ListItems.Clear();

			foreach (BasketLine line in basket.Items)
			{
				// Each server line is wrapped in an ObservableTescoProduct, which the grid's
				// Quantity and NewQuantity bindings read; NewQuantity starts at the line's Quantity.
				this.ListItems.Add(new ObservableTescoProduct(line.Item) { NewQuantity = line.Item.Quantity });
			}
        }

		#region Toolbar

		private void BookDelivery(object sender, ExecutedRoutedEventArgs e)
		{
			WinTescoBook window = new WinTescoBook();
			window.Owner = this;

			// The basket is reloaded only when the booking dialog returns true.
			if (window.ShowDialog() == true)
			{
				NavigationCommands.Refresh.Execute(null, this);
			}
		}

		/// <summary>
		/// When enter or tab is pressed on the name textbox, execute the Find command.
		/// </summary>
		private void txtName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Return || e.Key == Key.Tab)
			{
				// Find is executed with the search box as its target, as the Add button does.
				System.Windows.Input.ApplicationCommands.Find.Execute(null, this.txtFoodName);
			}
		}

		private void ShowOptions(object sender, ExecutedRoutedEventArgs e)
		{
			WinOptions win = new WinOptions();
			win.Owner = this;

			win.ShowDialog();

			// Logging in will take care of itself; the basket shown is the one of the account now set
			NavigationCommands.Refresh.Execute(null, this);
		}

		private void BrowseProducts(object sender, ExecutedRoutedEventArgs e)
		{
			// The autocomplete selection, or an empty string when there is none, is passed to the
			// browser as its starting search.
			string searchTerm = Convert.ToString(this.txtFoodName.SelectedItem);
            var dlg = new WinTescoBrowser(searchTerm) { Owner = this };

			if ((bool)dlg.ShowDialog() && dlg.DetailedSelectedProduct != null)
			{
				AddItem(dlg.DetailedSelectedProduct);
			}
		}

		private void ShowProductChooser(object sender, ExecutedRoutedEventArgs e)
		{
			WinTescoBrowser dlg = new WinTescoBrowser();
			dlg.Owner = this;
			dlg.ShowDialog();

			// The basket is reloaded after the browser closes, whatever the dialog result.
			System.Windows.Input.NavigationCommands.Refresh.Execute(null, this);
		}

		private void FindFoods(object sender, ExecutedRoutedEventArgs e)
		{
			WaitForWorker();

			var service = WPFBLL.GetTescoSearchProvider(this);

			worker = new BackgroundWorker();
			ITescoProduct newProduct = null;

			ITescoProduct selection = this.txtFoodName.SelectedItem as ITescoProduct;
			// A picked suggestion's product name is preferred over the typed text, so the cached
			// lookup matches a known name.
			string searchTerm = selection == null ?
				this.txtFoodName.Text : selection.Name;

			worker.DoWork += (s, dwe) =>
			{
				if (service == null)
				{
					return;
				}

				newProduct = service.GetCachedProduct(searchTerm);
			};

			worker.RunWorkerCompleted += (s, rwe) =>
				{
					SetStatus(null);

					if (rwe.Error != null)
					{
						DialogBox.ShowAlert(this, rwe.Error.Message,
                            I18nUtils.GetString("Errors", "ErrorLoading"));
						return;
					}

					// When no cached product matches, the browser opens with the same term, and
					// whatever it returns is added.
					if (newProduct == null)
					{
						WinTescoBrowser dlg = new WinTescoBrowser(searchTerm);
						dlg.Owner = this;

						if ((bool)dlg.ShowDialog())
						{
							newProduct = dlg.DetailedSelectedProduct;
						}
					}

					// AddItem starts its own worker, so the add runs after this search has
					// completed.
					if (newProduct != null)
						AddItem(newProduct);
				};

			SetStatus(I18nUtils.GetString("Strings", "Searching"));
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Adds, or increments the quantity of, the given item in the basket. 
		/// The basket is refreshed after the addition.
		/// </summary>
		private void AddItem(ITescoProduct food)
		{
			WaitForWorker();
			worker = new BackgroundWorker();

			Basket newBasket = null;
            
            // The current lines are converted to Product on the UI thread, because ListItems is
            // bound to the grid and shouldn't be read from the worker thread.
            var currentBasketItems = ListItems.Select(i => (Product)i.ToProduct()).ToList();

			var service = WPFBLL.GetTescoSearchProvider(this);

			worker.DoWork += (s, dwe) =>
				{
					if (service == null)
					{
						return;
					}

					// First, find the matching item and increment the quantity
					foreach (Product p in currentBasketItems)
                    {
                        if (p.ProductId != food.ProductId)
                        {
                            p.NewQuantity = p.Quantity;
                        }                        
                    }

					var newItem = currentBasketItems.FirstOrDefault(i => i.ProductId == food.ProductId);

					if (newItem != null)
					{
						// An existing line is sent its Quantity plus one as NewQuantity, so a line
						// at 1 goes to 2.
						newItem.NewQuantity = newItem.Quantity + 1;
					}
					else // Add a new item
					{
						// A product not yet in the basket is appended with NewQuantity 1.
						food.NewQuantity = 1;
						var toAdd = (Product)food.ToProduct();
						currentBasketItems.Add(toAdd);
					}

					// The whole list is sent in one call, and the basket is then fetched again to
					// show the server's view.
					service.UpdateBasket(currentBasketItems.ToArray());

					newBasket = service.GetBasket();
				};

			worker.RunWorkerCompleted += (s, rwe) =>
				{
					SetStatus(null);

					if (rwe.Error != null)
					{
						DialogBox.ShowAlert(this, rwe.Error.Message,
                            I18nUtils.GetString("Errors", "ErrorLoading"));
						return;
					}

					ShowBasket(newBasket);
				};

			SetStatus(I18nUtils.GetString("Strings", "Saving"));
			worker.RunWorkerAsync();
		}

		/// <summary>
		/// Opens a basket. Replaces the one in tesco.com's basket.
		/// </summary>
		private void OpenBasket(object sender, ExecutedRoutedEventArgs e)
		{
			WinTescoLists win = new WinTescoLists();
			win.Owner = this;

			// All three must hold: the lists dialog returned true, a saved basket was picked, and
			// the user agreed to replace the server basket.
			if ((bool)win.ShowDialog() && win.SelectedBasket != null &&
				DialogBox.Show(this,
                    I18nUtils.GetString("Strings", "ReplaceBasketPrompt"),
                    I18nUtils.GetString("Strings", "Information"),
					DialogBoxType.YesNoCancel, DialogBoxIcon.Question, DialogBoxButton.No) ==
					DialogBoxButton.Yes)
			{
				TescoBasketBase basket = win.SelectedBasket;

				WaitForWorker();
				worker = new BackgroundWorker();

				Basket newBasket = null;

				var service = WPFBLL.GetTescoSearchProvider(this);

				worker.DoWork += (s, dwe) =>
					{
						if (service == null)
						{
							return;
						}

                        // The server basket is replaced by the saved one, and the result is shown
                        // as the new basket.
                        newBasket = service.ReplaceBasket(basket);
						
					};

				worker.RunWorkerCompleted += (s, rwe) =>
				{
					SetStatus(null);

					if (rwe.Error != null)
					{
						DialogBox.ShowAlert(this, rwe.Error.Message,
                            I18nUtils.GetString("Errors", "ErrorLoading"));
						return;
					}

                    ShowBasket(newBasket);
				};
				
				SetStatus(I18nUtils.GetString("Strings", "Loading"));
				worker.RunWorkerAsync();
			}
		}

		private void SaveBasket(object sender, ExecutedRoutedEventArgs e)
		{
			WaitForWorker();
			worker = new BackgroundWorker();

			WinUserInput win = new WinUserInput() { Owner = this, AcceptsReturn = false };
			win.Title = I18nUtils.GetString("Strings", "ListName");
			win.Prompt = I18nUtils.GetString("Strings", "ListName");

			if ((bool)win.ShowDialog() != true)
			{
				return;
			}

			string name = win.UserInput;

			// Blank or whitespace-only names are rejected before any work starts.
			if (string.IsNullOrWhiteSpace(name))
			{
				DialogBox.ShowAlert(this,
                    I18nUtils.GetString("Errors", "NameIsRequired"),
                    I18nUtils.GetString("Errors", "ErrorLoading"));
				return;
			}

            // Each grid line is converted to a Product for the local copy; this save stores the
            // list locally and never contacts the server.
            var items = ListItems.Select(p => (Product)p.ToProduct());
			worker.DoWork += (s, dwe) =>
				{
					TescoBasketBase newBasket = new TescoBasketBase { Name = name };

					foreach (Product p in items)
					{
						newBasket.Items.Add(p);
					}

					// Saved lists go only to the local SQLite store; WinTescoLists in OpenBasket
					// is where they are picked again.
					DAL.SqLiteDal dal = new DAL.SqLiteDal();
					dal.AddSavedBasket(newBasket);
				};

			worker.RunWorkerCompleted += (s, rwe) =>
				{
					SetStatus(null);

					if (rwe.Error != null)
					{
						DialogBox.ShowAlert(this, rwe.Error.Message, 
                            I18nUtils.GetString("Errors", "ErrorLoading"));
						return;
					}						
				};

			SetStatus(I18nUtils.GetString("Strings", "Saving"));
			worker.RunWorkerAsync();
		}

		private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
		{
			this.Close();
		}

		private void ShowHelp(object sender, ExecutedRoutedEventArgs e)
		{
	            WPFUtils.OpenHelp("Tesco.html");
		}
		#endregion

		private void txt_GotFocus(object sender, RoutedEventArgs e)
		{
			TextBox txt = sender as TextBox;
			// Selecting all the text means typing a new quantity replaces the old one instead of
			// being appended to it.
			txt.SelectAll();
		}

		private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DataGridCell cell = sender as DataGridCell;

			// Read-only cells such as Name are skipped, so only the Quantity cell takes this
			// single-click path.
			if (cell != null && !cell.IsEditing && !cell.IsReadOnly)
			{
				if (!cell.IsFocused)
				{
					// Focusing and selecting the cell on the first click lets the grid begin
					// editing without waiting for a second click.
					cell.Focus();
				}

				DataGrid dataGrid = Galrador.WPF.WPFUtils.FindVisualParent<DataGrid>(cell);

				if (dataGrid != null)
				{
					// The grid in the markup leaves SelectionUnit at its default of FullRow, so
					// the row branch is the one taken there.
					if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
					{
						if (!cell.IsSelected)
							cell.IsSelected = true;
					}
					else
					{
						DataGridRow row = Galrador.WPF.WPFUtils.FindVisualParent<DataGridRow>(cell);
						if (row != null && !row.IsSelected)
						{
							row.IsSelected = true;
						}
					}
				}
			}
		}
	}
}

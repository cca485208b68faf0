/*
 * Lets the user pick a wine for one cellar cell and store it. Loading raises Refresh, and
 * RefreshCells loads the wine list and the cells of the cell's layout on a background worker, then
 * swaps in new observable collections. Picking a wine in the combo box writes straight to
 * Cell.Contents. Save looks up where that wine already sits; if those cells reach its stock
 * quantity, it asks before the private Save writes the cell with the Location id and sets
 * DialogResult. Clear Cell empties Contents and goes through the same save path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.UI;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace PelteDex {
	public partial class WinCellContents : Window {

		/// <summary>
		/// The cell being edited. RefreshCells reads its LayoutID, and both save paths take a copy
		/// of it before going to the background thread.
		/// </summary>
		public static readonly DependencyProperty CellProperty =
			DependencyProperty.Register("Cell", typeof(ICellarCell), typeof(WinCellContents), new UIPropertyMetadata(new ObservableCellarCell()));

		public ICellarCell Cell {
			get { return GetValue(CellProperty) as ICellarCell; }
			set { SetValue(CellProperty, value); }
		}

		public static readonly DependencyProperty CellsProperty =
			DependencyProperty.Register("Cells", typeof(ObservableCollection<ICellarCell>), typeof(WinCellContents), new UIPropertyMetadata(new ObservableCollection<ICellarCell>()));

		public ObservableCollection<ICellarCell> Cells {
			get { return GetValue(CellsProperty) as ObservableCollection<ICellarCell>; }
			set { SetValue(CellsProperty, value); }
		}

		public static readonly DependencyProperty WinesProperty =
			DependencyProperty.Register("Wines", typeof(ObservableCollection<IWine>), typeof(WinCellContents), new UIPropertyMetadata(new ObservableCollection<IWine>()));

		public ObservableCollection<IWine> Wines {
			get { return GetValue(WinesProperty) as ObservableCollection<IWine>; }
			set { SetValue(WinesProperty, value); }
		}

		public static readonly DependencyProperty LocationProperty =
			DependencyProperty.Register("Location", typeof(string), typeof(WinCellContents), new UIPropertyMetadata());

		/// <summary>
		/// The location id written along with the cell. This window only reads it, in the private
		/// Save.
		/// </summary>
		public string Location {
			get { return GetValue(LocationProperty) as string; }
			set { SetValue(LocationProperty, value); }
		}

		public WinCellContents() {
			InitializeComponent();
		}

		void Window_Loaded(object sender, RoutedEventArgs e) {
			// Runs RefreshCells through its command binding, so loading and a manual refresh take
			// one path.
			NavigationCommands.Refresh.Execute(null, this);
		}

		private void RefreshCells(object sender, ExecutedRoutedEventArgs e) {

			BackgroundWorker worker = new BackgroundWorker();
			List<IWine> wines = null;
			List<ICellarCell> cells = null;
			// Read on the UI thread because dependency properties can't be read from DoWork, which
			// runs on a pool thread.
			ICellarCell currentCell = Cell;

			worker.DoWork += (s, dwe) => {
				SqLiteDal dal = new SqLiteDal();
				wines = dal.GetWines();
				cells = dal.GetCellarCells(currentCell.LayoutID);
			};

			worker.RunWorkerCompleted += (s, rwe) => {

				// Exceptions thrown in DoWork arrive here. On error the collections keep their old
				// contents.
				if (rwe.Error != null) {
					DialogBox.Show(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"), DialogBoxType.Ok, DialogBoxIcon.Error);
					return;
				}

				// update collections
				Cells = new ObservableCollection<ICellarCell>(cells.Select(c => new ObservableCellarCell(c)));
				// Each row is wrapped in its observable type. Assigning whole new collections
				// raises the property change that the ItemsSource binding follows.
				Wines = new ObservableCollection<IWine>(wines.Select(c => new ObservableWine(c)));
			};

			worker.RunWorkerAsync();
		}

		private void ClearCell(object sender, ExecutedRoutedEventArgs e) {
			// With Contents null, Save skips the stock lookup and the location list stays empty,
			// so the cell is written as empty without a prompt.
			Cell.Contents = null;
			System.Windows.Input.ApplicationCommands.Save.Execute(null, this);
		}

		private void Save(object sender, ExecutedRoutedEventArgs e) {
			BackgroundWorker worker = new BackgroundWorker();
			ICellarCell cell = Cell;
			string locationId = Location;
			List<ILocatedCellarCell> currentLocations = new List<ILocatedCellarCell>();

			worker.DoWork += (s, dwe) => {
				SqLiteDal dal = new SqLiteDal();

				// only get locations of the new wine
				if (cell.Contents != null) {
					// Runs only when a wine is chosen; otherwise the list stays empty.
					currentLocations = dal.GetWineLocations(cell.Contents.WineID);
				}
			};

			worker.RunWorkerCompleted += (s, rwe) => {

				if (rwe.Error != null) {
					DialogBox.Show(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"), DialogBoxType.Ok, DialogBoxIcon.Error);
					return;
				}

				// Example: stock 6 and the wine in 4 cells gives 4 < 6, so it saves at once; in 6
				// cells it warns first. When the list is empty the second test is never evaluated,
				// so a cleared cell's null Contents is never read.
				if (currentLocations.Count == 0 || currentLocations.Count < cell.Contents.StockQuantity) {
					Save();
					return;
				}

				FlowDocument doc = PelteDexBLL.GetWineLocationSummary(currentLocations, cell.Contents);

				// The summary dialog defaults to No, and only Yes writes the cell.
				DialogBoxButton result = DialogBox.Show(this, doc, I18nUtils.GetString("Strings", "StockWarning"), false, DialogBoxType.YesNo, DialogBoxIcon.Warning, DialogBoxButton.No);

				if (result == DialogBoxButton.Yes) {
					Save();
				}
			};

			worker.RunWorkerAsync();
		}

		private void cboWine_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			// An empty selection sets Contents to null, the same state Clear Cell leaves.
			Cell.Contents = cboWine.SelectedItem as IWine;
		}

		private void Save() {
			BackgroundWorker worker = new BackgroundWorker();
			ICellarCell cell = Cell;
			string locationId = Location;

			worker.DoWork += (s, dwe) => {
				SqLiteDal dal = new SqLiteDal();
				dal.EditLocatedCellarCell(cell, locationId);
			};

			worker.RunWorkerCompleted += (s, rwe) => {
				if (rwe.Error != null) {
					DialogBox.Show(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"), DialogBoxType.Ok, DialogBoxIcon.Error);
				} else {
					// Setting DialogResult closes the modal window and returns true to its caller.
					DialogResult = true;
				}
			};

			worker.RunWorkerAsync();
		}

		private void CloseWindow(object sender, ExecutedRoutedEventArgs e) {
			this.Close();
		}
	}
}

/*
 * Shows a bound product collection in a grid and turns row selection into a two-stage product
 * value. Choosing a row sets SelectedProduct. Its change callback first publishes the summary as
 * DetailedSelectedProduct, then fetches full details on a background worker. When the worker
 * finishes, the summary is replaced with the details, or cleared with an alert if the fetch threw.
 * A right-click on a cell walks up the visual tree, focuses the cell and selects its row, which
 * feeds the same selection path.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using PelteDex.Shared;
using PelteDex.Services;
using PelteDex.Services.Tesco;

namespace PelteDex {
    /// <summary>
    /// Interaction logic for TescoFoodGrid.xaml
    /// </summary>
    public partial class TescoFoodGrid : UserControl {
        /// <summary>
        /// Count of detail loads in flight: raised just before each worker starts and lowered when
        /// that worker completes.
        /// </summary>
        private int _numWorkers;

        public TescoFoodGrid() {
            InitializeComponent();
            FoodsSource.Source = Foods;
        }

        public static readonly DependencyProperty FoodsProperty = DependencyProperty.Register(
            "Foods",
            typeof(ObservableCollection<ITescoProduct>),
            typeof(TescoFoodGrid),
            new UIPropertyMetadata(new ObservableCollection<ITescoProduct>(),
            new PropertyChangedCallback(Products_Changed)));

        private static void Products_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((TescoFoodGrid)d).FoodsSource.Source = e.NewValue;
        }

        public ObservableCollection<ITescoProduct> Foods {
            get {
                return GetValue(FoodsProperty) as ObservableCollection<ITescoProduct>;
            }
            set {
                SetValue(FoodsProperty, value);
            }
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool),
            typeof(TescoFoodGrid),
            new UIPropertyMetadata(false));

        public bool IsReadOnly {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty SelectedProductProperty = DependencyProperty.Register(
            "SelectedProduct",
            typeof(ITescoProduct),
            typeof(TescoFoodGrid),
            new UIPropertyMetadata(null, new PropertyChangedCallback(Product_Changed)));

        /// <summary>
        /// Runs on the UI thread whenever SelectedProduct changes. A null or non-product value
        /// returns early, leaving DetailedSelectedProduct as it was.
        /// </summary>
        private static void Product_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var ctl = d as TescoFoodGrid;
            var newProductSummary = e.NewValue as ITescoProduct;

            if (newProductSummary == null) {
                return; // not a summary? we aren't expecting it anyway
            }

            ObservableTescoProduct detailedProduct = null;
            var parentWindow = ctl.Parent as Window;
            var worker = new BackgroundWorker();
            worker.DoWork += (s, dwe) => {
                // DoWork runs off the UI thread. The control's parent is passed only when it is a
                // Window; otherwise null is passed. A null provider leaves detailedProduct null,
                // so completion then sets DetailedSelectedProduct to null.
                var tescoSearch = WPFBLL.GetTescoSearchProvider(parentWindow);
                if (tescoSearch == null)
                {
                    return;
                }
                // Requests details for a one-element array holding the summary and wraps the first
                // result. The local is captured by both lambdas so the completion handler can read
                // it.
                detailedProduct = new ObservableTescoProduct(tescoSearch.GetProductDetails(new ITescoProduct[] { newProductSummary }).FirstOrDefault());
            };

            // BackgroundWorker raises this on the thread that called RunWorkerAsync, so setting
            // dependency properties here is permitted.
            worker.RunWorkerCompleted += (s, rwe) => {
                ctl._numWorkers--;
                if (ctl.SelectedProduct != newProductSummary) {
                    return; // a newer selection owns DetailedSelectedProduct now
                }

                // An exception thrown inside DoWork arrives here as rwe.Error instead of
                // propagating to the caller.
                if (rwe.Error != null) {
                    Galrador.UI.DialogBox.ShowAlert(ctl.Parent as Window, rwe.Error.Message, I18nUtils.GetString("Errors", "ErrorLoading"));
                    ctl.DetailedSelectedProduct = null;
                    return;
                }

                ctl.DetailedSelectedProduct = detailedProduct;
            };

            // Shows the summary immediately so bindings have a value while details load. The
            // worker's result overwrites it later.
            ctl.DetailedSelectedProduct = newProductSummary;
            ctl._numWorkers++;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Uses summaries to "lazy-load" details
        /// </summary>
        public ITescoProduct SelectedProduct {
            get {
                return GetValue(SelectedProductProperty) as ITescoProduct;
            }
            set {
                SetValue(SelectedProductProperty, value);
            }
        }

        public static readonly DependencyProperty DetailedSelectedProductProperty = DependencyProperty.Register(
            "DetailedSelectedProduct",
            typeof(ITescoProduct),
            typeof(TescoFoodGrid),
            new UIPropertyMetadata(null));

        public ITescoProduct DetailedSelectedProduct {
            get {
                return GetValue(DetailedSelectedProductProperty) as ITescoProduct;
            }
            set {
                SetValue(DetailedSelectedProductProperty, value);
            }
        }

        /// <summary>
        /// The as-cast yields null when the lookup finds nothing of that type.
        /// </summary>
        public CollectionViewSource FoodsSource {
            get { return Resources["FoodsSource"] as CollectionViewSource; }
        }

        /// <summary>
        /// Passes straight through to the inner grid. Setting it raises dg_SelectionChanged like a
        /// user selection would.
        /// </summary>
        public int SelectedIndex {
            get { return dgLists.SelectedIndex; } 
            set { dgLists.SelectedIndex = value; } 
        }

        // fake the current cell as the selected cell, for ease of getting the current column
        private void dgCell_MouseRightButtonUp(object sender, MouseEventArgs e) {
            // OriginalSource is usually an element inside the cell's template, so parents are
            // climbed until a DataGridCell is reached. Reaching the root means the click was
            // outside any cell.
            var dgCtl = e.OriginalSource as DependencyObject;
            while (dgCtl != null && !(dgCtl is DataGridCell)) {
                dgCtl = VisualTreeHelper.GetParent(dgCtl);
            }
            if (dgCtl == null) {
                return;
            }

            DataGridCell cell;
            if (dgCtl is DataGridCell) {
                cell = dgCtl as DataGridCell;
                cell.Focus();
                // Keeps climbing from the cell to its row. The row's DataContext is the bound
                // item, and selecting it raises SelectionChanged.
                while (dgCtl != null && !(dgCtl is DataGridRow)) {
                    dgCtl = VisualTreeHelper.GetParent(dgCtl);
                }
                var row = dgCtl as DataGridRow;
                dgLists.SelectedItem = row.DataContext;
            }
        }

        private void dg_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // A cleared selection or non-product item gives null, which the change callback
            // ignores, so the previous details stay shown.
            this.SelectedProduct = dgLists.SelectedItem as ITescoProduct;
        }
    }
}

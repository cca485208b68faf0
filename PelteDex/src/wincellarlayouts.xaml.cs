/*
 * Loads bottle templates and cellar layouts from the local SQLite store on BackgroundWorker
 * threads, wraps them in observable objects and exposes them as dependency properties that the
 * XAML binds to the layout editor and side panel. Toolbar buttons reach the handlers through
 * routed commands; a "cell" command parameter makes the shared New and Delete commands act on a
 * cell instead of a layout. Save, copy and delete each finish by running the Refresh command,
 * which reloads every layout and reselects the previous one by LayoutID. Database calls that touch
 * bound layout objects are marshalled back to the UI thread with Dispatcher.Invoke.
 */
using Galrador;
using Galrador.UI;
using Galrador.WPF;
using Utils = PelteDex.Core.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PelteDex.DAL;
using PelteDex.Services;
using System.Collections.ObjectModel;
using PelteDex.Shared;
using System.Windows.Input;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WinCellarLayouts.xaml
    /// </summary>
    public partial class WinCellarLayouts : Window
    {
        #region Properties

        public ObservableCollection<ICellarLayout> Layouts
        {
            get { return GetValue(LayoutsProperty) as ObservableCollection<ICellarLayout>; }
            set { SetValue(LayoutsProperty, value); }
        }

        /// <summary>
        /// The default collection in the metadata is one instance shared by every window until
        /// RefreshLayouts assigns a fresh collection.
        /// </summary>
        public static readonly DependencyProperty LayoutsProperty =
            DependencyProperty.Register("Layouts", typeof(ObservableCollection<ICellarLayout>), typeof(WinCellarLayouts),
            new UIPropertyMetadata(new ObservableCollection<ICellarLayout>()));

        public ICellarLayout SelectedLayout
        {
            get { return GetValue(SelectedLayoutProperty) as ICellarLayout; }
            set { SetValue(SelectedLayoutProperty, value); }
        }

        public static readonly DependencyProperty SelectedLayoutProperty =
            DependencyProperty.Register("SelectedLayout", typeof(ICellarLayout), typeof(WinCellarLayouts),
            new UIPropertyMetadata(null,
                new PropertyChangedCallback(Layout_Changed)));

        static void Layout_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public ObservableCollection<IWineBottle> Bottles
        {
            get { return GetValue(BottlesProperty) as ObservableCollection<IWineBottle>; }
            set { SetValue(BottlesProperty, value); }
        }

        public static readonly DependencyProperty BottlesProperty =
            DependencyProperty.Register("Bottles", typeof(ObservableCollection<IWineBottle>), typeof(WinCellarLayouts),
            new UIPropertyMetadata(new ObservableCollection<IWineBottle>()));

        /// <summary>
        /// Bound two-way to the layout view, so clicking a cell there sets this property and runs
        /// SelectedCell_Changed.
        /// </summary>
        public ICellarCell SelectedCell
        {
            get { return GetValue(SelectedCellProperty) as ICellarCell; }
            set { SetValue(SelectedCellProperty, value); }
        }

        public static readonly DependencyProperty SelectedCellProperty =
            DependencyProperty.Register("SelectedCell", typeof(ICellarCell), typeof(WinCellarLayouts),
            new UIPropertyMetadata(null, new PropertyChangedCallback(SelectedCell_Changed)));

        /// <summary>
        /// Syncs the bottle combo with the newly selected cell; a deselection (null) leaves the
        /// combo showing the last choice.
        /// </summary>
        private static void SelectedCell_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layoutWindow = (WinCellarLayouts)d;
            var newCell = e.NewValue as ICellarCell;

            if (newCell == null)
            {
                return;
            }

            // Matched by BottleID rather than by reference because Bottles holds new
            // ObservableWineBottle wrappers, not the objects the cell refers to.
            if (newCell.BottleType != null)
            {
                layoutWindow.cboBottle.SelectedItem
                    = layoutWindow.Bottles.FirstOrDefault(
                        b => b.BottleID == newCell.BottleType.BottleID);
            }
            else
            {
                layoutWindow.cboBottle.SelectedItem = null;
            }
        }
        #endregion

        public WinCellarLayouts()
        {
            InitializeComponent();

            // Starts the bottle load at once; layouts are loaded later, from Window_Loaded, so
            // both reads can run at the same time.
            RefreshBottles();
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Goes through the Refresh command binding so loading uses the same path as the
            // reloads after save, copy and delete.
            NavigationCommands.Refresh.Execute(null, this);
        }

        /// <summary>
        /// Refreshes the bottle templates from the database.
        /// </summary>
        private void RefreshBottles()
        {
            var bwork = new BackgroundWorker();
            List<IWineBottle> baseBottles = null;

            bwork.DoWork += (s, dwe) => {
                var db = new SqLiteDal();
                baseBottles = db.GetWineBottles();
            };

            bwork.RunWorkerCompleted += (s, rwe) => {
                if (rwe.Error == null)
                {
                    // Each template is wrapped in an ObservableWineBottle; the list is replaced,
                    // not refilled, so the combo is pointed at the new collection.
                    this.Bottles = new ObservableCollection<IWineBottle>(baseBottles.Select(b => new ObservableWineBottle(b)));
                    this.cboBottle.ItemsSource = Bottles;
                }
                else
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }
            };

            bwork.RunWorkerAsync();
        }

        /// <summary>
        /// Refreshes the cellar layouts from the database.
        /// </summary>
        void RefreshLayouts(object sender, RoutedEventArgs e)
        {
            var bwork = new BackgroundWorker();
            List<ICellarLayout> baseLayouts = null;
            // Captured before the reload because the refreshed list contains new wrapper objects,
            // so the old selection can only be found again by LayoutID.
            ICellarLayout oldSelectedLayout = SelectedLayout;

            bwork.DoWork += (s, dwe) => {
                var db = new SqLiteDal();
                
                // get the bottles on the main thread so the cells
                // will reference the correct bottles
                this.Dispatcher.Invoke((Action)(() =>
                {
                    dwe.Result = db.GetCellarLayouts();
                }));
            };

            bwork.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe)
            {
                if (rwe.Error == null)
                {
                    baseLayouts = rwe.Result as List<ICellarLayout>;
                    this.Layouts = new ObservableCollection<ICellarLayout>(
                        baseLayouts.Select(l => new ObservableCellarLayout(l)));

                    // A first choice is always made; if the store has no layouts, an Untitled
                    // placeholder with an empty LayoutID is added so Save will treat it as new.
                    if (Layouts.Any())
                    {
                        SelectedLayout = Layouts.First();
                    }
                    else
                    {
                        var layout = new ObservableCellarLayout
                        {
                            LayoutID = string.Empty,
                            Name = I18nUtils.GetString("Strings", "Untitled")
                        };
                        Layouts.Add(layout);
                        SelectedLayout = layout;
                    }

                    // Overrides the first-item choice when the earlier layout still exists.
                    // Example: selected "a", reload returns [x, a]; SelectedLayout becomes x, then
                    // a.
                    if (oldSelectedLayout != null)
                    {
                        if (Layouts.Any(l => l.LayoutID == oldSelectedLayout.LayoutID))
                        {
                            SelectedLayout = Layouts.FirstOrDefault(l => l.LayoutID == oldSelectedLayout.LayoutID);
                        }
                    }

                    // Pushes the selection into the combo again, since the items source and the
                    // selected item are both replaced during this reload.
                    cboLocation.GetBindingExpression(Selector.SelectedItemProperty).UpdateTarget();
                }
                else
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }
            };

            bwork.RunWorkerAsync();
        }

        #region command handlers

        void IsLayoutSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.IsLoaded && (SelectedLayout != null);
        }

        void IsCellSelected(object sender, CanExecuteRoutedEventArgs e)
        {
            // Before the window is loaded CanExecute is left at its default of false.
            if (this.IsLoaded)
            {
                var param = Convert.ToString(e.Parameter);
                if (param == "cell")
                {
                    e.CanExecute = wineLocationView.SelectedCell != null;
                }
                else
                {
                    // Without the "cell" parameter the toolbar Delete Layout button is enabled
                    // whenever a layout is selected.
                    e.CanExecute = SelectedLayout != null;
                }
            }
        }

        void CanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void AddCell(object sender, ExecutedRoutedEventArgs e)
        {
            // Convert.ToString turns the null parameter of the New Layout button into an empty
            // string, which falls through to the default case.
            var param = Convert.ToString(e.Parameter);

            switch (param)
            {
                // add a bottle
                case "cell":
                    if (SelectedLayout != null)
                    {
                        // New cells always start with the first bottle template; with no templates
                        // loaded the user is told and nothing is added.
                        var bottle = Bottles.FirstOrDefault();

                        if (bottle == null)
                        {
                            DialogBox.ShowAlert(this,
                                "You must add a bottle template before adding cells",
                                I18nUtils.GetString("Errors", "Error"));
                            return;
                        }

                        var cell = new ObservableCellarCell
                        {
                            LayoutID = SelectedLayout.LayoutID,
                            BottleType = bottle,
                        };

                        var cellCenter = SelectedLayout.GetCenter(cell);
                        cell.X = cellCenter.X;
                        cell.Y = cellCenter.Y;
                        // The cell takes its size from the template, after its position has been
                        // taken from the layout's GetCenter.
                        cell.Width = bottle.Width;
                        cell.Height = bottle.Height;

                        SelectedLayout.Cells.Add(cell);
                    }
                    break;

                // add a layout
                default:
                    // The new layout is only selected, not added to Layouts; its empty LayoutID
                    // makes Save insert it and create an ID.
                    var layout = new ObservableCellarLayout() { LayoutID = string.Empty };
                    
                    SelectedLayout = layout;
                    break;
            }
        }

        void DeleteCell(object sender, ExecutedRoutedEventArgs e)
        {
            var param = Convert.ToString(e.Parameter);

            switch (param)
            {
                case "cell":
                    if (wineLocationView.SelectedCell != null && SelectedLayout != null)
                    {
                        SelectedLayout.Cells.Remove(wineLocationView.SelectedCell);
                    }
                    break;

                default:
                    var prompt = 
                        I18nUtils.GetString("Strings", "DeleteLayoutPrompt");
                    var caption =
                        I18nUtils.GetString("Strings", "ConfirmDeletion");

                    // No is the default button, so pressing Enter keeps the layout.
                    var result = DialogBox.Show(this, prompt, caption,
                        DialogBoxType.YesNo, DialogBoxIcon.Question, DialogBoxButton.No);

                    if (result == DialogBoxButton.Yes)
                    {
                        var bg = new BackgroundWorker();

                        // Captured on the UI thread so the worker deletes the layout that was
                        // selected when the user confirmed.
                        var layout = this.SelectedLayout;
                        bg.DoWork += (s, dwe) =>
                        {
                            SqLiteDal db = new SqLiteDal();
                            db.DeleteCellarLayout(layout);
                        };

                        bg.RunWorkerCompleted += (s, rwe) =>
                        {
                            if (rwe.Error != null)
                            {
                                DialogBox.ShowAlert(this,
                                    I18nUtils.GetString("Errors", "ErrorDeletingFmt", rwe.Error.Message),
                                    I18nUtils.GetString("Errors", "Error"));
                            }
                            else
                            {
                                // On success the list is reloaded; the deleted ID is gone, so the
                                // first remaining layout, or a new placeholder, is selected.
                                NavigationCommands.Refresh.Execute(null, this);
                            }
                        };

                        bg.RunWorkerAsync();
                    }
                    break;
            }
        }

        void MoveUp(object sender, ExecutedRoutedEventArgs e)
        {
            if (wineLocationView.SelectedCell != null)
            {
                // Each arrow press moves the cell 10 units through the layout's own move method.
                SelectedLayout.MoveCellUp(wineLocationView.SelectedCell, 10);
            }
        }

        void MoveDown(object sender, ExecutedRoutedEventArgs e)
        {
            if (wineLocationView.SelectedCell != null)
            {
                SelectedLayout.MoveCellDown(wineLocationView.SelectedCell, 10);
            }
        }

        void MoveLeft(object sender, ExecutedRoutedEventArgs e)
        {
            if (wineLocationView.SelectedCell != null)
            {
                SelectedLayout.MoveCellLeft(wineLocationView.SelectedCell, 10);
            }
        }

        void MoveRight(object sender, ExecutedRoutedEventArgs e)
        {
            if (wineLocationView.SelectedCell != null)
            {
                SelectedLayout.MoveCellRight(wineLocationView.SelectedCell, 10);
            }
        }

        void RotateLeft(object sender, ExecutedRoutedEventArgs e)
        {
            if (wineLocationView.SelectedCell != null)
            {
                // Rotation steps are a quarter turn: -90 for left and 90 for right.
                SelectedLayout.RotateCell(wineLocationView.SelectedCell, -90);
            }
        }

        void RotateRight(object sender, ExecutedRoutedEventArgs e)
        {
            if (wineLocationView.SelectedCell != null)
            {
                SelectedLayout.RotateCell(wineLocationView.SelectedCell, 90);
            }
        }

        void CreateCopy(object sender, ExecutedRoutedEventArgs e)
        {
            var bwork = new BackgroundWorker();
            // The copy is written in the background and the reload afterwards keeps the source
            // layout selected, since its LayoutID still exists.
            ICellarLayout layout = SelectedLayout;

            bwork.DoWork += (s, dwe) =>
            {
                var db = new SqLiteDal();
                Dispatcher.Invoke((Action)(() =>
                {
                    db.CreateCellarLayoutCopy(layout);
                }));
            };

            bwork.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error != null)
                {
                    DialogBox.ShowAlert(this,
                        I18nUtils.GetString("Errors", "ErrorSaving") + ": " + rwe.Error.Message,
                        I18nUtils.GetString("Errors", "Error"));
                }
                else
                {
                    NavigationCommands.Refresh.Execute(null, this);
                }
            };

            bwork.RunWorkerAsync();
        }

        void Save(object sender, ExecutedRoutedEventArgs e)
        {
            // Validation runs on the UI thread first so an invalid layout never starts a worker.
            if (!ValidateLayout()) return;            

            var bwork = new BackgroundWorker();
            ICellarLayout layout = this.SelectedLayout;

            bwork.DoWork += (s, dwe) =>
            {
                var db = new SqLiteDal();

                // The layout object is bound to the window's controls, so it is read and changed
                // on the UI thread; the worker thread only waits for the invoke to finish.
                Dispatcher.Invoke((Action)(() =>
                {
                    // new layout
                    if (string.IsNullOrEmpty(layout.LayoutID))
                    {
                        // An empty LayoutID marks an unsaved layout; it gets a generated ID before
                        // it is inserted, so later saves take the edit path.
                        layout.LayoutID = Utils.GenID(true);
                        try
                        {
                            db.AddCellarLayouts(new[] { layout });
                        }
                        catch
                        {
                            layout.LayoutID = string.Empty;
                            throw;
                        }
                    }
                    else
                    {
                        db.EditCellarLayout(layout);
                    }
                }));
            };

            bwork.RunWorkerCompleted += (s, rwe) =>
            {
                if (rwe.Error == null)
                {
                    // Reassigned so the Refresh handler captures this layout, now with its ID, and
                    // reselects its reloaded copy.
                    this.SelectedLayout = layout;
                    NavigationCommands.Refresh.Execute(null, this);
                }
                else
                {
                    DialogBox.ShowAlert(this, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                }
            };

            bwork.RunWorkerAsync();
        }

        private bool ValidateLayout()
        {
            bool valid = true;

            // Checks stop at the first failure, so only one alert is shown and focus goes to the
            // field at fault. Example: name "Rack", width 0, height 5 fails the size check and
            // focuses the width box.
            if (string.IsNullOrEmpty(SelectedLayout.Name))
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "NameIsRequired"), I18nUtils.GetString("Errors", "Error"));
                valid = false;
                txtName.Focus();
            }
            else if (SelectedLayout.Width <= 0 || SelectedLayout.Height <= 0)
            {
                DialogBox.ShowAlert(this, 
                    I18nUtils.GetString("Errors", "WidthHeightIntegersGtFmt", "0"), 
                    I18nUtils.GetString("Errors", "Error"));
                valid = false;
                txtLayoutWidth.Focus();
            }

            return valid;
        }

        void ShowHelp(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the help page at the layouts section.
            WPFUtils.OpenHelp("Cellar.Manager.html#layouts");
        }

        void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        void cboBottle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var bottle = this.cboBottle.SelectedItem as IWineBottle;
            // A null item, set when the selected cell has no bottle, changes nothing on the cell.
            if (bottle == null || this.SelectedCell == null) return;
            // Picking a template resizes the cell to that template; because SelectedCell_Changed
            // also sets this combo's item, selecting another cell can run this and reset that cell
            // to its template size.
            this.SelectedCell.BottleType = bottle;
            this.SelectedCell.Width = bottle.Width;
            this.SelectedCell.Height = bottle.Height;
        }
    }
}

/*
 * Opens the add or edit wine window around an IWine and keeps the state that its handlers share.
 * Every constructor ends in the (wine, focusSnapshots) overload, which builds the UI and sets
 * Wine. Setting Wine sets the DataContext and loads the wine's pairings and suppliers in the
 * background. The other constructors then add snapshot paths or choose the first tab.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.WPF;
using Microsoft.Win32;

namespace PelteDex
{
    public partial class WinAddWine
    {
        #region Constants

        /// <summary>
        /// Position of the Pairings tab in tbcTabs; the handlers' case branches use it, and Ctrl+5
        /// the same number.
        /// </summary>
        public const Int32 IdxPairings = 5;

        /// <summary>
        /// Position of the Suppliers tab in tbcTabs; the handlers' case branches use it, and Ctrl+2
        /// the same number.
        /// </summary>
        public const Int32 IdxSuppliers = 2;

        #endregion

        #region Private Fields

        /// <summary>
        /// Snapshots removed in the window; their stored records are deleted only when Save runs.
        /// </summary>
        private readonly List<IWineImage> snapshotsPendingDeletion;

        /// <summary>
        /// Categories keyed by name; filled when the window loads and extended by AddCategory.
        /// </summary>
        private ObservableDictionary<String, ObservableAssignedRecipeCategory> availableCategories;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Chooses which available pairings the filter shows; the default shows all of them.
        /// </summary>
        public static readonly DependencyProperty AvailablePairingsDisplayModeProperty =
            DependencyProperty
                .Register(
                "AvailablePairingDisplayMode",
                typeof(AvailablePairingsDisplayMode),
                typeof(WinAddWine),
                new UIPropertyMetadata(AvailablePairingsDisplayMode.All));

        /// <summary>
        /// Pairings shown in the Current list; the wine's own list holds copies of them.
        /// </summary>
        public static readonly DependencyProperty PairingsProperty =
            DependencyProperty
                .Register(
                    "Pairings", typeof(System.Collections.ObjectModel.ObservableCollection<IDbPairing>),
                    typeof(WinAddWine),
                    new UIPropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<IDbPairing>()));

        public static readonly DependencyProperty SuppliersProperty =
            DependencyProperty
                .Register(
                    "Suppliers", typeof(System.Collections.ObjectModel.ObservableCollection<ISupplier>), typeof(WinAddWine),
                    new UIPropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<ISupplier>()));

        #endregion

        #region Constructor(s)

        public WinAddWine(IWine wine)
            : this(
                wine, false)
        {
        }

        public WinAddWine(IWine wine, IEnumerable<String> snapshotsToAdd)
            : this(
                wine, false)
        {
            // The paths are added once the window is Loaded, because AddSnapshot's CanExecute
            // requires IsLoaded. Each path is put in the path box and the command stores it and
            // clears the box.
            this.Loaded += (s, e) =>
            {
                foreach (var snap in snapshotsToAdd)
                {
                    this.txtSnapshotPath.Text = snap;

                    PelteDexCommands.AddSnapshot
                        .Execute(
                            null,
                            this);
                }

                // A wine that already has a name opens on the Snapshots tab.
                if (wine.Name.Length > 0)
                {
                    this.tbcTabs.SelectedItem =
                        this.tabSnapshots;
                }
            };
        }

        public WinAddWine(EditWineEventArgs args)
            : this(
                args.Wine, false)
        {
            // ParentTab selects the top tab and ChildTab the inner tab; for example 5 and 1 open
            // Pairings, then Available.
            if (args.ParentTab != null)
            {
                this.tbcTabs.SelectedIndex =
                    args
                        .ParentTab
                        .Value;

                switch (args.ParentTab)
                {
                    case WinAddWine.IdxPairings:
                        if (args.ChildTab != null)
                        {
                            this.tbcPairings.SelectedIndex =
                                args
                                    .ChildTab
                                    .Value;
                        }
                        break;

                    case WinAddWine.IdxSuppliers:
                        if (args.ChildTab != null)
                        {
                            this.tbcSuppliers.SelectedIndex =
                                args
                                    .ChildTab
                                    .Value;
                        }
                        break;
                }
            }
        }

        public WinAddWine(IWine wine, Boolean focusSnapshots)
        {
            this.InitializeComponent();
            // An ObservableWine is used as it is; any other IWine is wrapped.
            this.Wine = wine as ObservableWine ?? new ObservableWine(wine);

            if (wine.Name.Length > 0)
            {
                // A non-empty name means an existing wine, so the title switches to the edit text.
                this.Title = I18nUtils.GetString("Strings", "EditWine");
            }

            // listen for pasted images...
            DataObject.AddPastingHandler(this, this.Window_Pasted);

            this.snapshotsPendingDeletion = new List<IWineImage>();

            if (focusSnapshots)
            {
                this.tbcTabs.SelectedItem =
                    this.tabSnapshots;
            }
        }

        #endregion

        #region NotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // Create the OnPropertyChanged method to raise the event
        protected virtual void OnPropertyChanged(String strPropertyName)
        {
            // The handler is copied to a local first, so a handler removed between the check and
            // the call does not cause a null call.
            var p = this.PropertyChanged;
            if (p != null)
            {
                p(this,
                    new System.ComponentModel.PropertyChangedEventArgs(
                        strPropertyName));
            }
        }

        #endregion
    }
}

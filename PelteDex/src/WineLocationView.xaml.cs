/*
 * Provides a cellar view control built around the lstCells ListBox, exposing dependency properties
 * for a read-only flag, a context-menu switch, the selected layout and the selected cell. The
 * context-menu switch acts on the control directly by swapping lstCells' menu, while the layout
 * and cell callbacks cast the new value to the concrete CellarLayout and CellarCell types.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PelteDex.Core;
using PelteDex.Shared;
using Galrador.WPF;

namespace PelteDex
{
    /// <summary>
    /// Interaction logic for WineLocationView.xaml
    /// </summary>
    public partial class WineLocationView
    {
        #region DPs

        /// <summary>
        /// Default false, with no change callback, so setting it does not touch lstCells here.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof (bool),
            typeof(WineLocationView), new UIPropertyMetadata(false));

        public event RequestNavigateEventHandler RequestNavigate;

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty ShowContextMenuProperty =
            DependencyProperty.Register("ShowContextMenu", typeof (bool),
            typeof (WineLocationView),
            new UIPropertyMetadata(false, ShowContextMenu_Changed));

        /// <summary>
        /// Looks the menu up by key in this control's own Resources; the as-cast yields null when
        /// the key holds something else, leaving lstCells with no menu. At the default false the
        /// callback never runs, so the ListBox keeps whatever menu its XAML gives it.
        /// </summary>
        private static void ShowContextMenu_Changed(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wlv = (WineLocationView)d;
            var show = Convert.ToBoolean(e.NewValue);
            wlv.lstCells.ContextMenu = show
                ? wlv.Resources["lstCellsContextMenu"] as ContextMenu
                : null;
        }

        public bool ShowContextMenu
        {
            get { return (bool)GetValue(ShowContextMenuProperty); }
            set { SetValue(ShowContextMenuProperty, value); }
        }

        public static readonly DependencyProperty SelectedLayoutProperty =
            DependencyProperty.Register("SelectedLayout",
            typeof(ICellarLayout), typeof(WineLocationView),
            new UIPropertyMetadata(null, Layout_Changed));

        private static void Layout_Changed(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public ICellarLayout SelectedLayout
        {
            get { return GetValue(SelectedLayoutProperty) as ICellarLayout; }
            set { SetValue(SelectedLayoutProperty, value); }
        }

        /// <summary>
        /// Makes CommandManager raise RequerySuggested so that bound commands evaluate CanExecute
        /// again.
        /// </summary>
        private void RefreshCanExecute()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        public static readonly DependencyProperty SelectedCellProperty =
            DependencyProperty.Register("SelectedCell", typeof (ICellarCell),
            typeof (WineLocationView),
            new UIPropertyMetadata(null, SelectedCell_Changed));

        private static void SelectedCell_Changed(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public ICellarCell SelectedCell
        {
            get { return GetValue(SelectedCellProperty) as ICellarCell; }
            set { SetValue(SelectedCellProperty, value); }
        }
        #endregion

        public WineLocationView()
        {
            // Builds lstCells from the XAML; ShowContextMenu_Changed uses lstCells, so a value can
            // only take effect once this has run.
            InitializeComponent();
        }
    }
}

/*
 * Stand-in for Xceed DataGrid for WPF's DataGridCollectionViewSource: a WPF CollectionViewSource whose
 * views are DataGridCollectionView, and which raises the edit events of the view it made.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridCollectionViewSource : CollectionViewSource
    {
        static DataGridCollectionViewSource()
        {
            CollectionViewTypeProperty.OverrideMetadata(typeof(DataGridCollectionViewSource),
                new FrameworkPropertyMetadata(typeof(DataGridCollectionView)));
        }

        public event EventHandler<DataGridCreatingNewItemEventArgs> CreatingNewItem;
        public event EventHandler<DataGridCommittingNewItemEventArgs> CommittingNewItem;
        public event EventHandler<DataGridItemHandledEventArgs> CancelingNewItem;
        public event EventHandler<DataGridRemovingItemEventArgs> RemovingItem;
        public event EventHandler<DataGridItemEventArgs> EditCommitted;

        internal bool HasCreatingNewItemHandler
        {
            get { return CreatingNewItem != null; }
        }

        internal bool HasCommittingNewItemHandler
        {
            get { return CommittingNewItem != null; }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ViewProperty)
            {
                DataGridCollectionView oldView = e.OldValue as DataGridCollectionView;
                if (oldView != null && oldView.ParentSource == this)
                    oldView.ParentSource = null;
                DataGridCollectionView newView = e.NewValue as DataGridCollectionView;
                if (newView != null)
                    newView.ParentSource = this;
            }
        }

        internal void OnCreatingNewItem(DataGridCreatingNewItemEventArgs e)
        {
            if (CreatingNewItem != null)
                CreatingNewItem(this, e);
        }

        internal void OnCommittingNewItem(DataGridCommittingNewItemEventArgs e)
        {
            if (CommittingNewItem != null)
                CommittingNewItem(this, e);
        }

        internal void OnCancelingNewItem(DataGridItemHandledEventArgs e)
        {
            if (CancelingNewItem != null)
                CancelingNewItem(this, e);
        }

        internal void OnRemovingItem(DataGridRemovingItemEventArgs e)
        {
            if (RemovingItem != null)
                RemovingItem(this, e);
        }

        internal void OnEditCommitted(DataGridItemEventArgs e)
        {
            if (EditCommitted != null)
                EditCommitted(this, e);
        }
    }
}

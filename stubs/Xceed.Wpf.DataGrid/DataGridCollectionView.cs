/*
 * Stand-in for Xceed DataGrid for WPF's DataGridCollectionView: a WPF ListCollectionView over the source
 * list whose edits raise the Xceed events, on the view and on the DataGridCollectionViewSource that made
 * it. A new item comes from CreatingNewItem when a handler supplies one. On commit the item is taken
 * back out of the source and CommittingNewItem is raised: a handler that marks it Handled has added it
 * itself, a cancel drops it, and otherwise the view adds it. CancelingNewItem precedes dropping a new
 * item, RemovingItem (which may cancel, or be Handled) precedes a removal, and EditCommitted follows a
 * committed edit of an existing item.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridCollectionView : ListCollectionView, IEditableCollectionView
    {
        public DataGridCollectionView(IEnumerable collection)
            : base(collection as IList ?? collection.Cast<object>().ToList())
        {
        }

        public event EventHandler<DataGridCreatingNewItemEventArgs> CreatingNewItem;
        public event EventHandler<DataGridCommittingNewItemEventArgs> CommittingNewItem;
        public event EventHandler<DataGridItemHandledEventArgs> CancelingNewItem;
        public event EventHandler<DataGridRemovingItemEventArgs> RemovingItem;
        public event EventHandler<DataGridItemEventArgs> EditCommitted;

        internal DataGridCollectionViewSource ParentSource { get; set; }

        private IList Source
        {
            get { return (IList)SourceCollection; }
        }

        bool IEditableCollectionView.CanAddNew
        {
            get
            {
                bool supplied = CreatingNewItem != null || (ParentSource != null && ParentSource.HasCreatingNewItemHandler);
                return CanAddNew || (supplied && CanAddNewItem);
            }
        }

        object IEditableCollectionView.AddNew()
        {
            DataGridCreatingNewItemEventArgs e = new DataGridCreatingNewItemEventArgs(this);
            Raise(CreatingNewItem, e);
            if (ParentSource != null)
                ParentSource.OnCreatingNewItem(e);
            if (e.Handled && e.NewItem != null)
                return AddNewItem(e.NewItem);
            return AddNew();
        }

        void IEditableCollectionView.CommitNew()
        {
            object item = CurrentAddItem;
            CommitNew();
            bool handled = CommittingNewItem != null || (ParentSource != null && ParentSource.HasCommittingNewItemHandler);
            if (item == null || !handled)
                return;

            Source.Remove(item);
            DataGridCommittingNewItemEventArgs e = new DataGridCommittingNewItemEventArgs(this, item);
            Raise(CommittingNewItem, e);
            if (ParentSource != null)
                ParentSource.OnCommittingNewItem(e);
            if (!e.Cancel && !e.Handled)
                Source.Add(item);
        }

        void IEditableCollectionView.CancelNew()
        {
            object item = CurrentAddItem;
            if (item != null)
            {
                DataGridItemHandledEventArgs e = new DataGridItemHandledEventArgs(this, item);
                Raise(CancelingNewItem, e);
                if (ParentSource != null)
                    ParentSource.OnCancelingNewItem(e);
            }
            CancelNew();
        }

        void IEditableCollectionView.Remove(object item)
        {
            RemoveItem(item, IndexOf(item));
        }

        void IEditableCollectionView.RemoveAt(int index)
        {
            RemoveItem(GetItemAt(index), index);
        }

        void IEditableCollectionView.CommitEdit()
        {
            object item = CurrentEditItem;
            CommitEdit();
            if (item == null)
                return;

            DataGridItemEventArgs e = new DataGridItemEventArgs(this, item);
            Raise(EditCommitted, e);
            if (ParentSource != null)
                ParentSource.OnEditCommitted(e);
        }

        private void RemoveItem(object item, int index)
        {
            DataGridRemovingItemEventArgs e = new DataGridRemovingItemEventArgs(this, item, index);
            Raise(RemovingItem, e);
            if (ParentSource != null)
                ParentSource.OnRemovingItem(e);
            if (!e.Cancel && !e.Handled)
                Remove(item);
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
                handler(this, e);
        }
    }
}

/*
 * Stand-in for Xceed DataGrid for WPF's collection view event data.
 */
using System;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridItemEventArgs : EventArgs
    {
        public DataGridItemEventArgs(DataGridCollectionView collectionView, object item)
        {
            CollectionView = collectionView;
            Item = item;
        }

        public DataGridCollectionView CollectionView { get; private set; }

        public object Item { get; private set; }
    }

    public class DataGridItemHandledEventArgs : DataGridItemEventArgs
    {
        public DataGridItemHandledEventArgs(DataGridCollectionView collectionView, object item)
            : base(collectionView, item)
        {
        }

        public bool Handled { get; set; }
    }

    public class DataGridRemovingItemEventArgs : DataGridItemHandledEventArgs
    {
        public DataGridRemovingItemEventArgs(DataGridCollectionView collectionView, object item, int index)
            : base(collectionView, item)
        {
            Index = index;
        }

        public int Index { get; private set; }

        public bool Cancel { get; set; }
    }

    public class DataGridCreatingNewItemEventArgs : EventArgs
    {
        public DataGridCreatingNewItemEventArgs(DataGridCollectionView collectionView)
        {
            CollectionView = collectionView;
        }

        public DataGridCollectionView CollectionView { get; private set; }

        public object NewItem { get; set; }

        public bool Handled { get; set; }
    }

    public class DataGridCommittingNewItemEventArgs : EventArgs
    {
        public DataGridCommittingNewItemEventArgs(DataGridCollectionView collectionView, object item)
        {
            CollectionView = collectionView;
            Item = item;
            Index = -1;
            NewCount = collectionView.Count;
        }

        public DataGridCollectionView CollectionView { get; private set; }

        public object Item { get; private set; }

        /// <summary>
        /// Nothing in this stub reads Index or NewCount back after the handlers run, while Xceed's
        /// view relies on a handler that adds the item itself to set both.
        /// </summary>
        public int Index { get; set; }

        public int NewCount { get; set; }

        public bool Cancel { get; set; }

        public bool Handled { get; set; }
    }
}

using System;
using System.Linq;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace OPCNet.ViewModel
{
    /// <summary>
    /// Event data raised before an item is inserted; a handler can set Cancel to keep the item out
    /// of the collection.
    /// </summary>
    public class NotifyCollectionAdditingEventArgs : EventArgs
    {
        public object Item { get; private set; }

        public int Index { get; private set; }

        public bool Cancel { get; set; }

        public NotifyCollectionAdditingEventArgs(int index, object item)
        {
            Item = item;
            Index = index;
            Cancel = false;
        }
    }

    public delegate void NotifyCollectionAdditingEventHandler(object sender, NotifyCollectionAdditingEventArgs e);

    public class MyObservableCollection<T> : ObservableCollection<T>
    {
        public event NotifyCollectionAdditingEventHandler CollectionAdditing;
        
        /// <summary>
        /// Clearing raises a Remove with its index for each item, once it has left, instead of the
        /// usual Reset, so listeners learn which items left; collection views accept only such
        /// single-item removes. The items are removed from the last one, so the earlier indexes hold.
        /// </summary>
        protected override void ClearItems()
        {
            // Throws if a CollectionChanged handler is still running and tries to change this
            // collection.
            CheckReentrancy();
            var changedItems = this.Items.ToList();
            for (var index = changedItems.Count - 1; index >= 0; index--)
            {
                this.Items.RemoveAt(index);
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, changedItems[index], index);
            }
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
        }

        /// <summary>
        /// A method to notify lisetners of a collectionchange.
        /// </summary>
        /// <param name="action">The action to notify about.</param>
        /// <param name="item">The items affected by this change.</param>
        /// <param name="index">The location where the change occured.</param>
        private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
        }

        private void OnCollectionChanged(NotifyCollectionChangedAction action, System.Collections.IList changedItems)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, changedItems));
        }

        /// <summary>
        /// Handlers run in order and share one args object, so a later handler can undo Cancel set
        /// by an earlier one.
        /// </summary>
        protected virtual void OnCollectionAdditing(NotifyCollectionAdditingEventArgs e)
        {
            CollectionAdditing?.Invoke(this, e);
        }

        /// <summary>
        /// When any handler cancels, the item is not inserted and no change or Count notification
        /// is raised.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            var args = new NotifyCollectionAdditingEventArgs(index, item);
            OnCollectionAdditing(args);
            if (args.Cancel)
            {
                return;
            }
            base.InsertItem(index, item);
        }
    }
}

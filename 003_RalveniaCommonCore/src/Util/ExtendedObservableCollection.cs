using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Ralvenia.Common.Core.Util
{
    /// <summary>
    /// An observable collection that adds or removes many items with a single Reset
    /// notification instead of one per item.
    /// </summary>
    public class ExtendedObservableCollection<T> : ObservableCollection<T>
    {
        public ExtendedObservableCollection()
        {
        }

        public ExtendedObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            // Throws if this is called from a CollectionChanged handler while other handlers are
            // listening.
            CheckReentrancy();
            foreach (T item in items)
            {
                // Adding to Items bypasses InsertItem, so no per-item events are raised.
                Items.Add(item);
            }

            // Raised even when items is empty.
            RaiseReset();
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            // Copied first so that items may be this collection itself.
            foreach (T item in new List<T>(items))
            {
                // Removes the first equal occurrence of each item; items that are not present are
                // skipped.
                Items.Remove(item);
            }

            RaiseReset();
        }

        private void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            // "Item[]" is the name under which indexer bindings listen for changes.
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}

using System;
using System.Collections.Generic;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.General.ViewModels.Statements
{
    /// <summary>
    /// Moves the selected item of a collection one place down. The collection is read through a
    /// delegate on each use, as the owner may replace it after a move; the move itself is left
    /// to the callback, which receives the old index, the new index and the item.
    /// </summary>
    public class CollectionMoveItemDownCommand<T> : CommandBase where T : class
    {
        private readonly Func<IList<T>> getCollection;
        private readonly Func<T> getSelection;
        private readonly Action<int, int, T> moveItem;

        public CollectionMoveItemDownCommand(Func<IList<T>> getCollection, Func<T> getSelection, Action<int, int, T> moveItem)
        {
            this.getCollection = getCollection;
            this.getSelection = getSelection;
            this.moveItem = moveItem;
        }

        protected override bool OnCanExecute()
        {
            var selection = getSelection();
            var items = getCollection();
            if (selection == null || items == null)
                return false;

            int index = items.IndexOf(selection);
            return index >= 0 && index < items.Count - 1;
        }

        protected override void OnExecute()
        {
            var selection = getSelection();
            int index = getCollection().IndexOf(selection);
            moveItem(index, index + 1, selection);
        }
    }
}

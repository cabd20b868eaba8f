using System;
using System.Collections.Generic;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
    /// <summary>
    /// Moves the selected item of a collection one place up. The move itself is left to the
    /// callback, which receives the old index, the new index and the item.
    /// </summary>
    public class CollectionMoveItemUpCommand<T> : CommandBase where T : class
    {
        private readonly IList<T> collection;
        private readonly Func<T> getSelection;
        private readonly Action<int, int, T> moveItem;
        private readonly Func<bool> canMove;

        public CollectionMoveItemUpCommand(IList<T> collection, Func<T> getSelection, Action<int, int, T> moveItem, Func<bool> canMove)
        {
            this.collection = collection;
            this.getSelection = getSelection;
            this.moveItem = moveItem;
            this.canMove = canMove;
        }

        protected override bool OnCanExecute()
        {
            var selection = getSelection();
            return selection != null && canMove() && collection.IndexOf(selection) > 0;
        }

        protected override void OnExecute()
        {
            var selection = getSelection();
            var index = collection.IndexOf(selection);
            moveItem(index, index - 1, selection);
        }
    }
}

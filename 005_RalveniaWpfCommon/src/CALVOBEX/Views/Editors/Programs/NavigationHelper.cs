/*
 * Keeps a history of caret positions for a SyntaxEditor and exposes back and forward commands over
 * it. Initialize must run before either command executes, because it stores the editor and
 * subscribes to selection changes on the active view. A selection change is recorded only when the
 * caret lands at least 20 characters from the most recent entry; recording one clears the forward
 * history. Going back moves the top entry to the forward stack and puts the caret on the entry
 * beneath it, and going forward moves an entry the other way.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Programs
{

    public class NavigationHelper
    {
        private SyntaxEditor syntaxEditor;

        public DelegateCommand NavigateBackwardCommand { get; private set; }
        public DelegateCommand NavigateForwardCommand { get; private set; }

        /// <summary>
        /// The top of this stack is the most recently recorded or navigated position; the entries
        /// under it are older positions.
        /// </summary>
        private readonly Stack<TextSnapshotOffset> backwardStack = new();
        /// <summary>
        /// Holds positions left by going back, newest on top; any new recorded movement empties it.
        /// </summary>
        private readonly Stack<TextSnapshotOffset> forwardStack = new();

        /// <summary>
        /// The backward history keeps at most 30 entries; caret moves shorter than 20 characters
        /// are not recorded.
        /// </summary>
        private const int MaxHistoryLimit = 30;
        private const int MinMovementDistance = 20;

        public NavigationHelper()
        {
            NavigateBackwardCommand = new DelegateCommand(OnNavigateBackward, CanNavigateBackward);
            NavigateForwardCommand = new DelegateCommand(OnNavigateForward, CanNavigateForward);

        }

        public void Initialize(SyntaxEditor syntaxEditor)
        {
            this.syntaxEditor = syntaxEditor;
            // Only the view that is active at this moment is subscribed; a view that becomes
            // active later is not.
            syntaxEditor.ActiveView.SelectionChanged += SyntaxEditor_SelectionChanged;
        }

        private void UpdateCommandStatus()
        {
            NavigateBackwardCommand.RaiseCanExecuteChanged();
            NavigateForwardCommand.RaiseCanExecuteChanged();
        }

        private void SyntaxEditor_SelectionChanged(object sender, EditorViewSelectionEventArgs e)
        {
            int caretOffset = this.syntaxEditor.ActiveView.Selection.CaretOffset;
            ITextSnapshot currentSnapshot = this.syntaxEditor.Document.CurrentSnapshot;
            TextSnapshotOffset currentOffset = new TextSnapshotOffset(currentSnapshot, caretOffset);

            // When the caret is set by a navigation command it matches the stack top, so the
            // distance is zero and nothing is recorded, which keeps the forward history intact.
            if (backwardStack.Count == 0 || ShouldTrackNewPosition(backwardStack.Peek(), currentOffset))
            {
                this.backwardStack.Push(currentOffset);
                LimitStackSize(backwardStack);
                this.forwardStack.Clear();
            }

            UpdateCommandStatus();
        }

        private bool ShouldTrackNewPosition(TextSnapshotOffset previousOffset, TextSnapshotOffset currentOffset)
        {
            // Offsets are compared as raw numbers even when their snapshots differ. For example,
            // with the top at 100, a caret at 115 is ignored and a caret at 120 is recorded.
            return previousOffset != currentOffset && Math.Abs(previousOffset.Offset - currentOffset.Offset) >= MinMovementDistance;
        }

        private void LimitStackSize(Stack<TextSnapshotOffset> stack)
        {
            if (stack.Count > MaxHistoryLimit)
            {
                // A stack enumerates from the top, so after reversing, index 0 is the oldest
                // entry. Removing it and pushing the rest back in order drops that one entry and
                // keeps the order, so a 31st push leaves 30 entries.
                List<TextSnapshotOffset> list = new(stack);
                list.Reverse();
                list.RemoveAt(0);
                stack.Clear();
                foreach (TextSnapshotOffset item in list)
                {
                    stack.Push(item);
                }
            }
        }

        private bool CanNavigateBackward()
        {
            // At least two entries are needed, because the top is where the caret already is and
            // going back targets the entry under it.
            return backwardStack.Count > 1;
        }

        private void OnNavigateBackward()
        {
            if (backwardStack.Count > 1)
            {
                // The current position moves to the forward stack, and the entry left on top
                // becomes both the caret target and the new current position.
                TextSnapshotOffset offsetToMove = backwardStack.Pop();
                forwardStack.Push(offsetToMove);

                TextSnapshotOffset navigateTo = backwardStack.Peek();
                syntaxEditor.ActiveView.Selection.CaretOffset = navigateTo;
                syntaxEditor.ActiveView.Scroller.ScrollToCaret();
                syntaxEditor.Focus();

            }
            UpdateCommandStatus();
        }

        private bool CanNavigateForward()
        {
            return forwardStack.Count >= 1;
        }

        private void OnNavigateForward()
        {
            if (forwardStack.Count > 0)
            {
                TextSnapshotOffset offsetToMove = forwardStack.Pop();
                // This is pushed back before the caret moves, so the resulting selection change
                // sees the same position on top and does not record it.
                backwardStack.Push(offsetToMove);
                syntaxEditor.ActiveView.Selection.CaretOffset = offsetToMove;
                syntaxEditor.ActiveView.Scroller.ScrollToCaret();
                syntaxEditor.Focus();
            }
            UpdateCommandStatus();
        }
    }
}

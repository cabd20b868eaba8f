/*
 * Turns a pointer press on the editor's indicator margin into a breakpoint toggle on the program
 * document's view model. Only the press notification does any work; the other pointer
 * notifications are empty, so hover, move, wheel and release reach no further logic here.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Input;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Programs;
using System;
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Programs
{
    class DebuggingPointerInputEventSink : IEditorViewPointerInputEventSink
    {
        public DebuggingPointerInputEventSink() { }

        void IEditorViewPointerInputEventSink.NotifyPointerEntered(IEditorView view, InputPointerEventArgs e)
        { }

        void IEditorViewPointerInputEventSink.NotifyPointerExited(IEditorView view, InputPointerEventArgs e)
        { }

        void IEditorViewPointerInputEventSink.NotifyPointerHovered(IEditorView view, InputPointerEventArgs e)
        { }

        void IEditorViewPointerInputEventSink.NotifyPointerMoved(IEditorView view, InputPointerEventArgs e)
        { }

        void IEditorViewPointerInputEventSink.NotifyPointerPressed(IEditorView view, InputPointerButtonEventArgs e)
        {
            OnViewPointerPressed(view, e);
        }

        void IEditorViewPointerInputEventSink.NotifyPointerReleased(IEditorView view, InputPointerButtonEventArgs e)
        { }

        void IEditorViewPointerInputEventSink.NotifyPointerWheel(IEditorView view, InputPointerWheelEventArgs e)
        { }


        /// <summary>
        /// Virtual so a subclass can change or extend what a press does.
        /// </summary>
        protected virtual void OnViewPointerPressed(IEditorView view, InputPointerButtonEventArgs e)
        {
            // A press that another handler has already marked as handled is ignored, and a null
            // argument is ignored too.
            if (e == null || e.Handled)
            {
                return;
            }
            // Toggles breakpoints only for projects in controller memory whose editor DataContext is a
            // GplProgramDocumentData.
            if(view.SyntaxEditor.DataContext is not GplProgramDocumentData vm || vm.Project.Source != ProjectSource.RemoteMemory)
            {
                return;
            }    
            // Hit testing uses the press position relative to the view's visual element, so a
            // press in the text area or in any other margin falls through without toggling.
            var hitResults = view.SyntaxEditor.HitTest(e.GetPosition(view.VisualElement));
            if (hitResults.Type == ActiproSoftware.Windows.Controls.SyntaxEditor.HitTestResultType.ViewMarginItem
                && hitResults.ViewMargin.Key == "Indicator"
                && hitResults.ViewLine != null)
            {
                var line = hitResults.ViewLine.StartPosition.Line;
                vm.ToggleBreakpoint(line + 1);
            }
        }
    }
}

using System;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Wpf.Common.General.ViewModels.Editors;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation;

namespace Ralvenia.Wpf.Common.Resources.Services.Notification
{
    /// <summary>
    /// Passes UI requests from services and view models to whichever view has attached a handler;
    /// a request without a handler is dropped.
    /// </summary>
    public class UINotifier : IUINotifier
    {
        /// <summary>
        /// Each property holds one handler, and assigning it replaces the previous one. Only the
        /// view that attached last receives that request.
        /// </summary>
        public Action<GplProject, GplFile> OpenFileEditor { get; set; }
        public Action<GplProject, GplFile> CloseFileEditor { get; set; }
        /// <summary>
        /// This is the only request that returns a value. The view answers whether the given file
        /// of the given project has an editor open.
        /// </summary>
        public Func<GplProject, GplFile, bool> CheckFileEditorOpened { get; set; }
        public Action CloseOnlineEditors { get; set; }
        public Action<GplProject, GplFile> SaveFileEditor { get; set; }
        public Action<FileDocumentData> OpenFileViewer { get; set; }
        public Action<Boolean> SaveModeChanged { get; set; }
        public Action<GplProject, GplFile, GplProjectData> NavigateToProjectVariable { get; set; }
        public Action<GplProject, GplFile, VisualResourceLink> NavigateToVisualResourceLink { get; set; }
        public Action<FindResultBase> NavigateToFindResult { get; set; }
        public Action<FindResultBase, string> ReplaceFindResult { get; set; }
        public Action<CompilationErrorBase> NavigateToError { get; set; }
        public Action<GplProject, GplFile, int> NavigateToLine { get; set; }
        public Action ShowVisionToolProperties { get; set; }
        public Action UpdateFocusState { get; set; }
        public Action<DataLogSource, DataLog> ViewDataLog { get; set; }
        public Action CloseMemoryDataLogs { get; set; }

        /// <summary>
        /// Each On method calls its handler at once on the caller's thread. When no handler is
        /// attached the call does nothing and raises no error.
        /// </summary>
        public void OnOpenFileEditor(GplProject project, GplFile file) => OpenFileEditor?.Invoke(project, file);
        public void OnCloseFileEditor(GplProject project, GplFile file) => CloseFileEditor?.Invoke(project, file);
        /// <summary>
        /// With no handler attached, the editor counts as not open and the result is false. Callers
        /// cannot tell this apart from a real "closed" answer.
        /// </summary>
        public bool OnCheckFileEditorOpened(GplProject project, GplFile file) => CheckFileEditorOpened?.Invoke(project, file) ?? false;
        public void OnCloseOnlineEditors() => CloseOnlineEditors?.Invoke();
        public void OnSaveFileEditor(GplProject project, GplFile file) => SaveFileEditor?.Invoke(project, file);
        public void OnOpenFileViewer(FileDocumentData documentData) => OpenFileViewer?.Invoke(documentData);
        public void OnSaveModeChanged(Boolean mode) => SaveModeChanged?.Invoke(mode);
        public void OnNavigateToProjectVariable(GplProject project, GplFile file, GplProjectData data) => NavigateToProjectVariable?.Invoke(project, file, data);
        public void OnNavigateToVisualResourceLink(GplProject project, GplFile file, VisualResourceLink resourceLink) => NavigateToVisualResourceLink?.Invoke(project, file, resourceLink);
        public void OnNavigateToFindResult(FindResultBase result) => NavigateToFindResult?.Invoke(result);
        public void OnReplaceFindResult(FindResultBase result, string text) => ReplaceFindResult?.Invoke(result, text);
        public void OnNavigateToError(CompilationErrorBase error) => NavigateToError?.Invoke(error);
        public void OnNavigateToLine(GplProject project, GplFile file, int line) => NavigateToLine?.Invoke(project, file, line);
        public void OnShowVisionToolProperties() => ShowVisionToolProperties?.Invoke();
        public void OnUpdateFocusState() => UpdateFocusState?.Invoke();
        public void OnViewDataLog(DataLogSource dataLogSource, DataLog dataLog) => ViewDataLog?.Invoke(dataLogSource, dataLog);
        public void OnCloseMemoryDataLogs() => CloseMemoryDataLogs?.Invoke();
    }
}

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
	/// Represents a notification service for relaying UI events to the host application.
	/// </summary>
	public interface IUINotifier
	{
		/// <summary>
		/// Gets or sets the action for opening a project editor.
		/// </summary>
		Action<GplProject, GplFile> OpenFileEditor { get; set; }

		/// <summary>
		/// Gets or sets the action for closing a project editor.
		/// </summary>
		Action<GplProject, GplFile> CloseFileEditor { get; set; }

		/// <summary>
		/// Gets or sets the action for checking if file editor is opened
		/// </summary>
		Func<GplProject, GplFile, bool> CheckFileEditorOpened { get; set; }

		/// <summary>
		/// Gets or sets the action for closing online project editors.
		/// </summary>
		Action CloseOnlineEditors { get; set; }

		/// <summary>
		/// Gets or sets the action for saving a project editor.
		/// </summary>
		Action<GplProject, GplFile> SaveFileEditor { get; set; }

		/// <summary>
		/// Gets or sets the action for opening a file viewer.
		/// </summary>
		Action<FileDocumentData> OpenFileViewer { get; set; }

		/// <summary>
		/// Gets or sets the action for notifying of an edit mode change.
		/// </summary>
		Action<Boolean> SaveModeChanged { get; set; }

		/// <summary>
		/// Gets or sets the action for navigation to a project variable.
		/// </summary>
		Action<GplProject, GplFile, GplProjectData> NavigateToProjectVariable { get; set; }

		/// <summary>
		/// Gets or sets the action for navigation to a visual link.
		/// </summary>
		Action<GplProject, GplFile, VisualResourceLink> NavigateToVisualResourceLink { get; set; }

		/// <summary>
		/// Gets or sets the action for navigating to a found result.
		/// </summary>
		Action<FindResultBase> NavigateToFindResult { get; set; }

		/// <summary>
		/// Gets or sets the action for navigating to and replacing a found result.
		/// </summary>
		Action<FindResultBase, string> ReplaceFindResult { get; set; }

		/// <summary>
		/// Gets or sets the action for navigating to a compilation error.
		/// </summary>
		Action<CompilationErrorBase> NavigateToError { get; set; }

		/// <summary>
		/// Gets or sets the action for navigating to a line specified by a project and file.
		/// </summary>
		Action<GplProject, GplFile, int> NavigateToLine { get; set; }

		/// <summary>
		/// Gets or sets the action for showing the vision tool working variables.
		/// </summary>
		Action ShowVisionToolProperties { get; set; }

		/// <summary>
		/// Gets or sets the action for updating the focus state of the main window.
		/// </summary>
		Action UpdateFocusState { get; set; }

		/// <summary>
		/// Gets or sets the action for viewing a data log.
		/// </summary>
		Action<DataLogSource, DataLog> ViewDataLog { get; set; }

		/// <summary>
		/// Gets or sets the action to close memory data logs.
		/// </summary>
		Action CloseMemoryDataLogs { get; set; }

		/// <summary>
		/// Called when the project file editor is being opened.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		void OnOpenFileEditor(GplProject project, GplFile file);

		/// <summary>
		/// Called when the project file editor is being closed.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		void OnCloseFileEditor(GplProject project, GplFile file);

		/// <summary>
		/// Called in order check if project file editor is opened.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		/// <returns>True if the opened document is for the specified project and file.</returns>
		bool OnCheckFileEditorOpened(GplProject project, GplFile file);

		/// <summary>
		/// Called when the online files are being closed.
		/// </summary>
		void OnCloseOnlineEditors();

		/// <summary>
		/// Called when the project file editor is being saved.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		void OnSaveFileEditor(GplProject project, GplFile file);

		/// <summary>
		/// Called when the file viewer is being opened.
		/// </summary>
		/// <param name="documentData">Data for the document.</param>
		void OnOpenFileViewer(FileDocumentData documentData);

		/// <summary>
		/// Called when the edit mode is changed.
		/// </summary>
		/// <param name="mode">True to enter save mode, false to exit save mode.</param>
		void OnSaveModeChanged(Boolean mode);

		/// <summary>
		/// Called when navigation to a project variable is occurring.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		/// <param name="data">The data.</param>
		void OnNavigateToProjectVariable(GplProject project, GplFile file, GplProjectData data);

		/// <summary>
		/// Called when a navigation to a visual resource link is occurring.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		/// <param name="resourceLink">The resource link.</param>
		void OnNavigateToVisualResourceLink(GplProject project, GplFile file, VisualResourceLink resourceLink);

		/// <summary>
		/// Called when a find result is being navigated to.
		/// </summary>
		/// <param name="result">The result.</param>
		void OnNavigateToFindResult(FindResultBase result);

		/// <summary>
		/// Called when a find result is to be replaced.
		/// </summary>
		/// <param name="result">The result.</param>
		/// <param name="text">The text.</param>
		void OnReplaceFindResult(FindResultBase result, string text);

		/// <summary>
		/// Called when navigating to an error.
		/// </summary>
		/// <param name="error">The error.</param>
		void OnNavigateToError(CompilationErrorBase error);

		/// <summary>
		/// Called when navigating to a line.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		/// <param name="line">The line.</param>
		void OnNavigateToLine(GplProject project, GplFile file, int line);

		/// <summary>
		/// Called when the tool properties are being shown.
		/// </summary>
		void OnShowVisionToolProperties();

		/// <summary>
		/// Called when the focus state of the main window is to be updated.
		/// </summary>
		void OnUpdateFocusState();

		/// <summary>
		/// Raised when a data log needs to be viewed.
		/// </summary>
		/// <param name="dataLogSource">The data log source.</param>
		/// <param name="dataLog">The project data log.</param>
		void OnViewDataLog(DataLogSource dataLogSource, DataLog dataLog);

		/// <summary>
		/// Closes the memory data logs.
		/// </summary>
		void OnCloseMemoryDataLogs();
	}
}

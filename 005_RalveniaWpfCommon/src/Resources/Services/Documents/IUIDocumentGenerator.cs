using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Wpf.Common.General.ViewModels.Editors;
using Ralvenia.Wpf.Common.General.Views.Files;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Scenes;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Programs;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using Ralvenia.Wpf.Common.CALVOBEX.Views.DataLogs;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Scenes;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Objects;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Programs;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences;

namespace Ralvenia.Wpf.Common.Resources.Services.Documents
{
	/// <summary>
	/// Represents a service for generating IDE documents (software UI).
	/// </summary>
	public interface IUIDocumentGenerator
	{
		/// <summary>
		/// Creates a GPL program document based on a project and project file.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The project file.</param>
		/// <param name="documentData">The created document data.</param>
		/// <param name="documentWindow">The created document window.</param>
		void CreateProgramDocument(GplProject project, GplFile file, out GplProgramDocumentData documentData, out GplProgramDocumentWindow documentWindow);

		/// <summary>
		/// Creates a GPL sequence document based on a project and project file.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The project file.</param>
		/// <param name="documentData">The created document data.</param>
		/// <param name="documentWindow">The created document window.</param>
		void CreateSequenceDocument(GplProject project, GplFile file, out GplSequenceDocumentData documentData, out GplSequenceDocumentWindow documentWindow);

		/// <summary>
		/// Creates a GPL motion based object document.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The project file.</param>
		/// <param name="documentData">The created document data.</param>
		/// <param name="documentWindow">The created document window.</param>
		void CreateMotionObjectDocument(GplProject project, GplFile file, out GplMotionObjectDocumentData documentData, out GplMotionObjectDocumentWindow documentWindow);

		/// <summary>
		/// Creates a file document viewer.
		/// </summary>
		/// <param name="file">The file.</param>
		/// <param name="documentWindow">The created document window.</param>
		void CreateFileDocumentViewer(FileDocumentData file, out FileDocumentWindow documentWindow);
		
		/// <summary>
		/// Creates a data log document to view data plots.
		/// </summary>
		/// <param name="dataLogSource">The data log source.</param>
		/// <param name="dataLog">The data log.</param>
		/// <param name="documentData">The created document data.</param>
		/// <param name="documentWindow">The created document window.</param>
		void CreateDataLogDocument(DataLogSource dataLogSource, DataLog dataLog, out DataLogDocumentData documentData, out DataLogDocumentWindow documentWindow);

		/// <summary>
		/// Creates a visualized scene editor document.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The project file.</param>
		/// <param name="documentData">The document data.</param>
		/// <param name="documentWindow">The document window.</param>
		void CreateSceneDocument(GplProject project, GplFile file, out GplSceneDocumentData documentData, out GplSceneDocumentWindow documentWindow);
	}
}

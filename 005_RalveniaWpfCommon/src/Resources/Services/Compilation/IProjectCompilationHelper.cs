using ActiproSoftware.Text;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Common.Communication.Managers.Projects;
using System;

namespace Ralvenia.Wpf.Common.Resources.Services.Compilation
{
	/// <summary>
	/// Represents a helper class for tracking project compilation.
	/// </summary>
	public interface IProjectCompilationHelper
	{
		/// <summary>
		/// Invoked when a project is updated.
		/// </summary>
		event Action<GplProject> ProjectUpdated;

		/// <summary>
		/// Determines if a project is being tracked.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <returns>True if the project is being tracked.</returns>
		bool IsBeingTracked(GplProject project);

		/// <summary>
		/// Determines if a project is compiled.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <returns>True if compiled.</returns>
		bool IsCompiled(GplProject project);

		/// <summary>
		/// Registers the specified project.
		/// </summary>
		/// <param name="project">The project.</param>
		void Register(GplProject project);

		/// <summary>
		/// Updates the parse settings for a project file.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		/// <param name="compilationUnit">The compilationUnit for the file (if null, re-parse will occur).</param>
		/// <param name="snapshot">The text snapshot (if null, re-parse will occur).</param>
		void Update(GplProject project, GplFile file, CompilationUnit compilationUnit, ITextSnapshot snapshot);

		/// <summary>
		/// Changes the edit mode for the specified project project file.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		/// <param name="isEditing">The value indicating if editing has begun.</param>
		void ChangeEditMode(GplProject project, GplFile file, bool isEditing);

		/// <summary>
		/// Forces a submission to the parser for the specified file.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		void ForceParse(GplProject project, GplFile file);
		
		/// <summary>
		/// Removes a project file.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		void Remove(GplProject project, GplFile file);

		/// <summary>
		/// Adds a project file.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="file">The file.</param>
		void Add(GplProject project, GplFile file);

		/// <summary>
		/// Gets the project compilation information.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <returns>The parsing information.</returns>
		ProjectCompilationInformation GetParseData(GplProject project);

		/// <summary>
		/// Unregisters the specified project.
		/// </summary>
		/// <param name="project">The project.</param>
		void Unregister(GplProject project);

		/// <summary>
		/// Finds the public subroutine names in a project.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <returns>The set of found subroutine names.</returns>
		string[] FindPublicSubroutines(GplProject project);
	}
}

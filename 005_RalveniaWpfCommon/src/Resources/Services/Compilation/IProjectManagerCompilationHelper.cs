using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.Resources.Services.Compilation
{
	/// <summary>
	/// Represents a project compilation helper that interacts with a <see cref="ProjectManager"/> instance.
	/// </summary>
	public interface IProjectManagerCompilationHelper
	{
		/// <summary>
		/// Compiles the specified project.
		/// </summary>
		/// <param name="project">The project.</param>
		void CompileProject(GplProject project);
	}
}

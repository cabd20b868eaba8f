using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.Resources.Services.DefaultProject
{
	/// <summary>
	/// Represents the type of project to generate.
	/// </summary>
	public enum DefaultProjectType
	{
		/// <summary>
		/// A standard GDL type project.
		/// </summary>
		GplProject,

		/// <summary>
		/// A sequence project.
		/// </summary>
		SequenceProject
	}

	/// <summary>
	/// Represents a default CALVOBEX project generator.
	/// </summary>
	public interface IGDSDefaultProjectGenerator : IDefaultProjectGenerator
	{
		/// <summary>
		/// Gets or sets the project mode type.
		/// </summary>
		DefaultProjectType ProjectMode { get; set; }
	}
}

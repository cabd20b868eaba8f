namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// Represents the search scope when finding types in namespaces.
	/// </summary>
	internal enum TypeSearchScope
	{
		/// <summary>
		/// Default.
		/// </summary>
		Default,

		/// <summary>
		/// The current project assembly.
		/// </summary>
		ProjectAssembly,

		/// <summary>
		/// Referenced assemblies.
		/// </summary>
		ReferencedAssemblies
	}
}

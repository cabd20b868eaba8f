namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Holds the assembly repository that project assemblies share; <c>null</c> when none is set.</summary>
	public static class AmbientAssemblyRepositoryProvider
	{
		/// <summary>Gets or sets the shared repository.</summary>
		public static IAssemblyRepository Repository { get; set; }
	}
}

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>Tracks the scope of a resolution: the project assembly, the AST or reflection context and the names visible from it.</summary>
	internal class ResolverScopeManager
	{
	}
}

using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a namespace declaration in a source file, with the directives in its scope.</summary>
	public interface INamespaceDeclaration : IResolverReflectionContext
	{
		IList<IAliasedUsingDirective> AliasedUsingDirectives { get; }
		IList<IExternalAliasDirective> ExternalAliasDirectives { get; }
		string FullName { get; }
		string Name { get; }
		INamespaceDeclaration Parent { get; }
		IList<IUsingDirective> UsingDirectives { get; }
	}
}

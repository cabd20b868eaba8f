using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
	/// <summary>Resolves Visual Basic names: case-insensitively, through standard modules and imported namespaces.</summary>
	internal class VBResolver : ResolverBase
	{
		/// <summary>Initializes a new instance for the project assembly.</summary>
		public VBResolver(IProjectAssembly projectAssembly) : base(projectAssembly) { }

		public override bool IsCaseSensitive => false;
		public override bool CanResolveImplicitForEachStatementVariableDeclarators => true;
		public override bool CanResolveImplicitQueryExpressionProjections => true;
		public override bool CanResolveImportedChildNamespaces => true;
		public override bool CanResolveImportedTypes => true;
		public override bool CanResolveStandardModules => true;
		public override bool CanResolveTypeParametersBeforeNestedTypes => true;
		public override bool CanUseQualifiedNameAliases => false;
	}
}

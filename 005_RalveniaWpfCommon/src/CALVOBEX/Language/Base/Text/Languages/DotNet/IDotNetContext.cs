using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet
{
	/// <summary>Describes the code context at an offset of a .NET language document.</summary>
	public interface IDotNetContext
	{
		/// <summary>
		/// ArgumentIndex and the nullable offsets and range can be absent, so test HasValue first.
		/// SnapshotOffset is not nullable and always has a value.
		/// </summary>
		int? ArgumentIndex { get; }
		TextSnapshotOffset? ArgumentListSnapshotOffset { get; }
		TextSnapshotOffset? ArgumentSnapshotOffset { get; }
		IAstNode ContainingAstNode { get; }
		TypeDeclaration ContainingAstTypeDeclaration { get; }
		TextSnapshotRange? InitializationSnapshotRange { get; }
		DotNetContextKind Kind { get; }
		IDotNetContextLocation Location { get; }
		IProjectAssembly ProjectAssembly { get; }
		TextSnapshotOffset SnapshotOffset { get; }
		Expression TargetExpression { get; }
		TextSnapshotOffset? TargetSnapshotOffset { get; }

		/// <summary>Resolves the target expression of the context.</summary>
		IResolverResultSet Resolve();
	}
}

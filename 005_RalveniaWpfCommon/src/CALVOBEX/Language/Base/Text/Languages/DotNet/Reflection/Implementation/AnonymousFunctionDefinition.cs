using System.Collections.Generic;
using System.Linq;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// The type of a lambda or anonymous method before it is bound to a delegate: it keeps the AST
	/// parameters and statements so the delegate's return type can be inferred from the body.
	/// </summary>
	internal class AnonymousFunctionDefinition : TypeDefinition, ITypeDefinition
	{
		/// <summary>The display name of anonymous functions.</summary>
		internal const string AnonymousFunctionName = "AnonymousFunction";

		public AnonymousFunctionDefinition(bool isAsync, IList<ParameterDeclaration> parameters, IList<Statement> statements)
		{
			this.IsAsync = isAsync;
			this.Parameters = parameters ?? new List<ParameterDeclaration>();
			this.Statements = statements ?? new List<Statement>();
			this.name = AnonymousFunctionName;
			this.@namespace = string.Empty;
			this.flags = Flags.IsDelegate | Flags.IsPublic | Flags.IsSealed;
			this.qualifiedName = new QualifiedName(null, false, new SimpleName(AnonymousFunctionName));
		}

		public new bool IsAnonymous => true;

		/// <summary>Gets whether the function is declared <c>Async</c>.</summary>
		public bool IsAsync { get; }

		/// <summary>Gets the parameters as declared.</summary>
		public IList<ParameterDeclaration> Parameters { get; }

		/// <summary>Gets the body statements.</summary>
		public IList<Statement> Statements { get; }

		/// <summary>Gets the expression whose value the function returns: the expression of a single-expression body; otherwise <c>null</c>.</summary>
		public Expression ReturnExpression => (Statements.Count == 1) ? (Statements[0] as ExpressionStatement)?.Expression : null;

		public override string ToString() => "AnonymousFunctionDefinition[Parameters=" + Parameters.Count + "]";
	}
}

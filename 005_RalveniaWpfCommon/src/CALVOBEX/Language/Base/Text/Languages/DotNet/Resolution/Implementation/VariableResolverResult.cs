using System;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>A resolver result that is a local variable or query range variable.</summary>
	internal class VariableResolverResult : ResolverResultBase, IVariableResolverResult
	{
		public VariableResolverResult(IVariableDefinition variable)
		{
			this.Variable = variable ?? throw new ArgumentNullException(nameof(variable));
		}

		public override ResolverResultKind Kind => ResolverResultKind.Variable;

		public override string Name => Variable.Name;

		public override ITypeReference Type => Variable.Type;

		/// <summary>A variable always holds a value, never a type.</summary>
		public override bool TypeIsInstance => true;

		public IVariableDefinition Variable { get; }

		public override string ToString() => "VariableResolverResult[Name=" + Name + "]";
	}
}

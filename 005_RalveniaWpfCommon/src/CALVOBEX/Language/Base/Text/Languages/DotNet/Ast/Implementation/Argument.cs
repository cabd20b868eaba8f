using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents an argument of an invocation or object creation.</summary>
	public class Argument : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
		/// <summary>Initializes a new instance.</summary>
		public Argument() { }

		/// <summary>Initializes a new instance with the argument expression.</summary>
		public Argument(Expression expression) { this.Expression = expression; }

		public override int Id => DotNetAstNodeId.Argument;

		public Expression Expression { get; set; }
		public ParameterModifiers Modifiers { get; set; }
		public string Name { get; set; }

		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			if (Expression != null) yield return Expression;
		}
	}
}

using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents an expression that stands for the value returned by the enclosing member.</summary>
	public class ReturnTypeExpression : Expression
	{
		public override int Id => DotNetAstNodeId.ReturnTypeExpression;

		public Expression ChildExpression { get; set; }

		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			if (ChildExpression != null) yield return ChildExpression;
		}
	}
}

using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a for statement.</summary>
	public class ForStatement : Statement
	{
		private readonly List<Expression> initializerExpressions = new List<Expression>();
		private readonly List<Expression> iteratorExpressions = new List<Expression>();

		public override int Id => DotNetAstNodeId.ForStatement;

		public IList<Expression> InitializerExpressions => initializerExpressions;
		public bool HasInitializerExpressions => initializerExpressions.Count > 0;
		public Expression Condition { get; set; }
		public IList<Expression> IteratorExpressions => iteratorExpressions;
		public bool HasIteratorExpressions => iteratorExpressions.Count > 0;
		public Statement ChildStatement { get; set; }

		/// <summary>
		/// Children follow the header order: initializers, condition, iterators, then the body.
		/// Condition may be null, and nulls in either expression list are skipped.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			foreach (IAstNode item in initializerExpressions) if (item != null) yield return item;
			if (Condition != null) yield return Condition;
			foreach (IAstNode item in iteratorExpressions) if (item != null) yield return item;
			if (ChildStatement != null) yield return ChildStatement;
		}
	}
}

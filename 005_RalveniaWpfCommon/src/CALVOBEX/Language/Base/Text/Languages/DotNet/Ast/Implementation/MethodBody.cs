using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "MethodBody."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class @MethodBody : AstNodeBase
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10078; } }

		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement> statementsValue;

		/// <summary>
		/// Gets the list of Statement children.
		/// </summary>
		/// <value>The list of Statement children.</value>
		public IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement> Statements
		{
			get
			{
				if (statementsValue == null)
					statementsValue = new List<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement>();
				return statementsValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="Statements"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="Statements"/> list has at least one item in it.</value>
		public bool HasStatements
		{
			get
			{
				if ((statementsValue != null) && (statementsValue.Count > 0))
					return true;
				return false;
			}
		}

		/// <summary>
		/// Gets an enumerator that returns children.
		/// </summary>
		/// <returns>An enumerator that returns children.</returns>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			if (baseEnumerator != null)
				while (baseEnumerator.MoveNext())
					yield return baseEnumerator.Current;

			if (statementsValue != null)
				foreach (IAstNode item in statementsValue)
					if (item != null)
						yield return item;
		}
	}
}

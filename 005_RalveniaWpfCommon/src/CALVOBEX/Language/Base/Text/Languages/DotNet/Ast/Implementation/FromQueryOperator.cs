namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing.Implementation;
	using ActiproSoftware.Text.Parsing;

	/// <summary>Represents a from query operator.</summary>
	[System.CodeDom.Compiler.GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class FromQueryOperator : QueryOperator {

		private System.Collections.Generic.IList<RangeVariableDeclarator> declaratorsValue;

		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id {
			get {
				return 10057;
			}
		}

		/// <summary>Gets a collection containing the <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.FromQueryOperator" />'s <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclarator" /> items.</summary>
		public System.Collections.Generic.IList<RangeVariableDeclarator> Declarators {
			get {
				if ((this.declaratorsValue == null)) {
					this.declaratorsValue = new System.Collections.Generic.List<RangeVariableDeclarator>();
				}
				return this.declaratorsValue;
			}
		}

		/// <summary>Returns a value indicating whether this AST node has any <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclarator">Declarators</see>.</summary>
		public bool HasDeclarators {
			get {
				if (((this.declaratorsValue != null) && (this.declaratorsValue.Count > 0))) {
					return true;
				}
				return false;
			}
		}

		/// <summary>Gets a series of <see cref="ActiproSoftware.Text.Parsing.IAstNode" /> child nodes contained by this
		/// AST node.</summary>
		protected override System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> GetChildrenEnumerator() {
			System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			if ((baseEnumerator != null)) {
				while (baseEnumerator.MoveNext()) {
					yield return baseEnumerator.Current;
				}
			}
			if ((this.declaratorsValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode item in this.declaratorsValue) {
					if ((item != null)) {
						yield return item;
					}
				}
			}
		}
	}
}

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing.Implementation;
	using ActiproSoftware.Text.Parsing;

	/// <summary>Represents a goto statement.</summary>
	[System.CodeDom.Compiler.GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class GoToStatement : Statement {

		private Expression labelValue;

		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id {
			get {
				return 10058;
			}
		}

		/// <summary>Gets or sets the label for this statement.</summary>
		public Expression Label {
			get {
				return this.labelValue;
			}
			set {
				this.labelValue = value;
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
			if ((this.labelValue != null)) {
				yield return this.labelValue;
			}
		}
	}
}

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing.Implementation;
	using ActiproSoftware.Text.Parsing;

	/// <summary>Represents a variable declaration.</summary>
	[System.CodeDom.Compiler.GeneratedCode("LanguageDesigner", "21.1.2.0")]
	public class LocalVariableDeclaration : Statement {

		private System.Collections.Generic.IList<VariableDeclarator> declaratorsValue;

		private bool isAsyncValue;

		private bool isUsingDeclarationValue;

		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id {
			get {
				return 10075;
			}
		}

		/// <summary>Gets a collection containing the <see cref="
		/// Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.LocalVariableDeclaration" />'s <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.VariableDeclarator" /> items.</summary>
		public System.Collections.Generic.IList<VariableDeclarator> Declarators {
			get {
				if ((this.declaratorsValue == null)) {
					this.declaratorsValue = new System.Collections.Generic.List<VariableDeclarator>();
				}
				return this.declaratorsValue;
			}
		}

		/// <summary>Returns a value indicating whether this AST node has any <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.VariableDeclarator">Declarators
		/// </see>.</summary>
		public bool HasDeclarators {
			get {
				if (((this.declaratorsValue != null) && (this.declaratorsValue.Count > 0))) {
					return true;
				}
				return false;
			}
		}

		/// <summary>Gets a value indicating whether or not this local variable declaration is asynchronous.</summary>
		public bool IsAsync {
			get {
				return this.isAsyncValue;
			}
			set {
				this.isAsyncValue = value;
			}
		}

		/// <summary>Gets a value indicating whether or not this local variable declaration is actually a statement-based
		/// using
		/// declaration for the purpose of a simple using statement.</summary>
		public bool IsUsingDeclaration {
			get {
				return this.isUsingDeclarationValue;
			}
			set {
				this.isUsingDeclarationValue = value;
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

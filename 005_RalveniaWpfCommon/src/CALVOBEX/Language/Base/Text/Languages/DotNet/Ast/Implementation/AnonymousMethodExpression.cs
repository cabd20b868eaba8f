namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an anonymous method expression.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class AnonymousMethodExpression : Expression { // class
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Modifiers modifiersValue;// field
		private System.Collections.Generic.IList<ParameterDeclaration> parametersValue;// field
		private System.Collections.Generic.IList<Statement> statementsValue;// field

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10004;
			}
		}

		/// <summary>Gets or sets the modifiers.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Modifiers Modifiers { // property
			get {
				return this.modifiersValue;
			}
			set {
				this.modifiersValue = value;
			}
		}

		/// <summary>Gets parameters.</summary>
		public System.Collections.Generic.IList<ParameterDeclaration> Parameters { // property
			get {
				if ((this.parametersValue == null)) {
					this.parametersValue = new System.Collections.Generic.List<ParameterDeclaration>();
				}
				return this.parametersValue;
			}
		}

		/// <summary>Gets a value indicating whether this object has parameters.</summary>
		public bool HasParameters { // property
			get {
				if (((this.parametersValue != null) && (this.parametersValue.Count > 0))) {
					return true;
				}
				return false;
			}
		}

		/// <summary>Gets statements.</summary>
		public System.Collections.Generic.IList<Statement> Statements { // property
			get {
				if ((this.statementsValue == null)) {
					this.statementsValue = new System.Collections.Generic.List<Statement>();
				}
				return this.statementsValue;
			}
		}

		/// <summary>Gets a value indicating whether this object has statements.</summary>
		public bool HasStatements { // property
			get {
				if (((this.statementsValue != null) && (this.statementsValue.Count > 0))) {
					return true;
				}
				return false;
			}
		}

		/// <summary>Gets an enumerator that iterates through an <see cref="IAstNode"/>'s children.</summary>
		/// <returns>An <see cref="System.Collections.Generic.IEnumerator{T}"/> object.</returns>
		protected override System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> GetChildrenEnumerator() { // method
			System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			if (baseEnumerator != null) {
				while (baseEnumerator.MoveNext()) {
					yield return baseEnumerator.Current;
				}
			}
			if ((this.parametersValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode __child in this.parametersValue) {
					if ((__child != null)) {
						yield return __child;
					}
				}
			}
			if ((this.statementsValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode __child in this.statementsValue) {
					if ((__child != null)) {
						yield return __child;
					}
				}
			}
		}
	}
}

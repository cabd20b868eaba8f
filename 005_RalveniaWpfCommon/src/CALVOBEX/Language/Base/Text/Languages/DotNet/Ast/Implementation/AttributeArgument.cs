namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an attribute argument.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class AttributeArgument : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase { // class
		private Expression expressionValue;// field
		private string nameValue;// field

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10011;
			}
		}

		/// <summary>Gets or sets the expression.</summary>
		public Expression Expression { // property
			get {
				return this.expressionValue;
			}
			set {
				this.expressionValue = value;
			}
		}

		/// <summary>Gets or sets the name.</summary>
		public string Name { // property
			get {
				return this.nameValue;
			}
			set {
				this.nameValue = value;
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
			if ((this.expressionValue != null)) {
				yield return this.expressionValue;
			}
		}
	}
}

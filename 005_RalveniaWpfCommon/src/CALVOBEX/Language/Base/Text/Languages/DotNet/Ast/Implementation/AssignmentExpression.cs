namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an assignment expression.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class AssignmentExpression : Expression { // class
		private Expression leftExpressionValue;// field
		private OperatorKind operatorValue;// field
		private Expression rightExpressionValue;// field

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10009;
			}
		}

		/// <summary>Gets or sets the left expression.</summary>
		public Expression LeftExpression { // property
			get {
				return this.leftExpressionValue;
			}
			set {
				this.leftExpressionValue = value;
			}
		}

		/// <summary>Gets or sets the operator.</summary>
		public OperatorKind Operator { // property
			get {
				return this.operatorValue;
			}
			set {
				this.operatorValue = value;
			}
		}

		/// <summary>Gets or sets the right expression.</summary>
		public Expression RightExpression { // property
			get {
				return this.rightExpressionValue;
			}
			set {
				this.rightExpressionValue = value;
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
			if ((this.leftExpressionValue != null)) {
				yield return this.leftExpressionValue;
			}
			if ((this.rightExpressionValue != null)) {
				yield return this.rightExpressionValue;
			}
		}
	}
}

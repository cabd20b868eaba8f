namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an aggregate query operator.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class AggregateQueryOperator : QueryOperator { // class
		private System.Collections.Generic.IList<QueryOperator> childQueryOperatorsValue;// field
		private RangeVariableDeclarator declaratorValue;// field
		private RangeVariableDeclaration projectionValue;// field

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10003;
			}
		}

		/// <summary>Gets child query operators.</summary>
		public System.Collections.Generic.IList<QueryOperator> ChildQueryOperators { // property
			get {
				if ((this.childQueryOperatorsValue == null)) {
					this.childQueryOperatorsValue = new System.Collections.Generic.List<QueryOperator>();
				}
				return this.childQueryOperatorsValue;
			}
		}

		/// <summary>Gets a value indicating whether this object has child query operators.</summary>
		public bool HasChildQueryOperators { // property
			get {
				if (((this.childQueryOperatorsValue != null) && (this.childQueryOperatorsValue.Count > 0))) {
					return true;
				}
				return false;
			}
		}

		/// <summary>Gets or sets the declarator.</summary>
		public RangeVariableDeclarator Declarator { // property
			get {
				return this.declaratorValue;
			}
			set {
				this.declaratorValue = value;
			}
		}

		/// <summary>Gets or sets the projection.</summary>
		public RangeVariableDeclaration Projection { // property
			get {
				return this.projectionValue;
			}
			set {
				this.projectionValue = value;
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
			if ((this.declaratorValue != null)) {
				yield return this.declaratorValue;
			}
			if ((this.childQueryOperatorsValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode __child in this.childQueryOperatorsValue) {
					if ((__child != null)) {
						yield return __child;
					}
				}
			}
			if ((this.projectionValue != null)) {
				yield return this.projectionValue;
			}
		}
	}
}

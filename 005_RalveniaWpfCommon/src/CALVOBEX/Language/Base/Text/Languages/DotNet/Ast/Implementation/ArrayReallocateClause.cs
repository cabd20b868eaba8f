namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an array reallocate clause.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class ArrayReallocateClause : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase { // class
		private System.Collections.Generic.IList<Expression> argumentsValue;// field
		private System.Collections.Generic.IList<int> arrayRankSpecifiersValue;// field
		private Expression variableNameValue;// field

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10007;
			}
		}

		/// <summary>Gets arguments.</summary>
		public System.Collections.Generic.IList<Expression> Arguments { // property
			get {
				if ((this.argumentsValue == null)) {
					this.argumentsValue = new System.Collections.Generic.List<Expression>();
				}
				return this.argumentsValue;
			}
		}

		/// <summary>Gets a value indicating whether this object has arguments.</summary>
		public bool HasArguments { // property
			get {
				if (((this.argumentsValue != null) && (this.argumentsValue.Count > 0))) {
					return true;
				}
				return false;
			}
		}

		/// <summary>Gets array rank specifiers.</summary>
		public System.Collections.Generic.IList<int> ArrayRankSpecifiers { // property
			get {
				if ((this.arrayRankSpecifiersValue == null)) {
					this.arrayRankSpecifiersValue = new System.Collections.Generic.List<int>();
				}
				return this.arrayRankSpecifiersValue;
			}
		}

		/// <summary>Gets a value indicating whether this object has array rank specifiers.</summary>
		public bool HasArrayRankSpecifiers { // property
			get {
				if (((this.arrayRankSpecifiersValue != null) && (this.arrayRankSpecifiersValue.Count > 0))) {
					return true;
				}
				return false;
			}
		}

		/// <summary>Gets or sets the name of the variable.</summary>
		public Expression VariableName { // property
			get {
				return this.variableNameValue;
			}
			set {
				this.variableNameValue = value;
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
			if ((this.variableNameValue != null)) {
				yield return this.variableNameValue;
			}
			if ((this.argumentsValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode __child in this.argumentsValue) {
					if ((__child != null)) {
						yield return __child;
					}
				}
			}
		}
	}
}

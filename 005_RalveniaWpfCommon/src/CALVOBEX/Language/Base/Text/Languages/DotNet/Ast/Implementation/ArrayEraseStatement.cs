namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an array erase statement.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class ArrayEraseStatement : Statement { // class
		private System.Collections.Generic.IList<Expression> variableNamesValue;// field

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10006;
			}
		}

		/// <summary>Gets variable names.</summary>
		public System.Collections.Generic.IList<Expression> VariableNames { // property
			get {
				if ((this.variableNamesValue == null)) {
					this.variableNamesValue = new System.Collections.Generic.List<Expression>();
				}
				return this.variableNamesValue;
			}
		}

		/// <summary>Gets a value indicating whether this object has variable names.</summary>
		public bool HasVariableNames { // property
			get {
				if (((this.variableNamesValue != null) && (this.variableNamesValue.Count > 0))) {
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
			if ((this.variableNamesValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode __child in this.variableNamesValue) {
					if ((__child != null)) {
						yield return __child;
					}
				}
			}
		}
	}
}

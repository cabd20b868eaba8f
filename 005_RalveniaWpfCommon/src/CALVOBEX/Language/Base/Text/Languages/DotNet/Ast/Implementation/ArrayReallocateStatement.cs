namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an array reallocate statement.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class ArrayReallocateStatement : Statement { // class
		private System.Collections.Generic.IList<ArrayReallocateClause> clausesValue;// field
		private bool preserveDataValue;// field

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10008;
			}
		}

		/// <summary>Gets clauses.</summary>
		public System.Collections.Generic.IList<ArrayReallocateClause> Clauses { // property
			get {
				if ((this.clausesValue == null)) {
					this.clausesValue = new System.Collections.Generic.List<ArrayReallocateClause>();
				}
				return this.clausesValue;
			}
		}

		/// <summary>Gets a value indicating whether this object has clauses.</summary>
		public bool HasClauses { // property
			get {
				if (((this.clausesValue != null) && (this.clausesValue.Count > 0))) {
					return true;
				}
				return false;
			}
		}

		/// <summary>Gets or sets a value indicating whether the preserve data.</summary>
		public bool PreserveData { // property
			get {
				return this.preserveDataValue;
			}
			set {
				this.preserveDataValue = value;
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
			if ((this.clausesValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode __child in this.clausesValue) {
					if ((__child != null)) {
						yield return __child;
					}
				}
			}
		}
	}
}

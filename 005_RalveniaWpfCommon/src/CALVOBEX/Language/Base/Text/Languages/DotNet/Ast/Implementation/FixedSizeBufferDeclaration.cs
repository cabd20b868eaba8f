namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents a fixed size buffer declaration.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class FixedSizeBufferDeclaration : TypeMemberDeclaration { // class
		private System.Collections.Generic.IList<FixedSizeBufferDeclarator> declaratorsValue;// field

		/// <summary>Gets the kind of type member declaration this is.</summary>
		public sealed override TypeMemberDeclarationKind Kind { // property
			get {
				return TypeMemberDeclarationKind.FixedSizeBuffer;
			}
		}

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10052;
			}
		}

		/// <summary>Gets declarators.</summary>
		public System.Collections.Generic.IList<FixedSizeBufferDeclarator> Declarators { // property
			get {
				if ((this.declaratorsValue == null)) {
					this.declaratorsValue = new System.Collections.Generic.List<FixedSizeBufferDeclarator>();
				}
				return this.declaratorsValue;
			}
		}

		/// <summary>Gets a value indicating whether this object has declarators.</summary>
		public bool HasDeclarators { // property
			get {
				if (((this.declaratorsValue != null) && (this.declaratorsValue.Count > 0))) {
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
			if ((this.declaratorsValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode __child in this.declaratorsValue) {
					if ((__child != null)) {
						yield return __child;
					}
				}
			}
		}
	}
}

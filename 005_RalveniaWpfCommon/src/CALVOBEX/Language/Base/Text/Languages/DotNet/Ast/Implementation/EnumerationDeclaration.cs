namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an enumeration declaration.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class EnumerationDeclaration : TypeDeclaration { // class
		private QualifiedName baseTypeValue;// field
		private EnumerationBody bodyValue;// field

		/// <summary>Gets the kind of type declaration this is.</summary>
		public sealed override TypeDeclarationKind Kind { // property
			get {
				return TypeDeclarationKind.Enumeration;
			}
		}

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10042;
			}
		}

		/// <summary>Gets or sets the base type.</summary>
		public QualifiedName BaseType { // property
			get {
				return this.baseTypeValue;
			}
			set {
				this.baseTypeValue = value;
			}
		}

		/// <summary>Gets or sets the body.</summary>
		public EnumerationBody Body { // property
			get {
				return this.bodyValue;
			}
			set {
				this.bodyValue = value;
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
			if ((this.baseTypeValue != null)) {
				yield return this.baseTypeValue;
			}
			if ((this.bodyValue != null)) {
				yield return this.bodyValue;
			}
		}
	}
}

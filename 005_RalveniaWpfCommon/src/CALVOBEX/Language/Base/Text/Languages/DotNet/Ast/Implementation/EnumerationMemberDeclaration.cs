namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an enumeration member declaration.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class EnumerationMemberDeclaration : TypeMemberDeclaration, INamedTypeMember { // class
		private Expression initializerValue;// field
		private SimpleName nameValue;// field

		/// <summary>Initializes a new instance of the EnumerationMemberDeclaration class.</summary>
		public EnumerationMemberDeclaration() { // constructor
			this.Modifiers = (Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Modifiers.ReadOnly | Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Modifiers.Static);
		}

		/// <summary>Gets the kind of type member declaration this is.</summary>
		public sealed override TypeMemberDeclarationKind Kind { // property
			get {
				return TypeMemberDeclarationKind.EnumerationMember;
			}
		}

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10043;
			}
		}

		/// <summary>Gets or sets the initializer.</summary>
		public Expression Initializer { // property
			get {
				return this.initializerValue;
			}
			set {
				this.initializerValue = value;
			}
		}

		/// <summary>Gets or sets the name.</summary>
		public SimpleName Name { // property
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
			if ((this.nameValue != null)) {
				yield return this.nameValue;
			}
			if ((this.initializerValue != null)) {
				yield return this.initializerValue;
			}
		}
	}
}

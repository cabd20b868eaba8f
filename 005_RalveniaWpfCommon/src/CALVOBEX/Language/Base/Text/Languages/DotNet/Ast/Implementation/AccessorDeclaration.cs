namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an accessor declaration.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class AccessorDeclaration : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase { // class
		private System.Collections.Generic.IList<AttributeSection> attributeSectionsValue;// field
		private AccessorBody bodyValue;// field
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.AccessorKind kindValue;// field
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Modifiers modifiersValue;// field
		private System.Collections.Generic.IList<ParameterDeclaration> parametersValue;// field

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10001;
			}
		}

		/// <summary>Gets attribute sections.</summary>
		public System.Collections.Generic.IList<AttributeSection> AttributeSections { // property
			get {
				if ((this.attributeSectionsValue == null)) {
					this.attributeSectionsValue = new System.Collections.Generic.List<AttributeSection>();
				}
				return this.attributeSectionsValue;
			}
		}

		/// <summary>Gets a value indicating whether this object has attribute sections.</summary>
		public bool HasAttributeSections { // property
			get {
				if (((this.attributeSectionsValue != null) && (this.attributeSectionsValue.Count > 0))) {
					return true;
				}
				return false;
			}
		}

		/// <summary>Gets or sets the body.</summary>
		public AccessorBody Body { // property
			get {
				return this.bodyValue;
			}
			set {
				this.bodyValue = value;
			}
		}

		/// <summary>Gets or sets the kind.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.AccessorKind Kind { // property
			get {
				return this.kindValue;
			}
			set {
				this.kindValue = value;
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

		/// <summary>Gets an enumerator that iterates through an <see cref="IAstNode"/>'s children.</summary>
		/// <returns>An <see cref="System.Collections.Generic.IEnumerator{T}"/> object.</returns>
		protected override System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> GetChildrenEnumerator() { // method
			System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			if (baseEnumerator != null) {
				while (baseEnumerator.MoveNext()) {
					yield return baseEnumerator.Current;
				}
			}
			if ((this.attributeSectionsValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode __child in this.attributeSectionsValue) {
					if ((__child != null)) {
						yield return __child;
					}
				}
			}
			if ((this.parametersValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode __child in this.parametersValue) {
					if ((__child != null)) {
						yield return __child;
					}
				}
			}
			if ((this.bodyValue != null)) {
				yield return this.bodyValue;
			}
		}
	}
}

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an event declaration.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class EventDeclaration : TypeMemberDeclaration { // class
		private EventBody bodyValue;// field
		private System.Collections.Generic.IList<VariableDeclarator> declaratorsValue;// field
		private DelegateDeclaration delegateDeclarationValue;// field
		private QualifiedName delegateTypeValue;// field
		private System.Collections.Generic.IList<QualifiedName> implementsValue;// field

		/// <summary>Gets the kind of type member declaration this is.</summary>
		public sealed override TypeMemberDeclarationKind Kind { // property
			get {
				return TypeMemberDeclarationKind.Event;
			}
		}

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10045;
			}
		}

		/// <summary>Gets or sets the body.</summary>
		public EventBody Body { // property
			get {
				return this.bodyValue;
			}
			set {
				this.bodyValue = value;
			}
		}

		/// <summary>Gets declarators.</summary>
		public System.Collections.Generic.IList<VariableDeclarator> Declarators { // property
			get {
				if ((this.declaratorsValue == null)) {
					this.declaratorsValue = new System.Collections.Generic.List<VariableDeclarator>();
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

		/// <summary>Returns or sets the delegate declaration.</summary>
		public DelegateDeclaration DelegateDeclaration { // property
			get {
				return this.delegateDeclarationValue;
			}
			set {
				this.delegateDeclarationValue = value;
			}
		}

		/// <summary>Returns or sets the delegate type.</summary>
		public QualifiedName DelegateType { // property
			get {
				return this.delegateTypeValue;
			}
			set {
				this.delegateTypeValue = value;
			}
		}

		/// <summary>Gets implements.</summary>
		public System.Collections.Generic.IList<QualifiedName> Implements { // property
			get {
				if ((this.implementsValue == null)) {
					this.implementsValue = new System.Collections.Generic.List<QualifiedName>();
				}
				return this.implementsValue;
			}
		}

		/// <summary>Gets a value indicating whether this object has implements.</summary>
		public bool HasImplements { // property
			get {
				if (((this.implementsValue != null) && (this.implementsValue.Count > 0))) {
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
			if ((this.delegateTypeValue != null)) {
				yield return this.delegateTypeValue;
			}
			if ((this.delegateDeclarationValue != null)) {
				yield return this.delegateDeclarationValue;
			}
			if ((this.declaratorsValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode __child in this.declaratorsValue) {
					if ((__child != null)) {
						yield return __child;
					}
				}
			}
			if ((this.implementsValue != null)) {
				foreach (ActiproSoftware.Text.Parsing.IAstNode __child in this.implementsValue) {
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

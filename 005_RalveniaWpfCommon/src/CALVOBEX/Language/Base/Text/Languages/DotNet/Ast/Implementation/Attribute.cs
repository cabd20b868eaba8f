namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using System;
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing.Implementation;
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an attribute.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class Attribute : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase { // class
		private System.Collections.Generic.IList<AttributeArgument> argumentsValue;// field
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.AttributeTargetKind targetValue;// field
		private QualifiedName typeValue;// field

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10010;
			}
		}

		/// <summary>Gets arguments.</summary>
		public System.Collections.Generic.IList<AttributeArgument> Arguments { // property
			get {
				if ((this.argumentsValue == null)) {
					this.argumentsValue = new System.Collections.Generic.List<AttributeArgument>();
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

		/// <summary>Gets or sets the target.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.AttributeTargetKind Target { // property
			get {
				return this.targetValue;
			}
			set {
				this.targetValue = value;
			}
		}

		/// <summary>Gets or sets the type.</summary>
		public QualifiedName Type { // property
			get {
				return this.typeValue;
			}
			set {
				this.typeValue = value;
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
			if ((this.typeValue != null)) {
				yield return this.typeValue;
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

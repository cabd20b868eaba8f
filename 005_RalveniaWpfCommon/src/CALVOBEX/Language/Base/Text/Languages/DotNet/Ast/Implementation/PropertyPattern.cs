using ActiproSoftware.Text.Parsing;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "PropertyPattern."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "21.1.2.0")]
	public class @PropertyPattern : Pattern
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10095; } }

		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Designation designationValue;
		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SubPattern> propertySubPatternsValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName typeValue;

		/// <summary>
		/// Gets or sets the child Designation node.
		/// </summary>
		/// <value>The child Designation node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Designation Designation
		{
			get { return this.designationValue; }
			set { this.designationValue = value; }
		}

		/// <summary>
		/// Gets the list of SubPattern children.
		/// </summary>
		/// <value>The list of SubPattern children.</value>
		public IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SubPattern> PropertySubPatterns
		{
			get
			{
				if (propertySubPatternsValue == null)
					propertySubPatternsValue = new List<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SubPattern>();
				return propertySubPatternsValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="PropertySubPatterns"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="PropertySubPatterns"/> list has at least one item in it.</value>
		public bool HasPropertySubPatterns
		{
			get
			{
				if ((propertySubPatternsValue != null) && (propertySubPatternsValue.Count > 0))
					return true;
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the child Type node.
		/// </summary>
		/// <value>The child Type node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName Type
		{
			get { return this.typeValue; }
			set { this.typeValue = value; }
		}

		/// <summary>
		/// Gets an enumerator that returns children.
		/// </summary>
		/// <returns>An enumerator that returns children.</returns>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			if (baseEnumerator != null)
				while (baseEnumerator.MoveNext())
					yield return baseEnumerator.Current;

			if (typeValue != null)
				yield return typeValue;

			if (propertySubPatternsValue != null)
				foreach (IAstNode item in propertySubPatternsValue)
					if (item != null)
						yield return item;

			if (designationValue != null)
				yield return designationValue;
		}
	}
}

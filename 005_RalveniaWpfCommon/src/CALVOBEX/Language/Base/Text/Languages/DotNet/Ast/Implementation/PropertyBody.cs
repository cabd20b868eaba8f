using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "PropertyBody."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class @PropertyBody : AstNodeBase
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10093; } }

		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.AccessorDeclaration> accessorsValue;

		/// <summary>
		/// Gets the list of AccessorDeclaration children.
		/// </summary>
		/// <value>The list of AccessorDeclaration children.</value>
		public IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.AccessorDeclaration> Accessors
		{
			get
			{
				if (accessorsValue == null)
					accessorsValue = new List<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.AccessorDeclaration>();
				return accessorsValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="Accessors"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="Accessors"/> list has at least one item in it.</value>
		public bool HasAccessors
		{
			get
			{
				if ((accessorsValue != null) && (accessorsValue.Count > 0))
					return true;
				return false;
			}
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

			if (accessorsValue != null)
				foreach (IAstNode item in accessorsValue)
					if (item != null)
						yield return item;
		}
	}
}

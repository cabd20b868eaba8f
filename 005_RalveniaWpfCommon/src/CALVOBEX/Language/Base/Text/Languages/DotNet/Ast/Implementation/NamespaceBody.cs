using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "NamespaceBody."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class @NamespaceBody : AstNodeBase
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10081; } }

		private IList<IAstNode> membersValue;

		/// <summary>
		/// Gets the list of TypeMemberDeclaration or NamespaceDeclaration children.
		/// </summary>
		/// <value>The list of TypeMemberDeclaration or NamespaceDeclaration children.</value>
		public IList<IAstNode> Members
		{
			get
			{
				if (membersValue == null)
					membersValue = new List<IAstNode>();
				return membersValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="Members"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="Members"/> list has at least one item in it.</value>
		public bool HasMembers
		{
			get
			{
				if ((membersValue != null) && (membersValue.Count > 0))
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

			if (membersValue != null)
				foreach (IAstNode item in membersValue)
					if (item != null)
						yield return item;
		}
	}
}

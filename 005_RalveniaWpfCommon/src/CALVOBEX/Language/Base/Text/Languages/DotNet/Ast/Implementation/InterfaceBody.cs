namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents an interface body.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class InterfaceBody : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
		private System.Collections.Generic.IList<ActiproSoftware.Text.Parsing.IAstNode> membersValue;
		
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10063;
			} 
		}
		
		/// <summary>Gets a collection containing the <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.InterfaceBody" />'s member items.</summary>
		public System.Collections.Generic.IList<ActiproSoftware.Text.Parsing.IAstNode> Members 
		{ 
			get 
			{
				if (this.membersValue == null)
				{
					this.membersValue = new System.Collections.Generic.List<ActiproSoftware.Text.Parsing.IAstNode>();
				}
				return this.membersValue;
			} 
		}
		/// <summary>Returns a value indicating whether this AST node has any member children.</summary>
		public bool HasMembers
		{
			get
			{
				if ((this.membersValue != null) && (this.membersValue.Count > 0))
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>Gets a series of <see cref="ActiproSoftware.Text.Parsing.IAstNode" /> child nodes contained by this AST node.</summary>
		protected override System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> GetChildrenEnumerator()
		{
		System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			if (baseEnumerator != null)
			{
				while (baseEnumerator.MoveNext())
					yield return baseEnumerator.Current;
			}
			if (this.membersValue != null)
			{
				foreach (ActiproSoftware.Text.Parsing.IAstNode item in this.membersValue)
				{
					if (item != null)
						yield return item;
				}
			}
		}
	}
}

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents an instance expression.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class InstanceExpression : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression
	{
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10062;
			} 
		}
		
		/// <summary>Gets or sets a value indicating whether this is a base reference.</summary>
		internal bool IsBaseReference { get; set; }
	}
}

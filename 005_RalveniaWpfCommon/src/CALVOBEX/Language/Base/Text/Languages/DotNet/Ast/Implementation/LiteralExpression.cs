namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents a literal expression.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class LiteralExpression : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression
	{
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.LiteralExpressionKind kindValue;
		private string stringValueValue;
		
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10072;
			} 
		}
		
		/// <summary>Gets or sets the kind of this expression.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.LiteralExpressionKind Kind 
		{ 
			get 
			{ 
				return this.kindValue;
			} 
			set
			{
				this.kindValue = value;
			}
		}
		/// <summary>Gets or sets the string value for this expression.</summary>
		public string StringValue 
		{ 
			get 
			{ 
				return this.stringValueValue;
			} 
			set
			{
				this.stringValueValue = value;
			}
		}
	}
}

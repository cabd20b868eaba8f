namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents an if statement.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class IfStatement : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement
	{
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression conditionExpressionValue = null;
		private System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ElseIfSection> elseIfSectionsValue;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement falseStatementValue = null;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement trueStatementValue = null;
		
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10060;
			} 
		}
		
		/// <summary>Gets or sets the condition expression for this statement.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression ConditionExpression 
		{ 
			get 
			{ 
				return this.conditionExpressionValue;
			} 
			set
			{
				this.conditionExpressionValue = value;
			}
		}
		/// <summary>Gets a collection containing the <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.IfStatement" />'s <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ElseIfSection" /> items.</summary>
		public System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ElseIfSection> ElseIfSections 
		{ 
			get 
			{
				if (this.elseIfSectionsValue == null)
				{
					this.elseIfSectionsValue = new System.Collections.Generic.List<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ElseIfSection>();
				}
				return this.elseIfSectionsValue;
			} 
		}
		/// <summary>Returns a value indicating whether this AST node has any <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ElseIfSection">ElseIfSections</see>.</summary>
		public bool HasElseIfSections
		{
			get
			{
				if ((this.elseIfSectionsValue != null) && (this.elseIfSectionsValue.Count > 0))
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>Gets or sets the false statement for the selection.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement FalseStatement 
		{ 
			get 
			{ 
				return this.falseStatementValue;
			} 
			set
			{
				this.falseStatementValue = value;
			}
		}
		/// <summary>Gets or sets the true statement for the selection.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement TrueStatement 
		{ 
			get 
			{ 
				return this.trueStatementValue;
			} 
			set
			{
				this.trueStatementValue = value;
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
			if (this.conditionExpressionValue != null)
			{
				yield return this.conditionExpressionValue;
			}
			if (this.trueStatementValue != null)
			{
				yield return this.trueStatementValue;
			}
			if (this.elseIfSectionsValue != null)
			{
				foreach (ActiproSoftware.Text.Parsing.IAstNode item in this.elseIfSectionsValue)
				{
					if (item != null)
						yield return item;
				}
			}
			if (this.falseStatementValue != null)
			{
				yield return this.falseStatementValue;
			}
		}
	}
}

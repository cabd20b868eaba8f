namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents a join query operator.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class JoinQueryOperator : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QueryOperator
	{
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.JoinQueryOperator childJoinValue = null;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclarator declaratorValue = null;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression leftKeyExpressionValue = null;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclaration projectionValue = null;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression rightKeyExpressionValue = null;
		
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10068;
			} 
		}
		
		/// <summary>Gets or sets the child join for this operator.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.JoinQueryOperator ChildJoin 
		{ 
			get 
			{ 
				return this.childJoinValue;
			} 
			set
			{
				this.childJoinValue = value;
			}
		}
		/// <summary>Gets or sets the declarator for this operator.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclarator Declarator 
		{ 
			get 
			{ 
				return this.declaratorValue;
			} 
			set
			{
				this.declaratorValue = value;
			}
		}
		/// <summary>Gets or sets the left key expression for this join query operator.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression LeftKeyExpression 
		{ 
			get 
			{ 
				return this.leftKeyExpressionValue;
			} 
			set
			{
				this.leftKeyExpressionValue = value;
			}
		}
		/// <summary>Gets or sets the projection for this join query operator.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclaration Projection 
		{ 
			get 
			{ 
				return this.projectionValue;
			} 
			set
			{
				this.projectionValue = value;
			}
		}
		/// <summary>Gets or sets the right key expression for this join query operator.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression RightKeyExpression 
		{ 
			get 
			{ 
				return this.rightKeyExpressionValue;
			} 
			set
			{
				this.rightKeyExpressionValue = value;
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
			if (this.declaratorValue != null)
			{
				yield return this.declaratorValue;
			}
			if (this.childJoinValue != null)
			{
				yield return this.childJoinValue;
			}
			if (this.leftKeyExpressionValue != null)
			{
				yield return this.leftKeyExpressionValue;
			}
			if (this.rightKeyExpressionValue != null)
			{
				yield return this.rightKeyExpressionValue;
			}
			if (this.projectionValue != null)
			{
				yield return this.projectionValue;
			}
		}
	}
}

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Parsing.Implementation;
    using ActiproSoftware.Text.Utility;
    
    [GeneratedCode("LanguageDesigner", "12.2.572.0")]
    public partial class CatchClause : AstNodeBase
    {
        
        private BlockStatement catchBlockValue;
        
        private Expression conditionExpressionValue;
        
        private VariableDeclarator variableDeclaratorValue;
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.CatchClause);
            }
        }
        
        public BlockStatement CatchBlock
        {
            get
            {
                return this.catchBlockValue;
            }
            set
            {
                this.catchBlockValue = value;
            }
        }
        
        public Expression ConditionExpression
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
        
        public VariableDeclarator VariableDeclarator
        {
            get
            {
                return this.variableDeclaratorValue;
            }
            set
            {
                this.variableDeclaratorValue = value;
            }
        }
        
        protected override System.Collections.Generic.IEnumerator<IAstNode> GetChildrenEnumerator()
        {
            System.Collections.Generic.IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
            if ((baseEnumerator != null))
            {
                while (baseEnumerator.MoveNext())
                {
                    yield return baseEnumerator.Current;
                }
            }
            if ((this.variableDeclaratorValue != null))
            {
                yield return this.variableDeclaratorValue;
            }
            if ((this.conditionExpressionValue != null))
            {
                yield return this.conditionExpressionValue;
            }
            if ((this.catchBlockValue != null))
            {
                yield return this.catchBlockValue;
            }
        }
    }
}

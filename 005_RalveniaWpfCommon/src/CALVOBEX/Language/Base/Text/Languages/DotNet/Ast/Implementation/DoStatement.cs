namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Utility;
    
    [GeneratedCode("LanguageDesigner", "12.2.572.0")]
    public partial class DoStatement : Statement
    {
        
        private Statement childStatementValue;
        
        private Expression conditionExpressionValue;
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.DoStatement);
            }
        }
        
        public Statement ChildStatement
        {
            get
            {
                return this.childStatementValue;
            }
            set
            {
                this.childStatementValue = value;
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
            if ((this.conditionExpressionValue != null))
            {
                yield return this.conditionExpressionValue;
            }
            if ((this.childStatementValue != null))
            {
                yield return this.childStatementValue;
            }
        }
    }
}

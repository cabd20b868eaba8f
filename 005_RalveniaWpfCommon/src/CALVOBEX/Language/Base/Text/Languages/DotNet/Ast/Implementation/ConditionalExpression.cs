namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Utility;
    
    [GeneratedCode("LanguageDesigner", "12.2.572.0")]
    public partial class ConditionalExpression : Expression
    {
        
        private Expression conditionExpressionValue;
        
        private Expression falseExpressionValue;
        
        private Expression trueExpressionValue;
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.ConditionalExpression);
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
        
        public Expression FalseExpression
        {
            get
            {
                return this.falseExpressionValue;
            }
            set
            {
                this.falseExpressionValue = value;
            }
        }
        
        public Expression TrueExpression
        {
            get
            {
                return this.trueExpressionValue;
            }
            set
            {
                this.trueExpressionValue = value;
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
            if ((this.trueExpressionValue != null))
            {
                yield return this.trueExpressionValue;
            }
            if ((this.falseExpressionValue != null))
            {
                yield return this.falseExpressionValue;
            }
        }
    }
}

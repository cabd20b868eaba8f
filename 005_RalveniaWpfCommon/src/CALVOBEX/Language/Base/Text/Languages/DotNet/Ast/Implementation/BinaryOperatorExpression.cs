namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Utility;
    
    [GeneratedCode("LanguageDesigner", "12.2.572.0")]
    public partial class BinaryOperatorExpression : Expression
    {
        
        private Expression leftExpressionValue;
        
        private OperatorKind operatorValue;
        
        private Expression rightExpressionValue;
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.BinaryOperatorExpression);
            }
        }
        
        public Expression LeftExpression
        {
            get
            {
                return this.leftExpressionValue;
            }
            set
            {
                this.leftExpressionValue = value;
            }
        }
        
        public OperatorKind Operator
        {
            get
            {
                return this.operatorValue;
            }
            set
            {
                this.operatorValue = value;
            }
        }
        
        public Expression RightExpression
        {
            get
            {
                return this.rightExpressionValue;
            }
            set
            {
                this.rightExpressionValue = value;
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
            if ((this.leftExpressionValue != null))
            {
                yield return this.leftExpressionValue;
            }
            if ((this.rightExpressionValue != null))
            {
                yield return this.rightExpressionValue;
            }
        }
    }
}

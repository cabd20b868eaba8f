namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Utility;

    [GeneratedCode("LanguageDesigner", "12.2.572.0")]
    public partial class CheckedExpression : Expression
    {
        private Expression childExpressionValue;

        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.CheckedExpression);
            }
        }

        public Expression ChildExpression
        {
            get
            {
                return this.childExpressionValue;
            }
            set
            {
                this.childExpressionValue = value;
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
            if ((this.childExpressionValue != null))
            {
                yield return this.childExpressionValue;
            }
        }
    }
}

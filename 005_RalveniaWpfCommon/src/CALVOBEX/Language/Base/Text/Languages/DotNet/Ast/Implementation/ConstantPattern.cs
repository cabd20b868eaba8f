namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Utility;
    
    [GeneratedCode("LanguageDesigner", "19.1.682.0")]
    public partial class ConstantPattern : Pattern
    {
        private Expression expressionValue;

        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.ConstantPattern);
            }
        }

        public Expression Expression
        {
            get
            {
                return this.expressionValue;
            }
            set
            {
                this.expressionValue = value;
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
            if ((this.expressionValue != null))
            {
                yield return this.expressionValue;
            }
        }
    }
}

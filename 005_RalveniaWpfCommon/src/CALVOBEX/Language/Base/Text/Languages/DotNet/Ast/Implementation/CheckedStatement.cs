namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Utility;

    [GeneratedCode("LanguageDesigner", "12.2.572.0")]
    public partial class CheckedStatement : Statement
    {
        private Statement childStatementValue;

        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.CheckedStatement);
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
            if ((this.childStatementValue != null))
            {
                yield return this.childStatementValue;
            }
        }
    }
}

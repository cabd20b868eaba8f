namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Utility;
    
    [GeneratedCode("LanguageDesigner", "12.2.572.0")]
    public partial class BlockStatement : Statement
    {
        
        private System.Collections.Generic.IList<Statement> childStatementsValue;
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.BlockStatement);
            }
        }
        
        public System.Collections.Generic.IList<Statement> ChildStatements
        {
            get
            {
                if ((this.childStatementsValue == null))
                {
                    this.childStatementsValue = new System.Collections.Generic.List<Statement>();
                }
                return this.childStatementsValue;
            }
        }
        
        public bool HasChildStatements
        {
            get
            {
                if (((this.childStatementsValue != null) 
                            && (this.childStatementsValue.Count > 0)))
                {
                    return true;
                }
                return false;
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
            if ((this.childStatementsValue != null))
            {
                foreach (IAstNode item in this.childStatementsValue)
                {
                    if ((item != null))
                    {
                        yield return item;
                    }
                }
            }
        }
    }
}

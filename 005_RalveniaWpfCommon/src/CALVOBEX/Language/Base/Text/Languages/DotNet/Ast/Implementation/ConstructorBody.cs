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
    public partial class ConstructorBody : AstNodeBase
    {
        
        private System.Collections.Generic.IList<Statement> statementsValue;
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.ConstructorBody);
            }
        }
        
        public System.Collections.Generic.IList<Statement> Statements
        {
            get
            {
                if ((this.statementsValue == null))
                {
                    this.statementsValue = new System.Collections.Generic.List<Statement>();
                }
                return this.statementsValue;
            }
        }
        
        public bool HasStatements
        {
            get
            {
                if (((this.statementsValue != null) 
                            && (this.statementsValue.Count > 0)))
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
            if ((this.statementsValue != null))
            {
                foreach (IAstNode item in this.statementsValue)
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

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
    public partial class ClassBody : AstNodeBase
    {
        
        private System.Collections.Generic.IList<IAstNode> membersValue;
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.ClassBody);
            }
        }
        
        public System.Collections.Generic.IList<IAstNode> Members
        {
            get
            {
                if ((this.membersValue == null))
                {
                    this.membersValue = new System.Collections.Generic.List<IAstNode>();
                }
                return this.membersValue;
            }
        }
        
        public bool HasMembers
        {
            get
            {
                if (((this.membersValue != null) 
                            && (this.membersValue.Count > 0)))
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
            if ((this.membersValue != null))
            {
                foreach (IAstNode item in this.membersValue)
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

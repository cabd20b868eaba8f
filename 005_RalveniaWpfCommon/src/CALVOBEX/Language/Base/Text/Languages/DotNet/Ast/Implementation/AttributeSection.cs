namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Parsing.Implementation;
    using ActiproSoftware.Text.Utility;
    
    [GeneratedCode("LanguageDesigner", "12.2.572.0")]
    public partial class AttributeSection : AstNodeBase
    {
        
        private System.Collections.Generic.IList<Attribute> attributesValue;
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.AttributeSection);
            }
        }
        
        public System.Collections.Generic.IList<Attribute> Attributes
        {
            get
            {
                if ((this.attributesValue == null))
                {
                    this.attributesValue = new System.Collections.Generic.List<Attribute>();
                }
                return this.attributesValue;
            }
        }
        
        public bool HasAttributes
        {
            get
            {
                if (((this.attributesValue != null) 
                            && (this.attributesValue.Count > 0)))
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
            if ((this.attributesValue != null))
            {
                foreach (IAstNode item in this.attributesValue)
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

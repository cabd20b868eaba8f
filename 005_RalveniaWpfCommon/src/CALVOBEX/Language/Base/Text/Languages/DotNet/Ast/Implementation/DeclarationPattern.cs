namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Utility;
    
    [GeneratedCode("LanguageDesigner", "19.1.682.0")]
    public partial class DeclarationPattern : Pattern
    {
        
        private Designation designationValue;
        
        private QualifiedName typeValue;
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.DeclarationPattern);
            }
        }
        
        public Designation Designation
        {
            get
            {
                return this.designationValue;
            }
            set
            {
                this.designationValue = value;
            }
        }
        
        public QualifiedName Type
        {
            get
            {
                return this.typeValue;
            }
            set
            {
                this.typeValue = value;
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
            if ((this.typeValue != null))
            {
                yield return this.typeValue;
            }
            if ((this.designationValue != null))
            {
                yield return this.designationValue;
            }
        }
    }
}

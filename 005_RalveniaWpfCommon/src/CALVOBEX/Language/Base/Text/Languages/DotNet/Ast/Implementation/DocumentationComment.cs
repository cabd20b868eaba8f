namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Parsing.Implementation;
    using ActiproSoftware.Text.Utility;
    
    [GeneratedCode("LanguageDesigner", "12.2.572.0")]
    public partial class DocumentationComment : AstNodeBase
    {
        
        private string textValue;
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.DocumentationComment);
            }
        }
        
        public string Text
        {
            get
            {
                return this.textValue;
            }
            set
            {
                this.textValue = value;
            }
        }
    }
}

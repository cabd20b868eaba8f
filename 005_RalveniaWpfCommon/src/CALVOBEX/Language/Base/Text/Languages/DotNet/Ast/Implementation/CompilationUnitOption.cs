namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Parsing.Implementation;
    using ActiproSoftware.Text.Utility;
    
    [GeneratedCode("LanguageDesigner", "12.2.572.0")]
    public partial class CompilationUnitOption : AstNodeBase
    {
        
        private string nameValue;
        
        private string valueValue;
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.CompilationUnitOption);
            }
        }
        
        public string Name
        {
            get
            {
                return this.nameValue;
            }
            set
            {
                this.nameValue = value;
            }
        }
        
        public string Value
        {
            get
            {
                return this.valueValue;
            }
            set
            {
                this.valueValue = value;
            }
        }
    }
}

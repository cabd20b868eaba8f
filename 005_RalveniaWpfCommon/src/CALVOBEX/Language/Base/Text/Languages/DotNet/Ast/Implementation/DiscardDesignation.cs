namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
    using System.CodeDom.Compiler;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Lexing;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Text.Utility;
    
    [GeneratedCode("LanguageDesigner", "19.1.682.0")]
    public partial class DiscardDesignation : Designation
    {
        
        public override int Id
        {
            get
            {
                return (int)(DotNetAstNodeType.DiscardDesignation);
            }
        }
    }
}

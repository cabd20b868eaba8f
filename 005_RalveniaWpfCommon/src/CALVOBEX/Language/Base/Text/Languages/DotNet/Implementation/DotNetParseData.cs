/*
 * Extends the LL parse data with constant node ids and a list of preprocessor directives that is
 * created lazily. The constants copy their values from DotNetAstNodeId, so a comparison against
 * either name gives the same result. The PreprocessorDirectives getter creates its list on first
 * read. Every later read returns that same list, so callers fill it through the property.
 */
using System.Collections.Generic;
using ActiproSoftware.Text.Parsing.LLParser.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;


namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation {

  /// <summary>
  /// Represents base parsing data for the implementer of <see cref="DotNetParserBase"/>.
  /// </summary>
  public class DotNetParseData : LLParseData, IDotNetParseData {

    /// <summary>The AST node ids (<see cref="DotNetAstNodeId"/>) of the nodes that outlining looks for.</summary>
    public const int AccessorDeclarationSID = DotNetAstNodeId.AccessorDeclaration;
    public const int ClassDeclarationSID = DotNetAstNodeId.ClassDeclaration;
    public const int ConstructorDeclarationSID = DotNetAstNodeId.ConstructorDeclaration;
    public const int DocumentationCommentSID = DotNetAstNodeId.DocumentationComment;
    public const int EnumerationDeclarationSID = DotNetAstNodeId.EnumerationDeclaration;
    public const int EventDeclarationSID = DotNetAstNodeId.EventDeclaration;
    public const int InterfaceDeclarationSID = DotNetAstNodeId.InterfaceDeclaration;
    public const int MethodDeclarationSID = DotNetAstNodeId.MethodDeclaration;
    public const int NamespaceDeclarationSID = DotNetAstNodeId.NamespaceDeclaration;
    public const int OperatorDeclarationSID = DotNetAstNodeId.OperatorDeclaration;
    public const int PropertyDeclarationSID = DotNetAstNodeId.PropertyDeclaration;
    public const int RegionPreprocessorDirectiveSID = DotNetAstNodeId.RegionPreprocessorDirective;
    public const int StructureDeclarationSID = DotNetAstNodeId.StructureDeclaration;
    public const int UsingDirectiveSectionSID = DotNetAstNodeId.UsingDirectiveSection;

    /// <summary>
    /// Stays null until PreprocessorDirectives is first read, so parse data whose directives are
    /// never read allocates no list.
    /// </summary>
    private IList<PreprocessorDirective> preprocessorDirectives;

    /// <summary>
    /// Gets a collection of parsed <see cref="PreprocessorDirective"/> instances.
    /// </summary>
    public IList<PreprocessorDirective> PreprocessorDirectives {
      get {
        // Only this getter assigns the field, so after the first read the property never returns
        // null.
        if (preprocessorDirectives is null) {
          preprocessorDirectives = new List<PreprocessorDirective>();
        }

        // The same list instance is returned on every read, so items added through one read are
        // visible in later reads.
        return preprocessorDirectives;
      }
    }
  }
}

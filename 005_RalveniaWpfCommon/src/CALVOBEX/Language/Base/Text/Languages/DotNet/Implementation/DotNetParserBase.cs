using System;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.LLParser;
using ActiproSoftware.Text.Parsing.LLParser.Implementation;




namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation {
  /// <summary>
  /// Provides a base class for LL parser implementations.
  /// </summary>
  public abstract class DotNetParserBase : LLParserBase {

    /// <summary>
    /// Initializes a new instance of the <see cref="DotNetParserBase"/> class using the
    /// specified <see cref="Grammar"/>.
    /// </summary>
    /// <param name="grammar">The grammar.</param>
    /// <exception cref="System.ArgumentNullException">The <paramref name="grammar"/> parameter is <see langword="null"/>.</exception>
    protected DotNetParserBase(Grammar grammar) : base(grammar) {
    }

    /// <summary>
    /// Creates a new parse data instance.
    /// </summary>
    /// <param name="state">The current <see cref="IParserState"/>.</param>
    /// <returns>The new instance.</returns>
    protected override IParseData CreateParseData(IParseRequest request, IParserState state) {
      DotNetParseData parseData = new DotNetParseData();

      // Ast is only available once the base class has filled the parse data. The source key is set
      // after that.
      InitializeParseData(parseData, state);
      // With no request, or when the root is not a CompilationUnit, SourceKey is left unset.
      if (request is not null && parseData.Ast is CompilationUnit compilationUnit) {
        compilationUnit.SourceKey = request.SourceKey;
      }

      return parseData;
    }
  }
}

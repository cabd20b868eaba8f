using System.Collections.Generic;
using ActiproSoftware.Text.Parsing.LLParser.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;


namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation {

  /// <summary>
  /// Represents base parsing data for the implementer of <see cref="DotNetParserBase"/>.
  /// </summary>
  public class DotNetParseData : LLParseData, IDotNetParseData {

    private IList<PreprocessorDirective> preprocessorDirectives;

    /// <summary>
    /// Gets a collection of parsed <see cref="PreprocessorDirective"/> instances.
    /// </summary>
    public IList<PreprocessorDirective> PreprocessorDirectives {
      get {
        // Created on first access, so the getter never returns null and callers can add directly.
        if (preprocessorDirectives is null) {
          preprocessorDirectives = new List<PreprocessorDirective>();
        }

        return preprocessorDirectives;
      }
    }
  }
}

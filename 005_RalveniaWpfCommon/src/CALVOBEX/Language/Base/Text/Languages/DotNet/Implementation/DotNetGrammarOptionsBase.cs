namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation {

  // Ignore Spelling: CALVOBEX

  /// <summary>
  /// Represents a base class for .NET language grammar options.
  /// </summary>
  public abstract class DotNetGrammarOptionsBase {

    /// <summary>
    /// Initializes a new instance of the <see cref="DotNetGrammarOptionsBase"/> class.
    /// </summary>
    protected DotNetGrammarOptionsBase() {
      // By default the grammar parses a whole compilation unit. Set RootNonTerminal to parse from
      // a different non-terminal.
      this.RootNonTerminal = DotNetGrammarRootNonTerminal.CompilationUnit;
    }

    /// <summary>
    /// Gets or sets the root <see cref="DotNetGrammarRootNonTerminal"/> for the grammar.
    /// </summary>
    public DotNetGrammarRootNonTerminal RootNonTerminal {
      get;
      set;
    }
  }
}

/*
 * Builds a SyntaxEditor language for Gpl code by reusing the Visual Basic lexer, grammar, parser
 * and token tagger, then adding Gpl-specific outlining, completion, quick info, indenting,
 * formatting, navigation and help services. All of the wiring happens in the constructor. The same
 * ILanguageService instance is passed to the system assembly reference and to the completion,
 * quick info and help services. Variable hover text comes from the host through the VariableHover
 * property, reached by the quick info provider via a private callback.
 */
using System;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Analysis;
using ActiproSoftware.Text.Analysis.Implementation;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.LLParser.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using System.Security.Policy;
using Ralvenia.Wpf.Common.CALVOBEX.Language;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Definition.Gpl.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
	public class GplSyntaxLanguage : DotNetSyntaxLanguageBase
	{
        /// <summary>
        /// Read on every hover rather than captured at construction, so the host can assign or
        /// replace it at any time after the language is created.
        /// </summary>
        public Func<string, string[]> VariableHover { get; set; }
        public GplSyntaxLanguage(Ralvenia.Common.Core.Language.ILanguageService languageService) : base("Visual Basic")
        {
            // Created first because the VB token tagger provider registered below takes it, and
            // RegisterAll runs before that so the classification types are available.
            DotNetClassificationTypeProvider classificationTypeProvider = new DotNetClassificationTypeProvider();
            classificationTypeProvider.RegisterAll();

            // Register the lexer
            this.RegisterLexer(new VBLexer());

            // Register services
            this.RegisterService(new VBTokenTaggerProvider(classificationTypeProvider));
            // Uses the VB apostrophe as the line comment delimiter, matching the VB lexer
            // registered above.
            this.RegisterService<ILineCommenter>(new LineBasedLineCommenter { StartDelimiter = "'" });
            this.RegisterService<IExampleTextProvider>(new VBExampleTextProvider());

            // Create grammar
            VBGrammar grammar = new VBGrammar();

            // Register parser
            this.RegisterParser(new VBParser(grammar));

            // Register tagger for parse errors
            this.RegisterService(new CodeDocumentTaggerProvider<ParseErrorTagger>(typeof(ParseErrorTagger)));

            // Register outliner
            this.RegisterOutliner(new GplOutliner());

            // Register IntelliPrompt providers
            this.RegisterService(new CollapsedRegionQuickInfoProvider());
            // Quick info for collapsed outlining regions and for squiggle tags such as parse
            // errors, alongside the Gpl-specific quick info provider registered later.
            this.RegisterService(new SquiggleTagQuickInfoProvider());


            // Create and register a project assembly
            VBProjectAssembly projectAssembly = new VBProjectAssembly(Guid.NewGuid().ToString().Replace("-", string.Empty));

            // Add references to standard .NET assemblies
            projectAssembly.AssemblyReferences.Add(new GplSystemAssembly(languageService));

            // Register the project assembly
            this.RegisterProjectAssembly(projectAssembly);

            // Register IntelliPrompt providers
            this.RegisterService(new GplCompletionProvider(languageService));
            this.RegisterService(new GplParameterInfoProvider());
            // Hands over the OnVariableHover method rather than the property's current value, so a
            // VariableHover assigned after construction is still used.
            this.RegisterService(new GplQuickInfoProvider(languageService) { VariableHover = OnVariableHover });
            this.RegisterDocumentationCommentAutoCompleter(new GplDocumentationCommentAutoCompleter());

            // Register IndentProvider
            this.RegisterIndentProvider(new GplIndentProvider());

            // The Gpl formatter, indent provider, outliner and code block finder replace VB
            // behaviour, while the lexer and parser stay VB.
            this.RegisterTextFormatter(new GplTextFormatter());

            // Register INavigableSymbolProvider for displaying Navigate To bar
            this.RegisterNavigableSymbolProvider(new GplNavigableSymbolProvider());

            this.RegisterCodeBlockFinder(new GplCodeBlockFinder());

            // Register StructureMatcher for structure matching support
            this.RegisterStructureMatcher(new StructureMatcher()
            {
                CanMatchSquareBraces = false,
                CloseCurlyBraceTokenId = VBTokenId.CloseCurlyBrace,
                CloseParenthesisTokenId = VBTokenId.CloseParenthesis,
                OpenCurlyBraceTokenId = VBTokenId.OpenCurlyBrace,
                OpenParenthesisTokenId = VBTokenId.OpenParenthesis
            });

            // Register TextViewTagger for brace highlighting support
            this.RegisterService(new TextViewTaggerProvider<DelimiterHighlightTagger>(typeof(DelimiterHighlightTagger)));

            // Register autocompleter for delimiter autocompletion
            this.RegisterDelimiterAutoCompleter(new GplDelimiterAutoCompleter());
            // Auto-case correction is registered after delimiter auto-completion.
            this.RegisterAutoCorrector(new GplAutoCaseCorrector());

            // Highlights other occurrences of the word at the caret in each text view.
            this.RegisterService(new TextViewTaggerProvider<WordHighlightTagger>(typeof(WordHighlightTagger)));

            // Receives the same language service as the completion and quick info providers.
            this.RegisterService(new GplHelpResolverService(languageService));
        }

        private string[] OnVariableHover(string variableName)
        {
            // With no handler set, or a handler that returns null, this yields an empty array, so
            // the quick info provider never receives null. For example, hovering "x" with no
            // handler gives zero lines.
            return VariableHover?.Invoke(variableName) ?? new string[0];
        }
    }
}

using System.Windows;
using Ralvenia.Common.Core.Language;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders
{   /// <summary>
    /// Provides a <see cref="IContentProvider"/> instance for a GPL keyword.
    /// </summary>
    internal class GplKeywordContentProvider : GplContentProviderBase
    {
        private readonly ILanguageService languageService;
        private readonly string keyword;

        /// <summary>
        /// Formats the language key to check for methods by language service
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public static string FormatLanguageKey(string keyword)
        {
            // Builds the resource key for a keyword's description; for example "MOVE" gives
            // "CALVOBEX_Keyword_MOVE_MethodComment". DoesLanguageKeyExist and GetHtmlSnippet both rely
            // on this one format.
            return "CALVOBEX_Keyword_" + keyword + "_MethodComment";
        }

        /// <summary>
        /// Checks if a language key exists in the language service
        /// </summary>
        /// <param name="languageService"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public static bool DoesLanguageKeyExist(ILanguageService languageService, string keyword)
        {
            // A null or empty keyword counts as having no entry and never reaches the language
            // service.
            if (!string.IsNullOrEmpty(keyword))
            {
                var key_customer_method = FormatLanguageKey(keyword);
                // Text equal to the key itself is taken to mean the service has no entry for this
                // keyword.
                return (languageService.GetLanguageText(key_customer_method) != key_customer_method);
            }
            else
                return false;
        }

        /// <summary>Gets the string for a keyword candidates.</summary>
        public string Keyword
        {
            get { return this.keyword; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GplKeywordContentProvider"/> class.
        /// </summary>
        /// <param name="languageService">Provides a GPL language service.</param>
        /// <param name="highlightingStyleRegistry">Provides the highlighting style registry used for colors.</param>
        /// <param name="keyword">Specifies the keyword's string.</param>
        public GplKeywordContentProvider(ILanguageService languageService, ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.IHighlightingStyleRegistry highlightingStyleRegistry, string keyword)
            : base(highlightingStyleRegistry, null)
        {
            this.languageService = languageService;
            this.keyword = keyword;
        }

        /// <summary>Gets an HTML snippet that can be used in an IntelliPrompt tool tip.</summary>
        /// <returns>A fragment of HTML that can be displayed using an <see cref="U:HtmlPrompt"/>.</returns>
        /// <remarks>
        /// Implementers can override this method to provide inline colorized documentation using HTML.
        /// This method is used to display documentation in completion lists and parameter info objects.
        /// </remarks>
        public override string GetHtmlSnippet()
        {
            System.Text.StringBuilder htmlSnippetBuilder = new System.Text.StringBuilder();

            // The label is optional; when the resource is missing or empty, the tooltip starts
            // directly with the keyword.
            string prefix = ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContextVBKeyword);
            if (!string.IsNullOrEmpty(prefix))
            {
                htmlSnippetBuilder.Append("<i style=\"color: " + HtmlContentProvider.GetNeutralForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
                htmlSnippetBuilder.Append(HtmlContentProvider.Escape(prefix));
                htmlSnippetBuilder.Append("</i> ");
            }

            if (!string.IsNullOrEmpty(this.keyword))
                htmlSnippetBuilder.Append(HtmlContentProvider.Escape(this.keyword));

            // Looked up even for a null or empty keyword, which yields the key
            // "CALVOBEX_Keyword__MethodComment".
            string keyword_method = this.languageService.GetLanguageText(GplKeywordContentProvider.FormatLanguageKey(this.keyword));
            if (!string.IsNullOrEmpty(keyword_method))
            {
                // The break separates keyword and description only when both are present, so a
                // description alone is not preceded by a blank line.
                if (!string.IsNullOrEmpty(this.keyword))
                    htmlSnippetBuilder.Append("<br/>");

                // The description uses the editor's comment color, while the label uses the
                // neutral foreground color.
                htmlSnippetBuilder.Append("<span style=\"color: " + HtmlContentProvider.GetCommentForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
                htmlSnippetBuilder.Append(keyword_method);
                htmlSnippetBuilder.Append("</span> ");
            }

            return htmlSnippetBuilder.ToString();
        }
    }
}

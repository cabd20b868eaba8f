using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using System;
using System.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;


namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders
{
    /// <summary>
    /// Provides HTML content used when displaying IntelliPrompt content for a <see cref="ITypeResolverResult"/> instance.
    /// </summary>
    internal class GplNamespaceContentProvider : GplContentProviderBase
    {

        /// <summary>
        /// Controls whether a namespace icon precedes the text.
        /// </summary>
        private Boolean includeImage;
        private INamespaceResolverResult result;

        /// <summary>
        /// Initializes a new instance of the <see cref="GplNamespaceContentProvider"/>.
        /// </summary>
        /// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> to use for formatting HTML content.</param>
        /// <param name="projectAssembly">The <see cref="IProjectAssembly"/> the code corresponds to.</param>
        /// <param name="result">The <see cref="INamespaceResolverResult"/>.</param>
        /// <param name="includeImage">Whether to included a &lt;img&gt; tag for the image.</param>
        /// <exception cref="ArgumentNullException"><paramref name="result"/> is <see langword="null"/>.</exception>
        public GplNamespaceContentProvider(IHighlightingStyleRegistry highlightingStyleRegistry, IProjectAssembly projectAssembly, INamespaceResolverResult result, Boolean includeImage)
            : base(highlightingStyleRegistry, projectAssembly)
        {
            // The result is required because GetHtmlSnippet always reads its FullName.
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            this.result = result;
            this.includeImage = includeImage;
        }

        /// <inheritdoc/>
        public override string GetHtmlSnippet()
        {
            StringBuilder htmlSnippet = new StringBuilder();

            if (this.includeImage)
            {
                DotNetContentProviderBase.AppendIcon(htmlSnippet, "Namespace");
                htmlSnippet.Append(" ");
            }

            // The keyword is colored with the registry's keyword style so it matches editor
            // highlighting.
            htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Namespace</span> ");
            // The name is escaped because it is inserted into HTML markup.
            htmlSnippet.Append(HtmlContentProvider.Escape(this.result.FullName));
            return htmlSnippet.ToString();
        }
    }
}

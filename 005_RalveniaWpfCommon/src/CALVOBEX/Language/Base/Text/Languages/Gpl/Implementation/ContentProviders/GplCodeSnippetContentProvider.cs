using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using Ralvenia.Common.Core.Language;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders
{	/// <summary>
	/// Provides a <see cref="IContentProvider"/> instance for a GPL code snippet.
	/// </summary>
	internal class GplCodeSnippetContentProvider : GplContentProviderBase
	{
		private ICodeSnippetMetadata codeSnippetMetadata;
		
		/// <summary>Initializes a new instance of the <see cref="GplCodeSnippetContentProvider"/> class.</summary>
		/// <param name="highlightingStyleRegistry">Provides the highlighting style registry used for colors.</param>
		/// <param name="codeSnippetMetadata">Provides the code snippet's metadata.</param>
		/// <exception cref="ArgumentNullException">
		///		<para><paramref name="codeSnippetMetadata"/> is <see langword="null"/>.</para>
		/// </exception>
		public GplCodeSnippetContentProvider(ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.IHighlightingStyleRegistry highlightingStyleRegistry, ICodeSnippetMetadata codeSnippetMetadata)
            : base(highlightingStyleRegistry, null)
		{
            // Rejecting null here lets GetHtmlSnippet read Title and Description without further
            // checks.
            if (codeSnippetMetadata == null)
				throw new ArgumentNullException("codeSnippetMetadata");
			
			this.codeSnippetMetadata = codeSnippetMetadata;
		}
		
		/// <summary>Gets an HTML snippet that can be used in an IntelliPrompt tool tip.</summary>
		/// <returns>A fragment of HTML that can be displayed using an <see cref="HtmlPrompt"/>.</returns>
		/// <remarks>
		/// Implementers can override this method to provide inline colorized documentation using HTML.
		/// This method is used to display documentation in completion lists and parameter info objects.
		/// </remarks>
		public override string GetHtmlSnippet()
		{
            System.Text.StringBuilder htmlSnippetBuilder = new System.Text.StringBuilder();
			
            // The label is optional and skipped entirely when the resource is missing or empty.
            string prefix = ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContentVBCodeSnippetPrefix);
			if (!string.IsNullOrEmpty(prefix))
			{
                htmlSnippetBuilder.Append("<i style=\"color: " + HtmlContentProvider.GetNeutralForegroundColor(this.HighlightingStyleRegistry).ToWebColor()	+ ";\">");
                htmlSnippetBuilder.Append(HtmlContentProvider.Escape(prefix));
                htmlSnippetBuilder.Append("</i> ");
			}
			
			// Title and description are each optional; with neither set and no label, the result
			// is an empty string.
			if (!string.IsNullOrEmpty(this.codeSnippetMetadata.Title))
                htmlSnippetBuilder.Append(HtmlContentProvider.Escape(this.codeSnippetMetadata.Title));

            if (!string.IsNullOrEmpty(this.codeSnippetMetadata.Description))
            {
                // The break goes only between title and description, so a description shown alone
                // is not preceded by a blank line.
                if (!string.IsNullOrEmpty(this.codeSnippetMetadata.Title))
                    htmlSnippetBuilder.Append("<br/>");

                // Same layout as the keyword tooltip: the description in the comment color, the
                // label in the neutral color.
                htmlSnippetBuilder.Append("<span style=\"color: " + HtmlContentProvider.GetCommentForegroundColor(this.HighlightingStyleRegistry).ToWebColor()	+ ";\">");
                htmlSnippetBuilder.Append(this.codeSnippetMetadata.Description);
                htmlSnippetBuilder.Append("</span> ");
            }

            return htmlSnippetBuilder.ToString();
		}
	}
}

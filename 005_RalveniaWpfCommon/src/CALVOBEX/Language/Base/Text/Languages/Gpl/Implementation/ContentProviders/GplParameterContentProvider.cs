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
	/// Provides HTML content used when displaying IntelliPrompt content for a <see cref="IParameterResolverResult"/> instance.
	/// </summary>
	internal class GplParameterContentProvider : GplContentProviderBase
	{

		private Boolean includeImage;
		private IParameterResolverResult result;

		/// <summary>
		/// Gets the <see cref="IParameterResolverResult"/>.
		/// </summary>
		/// <value>The <see cref="IParameterResolverResult"/>.</value>
		public IParameterResolverResult Result
		{
			get { return this.result; }
		}

		/// <summary>
		/// Initializes a new instance of the GplParameterContentProvider.
		/// </summary>
		/// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> to use for formatting HTML content.</param>
		/// <param name="projectAssembly">The <see cref="IProjectAssembly"/> the code corresponds to.</param>
		/// <param name="result">The <see cref="IParameterResolverResult"/>.</param>
		/// <param name="includeImage">Whether to included a &lt;img&gt; tag for the image.</param>
		/// <exception cref="ArgumentNullException"><paramref name="result"/> is <see langword="null"/>.</exception>
		public GplParameterContentProvider(IHighlightingStyleRegistry highlightingStyleRegistry, IProjectAssembly projectAssembly, IParameterResolverResult result, Boolean includeImage)
			: base(highlightingStyleRegistry, projectAssembly)
		{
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

			// The prefix text comes from resources; when it is empty or missing, no italic prefix
			// element is emitted at all.
			var prefixContent = ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContentVBParameterPrefix);
			if (!string.IsNullOrEmpty(prefixContent))
			{
				htmlSnippet.Append("<i style=\"color: " + HtmlContentProvider.GetNeutralForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
				htmlSnippet.Append(HtmlContentProvider.Escape(prefixContent));
				htmlSnippet.Append("</i> ");
			}

			// The icon goes after the prefix but before the parameter name.
			if (this.includeImage)
			{
				DotNetContentProviderBase.AppendIcon(htmlSnippet, "Parameter");
				htmlSnippet.Append(" ");
			}

			htmlSnippet.Append(HtmlContentProvider.Escape(this.result.Name));
			htmlSnippet.Append(" <span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">As</span> ");
			// A result with no Parameter still renders; a null type reference makes
			// AppendTypeReference show the fallback "Object" keyword.
			ITypeReference typeReference = (this.result.Parameter != null ? this.result.Parameter.Type : null);
			this.AppendTypeReference(htmlSnippet, typeReference, DotNetContentProviderBase.TypeReferenceDisplayOptions.FullName | DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "<span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Object</span>");
			// The cast yields null when the parameter type is not a type definition.
			this.AppendDocumentationComment(htmlSnippet, typeReference as ITypeDefinition);
			return htmlSnippet.ToString();
		}
	}
}

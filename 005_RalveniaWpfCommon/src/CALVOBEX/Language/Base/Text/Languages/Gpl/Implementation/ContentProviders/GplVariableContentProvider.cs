/*
 * Builds the IntelliPrompt HTML for a resolved local variable, in Visual Basic style.
 * GetHtmlSnippet writes a wording tag that depends on whether the variable is a range variable, an
 * optional icon, the escaped name, "As" with the full type name, and then documentation taken from
 * that type.
 */
using System;
using System.Text;

using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders
{
	internal class GplVariableContentProvider : GplContentProviderBase
	{
		bool includeImage;
		Languages.DotNet.Resolution.IVariableResolverResult result;

		public Languages.DotNet.Resolution.IVariableResolverResult Result
		{
			get { return this.result; }
		}

		public GplVariableContentProvider(IHighlightingStyleRegistry highlightingStyleRegistry, Languages.DotNet.Reflection.IProjectAssembly projectAssembly,
			Languages.DotNet.Resolution.IVariableResolverResult result, bool includeImage) : base(highlightingStyleRegistry, projectAssembly)
		{
			// GetHtmlSnippet dereferences result.Variable and result.Name without further checks,
			// so a null result is rejected here.
			if (result == null) throw new ArgumentNullException("result");
			this.result = result;
			this.includeImage = includeImage;
		}

		public override string GetHtmlSnippet()
		{
			StringBuilder html = new StringBuilder();

			// Flag range variables
			string wording = ResourceAdapter.GetString((this.result.Variable.IsRangeVariable ? ResourceAdapterKey.IntelliPromptPopupContentVBLocalRangeVariable : ResourceAdapterKey.IntelliPromptPopupContentVBLocalVariable));
			if (!string.IsNullOrEmpty(wording))
			{
				html.Append("<i style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetNeutralForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
				html.Append(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.Escape(wording));
				html.Append("</i> ");
			}

			// Add variable icon
			if (this.includeImage)
			{
				// Every variable uses the fixed "FieldPublic" icon key, with no lookup by kind or
				// access.
				Languages.DotNet.Implementation.DotNetContentProviderBase.AppendIcon(html, "FieldPublic");
				html.Append(" ");
			}
			html.Append(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.Escape(this.result.Name));
			html.Append(" <span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">As</span> ");
			// Types are shown with their full name. The last argument is keyword-colored "Object"
			// markup, where the type-member provider passes "??".
			AppendTypeReference(html, this.result.Variable.Type, Languages.DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.FullName | Languages.DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | Languages.DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Object</span>");

			// Append documentation
			this.AppendDocumentationComment(html, this.result.Variable.Type as Languages.DotNet.Reflection.ITypeDefinition);

			return html.ToString();

		}


	}
}

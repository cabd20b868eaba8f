using System;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Analysis;
using ActiproSoftware.Text.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation
{
	/// <summary>
	/// Represents a completion provider base class for the language
	/// </summary>
	public abstract class DotNetCompletionProviderBase : CompletionProviderBase
	{
		/// <summary>
		/// Creates a new context
		/// </summary>
		/// <param name="view">The view for which to get a context</param>
		/// <returns>The context</returns>
		/// <remarks>This method must be overridden in the derived class.</remarks>
		protected abstract IDotNetContext CreateContext(IEditorView view);

		/// <summary>
		/// Adds documentation comment IntelliPrompt items to the completion items from the specified comment
		/// </summary>
		/// <param name="completionItems">The completion items dictionary that needs the items added</param>
		/// <param name="autoCompleteData">The auto complete data</param>
		/// <param name="comment">The documentation comment</param>
		/// <param name="containingElement">The name of the containing element</param>
		/// <param name="includeStart">true to include the start tag prefix if it isn't already partially typed; otherwise, false</param>
		internal static void AddDocumentationCommentItems(Dictionary<String, ICompletionItem> completionItems, DocumentationCommentAutoCompleterBase.AutoCompleteData autoCompleteData, string comment, string containingElement, bool includeStart)
		{
			// Initialization
			CommonImageSourceProvider simpleIcon = new CommonImageSourceProvider(CommonImageKind.Macro);

			// Cleanup
			if (comment == null)
				comment = String.Empty;
			// When the caller has already typed the opening bracket, includeStart is false, so the
			// inserted text must not add a second "<".
			string start = (includeStart ? "<" : String.Empty);
			DocumentationCommentContextKind contextKind = DocumentationCommentContextKind.None;
			// Unlisted element names leave the kind as None, and then no items are added at all.
			switch (containingElement)
			{
				case ("description"):
				case ("example"):
				case ("remarks"):
				case ("returns"):
				case ("summary"):
				case ("exception"):
				case ("typeparam"):
				case ("para"):
				case ("term"):
				case ("param"):
				case ("value"):
				case ("permission"):
				{
					contextKind = DocumentationCommentContextKind.Content;
					break;
				}

				// An empty or null containing element means the caret is directly inside the
				// comment, outside any tag, so only top-level tags are offered.
				case (""):
				case (null):
				{
					contextKind = DocumentationCommentContextKind.Root;
					break;
				}

				case ("list"):
				{
					contextKind = DocumentationCommentContextKind.List;
					break;
				}

				case ("item"):
				case ("listheader"):
				{
					contextKind = DocumentationCommentContextKind.ListItem;
					break;
				}
			}

			// Create the comment
			if (contextKind == DocumentationCommentContextKind.Root || contextKind == DocumentationCommentContextKind.Content)
				completionItems["!--"] = new CompletionItem("!--", new CommonImageSourceProvider(CommonImageKind.Comment), null, start + "!--", "-->");
			if (contextKind == DocumentationCommentContextKind.Root || contextKind == DocumentationCommentContextKind.Content)
				completionItems["![CDATA["] = new CompletionItem("![CDATA[", new CommonImageSourceProvider(CommonImageKind.CDataBreak), null, start + "![CDATA[", "]]>");
			if (contextKind == DocumentationCommentContextKind.Content)
				completionItems["c"] = new CompletionItem("c", simpleIcon, null, start + "c", null);
			if (contextKind == DocumentationCommentContextKind.Content)
				completionItems["code"] = new CompletionItem("code", simpleIcon, null, start + "code", null);
			if (contextKind == DocumentationCommentContextKind.ListItem)
				completionItems["description"] = new CompletionItem("description", simpleIcon, null, start + "description", null);
			// The presence checks are plain substring tests on the raw comment. Any text beginning
			// with "<example" suppresses this item, including a longer tag name.
			if (contextKind == DocumentationCommentContextKind.Root && !comment.Contains("<example"))
				completionItems["example"] = new CompletionItem("example", simpleIcon, null, start + "example", null);
			if (contextKind == DocumentationCommentContextKind.Root)
				completionItems["exception"] = new CompletionItem("exception", simpleIcon, null, start + "exception cref=\"", "\"");
			if (contextKind == DocumentationCommentContextKind.Root)
				completionItems["include"] = new CompletionItem("include", simpleIcon, null, start + "include file='", "' path='[@name=\"\"]'/>");
			if (contextKind == DocumentationCommentContextKind.List)
				completionItems["item"] = new CompletionItem("item", simpleIcon, null, start + "item", null);
			if (contextKind == DocumentationCommentContextKind.Content)
				completionItems["list"] = new CompletionItem("list", simpleIcon, null, start + "list type=\"", "\"></list>");
			if (contextKind == DocumentationCommentContextKind.List)
				completionItems["listheader"] = new CompletionItem("listheader", simpleIcon, null, start + "listheader", null);
			// A para is not offered directly inside another para.
			if (contextKind == DocumentationCommentContextKind.Content && containingElement != "para")
				completionItems["para"] = new CompletionItem("para", simpleIcon, null, start + "para", null);
			if (contextKind == DocumentationCommentContextKind.Root && autoCompleteData != null && autoCompleteData.ParameterNames != null)
			{
				foreach (string parameterName in autoCompleteData.ParameterNames)
				{
					// Only the exact double-quoted form name="x" counts as already documented.
					// Each name gets its own "param-" key, so a name listed twice still yields one
					// item. Empty names are skipped because they would produce name="".
					if (!String.IsNullOrEmpty(parameterName) && !comment.Contains("<param name=\"" + parameterName + "\""))
						completionItems["param-" + parameterName] = new CompletionItem("param name=\"" + parameterName + "\"", simpleIcon, null, start + "param name=\"" + parameterName + "\"", null);
				}
			}
			// Parameter references are offered whether or not they already appear in the comment,
			// because a parameter may be referenced many times.
			if (contextKind == DocumentationCommentContextKind.Content && autoCompleteData != null && autoCompleteData.ParameterNames != null)
			{
				foreach (string parameterName in autoCompleteData.ParameterNames)
				{
					if (!String.IsNullOrEmpty(parameterName))
						completionItems["paramref-" + parameterName] = new CompletionItem("paramref name=\"" + parameterName + "\"", simpleIcon, null, start + "paramref name=\"" + parameterName + "\"/>", null);
				}
			}
			if (contextKind == DocumentationCommentContextKind.Root)
				completionItems["permission"] = new CompletionItem("permission", simpleIcon, null, start + "permission cref=\"", "\"");
			if (contextKind == DocumentationCommentContextKind.Root && !comment.Contains("<remarks"))
				completionItems["remarks"] = new CompletionItem("remarks", simpleIcon, null, start + "remarks", null);
			// Return documentation is offered only for method and delegate declarations that have
			// a return type and no returns tag yet. Other nodes that report a return type fall
			// through the switch and get nothing.
			if (contextKind == DocumentationCommentContextKind.Root && autoCompleteData != null && autoCompleteData.HasReturnType && autoCompleteData.TargetAstNode != null && !comment.Contains("<returns"))
			{
				switch (autoCompleteData.TargetAstNode.Id)
				{
					// Node ids are plain ints, so the enum keys are cast before they are compared.
					case ((int)DotNetAstNodeKeys.MethodDeclaration):
					case ((int)DotNetAstNodeKeys.DelegateDeclaration):
					{
						completionItems["returns"] = new CompletionItem("returns", simpleIcon, null, start + "returns", null);
						break;
					}
				}
			}
			if (contextKind == DocumentationCommentContextKind.Content)
				completionItems["see"] = new CompletionItem("see", simpleIcon, null, start + "see cref=\"", "\"/>");
			if (contextKind == DocumentationCommentContextKind.Root || contextKind == DocumentationCommentContextKind.Content)
				completionItems["seealso"] = new CompletionItem("seealso", simpleIcon, null, start + "seealso cref=\"", "\"/>");
			if (contextKind == DocumentationCommentContextKind.Root && !comment.Contains("<summary"))
				completionItems["summary"] = new CompletionItem("summary", simpleIcon, null, start + "summary", null);
			if (contextKind == DocumentationCommentContextKind.ListItem)
				completionItems["term"] = new CompletionItem("term", simpleIcon, null, start + "term", null);
			if (contextKind == DocumentationCommentContextKind.Root && autoCompleteData != null && autoCompleteData.TypeParameterNames != null)
			{
				foreach (string typeParameterName in autoCompleteData.TypeParameterNames)
				{
					// Like param, a type parameter is hidden once its double-quoted typeparam tag
					// appears in the comment.
					if (!String.IsNullOrEmpty(typeParameterName) && !comment.Contains("<typeparam name=\"" + typeParameterName + "\""))
						completionItems["typeparam-" + typeParameterName] = new CompletionItem("typeparam name=\"" + typeParameterName + "\"", simpleIcon, null, start + "typeparam name=\"" + typeParameterName + "\"", null);
				}
			}
			if (contextKind == DocumentationCommentContextKind.Content && autoCompleteData != null && autoCompleteData.TypeParameterNames != null)
			{
				foreach (string typeParameterName in autoCompleteData.TypeParameterNames)
				{
					if (!String.IsNullOrEmpty(typeParameterName))
						completionItems["typeparamref-" + typeParameterName] = new CompletionItem("typeparamref name=\"" + typeParameterName + "\"", simpleIcon, null, start + "typeparamref name=\"" + typeParameterName + "\"/>", null);
				}
			}
			// This check shares the HasReturnType test with returns. Here only property and
			// indexer declarations qualify, so a method never gets value and a property never gets
			// returns.
			if (contextKind == DocumentationCommentContextKind.Root && autoCompleteData != null && autoCompleteData.HasReturnType && autoCompleteData.TargetAstNode != null && !comment.Contains("<value"))
			{
				switch (autoCompleteData.TargetAstNode.Id)
				{
					case ((int)DotNetAstNodeKeys.PropertyDeclaration):
					case ((int)DotNetAstNodeKeys.IndexerDeclaration):
					{
						completionItems["value"] = new CompletionItem("value", simpleIcon, null, start + "value", null);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets whether this provider can show completion automatically when the user starts typing a word
		/// </summary>
		/// <value>
		/// <c>true</c> if this provider can show completion automatically when the user starts typing a word; otherwise, <c>false</c>.
		/// </value>
		public bool CanShowOnTypedWordStart
		{
			get;
			set;
		}

		/// <summary>
		/// Initializes a new instance of the DotNetCompletionProviderBase class
		/// </summary>
		/// <param name="key">A unique string key that identifies this provider</param>
		protected DotNetCompletionProviderBase(String key) : base(key)
		{
			// Automatic display on word start is enabled unless a derived class or caller turns it
			// off.
			this.CanShowOnTypedWordStart = true;
		}

		/// <summary>
		/// Called when a completion session is triggered, but before the session actually opens
		/// </summary>
		/// <param name="session">The completion session that is opening</param>
		protected virtual bool OnSessionOpening(ICompletionSession session)
		{
			// A null session cannot be sorted, so it is rejected before any work is done.
			if (session == null)
				throw new ArgumentNullException("session");

			// Items are sorted here so the list opens in order whatever order they were added in.
			// Returning true lets the session go on opening.
			session.SortItems();
			return true;
		}

		/// <summary>
		/// Gets whether this provider can show completion automatically when the user starts typing a word
		/// </summary>
		/// <param name="view">The view for which intellisense is being requested</param>
		/// <returns>
		/// <c>true</c> if this provider can show completion automatically when the user starts typing a word; otherwise, <c>false</c>.
		/// </returns>
		public abstract bool ShouldShowForTypedWordStart(IEditorView view);

		/// <summary>
		/// Enumerates the available contexts for documentation comments
		/// </summary>
		private enum DocumentationCommentContextKind
		{
			/// <summary>
			/// None
			/// </summary>
			None,
			/// <summary>
			/// Root
			/// </summary>
			Root,
			/// <summary>
			/// Content
			/// </summary>
			Content,
			/// <summary>
			/// List
			/// </summary>
			List,
			/// <summary>
			/// List item
			/// </summary>
			ListItem
		}
	}
}

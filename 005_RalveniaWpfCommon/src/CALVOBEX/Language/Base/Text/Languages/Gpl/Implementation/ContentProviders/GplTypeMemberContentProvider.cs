/*
 * Builds IntelliPrompt text for a resolved type member in Visual Basic style. GetHtmlSnippet
 * writes a colored HTML signature in a fixed order: extension and obsolete tags, icon, leading
 * keyword, declaring type, name, generic part, parameters, "As" return type, then documentation.
 * FormatSummary writes a plain-text version of the same signature and does not escape it.
 * GetCommonImageKey maps a member's kind and access to an icon key, and the HTML path uses it when
 * images are requested. ParameterIndex is set from outside and changes two things in
 * GetHtmlSnippet: the argument passed to AppendParameters, and whether documentation for one
 * parameter is added at the end.
 */
using System;
using System.Text;

using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders
{
	internal class GplTypeMemberContentProvider : GplContentProviderBase, IParameterizedContentProvider
	{
		/// <summary>
		/// When true, GetHtmlSnippet puts the icon from GetCommonImageKey before the signature.
		/// </summary>
		bool includeImage;
		/// <summary>
		/// Never null after construction, because the constructor rejects null. GetHtmlSnippet
		/// reads its Member on every call.
		/// </summary>
		Languages.DotNet.Resolution.ITypeMemberResolverResult result;

		public Languages.DotNet.Resolution.ITypeMemberResolverResult Result
		{
			get { return this.result; }
		}

		public GplTypeMemberContentProvider(IHighlightingStyleRegistry highlightingStyleRegistry, Languages.DotNet.Reflection.IProjectAssembly projectAssembly,
			Languages.DotNet.Resolution.ITypeMemberResolverResult result, bool includeImage) : base(highlightingStyleRegistry, projectAssembly)
		{
			// Fails at construction rather than at render time, since GetHtmlSnippet reads
			// result.Member without checking it.
			if (result == null) throw new ArgumentNullException("result");
			this.result = result;
			this.includeImage = includeImage;
		}

		/// <summary>
		/// Builds a key as a base name plus an access suffix. For example, a protected read-only
		/// literal field gives "Constant" + "Protected" = "ConstantProtected". Constructors share
		/// the method keys. Operators return "Operator" with no suffix. A null member, an unhandled
		/// kind, or an unhandled access value returns null.
		/// </summary>
		internal static string GetCommonImageKey(Languages.DotNet.Reflection.ITypeMemberDefinition memberDef)
		{
			if (memberDef != null)
			{
				string baseName = null;

				switch (memberDef.Kind)
				{
					case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Event:
						baseName = "Event";
						break;

					case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Field:
						// Literal fields are shown as constants, which matches the "Constant"
						// keyword GetHtmlSnippet writes for them.
						baseName = (memberDef.IsLiteral ? "Constant" : "Field");
						break;

					case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Method:
					case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Constructor:
						if (memberDef.IsExtension) baseName = "ExtensionMethod";
						else baseName = "Method";
						break;

					case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Operator:
						return "Operator";

					case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Property:
						baseName = "Property";
						break;
				}

				if (baseName != null)
				{
					switch (memberDef.Access)
					{
						// This combined flag value breaks out of the switch and falls through to
						// the final null, so it gets no key.
						case Languages.DotNet.Reflection.TypeMemberAccess.Private | Languages.DotNet.Reflection.TypeMemberAccess.Assembly:
							break;

						case Languages.DotNet.Reflection.TypeMemberAccess.Family:
						// Both of these access values share the "Protected" suffix.
						case Languages.DotNet.Reflection.TypeMemberAccess.FamilyOrAssembly:
							return baseName + "Protected";

						case Languages.DotNet.Reflection.TypeMemberAccess.Assembly:
							return baseName + "Internal";

						case Languages.DotNet.Reflection.TypeMemberAccess.Private:
							return baseName + "Private";

						case Languages.DotNet.Reflection.TypeMemberAccess.Public:
							return baseName + "Public";
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null when the result has no member, so no popup content is produced. A Sub
		/// method renders as "Sub Owner.Name(params)". A constructor renders as "Sub New(params)",
		/// with no declaring type and no return type.
		/// </summary>
		public override string GetHtmlSnippet()
		{
			Languages.DotNet.Reflection.ITypeMemberDefinition memberDef = this.result.Member;
			if (memberDef == null) return null;

			StringBuilder html = new StringBuilder();

			// Flag extension methods
			if ((memberDef.IsExtension) && (memberDef.ExtensionType != null))
			{
				string wording = ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContentVBExtensionPrefix);
				if (!string.IsNullOrEmpty(wording))
				{
					// The neutral color keeps the italic extension wording apart from the
					// signature. It is only written when the resource string is not empty.
					html.Append("<i style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetNeutralForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
					html.Append(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.Escape(wording));
					html.Append("</i> ");
				}
			}

			// Flag obsolete members
			if (memberDef.IsObsolete)
			{
				html.Append("<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetNeutralForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
				html.Append(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.Escape(ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContentVBDeprecated)));
				html.Append("</span> ");
			}

			// Append an image
			if (this.includeImage)
			{
				// GetCommonImageKey can return null for kinds it does not map, and that null is
				// passed to AppendIcon.
				Languages.DotNet.Implementation.DotNetContentProviderBase.AppendIcon(html, GetCommonImageKey(memberDef));
				html.Append(" ");
			}

			// Obtain return type
			Languages.DotNet.Reflection.ITypeReference returnType = memberDef.ReturnType;
			if (returnType != null)
			{
				// Flag types that we don't need to display
				Languages.DotNet.Reflection.IQualifiedName qualifiedName = returnType.QualifiedName;
				// Only the last identifier is compared. For System.Void the identifiers are
				// [System, Void], so returnType becomes null. That null makes a method print "Sub"
				// rather than "Function" and removes the "As" clause below.
				if ((qualifiedName != null) && (qualifiedName.Identifiers.Count > 0) && (qualifiedName.Identifiers[qualifiedName.Identifiers.Count - 1].Text == "Void")) returnType = null;
			}

			switch (memberDef.Kind)
			{
				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Constructor:
					// Clearing the return type here keeps constructors from getting an "As" clause
					// later.
					returnType = null;
					html.Append("<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Sub</span> ");
					break;

				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Event:
					html.Append("<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Event</span> ");
					break;
				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Field:
					// Flag constant fields
					if (memberDef.IsLiteral)
						html.Append("<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Constant</span> ");
					break;
				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Method:
					// This relies on the Void check above. Any method that kept a return type is
					// written as a Function.
					if (returnType != null)
						html.Append("<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Function</span> ");
					else
						html.Append("<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Sub</span> ");
					break;
				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Operator:
					html.Append("<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Operator</span> ");
					break;
				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Property:
					// Make read-only properties explicit
					if (memberDef.IsReadOnly)
						html.Append("<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">ReadOnly</span> ");

					// Always append the property signature
					html.Append("<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Property</span> ");
					break;
			}

			// Append the declaring type
			if ((memberDef.DeclaringType != null) && (memberDef.Kind != Languages.DotNet.Reflection.TypeMemberDefinitionKind.Constructor))
			{
				// The "??" argument is the text given to AppendTypeReference for this call.
				this.AppendTypeReference(html, memberDef.DeclaringType, DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??");

				// A declaring type named "Keyword" is followed by a space instead of a dot, so the
				// member name reads as a separate word.
				if (memberDef.DeclaringType.Name == "Keyword")
				{
					html.Append(" ");
				}
				else if (memberDef.Kind != Languages.DotNet.Reflection.TypeMemberDefinitionKind.Constructor)
				{
					html.Append(".");
				}
			}

			if (memberDef.Kind == Languages.DotNet.Reflection.TypeMemberDefinitionKind.Constructor)
			{
				// Constructors are shown as "New" instead of their member name.
				html.Append("<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">New</span>");
			}
			else
			{
				// Member names are HTML-escaped here because they go into markup.
				html.Append(ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.Escape(memberDef.Name));
			}


			if (memberDef.IsGenericMethod)
			{
				if (memberDef.TypeArguments != null)
				{
					// An empty argument list means the method is not yet bound to type arguments,
					// so its type parameter definitions are shown instead. With arguments, the
					// output is "(Of A, B)" with comma separators. A null list adds nothing.
					if (memberDef.TypeArguments.Count == 0)
					{
						// Append the type parameter definitions
						this.AppendTypeParameters(html, memberDef.TypeParameters, DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??");
					}
					else
					{
						html.Append("(<span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Of</span> ");

						for (int i = 0; i < memberDef.TypeArguments.Count; i++)
						{
							if (i > 0) html.Append(", ");
							AppendTypeReference(html, memberDef.TypeArguments[i], DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??");
						}

						html.Append(")");
					}
				}
			}

			switch (memberDef.Kind)
			{
				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Constructor:
				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Method:
				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Operator:
					html.Append("(");
					// ParameterIndex is passed through to AppendParameters. FormatSummary passes
					// -1 in the same position.
					AppendParameters(html, memberDef, DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??", this.ParameterIndex);
					html.Append(")");
					break;

				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Property:
					// Only properties with parameters get parentheses, so a plain property shows
					// no empty "()".
					if (memberDef.Parameters.Count > 0)
					{
						html.Append("(");
						AppendParameters(html, memberDef, DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??", this.ParameterIndex);
						html.Append(")");
					}
					break;
			}

			if (returnType != null)
			{
				html.Append(" <span style=\"color: " + ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">As</span> ");
				AppendTypeReference(html, returnType, DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??");
			}

			// Append documentation
			this.AppendDocumentationComment(html, memberDef);

			// Emphasize
			if (this.ParameterIndex != null)
			{
				// Parameter documentation is only added when the index is between 0 and one less
				// than the parameter count. For example, index 2 on a member with 2 parameters is
				// skipped. A parameter with no name, or a null entry, also adds nothing.
				if (this.ParameterIndex.Value >= 0)
				{
					if (this.ParameterIndex.Value < memberDef.Parameters.Count)
					{
						Languages.DotNet.Reflection.IParameterDefinition parameterDef;
						parameterDef = memberDef.Parameters[this.ParameterIndex.Value];
						if ((parameterDef != null) && (!string.IsNullOrEmpty(parameterDef.Name)))
						{
							this.AppendDocumentationComment(html, memberDef, parameterDef.Name);
						}
					}
				}
			}

			return html.ToString();
		}

		/// <summary>
		/// Null means no parameter documentation is added by GetHtmlSnippet.
		/// </summary>
		public int? ParameterIndex { get; set; }

		/// <summary>
		/// Produces text with no markup, for example "Name(params) As Type". The full flag only
		/// switches parameter types to FullName display. The return type always uses native
		/// keywords. Unlike the HTML path, there is no leading keyword and no declaring type, and
		/// memberDef is not checked for null.
		/// </summary>
		public static string FormatSummary(Languages.DotNet.Reflection.ITypeMemberDefinition memberDef, bool full)
		{
			StringBuilder result = new StringBuilder();

			// Flag extension methods
			if ((memberDef.IsExtension) && (memberDef.ExtensionType != null))
			{
				string wording = ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContentVBExtensionPrefix);
				if (!string.IsNullOrEmpty(wording))
				{
					result.Append("(");
					result.Append(wording);
					result.Append(") ");
				}
			}

			// Flag obsolete members
			if (memberDef.IsObsolete)
			{
				result.Append("(");
				// Here the obsolete wording is added even when the resource string is empty. The
				// extension wording above is skipped in that case.
				result.Append(ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContentVBDeprecated));
				result.Append(") ");
			}

			// Obtain return type
			Languages.DotNet.Reflection.ITypeReference returnType = memberDef.ReturnType;
			if (returnType != null)
			{
				// Flag types that we don't need to display
				Languages.DotNet.Reflection.IQualifiedName qualifiedName = returnType.QualifiedName;
				if ((qualifiedName != null) && (qualifiedName.Identifiers.Count > 0) && (qualifiedName.Identifiers[qualifiedName.Identifiers.Count - 1].Text == "Void")) returnType = null;
			}

			if (memberDef.Kind == Languages.DotNet.Reflection.TypeMemberDefinitionKind.Constructor)
			{
				result.Append("New");
			}
			else
			{
				result.Append(memberDef.Name);
			}

			if (memberDef.IsGenericMethod)
			{
				if (memberDef.TypeArguments != null)
				{
					if (memberDef.TypeArguments.Count == 0)
					{
						// Append the type parameter definitions
						FormatTypeParameters(result, memberDef.TypeParameters, DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??");
					}
					else
					{
						// The plain form writes "( Of " with a space after the parenthesis, which
						// differs from the HTML "(Of ".
						result.Append("( Of ");

						for (int i = 0; i < memberDef.TypeArguments.Count; i++)
						{
							if (i > 0) result.Append(", ");
							FormatTypeReference(result, memberDef.TypeArguments[i], DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??");
						}

						result.Append(")");
					}
				}
			}

			Languages.DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions options = (full ? Languages.DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.FullName : Languages.DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.None);
			switch (memberDef.Kind)
			{
				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Constructor:
				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Method:
				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Operator:
					result.Append("(");
					// Passes -1 because a plain summary has no active parameter.
					FormatParameters(result, memberDef, options, "??", -1);
					result.Append(")");
					break;

				case Languages.DotNet.Reflection.TypeMemberDefinitionKind.Property:
					if (memberDef.Parameters.Count > 0)
					{
						result.Append("(");
						FormatParameters(result, memberDef, options, "??", -1);
						result.Append(")");
					}
					break;
			}

			// Constructors are excluded here directly, because this method never clears returnType
			// for them.
			if ((returnType != null) && (memberDef.Kind != Languages.DotNet.Reflection.TypeMemberDefinitionKind.Constructor))
			{
				result.Append(" As ");
				FormatTypeReference(result, returnType, DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNet.Implementation.DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??");

				// Make read-only properties explicit
				if (memberDef.IsReadOnly) result.Append(" (ReadOnly)");
			}

			return result.ToString();
		}


	}
}

/*
 * Builds Visual Basic-style signatures and type names for IntelliPrompt popup content from .NET
 * reflection data such as type references, type members and parameters. There are two parallel
 * families of methods. The instance Append methods write HTML and wrap keywords and type names in
 * spans colored from the highlighting style registry. The static Format methods write the same
 * structure as plain text. AppendTypeReference and FormatTypeReference recurse through arrays,
 * by-ref and pointer types, Nullable, ValueTuple, nested types and generic arguments. Any null
 * type, parameter or member is replaced by the caller's defaultTypeNameMarkup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using System.Text;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;


namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders {
	/// <summary>
	/// Represents a content provider for a .NET language project.
	/// </summary>
	internal abstract class GplContentProviderBase : DotNetContentProviderBase {

		protected GplContentProviderBase(IHighlightingStyleRegistry highlightingStyleRegistry, IProjectAssembly projectAssembly) : base(highlightingStyleRegistry, projectAssembly) {
		}

		/// <summary>
		/// Only names with exactly two identifiers, the first being "System", are considered. They
		/// are rebuilt as a dotted string and passed to the string overload, so System.Int32 gives
		/// "Integer", while a three-part name or a null name gives null.
		/// </summary>
		private static string GetNativeTypeKeyword(IQualifiedName qualifiedName) {
			if ((qualifiedName != null) && (qualifiedName.Identifiers.Count == 2)) {
				var firstIdentifier = qualifiedName.Identifiers[0]; 
				if ((firstIdentifier != null) && (firstIdentifier.Text == "System")) {
					var secondIdentifier = qualifiedName.Identifiers[1];
					if (secondIdentifier != null)
						return GetNativeTypeKeyword("System." + secondIdentifier.Text); 
				}
			}
			return null;
		}

		/// <summary>
		/// Maps a CLR full type name to its Visual Basic keyword, such as System.Int16 to "Short"
		/// and System.DateTime to "Date". Any other name returns null, which callers treat as "no
		/// keyword" and then fall back to the type's identifier.
		/// </summary>
		internal static string GetNativeTypeKeyword(string typeName) {
			switch (typeName) {
				case "System.Boolean": return "Boolean";
				case "System.Byte": return "Byte";
				case "System.Char": return "Char";
				case "System.DateTime": return "Date";
				case "System.Decimal": return "Decimal";
				case "System.Double": return "Double";
				case "System.Int16": return "Short";
				case "System.Int32": return "Integer";
				case "System.Int64": return "Long";
				case "System.Object": return "Object";
				case "System.SByte": return "SByte";
				case "System.Single": return "Single";
				case "System.String": return "String";
				case "System.UInt16": return "UShort";
				case "System.UInt32": return "UInteger";
				case "System.UInt64": return "ULong";
				default: return null;
			}
		}

		/// <summary>
		/// Writes the escaped "&lt;Extension&gt; " marker for extension methods, then the declaring
		/// type and a dot, then the escaped member name, then an "(Of ...)" list for generic method
		/// definitions. The parameter list is not written here. A null memberDef writes
		/// defaultTypeNameMarkup, but a null htmlSnippet throws even in that case.
		/// </summary>
		protected void AppendMethodDefinition(StringBuilder htmlSnippet, ITypeMemberDefinition memberDef, TypeReferenceDisplayOptions typeRefDisplayOptions, string defaultTypeNameMarkup) {
			if (htmlSnippet == null)
				throw new ArgumentNullException("htmlSnippet");

			if (memberDef != null) {
				if (memberDef.IsExtension)
					htmlSnippet.Append(HtmlContentProvider.Escape("<Extension> "));
				if (memberDef.DeclaringType != null) {
					this.AppendTypeReference(htmlSnippet, memberDef.DeclaringType, typeRefDisplayOptions, defaultTypeNameMarkup);
					htmlSnippet.Append(".");
				}
				htmlSnippet.Append(HtmlContentProvider.Escape(memberDef.Name));
				if (memberDef.IsGenericMethodDefinition) 
					this.AppendTypeParameters(htmlSnippet, memberDef.TypeParameters, typeRefDisplayOptions, defaultTypeNameMarkup);
			}
			else
				htmlSnippet.Append(defaultTypeNameMarkup);
		}

		/// <summary>
		/// Writes only the comma-separated parameters; the surrounding parentheses are left to the
		/// caller. For an extension method with a known ExtensionType, index 0 is skipped. The
		/// comma test uses startIndex, so the first shown parameter has no leading separator.
		/// </summary>
		protected void AppendParameters(StringBuilder htmlSnippet, ITypeMemberDefinition memberDef, TypeReferenceDisplayOptions typeRefDisplayOptions, string defaultTypeNameMarkup, int? currentParameterIndex) {
			var parameters = (memberDef != null ? memberDef.Parameters : null);
			if ((parameters != null) && (parameters.Count > 0)) {
				var startIndex = ((memberDef.IsExtension) && (memberDef.ExtensionType != null) ? 1 : 0); 
				for (int i = startIndex; i < parameters.Count; i++) {
					if (i > startIndex)
						htmlSnippet.Append(", ");
					var parameter = parameters[i];
					if (parameter != null) {
						// This flag is true for every parameter except the one at
						// currentParameterIndex. Only flagged parameters get colored keyword
						// spans, while the matched one is wrapped in <b> instead. For example,
						// with index 1 on (a As Integer, b As String), "As" is colored for a and
						// the output ends with "<b>b As String</b>". A null index never matches,
						// so nothing is bolded.
						var isCurrentParameter = true; 
						if (currentParameterIndex == i) {
							isCurrentParameter = false; 
							htmlSnippet.Append("<b>");
						}

						if (parameter.IsOptional) {
							if (isCurrentParameter)
								htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
							htmlSnippet.Append("Optional ");
							if (isCurrentParameter)
								htmlSnippet.Append("</span>");
						}

						// Output parameters are shown as ByRef as well. Because this is an else-if
						// chain, a by-ref parameter never also shows ParamArray.
						if ((parameter.IsByReference) || (parameter.IsOutput)) {
							if (isCurrentParameter)
								htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
							htmlSnippet.Append("ByRef ");
							if (isCurrentParameter)
								htmlSnippet.Append("</span>");
						}
						else if (parameter.IsParameterArray) {
							if (isCurrentParameter)
								htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
							htmlSnippet.Append("ParamArray ");
							if (isCurrentParameter)
								htmlSnippet.Append("</span>");
						}

						// "??" stands in for a parameter whose name is null.
						htmlSnippet.Append(parameter.Name ?? "??");
						if (isCurrentParameter)
							htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
						htmlSnippet.Append(" As ");
						if (isCurrentParameter)
							htmlSnippet.Append("</span>");

						// Append the type
						var typeRefDisplayOptionsEx = typeRefDisplayOptions;
						// For the bolded parameter, type-name coloring is turned off so that its
						// whole text stays uncolored inside the <b>.
						if (!isCurrentParameter) 
							typeRefDisplayOptionsEx &= ~TypeReferenceDisplayOptions.CanHighlightTypeNames;
						this.AppendTypeReference(htmlSnippet, parameter.Type, typeRefDisplayOptionsEx, defaultTypeNameMarkup);

						// This closes the <b> opened above under the same index match, so the tags
						// stay balanced.
						if (currentParameterIndex == i) 
							htmlSnippet.Append("</b>");
					}
					else
						htmlSnippet.Append(defaultTypeNameMarkup);
				}
			}
		}

		/// <summary>
		/// Writes "(Of A, B)" with "Of" colored as a keyword. A null or empty collection writes
		/// nothing, not even the parentheses, and a null entry writes defaultTypeNameMarkup in its
		/// slot.
		/// </summary>
		protected void AppendTypeParameters(StringBuilder htmlSnippet, ITypeParameterCollection typeParameters, TypeReferenceDisplayOptions typeRefDisplayOptions, string defaultTypeNameMarkup) {
			if ((typeParameters != null) && (typeParameters.Count > 0)) {
				htmlSnippet.Append("(<span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Of</span> ");
				for (int i = 0; i < typeParameters.Count; i++) {
					if (i > 0)
						htmlSnippet.Append(", ");
					var typeParameter = typeParameters[i];
					if (typeParameter != null) 
						this.AppendTypeReference(htmlSnippet, typeParameter, typeRefDisplayOptions, defaultTypeNameMarkup);
					else
						htmlSnippet.Append(defaultTypeNameMarkup);
				}
				htmlSnippet.Append(")");
			}
		}

		/// <summary>
		/// The cases are tested in this order: anonymous, array, by-ref, pointer, and last named
		/// types. Only the named-type branch looks at the qualified name, native keywords, generics
		/// and rank specifiers.
		/// </summary>
		protected void AppendTypeReference(StringBuilder htmlSnippet, ITypeReference typeRef, TypeReferenceDisplayOptions typeRefDisplayOptions, string defaultTypeNameMarkup) {
			if (htmlSnippet == null)
				throw new ArgumentNullException("htmlSnippet");

			if (typeRef != null) {
				var typeDef = typeRef as ITypeDefinition;
				// Anonymous types show a localized resource string instead of a name. It is
				// escaped and colored as a type name when CanHighlightTypeNames is set.
				if ((typeDef != null) && (typeDef.IsAnonymous)) {
					bool canHighlightKeywords = ((typeRefDisplayOptions & TypeReferenceDisplayOptions.CanHighlightTypeNames) == TypeReferenceDisplayOptions.CanHighlightTypeNames);
					if (canHighlightKeywords) 
						htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetTypeNameForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
					htmlSnippet.Append(HtmlContentProvider.Escape(ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContentVBAnonymousType)));
					if (canHighlightKeywords)
						htmlSnippet.Append("</span>");
				}
				else if ((typeDef != null) && (typeDef.IsArray)) {
					// Ranks are collected from the outer array inward while the element type is
					// itself an array. The innermost element type is written first, followed by
					// one group per collected rank in outer-to-inner order. Outer rank 1 with
					// inner rank 2 over Int32 gives "Integer()(,)", and a rank of 0 gives "()".
					var arrayRanks = new List<int>();
					arrayRanks.Add(typeDef.ArrayRank);
					while ((typeDef.ElementType != null) && (typeDef.ElementType.IsArray)) {
						typeDef = typeDef.ElementType;
						arrayRanks.Add(typeDef.ArrayRank);
					}
					this.AppendTypeReference(htmlSnippet, typeDef.ElementType, typeRefDisplayOptions, defaultTypeNameMarkup);
					foreach (int arrayRank in arrayRanks) {
						htmlSnippet.Append("(");
						if (arrayRank > 0) 
							htmlSnippet.Append(new string(',', arrayRank - 1));
						htmlSnippet.Append(")");
					}
				}
				else if ((typeDef != null) && (typeDef.IsByReference)) 
					this.AppendTypeReference(htmlSnippet, typeDef.ElementType, typeRefDisplayOptions, defaultTypeNameMarkup);
				else if ((typeDef != null) && (typeDef.IsPointer)) 
					this.AppendTypeReference(htmlSnippet, typeDef.ElementType, typeRefDisplayOptions, defaultTypeNameMarkup);
				else {
					var qualifiedName = typeRef.QualifiedName;

					#region Nullable<T> Special VB Syntax
					// System.Nullable with exactly one type argument is written as "T?". With any
					// other argument count, genericParam is null, so defaultTypeNameMarkup is
					// written followed by "?". The return also means that nothing below, including
					// rank specifiers, is written for this type.
					if ((qualifiedName != null) && (qualifiedName.Identifiers.Count == 2)) {
						var firstIdentifier = qualifiedName.Identifiers[0];
						if ((firstIdentifier != null) && (firstIdentifier.Text == "System")) {
							var secondIdentifier = qualifiedName.Identifiers[1];
							if (secondIdentifier != null) {
								switch (secondIdentifier.Text) {

									case "Nullable":
										var genericParam = (typeRef.TypeArguments != null) && (typeRef.TypeArguments.Count == 1) ? typeRef.TypeArguments[0] : null;
										this.AppendTypeReference(htmlSnippet, genericParam, typeRefDisplayOptions, defaultTypeNameMarkup);
										htmlSnippet.Append("?");
										return;

									// The tuple elements come from the second identifier's own
									// type arguments, not from typeRef.TypeArguments. A named
									// element is written as "x As Integer" and an unnamed one as
									// its type alone, so the result looks like "(x As Integer,
									// String)". A null argument leaves only its separator. Without
									// type arguments the switch breaks and the general path runs.
									case "ValueTuple":
										if (secondIdentifier.HasTypeArguments) {
											htmlSnippet.Append("(");
											for (int i = 0; i < secondIdentifier.TypeArguments.Count; i++) {
												if (i > 0)
													htmlSnippet.Append(", ");
												var arg = secondIdentifier.TypeArguments[i];
												if (arg != null) {
													if (!string.IsNullOrEmpty(arg.ElementName)) {
														htmlSnippet.Append(arg.ElementName);
														htmlSnippet.Append(" <span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">As</span> ");
													}
													this.AppendTypeReference(htmlSnippet, ReflectionExtensions.CreateTypeReference(arg), typeRefDisplayOptions, defaultTypeNameMarkup);
												}
											}
											htmlSnippet.Append(")");
											return;
										}
										break;
								}
							}

						}
					}
					#endregion

					// The option flags are read once here and reused for the keyword, prefix and
					// highlighting decisions below.
					bool useFullName = ((typeRefDisplayOptions & TypeReferenceDisplayOptions.FullName) == TypeReferenceDisplayOptions.FullName);
					bool useNativeTypeKeywords = ((typeRefDisplayOptions & TypeReferenceDisplayOptions.UseNativeTypeKeywords) == TypeReferenceDisplayOptions.UseNativeTypeKeywords);
					bool canHighlightKeywords = ((typeRefDisplayOptions & TypeReferenceDisplayOptions.CanHighlightTypeNames) == TypeReferenceDisplayOptions.CanHighlightTypeNames);

					// A native keyword is looked up only when UseNativeTypeKeywords is set. It is
					// colored as a keyword unless the reference is a type parameter.
					string nativeName = (useNativeTypeKeywords ? GetNativeTypeKeyword(qualifiedName) : null);
					if (!string.IsNullOrEmpty(nativeName)) { // ---- Native Keyword
						if ((canHighlightKeywords) && (!typeRef.IsTypeParameter))
							htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
						htmlSnippet.Append(HtmlContentProvider.Escape(nativeName));
						if ((canHighlightKeywords) && (!typeRef.IsTypeParameter))
							htmlSnippet.Append("</span>");
					}
					else {
						// The prefix is added only for non-parameter type definitions. A nested
						// type recurses into its declaring type to give Outer.Inner; otherwise the
						// namespace is used. A bare reference gets no prefix even when FullName is
						// set.
						if ((useFullName) && (typeDef != null) && (!typeDef.IsTypeParameter)) {
							if (typeDef.DeclaringType != null) {
								this.AppendTypeReference(htmlSnippet, typeDef.DeclaringType, typeRefDisplayOptions, defaultTypeNameMarkup);
								htmlSnippet.Append(".");
							}
							else if (!string.IsNullOrEmpty(typeDef.Namespace)) {
								htmlSnippet.Append(HtmlContentProvider.Escape(typeDef.Namespace));
								htmlSnippet.Append(".");
							}
						}

						// Only the last identifier is written, so System.Collections.Generic.List
						// shows as "List" unless the prefix above was added.
						var lastIdentifier = (qualifiedName != null) && (qualifiedName.Identifiers != null) ? qualifiedName.Identifiers.LastOrDefault() : null; // ---- Identifier Name
						if ((lastIdentifier != null) && (!string.IsNullOrEmpty(lastIdentifier.Text))) {
							if ((canHighlightKeywords) && (!typeRef.IsTypeParameter))
								htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetTypeNameForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
							htmlSnippet.Append(HtmlContentProvider.Escape(lastIdentifier.Text));
							if ((canHighlightKeywords) && (!typeRef.IsTypeParameter))
								htmlSnippet.Append("</span>");
						}

						// An open definition with no type arguments lists its type parameters, and
						// a constructed type lists its type arguments. UseNativeTypeKeywords is
						// forced on for these, so System.Int32 inside the list reads "Integer"
						// even when the caller did not ask for keywords.
						if (typeRef.IsGenericType) { // ---- Generic Parameters
							if ((typeDef != null) && (typeDef.TypeArguments.Count == 0)) 
								this.AppendTypeParameters(htmlSnippet, typeDef.TypeParameters, typeRefDisplayOptions | TypeReferenceDisplayOptions.UseNativeTypeKeywords, defaultTypeNameMarkup);
							else {
								htmlSnippet.Append("(<span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">Of</span> ");
								for (int i = 0; i < typeRef.TypeArguments.Count; i++) {
									if (i > 0)
										htmlSnippet.Append(", ");
									this.AppendTypeReference(htmlSnippet, typeRef.TypeArguments[i], typeRefDisplayOptions | TypeReferenceDisplayOptions.UseNativeTypeKeywords, defaultTypeNameMarkup);
								}
								htmlSnippet.Append(")");
							}
						}
					}

					// Rank specifiers carried on a non-definition reference's qualified name are
					// written after the name. Rank 1 gives "()" and rank 3 gives "(,,)".
					if ((!typeRef.IsTypeDefinition) && (qualifiedName != null) && (qualifiedName.HasArrayRankSpecifiers)) { // ---- Array Rank Specifiers
						var arrayRankSpecifiers = qualifiedName.ArrayRankSpecifiers;
						if (arrayRankSpecifiers != null) {
							foreach (var rankNum in arrayRankSpecifiers) {
								htmlSnippet.Append("(");
								if (rankNum > 1) 
									htmlSnippet.Append(new string(',', rankNum - 1));
								htmlSnippet.Append(")");
							}
						}
					}
				}
			}
			else 
				htmlSnippet.Append(defaultTypeNameMarkup);
		}

		/// <summary>
		/// Converts a documentation cref to Visual Basic form. First the two-character kind prefix
		/// is dropped, so "T:System.Collections.Generic.List`1" becomes
		/// "System.Collections.Generic.List(Of T)". Braces around generic arguments become "(Of
		/// ...)" and ")", and backtick arities 1 through 7 become placeholder parameter lists. A
		/// null cref returns null.
		/// </summary>
		protected override string FormatCRef(string cref) {
			if (cref == null)
				return null; 
			if ((cref.Length >= 2) && (cref[1] == ':'))
				cref = cref.Substring(2); 
			cref = cref.Replace("{", "(Of ").Replace('}', ')'); 
			cref = cref.Replace("`1", "(Of T)").Replace("`2", "(Of T,U)").Replace("`3", "(Of T,U,V)").Replace("`4", "(Of T,U,V,W)").Replace("`5", "(Of T,U,V,W,X)").Replace("`6", "(Of T,U,V,W,X,Y)").Replace("`7", "(Of T,U,V,W,X,Y,Z)");
			return cref; 
		}

		/// <summary>
		/// Writes the plain-text type parameter list as "(A, B)", without the "Of" keyword used by
		/// AppendTypeParameters. A null or empty collection writes nothing.
		/// </summary>
		protected static void FormatTypeParameters(StringBuilder text, ITypeParameterCollection typeParameters, TypeReferenceDisplayOptions typeRefDisplayOptions, string defaultTypeNameMarkup) {
			if ((typeParameters != null) && (typeParameters.Count > 0)) {
				text.Append("(");
				for (int i = 0; i < typeParameters.Count; i++) {
					if (i > 0)
						text.Append(", ");
					var typeParameter = typeParameters[i];
					if (typeParameter != null)
						FormatTypeReference(text, typeParameter, typeRefDisplayOptions, defaultTypeNameMarkup);
					else
						text.Append(defaultTypeNameMarkup);
				}
				text.Append(")");
			}
		}

		/// <summary>
		/// Follows the same case order and recursion as AppendTypeReference but emits no spans, so
		/// the two methods need matching changes to keep popup text and HTML consistent.
		/// </summary>
		protected static void FormatTypeReference(StringBuilder text, ITypeReference typeRef, TypeReferenceDisplayOptions typeRefDisplayOptions, string defaultTypeNameMarkup) {
			if (text == null)
				throw new ArgumentNullException("text");

			if (typeRef != null) {
				var typeDef = typeRef as ITypeDefinition;
				if ((typeDef != null) && (typeDef.IsAnonymous)) 
					text.Append(ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContentVBAnonymousType));
				else if ((typeDef != null) && (typeDef.IsArray)) {
					var arrayRanks = new List<int>();
					arrayRanks.Add(typeDef.ArrayRank);
					while ((typeDef.ElementType != null) && (typeDef.ElementType.IsArray)) {
						typeDef = typeDef.ElementType;
						arrayRanks.Add(typeDef.ArrayRank);
					}
					// The innermost element type is written first, then one rank group per
					// collected array level, outer to inner.
					FormatTypeReference(text, typeDef.ElementType, typeRefDisplayOptions, defaultTypeNameMarkup);
					foreach (int arrayRank in arrayRanks) {
						text.Append("(");
						if (arrayRank > 0)
							text.Append(new string(',', arrayRank - 1));
						text.Append(")");
					}
				}
				else if ((typeDef != null) && (typeDef.IsByReference)) 
					FormatTypeReference(text, typeDef.ElementType, typeRefDisplayOptions, defaultTypeNameMarkup);
				else if ((typeDef != null) && (typeDef.IsPointer)) 
					FormatTypeReference(text, typeDef.ElementType, typeRefDisplayOptions, defaultTypeNameMarkup);
				else {
					var qualifiedName = typeRef.QualifiedName;

					#region Nullable<T> Special VB Syntax
					if ((qualifiedName != null) && (qualifiedName.Identifiers.Count == 2)) {
						var firstIdentifier = qualifiedName.Identifiers[0];
						if ((firstIdentifier != null) && (firstIdentifier.Text == "System")) {
							var secondIdentifier = qualifiedName.Identifiers[1];
							if (secondIdentifier != null) {
								switch (secondIdentifier.Text) {

									// As in the HTML path, Nullable is written as "T?", and the
									// early return skips the naming and rank logic below.
									case "Nullable":
										var genericParam = (typeRef.TypeArguments != null) && (typeRef.TypeArguments.Count == 1) ? typeRef.TypeArguments[0] : null;
										FormatTypeReference(text, genericParam, typeRefDisplayOptions, defaultTypeNameMarkup);
										text.Append("?");
										return;

									case "ValueTuple":
										// Named tuple elements use a plain " As " separator here
										// rather than a colored span.
										if (secondIdentifier.HasTypeArguments) {
											text.Append("(");
											for (int i = 0; i < secondIdentifier.TypeArguments.Count; i++) {
												if (i > 0)
													text.Append(", ");
												var arg = secondIdentifier.TypeArguments[i];
												if (arg != null) {
													if (!string.IsNullOrEmpty(arg.ElementName)) {
														text.Append(arg.ElementName);
														text.Append(" As ");
													}
													FormatTypeReference(text, ReflectionExtensions.CreateTypeReference(arg), typeRefDisplayOptions, defaultTypeNameMarkup);
												}
											}
											text.Append(")");
											return;
										}
										break;
								}
							}

						}
					}
					#endregion

					bool useFullName = ((typeRefDisplayOptions & TypeReferenceDisplayOptions.FullName) == TypeReferenceDisplayOptions.FullName);
					// The native keyword is found through the qualified-name overload, which
					// handles only two-identifier System names.
					string nativeName = ((typeRefDisplayOptions & TypeReferenceDisplayOptions.UseNativeTypeKeywords) == TypeReferenceDisplayOptions.UseNativeTypeKeywords ? GetNativeTypeKeyword(qualifiedName) : null);
					if (!string.IsNullOrEmpty(nativeName)) 
						text.Append(HtmlContentProvider.Escape(nativeName));
					else {
						// The full-name prefix is built recursively through declaring types, or
						// from the namespace for a top-level type, and only for non-parameter type
						// definitions.
						if ((useFullName) && (typeDef != null) && (!typeDef.IsTypeParameter)) {
							if (typeDef.DeclaringType != null) {
								FormatTypeReference(text, typeDef.DeclaringType, typeRefDisplayOptions, defaultTypeNameMarkup);
								text.Append(".");
							}
							else if (!string.IsNullOrEmpty(typeDef.Namespace)) {
								text.Append(typeDef.Namespace);
								text.Append(".");
							}
						}

						var lastIdentifier = (qualifiedName != null ) && (qualifiedName.Identifiers != null) ? qualifiedName.Identifiers.LastOrDefault() : null;
						if ((lastIdentifier != null) && (!string.IsNullOrEmpty(lastIdentifier.Text))) 
							text.Append(lastIdentifier.Text);

						// For generic arguments, native keywords are forced on just as in
						// AppendTypeReference.
						if (typeRef.IsGenericType) {
							if ((typeDef != null) && (typeDef.TypeArguments.Count == 0)) 
								FormatTypeParameters(text, typeDef.TypeParameters, typeRefDisplayOptions | TypeReferenceDisplayOptions.UseNativeTypeKeywords, defaultTypeNameMarkup);
							else {
								text.Append("(Of ");
								for (int i = 0; i < typeRef.TypeArguments.Count; i++) {
									if (i > 0)
										text.Append(", ");
									FormatTypeReference(text, typeRef.TypeArguments[i], typeRefDisplayOptions | TypeReferenceDisplayOptions.UseNativeTypeKeywords, defaultTypeNameMarkup);
								}
								text.Append(")");
							}
						}
					}

					// Only references that are not type definitions carry rank specifiers on their
					// qualified name. A rank of n writes n-1 commas inside the parentheses.
					if ((!typeRef.IsTypeDefinition) && (qualifiedName != null) && (qualifiedName.HasArrayRankSpecifiers)) {
						var arrayRankSpecifiers = qualifiedName.ArrayRankSpecifiers;
						if (arrayRankSpecifiers != null) {
							foreach (var rankNum in arrayRankSpecifiers) {
								text.Append("(");
								if (rankNum > 1)
									text.Append(new string(',', rankNum - 1));
								text.Append(")");
							}
						}
					}
				}
			}
			else
				text.Append(defaultTypeNameMarkup);
		}

		/// <summary>
		/// Plain-text counterpart of AppendParameters. It keeps the same extension-parameter skip
		/// and comma rule, but it writes no bold or colored markup.
		/// </summary>
		protected static void FormatParameters(StringBuilder text, ITypeMemberDefinition memberDef, TypeReferenceDisplayOptions typeRefDisplayOptions, string defaultTypeNameMarkup, int? currentParameterIndex) {
			var parameters = (memberDef != null ? memberDef.Parameters : null);
			if ((parameters != null) && (parameters.Count > 0)) {
				var startIndex = ((memberDef.IsExtension) && (memberDef.ExtensionType != null) ? 1 : 0); 
				// With ParameterTypeOnly set, the name and " As " are omitted but modifiers stay,
				// for example "ByRef Integer, Optional String".
				bool paramTypesOnly = ((typeRefDisplayOptions & TypeReferenceDisplayOptions.ParameterTypeOnly) == TypeReferenceDisplayOptions.ParameterTypeOnly); 
				for (int i = startIndex; i < parameters.Count; i++) {
					if (i > startIndex)
						text.Append(", ");
					var parameter = parameters[i];
					if (parameter != null) {

						if (parameter.IsOptional)
							text.Append("Optional ");

						if ((parameter.IsByReference) || (parameter.IsOutput))
							text.Append("ByRef ");
						else if (parameter.IsParameterArray)
							text.Append("ParamArray ");

						if (!paramTypesOnly) {
							text.Append(parameter.Name ?? "??");
							text.Append(" As ");
						}
						var typeRefDisplayOptionsEx = typeRefDisplayOptions;
						FormatTypeReference(text, parameter.Type, typeRefDisplayOptionsEx, defaultTypeNameMarkup);
					}
					else
						text.Append(defaultTypeNameMarkup);
				}
			}
		}

	}

}

/*
 * Builds navigable symbols for the type and member declarations of a parsed document. Each symbol
 * carries a navigation offset, a text range and an HTML snippet that an HtmlContentProvider
 * displays. The two overrides pick an image resource key from the declaration's Id and modifiers,
 * then render the name in a VB-style syntax with "(Of …)", "As" and "ByRef". Three static helpers
 * recurse into each other to do this: qualified names append simple names, and simple names append
 * their type arguments as qualified names. Member symbols whose Id matches none of the handled
 * cases come back as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
	/// <summary>
	/// Represents a navigable symbol provider that provides GPL-based <see cref="INavigableSymbol"/> instances.
	/// </summary>
	public class GplNavigableSymbolProvider : DotNetNavigableSymbolProviderBase
	{
		/// <summary>
		/// These constants are compared with the Id of member and type declarations to choose the
		/// image key and how the name is rendered.
		/// </summary>
		private const int ClassDeclarationId = 10022;
		private const int ConstructorDeclarationId = 10028;
		private const int DelegateDeclarationId = 10032;
		private const int EnumerationDeclarationId = 10042;
		private const int EnumerationMemberDeclarationId = 10043;
		private const int EventDeclarationId = 10045;
		private const int FieldDeclarationId = 10051;
		private const int InterfaceDeclarationId = 10064;
		private const int MethodDeclarationId = 10079;
		private const int PropertyDeclarationId = 10094;
		private const int StructureDeclarationId = 10116;
		
		/// <summary>
		/// Appends the specified parameter declarations markup to the <see cref="StringBuilder"/>.
		/// </summary>
		/// <param name="htmlSnippet">The HTML snippet being built.</param>
		/// <param name="parameterDecls">The parameter declarations to markup.</param>
		private static void AppendParameterDeclarationsMarkup(StringBuilder htmlSnippet, IList<ParameterDeclaration> parameterDecls) {
			// A null list appends nothing. Null entries are skipped without a separator, so commas
			// fall only between rendered parameters: (a, null, b) renders "a As T, b As U".
			if (parameterDecls != null) {
				bool first = true;
				foreach (ParameterDeclaration parameterDecl in parameterDecls) {
					if (parameterDecl != null) {
						if (!first) htmlSnippet.Append(", ");
						first = false;

						// Modifiers are tested as flags, so several keywords can precede one name.
						// Both by-reference and output parameters render as "ByRef", so an
						// optional by-reference x of type T yields "Optional ByRef x As T".
						if ((parameterDecl.Modifiers & ParameterModifiers.Optional) == ParameterModifiers.Optional) htmlSnippet.Append("Optional ");
						if ((parameterDecl.Modifiers & ParameterModifiers.ByReference) == ParameterModifiers.ByReference || (parameterDecl.Modifiers & ParameterModifiers.Output) == ParameterModifiers.Output) htmlSnippet.Append("ByRef ");
						if ((parameterDecl.Modifiers & ParameterModifiers.ParameterArray) == ParameterModifiers.ParameterArray) htmlSnippet.Append("ParamArray ");

						// A missing name or type is written as "?" so that the "name As type"
						// shape stays intact.
						if (parameterDecl.Name != null) AppendSimpleNameMarkup(htmlSnippet, parameterDecl.Name);
						else htmlSnippet.Append("?");
						htmlSnippet.Append(" As ");

						if (parameterDecl.Type != null) AppendQualifiedNameMarkup(htmlSnippet, parameterDecl.Type, true);
						else htmlSnippet.Append("?");
					}
				}
			}
		}
		
		/// <summary>
		/// Appends the specified <see cref="QualifiedName"/> markup to the <see cref="StringBuilder"/>.
		/// </summary>
		/// <param name="htmlSnippet">The HTML snippet being built.</param>
		/// <param name="qualifiedName">The <see cref="QualifiedName"/> being appended.</param>
		/// <param name="allowAliases"><see langword="true"/> if aliases are allowed; otherwise, <see langword="false"/>.</param>
		private static void AppendQualifiedNameMarkup(StringBuilder htmlSnippet, QualifiedName qualifiedName, bool allowAliases) {
			// A null name, or one without identifiers, appends nothing at all, including its array
			// ranks.
			if (qualifiedName != null && qualifiedName.HasIdentifiers) {
				bool processSubqualifier = true;
				if (allowAliases) {
					// An alias takes precedence over the Global prefix, so alias A with
					// identifiers B.C renders "A.B.C".
					if (!String.IsNullOrEmpty(qualifiedName.Alias)) {
						htmlSnippet.Append(HtmlContentProvider.Escape(qualifiedName.Alias));
						htmlSnippet.Append(".");
					}
					else if (qualifiedName.IsGlobal) {
						string keyword = null;
						// Only a global two-part System.X name without type arguments is tried as
						// a native keyword. If GetNativeTypeKeyword returns a keyword K, that
						// keyword replaces the whole dotted name and "K" is written. Otherwise
						// "Global." is prefixed, so Global Foo.Bar renders "Global.Foo.Bar".
						if (qualifiedName.HasIdentifiers && qualifiedName.Identifiers.Count == 2 && !qualifiedName.Identifiers[1].HasTypeArguments && qualifiedName.Identifiers[0].Text == @"System") {
							keyword = GplContentProviderBase.GetNativeTypeKeyword(@"System." + qualifiedName.Identifiers[1].Text);
							if (keyword != null) {
								htmlSnippet.Append(HtmlContentProvider.Escape(keyword));
								processSubqualifier = false;
							}
						}
						if (keyword == null) htmlSnippet.Append("Global.");
					}
				}
				
				// This is skipped only when a keyword already stands for the full name; array
				// ranks are still appended afterwards.
				if (processSubqualifier) {
					bool first = true;
					foreach (SimpleName identifier in qualifiedName.Identifiers) {
						if (!first) htmlSnippet.Append(".");
						first = false;

						AppendSimpleNameMarkup(htmlSnippet, identifier);
					}
				}
				
				if (qualifiedName.HasArrayRankSpecifiers) {
					foreach (int arrayRankSpecifier in qualifiedName.ArrayRankSpecifiers) {
						htmlSnippet.Append("(");
						// Each rank specifier becomes a pair of parentheses holding rank minus one
						// commas, so ranks 1 and 3 give "()(,,)". A rank of zero or less also
						// yields "()".
						if (arrayRankSpecifier > 1) htmlSnippet.Append(new String(',', arrayRankSpecifier - 1));
						htmlSnippet.Append(")");
					}
				}
			}
		}
		
		/// <summary>
		/// Appends the <see cref="SimpleName"/> markup to the <see cref="StringBuilder"/>.
		/// </summary>
		/// <param name="htmlSnippet">The HTML snippet being built.</param>
		/// <param name="simpleName">The simple name.</param>
		private static void AppendSimpleNameMarkup(StringBuilder htmlSnippet, SimpleName simpleName) {
			if (simpleName != null) {
				// Name text is HTML-escaped because the snippet is HTML markup.
				htmlSnippet.Append(HtmlContentProvider.Escape(simpleName.Text));
				if (simpleName.HasTypeArguments) {
					htmlSnippet.Append("(Of ");
					bool first = true;
					// Type arguments are rendered recursively with aliases allowed and joined by
					// commas without spaces, so two arguments give "Name(Of A,B)".
					foreach (QualifiedName typeArgument in simpleName.TypeArguments) {
						if (!first) htmlSnippet.Append(",");
						first = false;
						AppendQualifiedNameMarkup(htmlSnippet, typeArgument, true);
					}
					htmlSnippet.Append(")");
				}
			}
		}
		
		/// <summary>
		/// Creates a type member <see cref="INavigableSymbol"/> for the specified type member declaration.
		/// </summary>
		/// <param name="memberDecl">The type member declaration.</param>
		/// <param name="snapshot">The <see cref="ITextSnapshot"/> on which to base the symbol.</param>
		/// <returns>The type member <see cref="INavigableSymbol"/>.</returns>
		protected override INavigableSymbol CreateTypeMemberSymbol(TypeMemberDeclaration memberDecl, ITextSnapshot snapshot) {
			if (memberDecl == null) throw new ArgumentNullException("memberDecl");
			if (snapshot == null)throw new ArgumentNullException("snapshot");

		    // The offset starts at the declaration itself. Each case below moves it to the name's
		    // offset when the parser recorded one, so navigation lands on the identifier.
		    int startOffset = memberDecl.StartOffset.Value;
			
			// The snippet opens an img tag. The case appends its kind word and, for most kinds, a
			// suffix from GetModifierImageKey, then closes the tag before the name text.
			StringBuilder htmlSnippet = new StringBuilder("<img src=\"resource:");
			switch (memberDecl.Id) {

				// Constructors
				case ConstructorDeclarationId:
					htmlSnippet.Append("Method");
					htmlSnippet.Append(GetModifierImageKey(memberDecl.Modifiers));
					htmlSnippet.Append("\" align=\"absbottom\" /> ");

					// If the cast fails or the name is null, the snippet holds only the image, and
					// the symbol is still returned.
					ConstructorDeclaration constructorDecl = memberDecl as ConstructorDeclaration;
					if (constructorDecl != null && constructorDecl.Name != null) {
						if (constructorDecl.Name.StartOffset.HasValue) {
							startOffset = constructorDecl.Name.StartOffset.Value;
						}
						AppendSimpleNameMarkup(htmlSnippet, constructorDecl.Name);
						htmlSnippet.Append("(");
						if (constructorDecl.HasParameters) AppendParameterDeclarationsMarkup(htmlSnippet, constructorDecl.Parameters);
						htmlSnippet.Append(")");
					}
					break;

				// Enumeration members
				case EnumerationMemberDeclarationId:
					// Enumeration members get no modifier suffix on their image key.
					htmlSnippet.Append("EnumerationItem");
					htmlSnippet.Append("\" align=\"absbottom\" /> ");
					
					EnumerationMemberDeclaration enumerationMemberDecl = memberDecl as EnumerationMemberDeclaration;
					if (enumerationMemberDecl != null && enumerationMemberDecl.Name != null) {
						if (enumerationMemberDecl.Name.StartOffset.HasValue) {
							startOffset = enumerationMemberDecl.Name.StartOffset.Value;
						}
						AppendSimpleNameMarkup(htmlSnippet, enumerationMemberDecl.Name);
					}
					break;

				// Events
				case EventDeclarationId:
					htmlSnippet.Append("Event");
					htmlSnippet.Append(GetModifierImageKey(memberDecl.Modifiers));
					htmlSnippet.Append("\" align=\"absbottom\" /> ");
					
					EventDeclaration eventDecl = memberDecl as EventDeclaration;
					if (eventDecl != null && eventDecl.HasDeclarators) {
						// With several declarators, navigation targets the first named one and all
						// names are listed with commas between them. Null or unnamed declarators
						// are skipped and do not count as first.
						bool first = true;
						foreach (VariableDeclarator declarator in eventDecl.Declarators) {
							if (declarator != null && declarator.Name != null) {
								if (first) {
									if (declarator.Name.StartOffset.HasValue) {
										startOffset = declarator.Name.StartOffset.Value;
									}
								}
								else htmlSnippet.Append(", ");
								first = false;

								AppendSimpleNameMarkup(htmlSnippet, declarator.Name);
							}
						}
					}
					break;

				// Fields
				case FieldDeclarationId:
					FieldDeclaration fieldDecl = memberDecl as FieldDeclaration;
					// The whole declaration gets the Constant image if any declarator is constant,
					// even when the others are not.
					bool isConstant = fieldDecl != null && fieldDecl.HasDeclarators && fieldDecl.Declarators.Any((d) => d != null && d.Kind == VariableDeclaratorKind.Constant);

					htmlSnippet.Append(isConstant ? "Constant" : "Field");
					htmlSnippet.Append(GetModifierImageKey(memberDecl.Modifiers));
					htmlSnippet.Append("\" align=\"absbottom\" /> ");

					if (fieldDecl != null && fieldDecl.HasDeclarators) {
						bool first = true;
						foreach (VariableDeclarator declarator in fieldDecl.Declarators) {
							if (declarator != null && declarator.Name != null) {
								if (first) {
									if (declarator.Name.StartOffset.HasValue) {
										startOffset = declarator.Name.StartOffset.Value;
									}
								}
								else htmlSnippet.Append(", ");
								first = false;

								AppendSimpleNameMarkup(htmlSnippet, declarator.Name);
							}
						}
					}
					break;

				// Methods
				case MethodDeclarationId:
					htmlSnippet.Append("Method");
					htmlSnippet.Append(GetModifierImageKey(memberDecl.Modifiers));
					htmlSnippet.Append("\" align=\"absbottom\" /> ");
					
					MethodDeclaration methodDecl = memberDecl as MethodDeclaration;
					if (methodDecl != null && methodDecl.Name != null) {
						if (methodDecl.Name.StartOffset.HasValue) {
							startOffset = methodDecl.Name.StartOffset.Value;
						}
						if (methodDecl.HasTypeParameters) {
							// The name is cloned before the type parameters are added as type
							// arguments, so the declaration's own name is left unchanged. The
							// added names have no alias and are not global, so a method M with
							// type parameters T and U renders "M(Of T,U)(…)".
							SimpleName substituteName = methodDecl.Name.Clone();
							foreach (TypeParameter typeParameter in methodDecl.TypeParameters) {
								if (typeParameter != null) {
									substituteName.TypeArguments.Add(new QualifiedName(null, false, new SimpleName[] { new SimpleName(typeParameter.Name) }));
								}
							}
							AppendSimpleNameMarkup(htmlSnippet, substituteName);
						}
						else AppendSimpleNameMarkup(htmlSnippet, methodDecl.Name);
						// Methods and constructors always get parentheses, even without
						// parameters. Properties get them only when they have parameters.
						htmlSnippet.Append("(");
						if (methodDecl.HasParameters) AppendParameterDeclarationsMarkup(htmlSnippet, methodDecl.Parameters);
						htmlSnippet.Append(")");
					}
					break;

				// Properties
				case PropertyDeclarationId:
					htmlSnippet.Append("Property");
					htmlSnippet.Append(GetModifierImageKey(memberDecl.Modifiers));
					htmlSnippet.Append("\" align=\"absbottom\" /> ");

					PropertyDeclaration propertyDecl = memberDecl as PropertyDeclaration;
					if (propertyDecl != null && propertyDecl.Name != null) {
						if (propertyDecl.Name.StartOffset.HasValue) {
							startOffset = propertyDecl.Name.StartOffset.Value;
						}
						AppendSimpleNameMarkup(htmlSnippet, propertyDecl.Name);
						if (propertyDecl.HasParameters) {
							htmlSnippet.Append("(");
							AppendParameterDeclarationsMarkup(htmlSnippet, propertyDecl.Parameters);
							htmlSnippet.Append(")");
						}
					}
					break;
				
				// Any other member Id produces no symbol, and the snippet is discarded.
				default:
					return null;
			}

			NavigableSymbol symbol = new NavigableSymbol();
			symbol.NavigationSnapshotOffset = new TextSnapshotOffset(snapshot, startOffset);
			// The range begins at the documentation comment when one exists, so the symbol's range
			// includes it. Otherwise it begins at the declaration start, and in both cases it ends
			// at the declaration end.
			symbol.SnapshotRange = new TextSnapshotRange(snapshot, (memberDecl.DocumentationComment != null ? memberDecl.DocumentationComment.StartOffset : (int?)null) ?? memberDecl.StartOffset.Value, memberDecl.EndOffset.Value);
			symbol.ContentProvider = new HtmlContentProvider(htmlSnippet.ToString());
			return symbol;
		}

		/// <summary>
		/// Creates a type <see cref="INavigableSymbol"/> for the specified type declaration.
		/// </summary>
		/// <param name="typeDecl">The type declaration.</param>
		/// <param name="snapshot">The <see cref="ITextSnapshot"/> on which to base the symbol.</param>
		/// <returns>The type <see cref="INavigableSymbol"/>.</returns>
		protected override INavigableSymbol CreateTypeSymbol(TypeDeclaration typeDecl, ITextSnapshot snapshot) {
			if (typeDecl == null) throw new ArgumentNullException("typeDecl");
			if (snapshot == null) throw new ArgumentNullException("snapshot");

			// A type with no qualified name gets no symbol.
			QualifiedName qualifiedName = GetTypeQualifiedName(typeDecl);
			if (qualifiedName == null) return null;

		    NavigableSymbol symbol = new NavigableSymbol
		    {
		        NavigationSnapshotOffset = new TextSnapshotOffset(snapshot, (typeDecl.Name.StartOffset ?? typeDecl.StartOffset).Value),
		        SnapshotRange = new TextSnapshotRange(snapshot, (typeDecl.DocumentationComment != null ? typeDecl.DocumentationComment.StartOffset : (int?)null) ?? typeDecl.StartOffset.Value, typeDecl.EndOffset.Value)
		    };

		    StringBuilder htmlSnippet = new StringBuilder("<img src=\"resource:");
			// The kind word comes from the Id. An Id matching none of the five cases appends no
			// kind word, and the modifier key follows the resource prefix directly.
			switch (typeDecl.Id) {
				case ClassDeclarationId:
					htmlSnippet.Append("Class");
					break;
				case DelegateDeclarationId:
					htmlSnippet.Append("Delegate");
					break;
				case EnumerationDeclarationId:
					htmlSnippet.Append("Enumeration");
					break;
				case InterfaceDeclarationId:
					htmlSnippet.Append("Interface");
					break;
				case StructureDeclarationId:
					htmlSnippet.Append("Structure");
					break;
			}
			htmlSnippet.Append(GetModifierImageKey(typeDecl.Modifiers));
			htmlSnippet.Append("\" align=\"absbottom\" /> ");
			// Aliases are not allowed here, so the type's own name is written without an alias,
			// without "Global." and never as a native keyword.
			AppendQualifiedNameMarkup(htmlSnippet, qualifiedName, false);
			symbol.ContentProvider = new HtmlContentProvider(htmlSnippet.ToString());
			return symbol;
		}

	}
}

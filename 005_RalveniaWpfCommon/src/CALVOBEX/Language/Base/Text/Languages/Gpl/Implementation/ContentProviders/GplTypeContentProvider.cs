/*
 * Builds the IntelliPrompt HTML shown for a resolved type or type parameter, and supplies the icon
 * keys for types. `GetCommonImageKey` turns a type reference's kind and access into an icon key,
 * and `GetHtmlSnippet` uses that key when an image is requested. For a type parameter, the snippet
 * gives its name, the method or type that declares it, and its documentation. For a type
 * definition, it gives an optional deprecation note, the kind keyword and the full name, then
 * calls the `AppendInitializer` hook, then adds documentation. Subclasses such as the literal
 * provider fill in the hook.
 */
using System;
using System.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;


namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation.ContentProviders
{
    /// <summary>
    /// Provides HTML content used when displaying IntelliPrompt content for a <see cref="ITypeResolverResult"/> instance.
    /// </summary>
    internal class GplTypeContentProvider : GplContentProviderBase
    {

        /// <summary>
        /// Controls whether `GetHtmlSnippet` writes an icon before the name.
        /// </summary>
        private Boolean includeImage;
        /// <summary>
        /// Non-null after construction; its `Type` picks between the type-parameter and
        /// type-definition branches.
        /// </summary>
        private ITypeResolverResult result;

        /// <summary>
        /// Initializes a new instance of the <see cref="GplTypeContentProvider"/>.
        /// </summary>
        /// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> to use for formatting HTML content.</param>
        /// <param name="projectAssembly">The <see cref="IProjectAssembly"/> the code corresponds to.</param>
        /// <param name="result">The <see cref="ITypeResolverResult"/>.</param>
        /// <param name="includeImage">Whether to included a &lt;img&gt; tag for the image.</param>
        /// <exception cref="ArgumentNullException"><paramref name="result"/> is <see langword="null"/>.</exception>
        public GplTypeContentProvider(IHighlightingStyleRegistry highlightingStyleRegistry, IProjectAssembly projectAssembly, ITypeResolverResult result, Boolean includeImage)
            : base(highlightingStyleRegistry, projectAssembly)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            this.result = result;
            this.includeImage = includeImage;
        }

        /// <summary>
        /// Returns an icon key made of a kind name plus an access suffix, such as `ClassPublic` or
        /// `StructurePrivate`, or `GenericArgument` for a type parameter. It returns null for a
        /// null reference, an unlisted kind, an unlisted access value, or a reference that claims
        /// to be a definition but does not cast to one.
        /// </summary>
        internal static string GetCommonImageKey(ITypeReference typeRef)
        {
            // Default type images
            if (typeRef != null)
            {
                // Type parameters are checked first and get one key regardless of access.
                if (typeRef.IsTypeParameter)
                    return "GenericArgument";
                else if (typeRef.IsTypeDefinition)
                {
                    ITypeDefinition td = typeRef as ITypeDefinition;
                    if (td != null)
                    {
                        // A class is treated as a module when `IsStandardModule` is set, and
                        // modules follow a different access mapping below.
                        bool isStandardModule = false;
                        string imageName = null;
                        switch (td.Kind)
                        {
                            case TypeDefinitionKind.Class:
                                isStandardModule = td.IsStandardModule;
                                if (isStandardModule)
                                    imageName = "StandardModule";
                                else
                                    imageName = "Class";
                                break;
                            case TypeDefinitionKind.Delegate:
                                imageName = "Delegate";
                                break;
                            case TypeDefinitionKind.Enumeration:
                                imageName = "Enumeration";
                                break;
                            case TypeDefinitionKind.Interface:
                                imageName = "Interface";
                                break;
                            case TypeDefinitionKind.Structure:
                                imageName = "Structure";
                                break;
                        }
                        if (imageName != null)
                        {
                            // Modules use only two access suffixes: `Public`, `Family` and
                            // `FamilyOrAssembly` map to `Public`, while `Private` and `Assembly`
                            // map to `Internal`. For example, a private module yields
                            // `StandardModuleInternal`.
                            if (isStandardModule)
                            {
                                switch (td.Access)
                                {
                                    case TypeAccess.Public:
                                    case TypeAccess.Family:
                                    case TypeAccess.FamilyOrAssembly:
                                        return imageName + "Public";
                                    case TypeAccess.Private:
                                    case TypeAccess.Assembly:
                                        return imageName + "Internal";
                                }
                            }
                            else
                            {
                                // Other types keep four access levels; both `Family` and
                                // `FamilyOrAssembly` map to `Protected`.
                                switch (td.Access)
                                {
                                    case TypeAccess.Public:
                                        return imageName + "Public";
                                    case TypeAccess.FamilyOrAssembly:
                                    case TypeAccess.Family:
                                        return imageName + "Protected";
                                    case TypeAccess.Assembly:
                                        return imageName + "Internal";
                                    case TypeAccess.Private:
                                        return imageName + "Private";
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Appends an initializer to the HTML snippet.
        /// </summary>
        /// <param name="htmlSnippet">The <see cref="StringBuilder"/> containing the current HTML snippet.</param>
        protected virtual void AppendInitializer(StringBuilder htmlSnippet)
        {
        }

        /// <inheritdoc/>
        public override string GetHtmlSnippet()
        {
            StringBuilder htmlSnippet = new StringBuilder();

            // Type parameters are checked first because the type-definition branch below would
            // reject them.
            ITypeParameter typeParameter = this.result.Type as ITypeParameter;
            if (typeParameter != null)
            {
                if (this.includeImage)
                {
                    DotNetContentProviderBase.AppendIcon(htmlSnippet, GetCommonImageKey(typeParameter));
                    htmlSnippet.Append(" ");
                }

                htmlSnippet.Append(HtmlContentProvider.Escape(result.Name));

                // A declaring method takes precedence over a declaring type, and either one is
                // introduced by the localized "in" text. If neither is set, only the name is
                // written before the documentation.
                if (typeParameter.DeclaringMember != null)
                {
                    htmlSnippet.Append(" <span style=\"color: " + HtmlContentProvider.GetNeutralForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
                    htmlSnippet.Append(HtmlContentProvider.Escape(ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContentVBIn)));
                    htmlSnippet.Append("</span> ");
                    this.AppendMethodDefinition(htmlSnippet, typeParameter.DeclaringMember, DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??");
                }
                else if (typeParameter.DeclaringType != null)
                {
                    htmlSnippet.Append(" <span style=\"color: " + HtmlContentProvider.GetNeutralForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
                    htmlSnippet.Append(HtmlContentProvider.Escape(ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContentVBIn)));
                    htmlSnippet.Append("</span> ");
                    this.AppendTypeReference(htmlSnippet, typeParameter.DeclaringType, DotNetContentProviderBase.TypeReferenceDisplayOptions.UseNativeTypeKeywords | DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??");
                }
                // This branch passes the type parameter itself to the documentation lookup, not
                // its declaring member or type.
                this.AppendDocumentationComment(htmlSnippet, (ITypeDefinition)typeParameter);
            }
            else
            {
                ITypeDefinition type = this.result.Type as ITypeDefinition;
                // A type that is neither a type parameter nor a type definition yields null rather
                // than an empty string, so callers must handle a missing snippet.
                if (type == null)
                    return null;

                // The deprecation note comes before the icon, so it is the first thing shown.
                if (type.IsObsolete)
                {
                    htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetNeutralForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
                    htmlSnippet.Append(HtmlContentProvider.Escape(ResourceAdapter.GetString(ResourceAdapterKey.IntelliPromptPopupContentVBDeprecated)));
                    htmlSnippet.Append("</span> ");
                }

                if (this.includeImage)
                {
                    DotNetContentProviderBase.AppendIcon(htmlSnippet, GetCommonImageKey(type));
                    htmlSnippet.Append(" ");
                }

                // A kind outside the five listed cases leaves this empty, and an empty keyword
                // span is still written.
                string kindName = string.Empty;
                switch (type.Kind)
                {
                    case TypeDefinitionKind.Class:
                        if (type.IsStandardModule)
                            kindName = "Module";
                        else
                            kindName = "Class";
                        break;
                    case TypeDefinitionKind.Delegate:
                        kindName = "Delegate";
                        break;
                    case TypeDefinitionKind.Enumeration:
                        kindName = "Enum";
                        break;
                    case TypeDefinitionKind.Interface:
                        kindName = "Interface";
                        break;
                    case TypeDefinitionKind.Structure:
                        kindName = "Structure";
                        break;
                }

                htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetKeywordForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
                htmlSnippet.Append(HtmlContentProvider.Escape(kindName));
                htmlSnippet.Append("</span> ");
                // The full name is shown here, while `UseNativeTypeKeywords` is left off, unlike
                // in the type-parameter branch.
                this.AppendTypeReference(htmlSnippet, type, DotNetContentProviderBase.TypeReferenceDisplayOptions.FullName | DotNetContentProviderBase.TypeReferenceDisplayOptions.CanHighlightTypeNames, "??");
                // Called after the type name and before the documentation; the base version
                // appends nothing, so overrides add text at this point, for example ` = 255`.
                this.AppendInitializer(htmlSnippet);
                this.AppendDocumentationComment(htmlSnippet, type);
            }

            return htmlSnippet.ToString();
        }
    }
}

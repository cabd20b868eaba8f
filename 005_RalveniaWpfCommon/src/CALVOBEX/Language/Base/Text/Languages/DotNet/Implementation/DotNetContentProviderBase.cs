using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation
{
  /// <summary>
  /// Represents the base content provider for .NET content.
  /// </summary>
  internal abstract class DotNetContentProviderBase : IContentProvider
  {
    /// <summary>
    /// Holds an annotation object used to more reliably determine whether a node has been processed.
    /// </summary>
    private static readonly object annotation = new object();

    /// <summary>
    /// Defines the different modes that can be used to display type references.
    /// </summary>
    [Flags]
    public enum TypeReferenceDisplayOptions
    {
      /// <summary>
      /// Indicates that no options are selected.
      /// </summary>
      None = 0,

      /// <summary>
      /// Indicates that type references should be wrapped in a link that uses a full name.
      /// </summary>
      FullName = 1,

      /// <summary>
      /// Indicates that type references should be wrapped in a link that uses the names of native .NET keywords when displaying native .NET types.
      /// </summary>
      UseNativeTypeKeywords = 2,

      /// <summary>
      /// Indicates that type reference links should be colorized based on the type.
      /// </summary>
      CanHighlightTypeNames = 4,

      /// <summary>
      /// Indicates that formatting should be restricted to just the parameter type.
      /// </summary>
      ParameterTypeOnly = 8,
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DotNetContentProviderBase"/> class.
    /// </summary>
    /// <param name="highlightingStyleRegistry">The <see cref="IHighlightingStyleRegistry"/> whose styles should be used to format the content.</param>
    /// <param name="projectAssembly">The parent <see cref="IProjectAssembly"/>, which may be <c>null</c> in some instances.</param>
    protected DotNetContentProviderBase(IHighlightingStyleRegistry highlightingStyleRegistry, IProjectAssembly projectAssembly)
    {
      this.HighlightingStyleRegistry = highlightingStyleRegistry;
      this.ProjectAssembly = projectAssembly;
    }

    /// <summary>
    /// Performs transformations on an XML document.
    /// </summary>
    /// <param name="source">The <see cref="XElement"/> to transform.</param>
    /// <returns>The transformed <see cref="XElement"/>.</returns>
    private XNode XForm(XElement source)
    {
      // The annotation check runs first, so only elements marked in TransformDocumentationComment
      // are treated specially. Anything else falls through to the <remove> wrapper at the end,
      // which keeps its text and recursively transformed children.
      if ((source.Annotation<object>() == annotation) && (source.Name != null))
      {
        switch (source.Name.LocalName)
        {
          case "doc":
            return new XElement("doc", source.Nodes().Select((n) =>
            {
              XElement e = n as XElement;
              if (e != null)
                return this.XForm(e);
              return n;
            }));
          case "code":
            // Taking source.Value flattens any markup inside a code block to plain text, so nested
            // tags such as see inside code are not turned into links.
            return new XElement("code", source.Value);
          case "see":
          case "seealso":
            var cref = source.Attribute("cref");
            if (cref != null)
            {
              // When FormatCRef returns null or empty, the case breaks and the element is wrapped
              // in <remove>. A self-closing see then yields nothing visible.
              string refValue = this.FormatCRef(cref.Value);
              if (!string.IsNullOrEmpty(refValue))
                return new XText(refValue);
            }
            // With no usable cref, this break hands control to the <remove> fallback instead of
            // returning early.
            break;
          case "paramref":
          case "typeparamref":
            var name = source.Attribute("name");
            if (name != null)
              return new XText(name.Value);
            break;
        }
      }
      // The surrounding <remove> tags are stripped from the final string as plain text, in all
      // three serialized forms. Only the inner text and child output survive.
      return new XElement("remove", source.Nodes().Select((n) =>
      {
        XElement e = n as XElement;
        if (e != null)
          return this.XForm(e);
        return n;
      }));
    }

    /// <summary>
    /// Appends a type's documentation comment to the HTML Snippet.
    /// </summary>
    /// <param name="htmlSnippet">The HTML Snippet for which to return the transformed documentation comment.</param>
    /// <param name="typeDef">The parameter <see cref="ITypeDefinition"/> that contains a type definition used to find the transformed documentation comment.</param>
    protected void AppendDocumentationComment(StringBuilder htmlSnippet, ITypeDefinition typeDef)
    {
      if (htmlSnippet == null)
        throw new ArgumentNullException("htmlSnippet");

      // Attempt to find the assembly documentation using the type definition directly
      if (typeDef != null)
      {
        // The documentation is looked up by the type's own assembly name. It resolves only through
        // ProjectAssembly or its references, so a null ProjectAssembly means nothing is appended.
        IAssemblyDocumentation assemblyDocumentation = GetAssemblyDocumentation(typeDef.AssemblyName);
        if (assemblyDocumentation != null)
        {
          IDocumentationProvider documentationProvider = assemblyDocumentation.GetDocumentation(typeDef);
          if (documentationProvider != null)
          {
            string documentation = documentationProvider.GetSummary();
            if (!string.IsNullOrEmpty(documentation))
            {
              documentation = this.TransformDocumentationComment(documentation);
              if (!string.IsNullOrEmpty(documentation))
              {
                htmlSnippet.Append("<br/>");
                // The comment colour is read from the style registry on every call, so a change to
                // the registry shows up the next time content is built.
                htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetCommentForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
                htmlSnippet.Append(documentation);
                htmlSnippet.Append("</span> ");
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Appends a member's documentation comment to the HTML Snippet.
    /// </summary>
    /// <param name="htmlSnippet">The HTML Snippet that has the documentation comment appended to it.</param>
    /// <param name="typeMemberDef">The <see cref="ITypeMemberDefinition"/> that contains a member definition used to find the documentation comment.</param>
    protected void AppendDocumentationComment(StringBuilder htmlSnippet, ITypeMemberDefinition typeMemberDef)
    {
      if (htmlSnippet == null)
        throw new ArgumentNullException("htmlSnippet");

      // Make sure we've got a type member definition
      if (typeMemberDef == null)
        return;

      // Make sure the member definition has a declaring type
      if (typeMemberDef.DeclaringType == null)
        return;

      // Attempt to find the assembly documentation
      IAssemblyDocumentation assemblyDocumentation = GetAssemblyDocumentation(typeMemberDef.DeclaringType.AssemblyName);
      if (assemblyDocumentation != null)
      {
        IDocumentationProvider documentationProvider = assemblyDocumentation.GetDocumentation(typeMemberDef);
        if (documentationProvider != null)
        {
          string documentation = documentationProvider.GetSummary();
          if (!string.IsNullOrEmpty(documentation))
          {
            documentation = TransformDocumentationComment(documentation);
            if (!string.IsNullOrEmpty(documentation))
            {
              htmlSnippet.Append("<br/>");
              htmlSnippet.Append("<span style=\"color: " + HtmlContentProvider.GetCommentForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
              htmlSnippet.Append(documentation);
              htmlSnippet.Append("</span> ");
            }
          }
        }
      }
    }

    /// <summary>
    /// Appends a member's documentation comment to the HTML Snippet.
    /// </summary>
    /// <param name="htmlSnippet">The HTML Snippet that has the documentation comment appended to it.</param>
    /// <param name="typeMemberDef">The <see cref="ITypeMemberDefinition"/> that contains a member definition used to find the documentation comment.</param>
    /// <param name="parameterName">Name of the parameter.</param>
    protected void AppendDocumentationComment(StringBuilder htmlSnippet, ITypeMemberDefinition typeMemberDef, string parameterName)
    {
      if (htmlSnippet == null)
        throw new ArgumentNullException("htmlSnippet");

      // Make sure we've got a type member definition
      if (typeMemberDef == null)
        return;

      // Make sure we've got a parameter name
      if (string.IsNullOrEmpty(parameterName))
        return;

      // Make sure the member definition has a declaring type
      if (typeMemberDef.DeclaringType == null)
        return;

      // Attempt to find the assembly documentation
      IAssemblyDocumentation assemblyDocumentation = GetAssemblyDocumentation(typeMemberDef.DeclaringType.AssemblyName);
      if (assemblyDocumentation != null)
      {
        IDocumentationProvider documentationProvider = assemblyDocumentation.GetDocumentation(typeMemberDef);
        if (documentationProvider != null)
        {
          // This overload uses the param entry instead of the summary. The name is added unescaped
          // inside <b>, and is expected to be a plain identifier.
          string documentation = documentationProvider.GetParameter(parameterName);
          if (!string.IsNullOrEmpty(documentation))
          {
            documentation = TransformDocumentationComment(documentation);
            if (!string.IsNullOrEmpty(documentation))
            {
              htmlSnippet.Append("<br/><b>");
              htmlSnippet.Append(parameterName);
              htmlSnippet.Append("</b>: <span style=\"color: " + HtmlContentProvider.GetCommentForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + ";\">");
              htmlSnippet.Append(documentation);
              htmlSnippet.Append("</span> ");
            }
          }
        }
      }
    }

    /// <summary>
    /// Appends an icon reference to the HTML Snippet.
    /// </summary>
    /// <param name="htmlSnippet">The HTML Snippet that has the icon reference appended to it.</param>
    /// <param name="name">The name of the icon resource.</param>
    protected static void AppendIcon(StringBuilder htmlSnippet, string name)
    {
      if (htmlSnippet == null)
        throw new ArgumentNullException("htmlSnippet");

      if (!string.IsNullOrEmpty(name))
      {
        htmlSnippet.Append("<img src=\"resource:");
        // The resource name is escaped because it is placed inside a quoted src attribute.
        htmlSnippet.Append(HtmlContentProvider.Escape(name));
        htmlSnippet.Append("\" align=\"absbottom\" />");
      }
    }

    /// <summary>
    /// Gets or sets a hint to the content provider as to the color which will be used as a background for the IntelliPrompt content.
    /// </summary>
    /// <value>A <see cref="Color"/>.</value>
    /// <remarks>
    /// For some color transformations, the content provider requires a hint as to the background color in order to ensure that the transformed colors
    /// still look appropriate when displayed over that background color.  Unfortunately, the background color cannot be deduced by the content available
    /// to the provider, so this property is exposed to allow an interested party to tell the content provider what the background color is.
    /// </remarks>
    public Color? BackgroundColorHint { get; set; }

    /// <summary>
    /// Gets the <see cref="IAssemblyDocumentation"/> for the specified assembly name.
    /// </summary>
    /// <param name="assemblyName">The <see cref="IAssemblyName"/> used to locate an <see cref="IAssemblyDocumentation"/>.</param>
    /// <returns>The <see cref="IAssemblyDocumentation"/> for the specified assembly name.</returns>
    protected IAssemblyDocumentation GetAssemblyDocumentation(IAssemblyName assemblyName)
    {
      // Check the project assembly first, and then a referenced assembly
      if (assemblyName != null)
        if (this.ProjectAssembly != null)
        {
          // A reference comparison, or an operator== overload if IAssemblyName defines one,
          // decides whether the project itself owns the name. Otherwise the lookup goes to the
          // project's reference list for that name.
          IAssembly assembly = this.ProjectAssembly.GetAssemblyName() == assemblyName ? this.ProjectAssembly : null;
          if (assembly == null)
          {
            // A missing reference yields null rather than throwing, so any assembly that is not
            // referenced simply has no documentation.
            IProjectAssemblyReference projectAssemblyReference = this.ProjectAssembly.AssemblyReferences[assemblyName];
            if (projectAssemblyReference != null)
              assembly = projectAssemblyReference.Assembly;
          }
          if (assembly != null)
            return assembly.Documentation;
        }
      return null;
    }

    /// <summary>
    /// Gets the content represented by the content provider.
    /// </summary>
    /// <returns>The content represented by the content provider.</returns>
    public object GetContent()
    {
      string htmlSnippet = this.GetHtmlSnippet();
      // A null or empty snippet yields null content instead of an empty HTML control, so callers
      // can tell that nothing is to be shown.
      if (!string.IsNullOrEmpty(htmlSnippet))
        return new HtmlContentProvider(htmlSnippet) { BackgroundColorHint = this.BackgroundColorHint }.GetContent();
      return null;
    }

    /// <summary>
    /// Gets an <see cref="IHighlightingStyleRegistry"/> containing styles that should be used to format the documentation comment.
    /// </summary>
    /// <value>An <see cref="IHighlightingStyleRegistry"/>.</value>
    public IHighlightingStyleRegistry HighlightingStyleRegistry { get; private set; }

    /// <summary>
    /// Gets the <see cref="IProjectAssembly"/> that represents the project that was used to create the content provider, which may be null.
    /// </summary>
    /// <value>An <see cref="IProjectAssembly"/>.</value>
    /// <remarks>An instance of <see cref="IProjectAssembly"/> is needed to lookup descriptions from referenced assembly documentation files.</remarks>
    public IProjectAssembly ProjectAssembly { get; private set; }

    /// <summary>
    /// Formats the documentation.
    /// </summary>
    /// <param name="cref">The that will be formatted.</param>
    /// <returns>The displayable string for the <paramref name="cref"/>.</returns>
    protected abstract string FormatCRef(string cref);

    /// <summary>
    /// Gets the HTML snippet represented by the content provider.
    /// </summary>
    /// <returns>The HTML snippet represented by the content provider.</returns>
    public abstract string GetHtmlSnippet();

    /// <summary>
    /// Removes HTML elements that aren't supported inside tool tips and converts known elements into appropriate HTML syntax for the tool tips.
    /// </summary>
    /// <param name="documentation">The documentation comment to transform.</param>
    /// <returns>The tranformed documentation XML comment.</returns>
    /// <remarks>See http://msdn.microsoft.com/en-us/library/5ast78ax.aspx for a list of all known HTML tags which must be removed, modified, or left in place.</remarks>
    protected virtual string TransformDocumentationComment(string documentation)
    {
      if (!string.IsNullOrEmpty(documentation))
      {
        try
        {
          // Wrapping in a synthetic <doc> root lets a summary made of several top-level nodes or
          // bare text parse as one document. Malformed XML throws XmlException, which is caught
          // below, so the untransformed text is returned unchanged.
          XDocument doc = XDocument.Parse("<doc>" + documentation + "</doc>");
          if (doc != null)
          {
            XElement root = doc.Root;
            if (root != null)
            {
              // Only the root and the descendants tagged here are recognised by XForm. An element
              // that is not tagged, even one named code or see that was added later, is turned
              // into <remove> and later loses its tags while keeping its children.
              root.AddAnnotation(DotNetContentProviderBase.annotation);
              foreach (XElement xel in root.Descendants("code"))
                xel.AddAnnotation(DotNetContentProviderBase.annotation);
              foreach (XElement xel in root.Descendants("paramref"))
                xel.AddAnnotation(DotNetContentProviderBase.annotation);
              foreach (XElement xel in root.Descendants("see"))
                xel.AddAnnotation(DotNetContentProviderBase.annotation);
              foreach (XElement xel in root.Descendants("seealso"))
                xel.AddAnnotation(DotNetContentProviderBase.annotation);
              foreach (XElement xel in root.Descendants("typeparamref"))
                xel.AddAnnotation(DotNetContentProviderBase.annotation);
              root = this.XForm(root) as XElement;
            }
            if (root != null)
            {
              // Trim beginning and trailing whitespace
              documentation = root.Nodes().Aggregate(string.Empty,
                (xml, node) => xml += node.ToString()).Trim();

              // Process code blocks
              int codeIndex = documentation.IndexOf("<code>", StringComparison.Ordinal);
              if (codeIndex != -1)
              {
                StringBuilder sb = new StringBuilder();

                int startIndex = 0;
                while (codeIndex != -1)
                {
                  // Append text up to the first code block
                  if (startIndex < codeIndex)
                  {
                    // A line break goes in front of a text run only when something came before it.
                    // The text before the first code block therefore starts flush, with no leading
                    // blank line.
                    if (startIndex > 0)
                      sb.AppendLine();

                    // Collapse whitespace
                    sb.Append(Regex.Replace(documentation.Substring(startIndex, codeIndex - startIndex), @"\s+", " ").Trim());
                  }
                  // A code block always starts on its own line, even when no text precedes it.
                  sb.AppendLine();

                  // Skip the tag
                  startIndex = codeIndex + "<code>".Length;

                  // Append code body
                  int codeIndex2 = documentation.IndexOf("</code>", startIndex, StringComparison.Ordinal);
                  // An unmatched <code> ends the loop. Its opening tag has already been skipped,
                  // so the remaining text is appended by the tail step below as ordinary prose.
                  if (codeIndex2 == -1)
                    break;

                  // An empty <code></code> yields no span, but the line break before it has
                  // already been written.
                  if (codeIndex2 - startIndex > 0)
                  {
                    sb.Append("<span style=\"color: " + HtmlContentProvider.GetNeutralForegroundColor(this.HighlightingStyleRegistry).ToWebColor() + "; font-family: 'Consolas';\">");
                    // Code text keeps its line breaks and is not whitespace-collapsed. Removing
                    // the single space after each newline undoes the one-column indent of the
                    // source comment: "\n  x" becomes "\n x".
                    sb.Append(documentation.Substring(startIndex, codeIndex2 - startIndex).Replace("\n ", "\n"));
                    sb.Append("</span>");
                  }

                  // Skip the tag
                  startIndex = codeIndex2 + "</code>".Length;

                  // Position next code block
                  codeIndex = documentation.IndexOf("<code>", startIndex, StringComparison.Ordinal);
                }

                // Trailing text after the last code block is collapsed and trimmed in the same way
                // as the text between blocks.
                if (startIndex < documentation.Length)
                {
                  if (startIndex > 0)
                    sb.AppendLine();

                  // Collapse whitespace
                  sb.Append(Regex.Replace(documentation.Substring(startIndex), @"\s+", " ").Trim());
                }

                documentation = sb.ToString();
              }
              // Collapse whitespace
              else
                documentation = Regex.Replace(documentation, @"\s+", " ");

              // Strip out unsupported XML
              documentation = documentation.Replace("<remove>", string.Empty).Replace("</remove>", string.Empty).Replace("<remove />", string.Empty);
            }
            else
              documentation = null;
          }
        }
        catch (XmlException)
        {
        }
      }
      // When the XML is malformed, the input comes back unchanged. When transformation produces no
      // root, the result is null.
      return documentation;
    }
  }
}

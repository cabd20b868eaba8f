using System.Collections.Generic;
using ActiproSoftware.Text;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation
{
  /// <summary>
  /// Provides the classification types of the .NET languages. Each type is created once, under its key,
  /// the first time it is asked for or when <see cref="RegisterAll"/> is called.
  /// </summary>
  public class DotNetClassificationTypeProvider : IDotNetClassificationTypeProvider
  {
    private readonly Dictionary<string, IClassificationType> types = new Dictionary<string, IClassificationType>();

    public IClassificationType Comment => Get("Comment", "Comment");
    public IClassificationType Identifier => Get("Identifier", "Identifier");
    public IClassificationType Keyword => Get("Keyword", "Keyword");
    public IClassificationType Number => Get("Number", "Number");
    public IClassificationType PreprocessorKeyword => Get("PreprocessorKeyword", "Preprocessor Keyword");
    public IClassificationType String => Get("String", "String");
    public IClassificationType VBXmlLiteral => Get("VBXmlLiteral", "VB XML Literal");
    public IClassificationType XmlDocumentationComment => Get("XmlDocumentationComment", "XML Doc Comment");
    public IClassificationType XmlDocumentationTag => Get("XmlDocumentationTag", "XML Doc Tag");

    /// <summary>Creates every classification type of the provider and returns them.</summary>
    public IEnumerable<IClassificationType> RegisterAll() =>
      new[] { Comment, Identifier, Keyword, Number, PreprocessorKeyword, String, VBXmlLiteral, XmlDocumentationComment, XmlDocumentationTag };

    private IClassificationType Get(string key, string description)
    {
      lock (types)
      {
        if (!types.TryGetValue(key, out IClassificationType type))
          types[key] = type = new ClassificationType(key, description);
        return type;
      }
    }

    /// <summary>A classification type identified by its key.</summary>
    private sealed class ClassificationType : IClassificationType
    {
      public ClassificationType(string key, string description) { Key = key; Description = description; }
      public string Key { get; }
      public string Description { get; }
      public override string ToString() => Key;
    }
  }
}

using ActiproSoftware.Text;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet
{
	/// <summary>Provides the classification types that the .NET language taggers give to tokens.</summary>
	public interface IDotNetClassificationTypeProvider
	{
		IClassificationType Comment { get; }
		IClassificationType Identifier { get; }
		IClassificationType Keyword { get; }
		IClassificationType Number { get; }
		IClassificationType PreprocessorKeyword { get; }
		IClassificationType String { get; }
		IClassificationType VBXmlLiteral { get; }
		IClassificationType XmlDocumentationComment { get; }
		IClassificationType XmlDocumentationTag { get; }
	}
}

using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
	/// <summary>Represents the parser of the Visual Basic based language, driven by <see cref="VBGrammar"/>.</summary>
	public class VBParser : DotNetParserBase
	{
		/// <summary>Initializes a new instance with the grammar to parse with.</summary>
		public VBParser(VBGrammar grammar) : base(grammar) { }

	/// <summary>
	/// Parses the text as a single expression. Parsing is done by the LL parser engine of the text
	/// framework, whose stand-in parses nothing, so no parse data results (<c>null</c>); callers
	/// then treat the text as no expression.
	/// </summary>
	public static IDotNetParseData ParseExpression(string text) => null;
	}
}

using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
	/// <summary>Represents the parser of the Visual Basic based language, driven by <see cref="VBGrammar"/>.</summary>
	public class VBParser : DotNetParserBase
	{
		/// <summary>Initializes a new instance with the grammar to parse with.</summary>
		public VBParser(VBGrammar grammar) : base(grammar) { }
	}
}

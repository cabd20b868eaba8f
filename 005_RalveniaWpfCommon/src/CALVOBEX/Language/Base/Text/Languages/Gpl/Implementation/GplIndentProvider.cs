using ActiproSoftware.Text.Analysis;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
	/// <summary>The indent provider of the robot language, registered with the language.</summary>
	public class GplIndentProvider : IIndentProvider
	{
	}
}

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
	/// <summary>The parameter info provider of the robot language, registered with the language.</summary>
	public class GplParameterInfoProvider
	{
	}
}

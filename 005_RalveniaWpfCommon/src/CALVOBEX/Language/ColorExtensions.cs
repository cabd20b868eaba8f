using System.Windows.Media;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language
{
	/// <summary>Formats colors for the HTML snippets of the IntelliPrompt content providers.</summary>
	public static class ColorExtensions
	{
		/// <summary>Returns the color as an HTML color, such as <c>#1E90FF</c>; the alpha channel is dropped.</summary>
		public static string ToWebColor(this Color color) => string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
	}
}

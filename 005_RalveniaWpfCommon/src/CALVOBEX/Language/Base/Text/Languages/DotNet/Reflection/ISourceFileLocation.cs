using ActiproSoftware.Text;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a location within a source file.</summary>
	public interface ISourceFileLocation
	{
		string Key { get; }
		int? NavigationOffset { get; }
		TextRange TextRange { get; }
	}
}

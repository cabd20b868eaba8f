namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Describes a cached binary assembly: where it was loaded from and which version of it.</summary>
	public interface IBinaryAssemblyMetadata
	{
	}
}

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A reflection object that a resolver scope can be placed in: a type member or a namespace declaration.</summary>
	public interface IResolverReflectionContext
	{
	}
}

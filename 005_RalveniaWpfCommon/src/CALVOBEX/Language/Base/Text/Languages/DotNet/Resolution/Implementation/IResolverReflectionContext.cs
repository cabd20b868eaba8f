namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>A reflection object (namespace declaration or type member) that a resolver scope can be set to.</summary>
	internal interface IResolverReflectionContext
	{
	}
}

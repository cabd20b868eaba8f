namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>The answer of a type relationship test that may not be decidable.</summary>
	internal enum RelationshipValue
	{
		False,
		True,
		/// <summary>The types could not be resolved far enough to tell.</summary>
		Unknown,
	}
}

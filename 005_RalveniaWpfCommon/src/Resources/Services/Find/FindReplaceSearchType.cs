namespace Ralvenia.Wpf.Common.Resources.Services.Find
{
	/// <summary>
	/// Represents a find / replace search type.
	/// </summary>
	public enum FindReplaceSearchType
	{
		/// <summary>
		/// Normal.
		/// </summary>
		Normal,

		/// <summary>
		/// Regular expression.
		/// </summary>
		RegularExpression,

		/// <summary>
		/// Wildcard.
		/// </summary>
		Wildcard
	}
}

namespace Ralvenia.Wpf.Common.Resources.Services.Find
{
	/// <summary>
	/// Represents a find or replace operation.
	/// </summary>
	public enum FindReplaceMode
	{
		/// <summary>
		/// Find.
		/// </summary>
		Find,

		/// <summary>
		/// Replace.
		/// </summary>
		Replace
	}
}

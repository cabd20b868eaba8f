using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// A default implementation of <see cref="IResolverResultSet"/>.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	internal class ResolverResultSet : IResolverResultSet
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ResolverResultSet"/> class.
		/// </summary>
		public ResolverResultSet()
		{
			// Results starts empty and is never null; callers add to it instead of replacing it.
			this.Results = new ResolverResultCollection();
		}

		/// <summary>
		/// Gets a collection of <see cref="IResolverResult"/> indicating the valid symbols found during resolution.
		/// </summary>
		/// <value>
		/// A collection of <see cref="IResolverResult"/> indicating the valid symbols found during resolution.
		/// </value>
		public IResolverResultCollection Results { get; private set; }

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			// Reports only the count, for example "ResolverResultSet[Count=2]".
			return "ResolverResultSet[Count=" + this.Results.Count.ToString() + "]";
		}
	}
}

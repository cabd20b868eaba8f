using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// Represents a base resolver result implementation.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	internal abstract class ResolverResultBase : IResolverResult
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ResolverResultBase"/> class.
		/// </summary>
		protected ResolverResultBase()
		{
		}

		#endregion // Constructor

		#region Public Properties

		#region Kind

		/// <summary>
		/// Gets the resolver result kind.
		/// </summary>
		/// <value>The resolver result kind.</value>
		public abstract ResolverResultKind Kind { get; }

		#endregion // Kind

		#region Name

		/// <summary>
		/// Gets the resolver result name.
		/// </summary>
		/// <value>The resolver result name.</value>
		public abstract string Name { get; }

		#endregion // Name

		#region Type

		/// <summary>
		/// Gets a type represented by the result, or <c>null</c> if no type is available.
		/// </summary>
		/// <value>A type represented by the result, or <c>null</c> if no type is available.</value>
		public abstract ITypeReference Type { get; }

		#endregion // Type

		#region TypeIsInstance

		/// <summary>
		/// Gets a value indicating whether the resulting <see cref="Type"/> represents an instance.
		/// </summary>
		/// <value>
		/// <c>true</c> if the resulting <see cref="Type"/> represents an instance; <c>false</c> if the <see cref="Type"/>
		/// represents a type value.
		/// </value>
		public abstract bool TypeIsInstance { get; }

		#endregion // TypeIsInstance

		#endregion // Public Properties
	}
}

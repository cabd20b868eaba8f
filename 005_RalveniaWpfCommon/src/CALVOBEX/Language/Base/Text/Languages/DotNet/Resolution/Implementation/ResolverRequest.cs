using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// A default implementation of <see cref="IResolverRequest"/>.
	/// </summary>
	public class ResolverRequest : IResolverRequest
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ResolverRequest"/> class.
		/// </summary>
		/// <param name="expression">An expression node.</param>
		public ResolverRequest(Ast.Implementation.Expression expression)
		{
			// A null expression is accepted here, unlike the qualified-name constructors, which
			// throw.
			this.Expression = expression;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ResolverRequest"/> class.
		/// </summary>
		/// <param name="qualifiedName">A .NET qualified name.</param>
		/// <exception cref="System.ArgumentNullException">The <paramref name="qualifiedName"/> parameter is <c>null</c>.</exception>
		public ResolverRequest(IQualifiedName qualifiedName)
		{
			if ((qualifiedName == null))
			{
				throw new System.ArgumentNullException("qualifiedName");
			}
			// The name is turned into an expression node so every request resolves through
			// Expression.
			this.Expression = Ast.Implementation.Expression.FromQualifiedName(qualifiedName);
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ResolverRequest"/> class.
		/// </summary>
		/// <param name="qualifiedName">A .NET qualified name.</param>
		/// <exception cref="System.ArgumentNullException">The <paramref name="qualifiedName"/> parameter is <c>null</c>.</exception>
		public ResolverRequest(QualifiedName qualifiedName)
		{
			if ((qualifiedName == null))
			{
				throw new System.ArgumentNullException("qualifiedName");
			}
			this.Expression = Ast.Implementation.Expression.FromQualifiedName(qualifiedName);
		}

		#region Public Properties

		#region Context

		/// <summary>
		/// Gets or sets the context.
		/// </summary>
		/// <value>The context.</value>
		public IDotNetContext Context { get; set; }

		#endregion // Context

		#region Expression

		/// <summary>
		/// Gets the expression.
		/// </summary>
		/// <value>The expression.</value>
		public Ast.Implementation.Expression Expression { get; private set; }

		#endregion // Expression

		#endregion // Public Properties
	}
}

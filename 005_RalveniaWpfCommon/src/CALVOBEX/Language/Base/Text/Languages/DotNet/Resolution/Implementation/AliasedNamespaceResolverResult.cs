using System;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation {

	/// <summary>
	/// Represents a <see cref="ResolverResultKind.Namespace"/> result in a parse context.
	/// </summary>
	internal class AliasedNamespaceResolverResult : ResolverResultBase, INamespaceResolverResult {

		// Fields
		private string name;
		private INamespaceResolverResult wrappedResult;

		/// <summary>
		/// Initializes a new instance of the <see cref="AliasedNamespaceResolverResult"/> class.
		/// </summary>
		/// <param name="name">The unaliased name of the type definition.</param>
		/// <param name="wrappedResult">The unaliased result.</param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="wrappedResult"/> is <see langword="null"/>.</exception>
		public AliasedNamespaceResolverResult(string name, INamespaceResolverResult wrappedResult) {
			// Both arguments are required, because Name and every delegated member dereference
			// them.
			if (name == null)
				throw new ArgumentNullException(nameof(name));
			if (wrappedResult == null)
				throw new ArgumentNullException(nameof(wrappedResult));

			// Name returns this stored name, while FullName comes from the wrapped result, so the
			// two can differ.
			this.name = name;
			this.wrappedResult = wrappedResult;
		}

		/// <summary>
		/// Gets the definition collection for a <see cref="ResolverResultKind.Namespace"/> result.
		/// </summary>
		/// <value>The definition collection.</value>
		public INamespaceDefinitionCollection Definitions {
			get { return wrappedResult.Definitions; }
		}

		/// <summary>
		/// Gets the external alias for a <see cref="ResolverResultKind.Namespace"/> result.
		/// </summary>
		/// <value>The external alias, if one was specified for the result.</value>
		public string ExternalAlias {
			// This is always null, whatever the wrapped result reports.
			get { return null; }
		}

		/// <summary>
		/// Gets the fully-qualified name of the <see cref="ResolverResultKind.Namespace"/> result.
		/// </summary>
		/// <value>The fully-qualified name.</value>
		public string FullName {
			get { return this.wrappedResult.FullName; }
		}

		/// <summary>
		/// Gets the kind of result identified by the resolver.
		/// </summary>
		/// <value>A <see cref="ResolverResultKind"/> indicating the type of result identified by the resolver.</value>
		public override ResolverResultKind Kind {
			// Kind is fixed to Namespace and is not taken from the wrapped result.
			get { return ResolverResultKind.Namespace; }
		}

		/// <summary>
		/// Gets the name that identifies the result.
		/// </summary>
		/// <value>The name.</value>
		public override string Name {
			get { return name; }
		}

		/// <summary>
		/// Returns a text representation of the current object.
		/// </summary>
		/// <returns>A text description of the current object.</returns>
		public override string ToString() {
			// Delegates to the wrapped result, so the text shown does not include the stored name.
			return wrappedResult.ToString();
		}

		/// <summary>
		/// Gets the type reference for the result.
		/// </summary>
		/// <value>
		/// For <see cref="ResolverResultKind.Namespace"/> results, the type reference is an <see cref="INamespaceDefinitionCollection"/> instance.
		/// For <see cref="ResolverResultKind.Type"/> results, the type reference is an <see cref="ITypeReference"/> instance.
		/// For <see cref="ResolverResultKind.Variable"/> results, the type reference is indicated by the <see cref="IVariableResolverResult"/> instance.
		/// Otherwise, <see langword="null"/>.
		/// </value>
		public override ITypeReference Type {
			// Type and TypeIsInstance pass straight through to the wrapped result.
			get { return wrappedResult.Type; }
		}

		/// <summary>
		/// Gets whether the type provided by the <see cref="Type"/> property is an instance of an object rather than the definition of the object.
		/// </summary>
		/// <value>
		/// <see langword="true" /> if <see cref="Type"/> is an instance; otherwise, <see langword="false" />.
		/// </value>
		public override bool TypeIsInstance {
			get { return wrappedResult.TypeIsInstance; }
		}
	}
}

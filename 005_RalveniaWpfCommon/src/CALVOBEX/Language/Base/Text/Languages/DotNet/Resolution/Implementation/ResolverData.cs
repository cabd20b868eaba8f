using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using System;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// Represents the data associated with a resolution process.
	/// </summary>
	internal class ResolverData
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="ResolverData"/> class.
		/// </summary>
		/// <param name="resolver">The <see cref="ResolverBase"/> that holds the data.</param>
		/// <param name="originalRequest">The original <see cref="IResolverRequest"/>.</param>
		public ResolverData(ResolverBase resolver, IResolverRequest originalRequest)
		{
			// Both are dereferenced below, so null is rejected here.
			if (resolver == null)
				throw new ArgumentNullException("resolver");
			if (originalRequest == null)
				throw new ArgumentNullException("originalRequest");
			this.resolver = resolver;
			this.originalRequest = originalRequest;

			// Add data for the project assembly
			assemblies = new List<ResolverAssemblyData>();
			// The project assembly is always entry 0, followed by its references, so lookups
			// search project types before referenced ones.
			assemblies.Add(new ResolverAssemblyData(resolver.ProjectAssembly));

			// Process assemblies referenced by the project assembly
			IProjectAssemblyReferenceCollection assemblyReferences = resolver.ProjectAssembly.AssemblyReferences;
			// The references are enumerated while holding the collection's SyncRoot, because they
			// may be changed on another thread while this request is being built.
			if (assemblyReferences != null)
				lock (((System.Collections.ICollection)assemblyReferences).SyncRoot)
					foreach (IProjectAssemblyReference assemblyReference in assemblyReferences)
						if ((assemblyReference != null) &&
							(assemblyReference.Assembly != null))
							assemblies.Add(new ResolverAssemblyData(assemblyReference));
		}

		#endregion

		#region Fields

		/// <summary>
		/// The list of <see cref="ResolverAssemblyData"/> that are cached for assemblies related to the process.
		/// </summary>
		private IList<ResolverAssemblyData> assemblies;

		/// <summary>
		/// The cache of all <see cref="ISimpleName"/> objects by their <see cref="INamespaceDeclaration"/> that should not be resolved during a NameOf operation.
		/// </summary>
		private IDictionary<INamespaceDeclaration, HashSet<ISimpleName>> namespaceDeclarationExcludesSimpleNameCache;

		/// <summary>
		/// The original <see cref="IResolverRequest"/> used for the process.
		/// </summary>
		private IResolverRequest originalRequest;

		/// <summary>
		/// The cache of qualified names mapped to their type definition.
		/// </summary>
		private IDictionary<Reflection.ITypeDefinition, IDictionary<Reflection.IQualifiedName, Reflection.ITypeDefinition>> qualifiedNameCache;

		/// <summary>
		/// The cache of resolved expressions mapped to a tuple of their associated type and alias type.
		/// </summary>
		private IDictionary<Expression, Tuple<Reflection.ITypeDefinition, Reflection.ITypeDefinition>> resolvedExpressionCache;

		/// <summary>
		/// The cache of type declarations to their <see cref="ITypeDefinition"/>.
		/// </summary>
		private IDictionary<TypeDeclaration, Reflection.ITypeDefinition> resolvedTypeDeclarationCache;

		/// <summary>
		/// The <see cref="ResolverBase"/> that holds the data.
		/// </summary>
		private ResolverBase resolver;

		/// <summary>
		/// The cache of <see cref="ITypeDefinition"/> objects indexed by their inherited type.
		/// </summary>
		private IDictionary<Reflection.ITypeDefinition, List<Reflection.ITypeDefinition>> typeInheritanceCache;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the list of <see cref="ResolverAssemblyData"/> that are cached for assemblies related to the process.
		/// </summary>
		/// <value>The list of <see cref="ResolverAssemblyData"/> objects.</value>
		public IList<ResolverAssemblyData> Assemblies
		{
			get
			{
				return assemblies;
			}
		}

		/// <summary>
		/// Gets the <see cref="IDictionary&lt;TKey, TValue&gt;"/> containing the cache of all <see cref="ISimpleName"/> objects by their <see cref="INamespaceDeclaration"/> that should not be resolved during a NameOf operation.
		/// </summary>
		/// <value>The <see cref="IDictionary&lt;TKey, TValue&gt;"/> containing <see cref="ISimpleName"/> objects.</value>
		public IDictionary<INamespaceDeclaration, HashSet<ISimpleName>> NamespaceDeclarationExcludesSimpleNameCache
		{
			get
			{
				// Each cache is created lazily on first access, and every property returns the
				// same instance for the life of this object. The caches are plain dictionaries
				// with no locking, so they are meant for a single resolution request on one
				// thread.
				if (namespaceDeclarationExcludesSimpleNameCache == null)
					namespaceDeclarationExcludesSimpleNameCache = new Dictionary<INamespaceDeclaration, HashSet<ISimpleName>>();
				return namespaceDeclarationExcludesSimpleNameCache;
			}
		}

		/// <summary>
		/// Gets the original <see cref="IResolverRequest"/> used for the process.
		/// </summary>
		/// <value>The <see cref="IResolverRequest"/>.</value>
		public IResolverRequest OriginalRequest
		{
			get
			{
				return originalRequest;
			}
		}

		/// <summary>
		/// Gets the <see cref="IDictionary&lt;TKey, TValue&gt;"/> containing the cache of qualified names mapped to their type definition.
		/// </summary>
		/// <value>The <see cref="IDictionary&lt;TKey, TValue&gt;"/> containing cache data.</value>
		public IDictionary<Reflection.ITypeDefinition, IDictionary<Reflection.IQualifiedName, Reflection.ITypeDefinition>> QualifiedNameCache
		{
			get
			{
				// Keyed first by a context type definition and then by qualified name, because the
				// same name can resolve differently depending on that context.
				if (qualifiedNameCache == null)
					qualifiedNameCache = new Dictionary<Reflection.ITypeDefinition, IDictionary<Reflection.IQualifiedName, Reflection.ITypeDefinition>>();
				return qualifiedNameCache;
			}
		}

		/// <summary>
		/// Gets the <see cref="IDictionary&lt;TKey, TValue&gt;"/> containing the cache of resolved expressions mapped to a tuple of their associated type and alias type.
		/// </summary>
		/// <value>The <see cref="IDictionary&lt;TKey, TValue&gt;"/> containing cache data.</value>
		public IDictionary<Expression, Tuple<Reflection.ITypeDefinition, Reflection.ITypeDefinition>> ResolvedExpressionCache
		{
			get
			{
				// Each tuple holds the resolved type and its alias type. Entries live only as long
				// as this ResolverData, so stale results do not carry over to the next request.
				if (resolvedExpressionCache == null)
					resolvedExpressionCache = new Dictionary<Expression, Tuple<Reflection.ITypeDefinition, Reflection.ITypeDefinition>>();
				return resolvedExpressionCache;
			}
		}

		/// <summary>
		/// Gets the <see cref="IDictionary&lt;TKey, TValue&gt;"/> containing the cache of type declarations to their <see cref="ITypeDefinition"/> objects.
		/// </summary>
		/// <value>The <see cref="IDictionary&lt;TKey, TValue&gt;"/> containing <see cref="ITypeDefinition"/> objects.</value>
		public IDictionary<TypeDeclaration, Reflection.ITypeDefinition> ResolvedTypeDeclarationCache
		{
			get
			{
				if (resolvedTypeDeclarationCache == null)
					resolvedTypeDeclarationCache = new Dictionary<TypeDeclaration, Reflection.ITypeDefinition>();
				return resolvedTypeDeclarationCache;
			}
		}

		/// <summary>
		/// Gets the <see cref="ResolverBase"/> that holds the data.
		/// </summary>
		/// <value>The <see cref="ResolverBase"/>.</value>
		public ResolverBase Resolver
		{
			get
			{
				return resolver;
			}
		}

		/// <summary>
		/// Gets the <see cref="IDictionary&lt;TKey, TValue&gt;"/> containing the cache of <see cref="ITypeDefinition"/> objects indexed by their inherited type.
		/// </summary>
		/// <value>The <see cref="IDictionary&lt;TKey, TValue&gt;"/> containing list of <see cref="ITypeDefinition"/> objects for inherited types.</value>
		public IDictionary<Reflection.ITypeDefinition, List<Reflection.ITypeDefinition>> TypeInheritanceCache
		{
			get
			{
				if (typeInheritanceCache == null)
					typeInheritanceCache = new Dictionary<Reflection.ITypeDefinition, List<Reflection.ITypeDefinition>>();
				return typeInheritanceCache;
			}
		}

		#endregion
	}
}

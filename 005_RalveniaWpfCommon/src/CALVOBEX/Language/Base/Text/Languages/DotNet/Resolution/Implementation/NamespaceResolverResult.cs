using System;

using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// A resolver result for a namespace.
	/// </summary>
	internal class NamespaceResolverResult : ResolverResultBase, INamespaceResolverResult
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NamespaceResolverResult"/> class.
		/// </summary>
		/// <param name="namespaceDef">The namespace definition that this result represents.</param>
		/// <param name="externalAlias">The optional global alias, or extern alias that this result belongs to, otherwise null.</param>
		public NamespaceResolverResult(INamespaceDefinition namespaceDef, String externalAlias = null)
		{
			// A null definition is allowed only when an alias is supplied, which yields a result
			// that stands for the alias alone.
			if (String.IsNullOrEmpty(externalAlias) && namespaceDef == null)
			{
				throw new ArgumentNullException("namespaceDef");
			}

			// The list of definitions, which is hidden information, but hints at types of multi-part namespaces and leads to corner cases
			this.Definitions = new NamespaceDefinitionCollection(true);
			if (namespaceDef != null)
			{
				this.Definitions.Add(namespaceDef);
			}
			this.ExternalAlias = externalAlias;
		}

		/// <summary>
		/// Gets the definitions of the namespaces.
		/// This is hidden information, but it does help display code analysis hints.
		/// </summary>
		public INamespaceDefinitionCollection Definitions { get; private set; }

		/// <summary>
		/// Gets the global or extern alias that this result belongs to or null.
		/// </summary>
		public String ExternalAlias { get; private set; }

		/// <summary>
		/// Gets the fullname of the namespace.
		/// </summary>
		public String FullName
		{
			get
			{
				// FullName and Name are taken from the first non-null definition only, and are
				// null for an alias-only result.
				foreach (var definition in this.Definitions)
				{
					if (definition != null)
					{
						return definition.FullName;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the kind of result.
		/// </summary>
		public override ResolverResultKind Kind
		{
			get
			{
				// A non-empty alias makes the result an alias directive only when no namespace
				// definition is present.
				foreach (var definition in this.Definitions)
				{
					if (definition != null)
					{
						return ResolverResultKind.Namespace;
					}
				}
				if (!String.IsNullOrEmpty(this.ExternalAlias))
				{
					return ResolverResultKind.ExternalAliasDirective;
				}
				return ResolverResultKind.Namespace;
			}
		}

		/// <summary>
		/// When inherited, gets the name of the resolver result.
		/// </summary>
		public override String Name
		{
			get
			{
				foreach (var definition in this.Definitions)
				{
					if (definition != null)
					{
						return definition.Name;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Returns a string that describes this instance.
		/// </summary>
		/// <returns>The string that describes this instance.</returns>
		public override String ToString()
		{
			var fullName = this.FullName;

			var typeDefCount = 0;
			foreach (var definition in this.Definitions)
			{
				if (definition != null && definition.Types != null)
				{
					typeDefCount += definition.Types.Count;
				}
			}

			if (!String.IsNullOrEmpty(this.ExternalAlias))
			{
				return "NamespaceResolverResult[Alias=" + this.ExternalAlias + "]";
			}

			// An empty full name means the global namespace.
			return string.Format("NamespaceResolverResult[FullName={0}, {1} TypeDefinitions]", (!String.IsNullOrEmpty(fullName)) ? fullName : "(global)", typeDefCount);
		}

		/// <summary>
		/// When inherited, gets the type of the resolver result.
		/// </summary>
		public override ITypeReference Type
		{
			get
			{
				// A namespace has no type and no instance value, so Type is always null here.
				return null;
			}
		}

		/// <summary>
		/// When inherited, gets a value indicating if the result type refers to an instance value.
		/// </summary>
		public override Boolean TypeIsInstance
		{
			get
			{
				return false;
			}
		}
	}
}

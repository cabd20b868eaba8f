using System;
using System.Collections.Generic;
using ActiproSoftware.Text.Utility;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// A collection of <see cref="ITypeReference"/> instances.
	/// </summary>
	internal class TypeReferenceCollection : SimpleSynchronizedCollection<ITypeReference>, ITypeReferenceCollection {
		private IDictionary<string, ITypeReference> caseInsensitiveNames;
		private IDictionary<string, ITypeReference> caseSensitiveNames;
		/// <summary>
		/// The shared instances are volatile so that another thread seeing a non-null field also
		/// sees its finished, read-only contents.
		/// </summary>
		private static volatile TypeReferenceCollection multicastDelegateOnly;
		private static volatile TypeReferenceCollection objectOnly;
        private static volatile TypeReferenceCollection valueTypeOnly;

		/// <summary>
		/// Represents an empty read-only collection.
		/// </summary>
		public static readonly ITypeReferenceCollection Empty = new TypeReferenceCollection() { IsReadOnlyCore = true };

		/// <summary>
		/// Caches its result, and nothing here clears the cache, so items added after the first
		/// lookup in a case mode are not indexed.
		/// </summary>
		private IDictionary<string, ITypeReference> GetOrCreateNamesDictionary(bool caseSensitive) {
			IDictionary<string, ITypeReference> result = (caseSensitive ? this.caseSensitiveNames : this.caseInsensitiveNames);
			if (result == null) {
				result = new Dictionary<string, ITypeReference>();
				foreach (ITypeReference item in this) {
					string name = TypeReference.GetName(item);
					if (name != null)
						result[(caseSensitive ? name : name.ToUpperInvariant())] = item;
				}
				if (caseSensitive)
					this.caseSensitiveNames = result;
				else
					this.caseInsensitiveNames = result;
			}
			return result;
		}

		/// <summary>
		/// Gets or sets a value indicating whether or not the collection is read-only.
		/// </summary>
		/// <value>
		/// <c>true</c> if the collection is read-only; otherwise, <c>false</c>.
		/// </value>
		internal bool IsReadOnlyCore { get; set; }

		/// <summary>
		/// Gets a value indicating if the <see cref="ICollection{T}"/> object is read-only.
		/// </summary>
		/// <value>
		/// <c>true</c> if the collection is read-only; otherwise, <c>false</c>.
		/// </value>
		public override bool IsReadOnly {
			get { return this.IsReadOnlyCore; }
		}

		/// <summary>
		/// Gets a pre-defined instance of <see cref="ITypeReferenceCollection"/> only containing a type reference for <c>System.MulticastDelegate</c>.
		/// </summary>
		/// <value>
		/// An <see cref="ITypeReferenceCollection"/> only containing a type reference for <c>System.MulticastDelegate</c>.
		/// </value>
		public static ITypeReferenceCollection MulticastDelegateOnly {
			get {
				if (multicastDelegateOnly == null) {
					TypeReferenceCollection references = new TypeReferenceCollection();
					references.Add(
						ReflectionExtensions.CreateTypeReference(
							new QualifiedName(null, true,
								new ISimpleName[] {
									new SimpleName("System"),
									new SimpleName("MulticastDelegate"),
								})));
					// Made read-only before it is published to the shared field, so no caller can
					// see or change it while it is still writable.
					references.IsReadOnlyCore = true;
					multicastDelegateOnly = references;
				}
				return multicastDelegateOnly;
			}
		}

		/// <summary>
		/// Gets a pre-defined instance of <see cref="ITypeReferenceCollection"/> only containing a type reference for <c>System.Object</c>.
		/// </summary>
		/// <value>
		/// An <see cref="ITypeReferenceCollection"/> only containing a type reference for <c>System.Object</c>.
		/// </value>
		public static ITypeReferenceCollection ObjectOnly {
			get {
				if (objectOnly == null) {
					TypeReferenceCollection references = new TypeReferenceCollection();
					// Shares the single cached System.Object reference rather than creating
					// another one.
					references.Add(TypeReference.SystemObject);
					references.IsReadOnlyCore = true;
					objectOnly = references;
				}
				return objectOnly;
			}
		}

		/// <summary>
		/// Returns the <see cref="ITypeReference"/> for a specific name.
		/// </summary>
		/// <param name="name">The name for which to look.</param>
		/// <param name="caseSensitive">Whether the comparison should be case-sensitive.</param>
		/// <returns>The <see cref="ITypeReference"/> instance.</returns>
		/// <exception cref="System.ArgumentNullException">
		///		<paramref name="name"/> is <see langword="null"/> (<see langword="Nothing"/> in Visual Basic).
		/// </exception>
		public ITypeReference this[string name, bool caseSensitive] {
			get {
				if (name == null) throw new ArgumentNullException("name");

				// No lock is taken here, unlike the member collection.
				IDictionary<string, ITypeReference> nameDictionary = this.GetOrCreateNamesDictionary(caseSensitive);

				if (!caseSensitive) name = name.ToUpperInvariant();

				ITypeReference match;
				if (nameDictionary.TryGetValue(name, out match))
					return match;

				return null;
			}
		}

		/// <summary>
		/// Gets a pre-defined instance of <see cref="ITypeReferenceCollection"/> only containing a type reference for <c>System.ValueType</c>.
		/// </summary>
		/// <value>
		/// An <see cref="ITypeReferenceCollection"/> only containing a type reference for <c>System.ValueType</c>.
		/// </value>
		public static ITypeReferenceCollection ValueTypeOnly {
			get {
				if (valueTypeOnly == null) {
					TypeReferenceCollection references = new TypeReferenceCollection();
					references.Add(
						ReflectionExtensions.CreateTypeReference(
							new QualifiedName(null, true,
								new ISimpleName[] {
									new SimpleName("System"),
									new SimpleName("ValueType"),
								})));
					references.IsReadOnlyCore = true;
					valueTypeOnly = references;
				}
				return valueTypeOnly;
			}
		}

	}
}

using System;
using System.Collections.Generic;
using ActiproSoftware.Text.Utility;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// A collection of <see cref="ITypeParameter"/> instances.
	/// </summary>
	internal class TypeParameterCollection : SimpleSynchronizedCollection<ITypeParameter>, ITypeParameterCollection {
		/// <summary>
		/// As in the other collections, each index is built lazily from the items on first lookup
		/// and then cached.
		/// </summary>
		private IDictionary<string, ITypeParameter> caseInsensitiveNames;
		private IDictionary<string, ITypeParameter> caseSensitiveNames;

		/// <summary>
		/// Represents an empty read-only collection.
		/// </summary>
		public static readonly ITypeParameterCollection Empty = new TypeParameterCollection() { IsReadOnlyCore = true };

		/// <summary>
		/// There is no add method that updates the cache, so items added after the first lookup in
		/// a case mode are not found in that mode.
		/// </summary>
		private IDictionary<string, ITypeParameter> GetOrCreateNamesDictionary(bool caseSensitive) {
			IDictionary<string, ITypeParameter> result = (caseSensitive ? this.caseSensitiveNames : this.caseInsensitiveNames);
			if (result == null) {
				result = new Dictionary<string, ITypeParameter>();
				foreach (ITypeParameter item in this) {
					if (item.Name != null)
						result[(caseSensitive ? item.Name : item.Name.ToUpperInvariant())] = item;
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
		/// Returns the <see cref="ITypeParameter"/> for a specific name.
		/// </summary>
		/// <param name="name">The name for which to look.</param>
		/// <param name="caseSensitive">Whether the comparison should be case-sensitive.</param>
		/// <returns>The <see cref="ITypeParameter"/> instance.</returns>
		/// <exception cref="System.ArgumentNullException">
		///		<paramref name="name"/> is <see langword="null"/> (<see langword="Nothing"/> in Visual Basic).
		/// </exception>
		public ITypeParameter this[string name, bool caseSensitive] {
			get {
				if (name == null) throw new ArgumentNullException("name");

				// Unlike the member collection this takes no SyncRoot lock, so two first lookups
				// at once may each build the index; the last one stored is kept.
				IDictionary<string, ITypeParameter> nameDictionary = this.GetOrCreateNamesDictionary(caseSensitive);

				if (!caseSensitive) name = name.ToUpperInvariant();

				ITypeParameter match;
				if (nameDictionary.TryGetValue(name, out match))
					return match;

				// An unknown name gives null.
				return null;
			}
		}

	}
}

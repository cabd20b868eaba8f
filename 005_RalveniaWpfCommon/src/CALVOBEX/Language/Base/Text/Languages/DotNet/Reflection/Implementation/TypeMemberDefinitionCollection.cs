using System;
using System.Collections;
using System.Collections.Generic;
using ActiproSoftware.Text.Utility;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// A collection of <see cref="ITypeMemberDefinition"/> instances.
	/// </summary>
	internal class TypeMemberDefinitionCollection : SimpleSynchronizedCollection<ITypeMemberDefinition>, ITypeMemberDefinitionCollection {
		/// <summary>
		/// Both name indexes stay null until the first lookup of that case mode builds them; after
		/// that, AddInternal and RemoveInternal keep any built index current.
		/// </summary>
		private IDictionary<string, List<ITypeMemberDefinition>> caseInsensitiveNames;
		private IDictionary<string, List<ITypeMemberDefinition>> caseSensitiveNames;

		/// <summary>
		/// Represents an empty read-only collection.
		/// </summary>
		public static readonly ITypeMemberDefinitionCollection Empty = new TypeMemberDefinitionCollection() { IsReadOnlyCore = true };

		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		/// <remarks>This method will insert data at the beginning of the collection so that reflection data appears logically first in IntelliSense.</remarks>
		/// <param name="item">The item to add.</param>
		/// <exception cref="ArgumentNullException">
		///		<paramref name="item"/> is <see langword="null"/> (<see langword="Nothing"/> in Visual Basic).
		/// </exception>
		internal void AddInternal(ITypeMemberDefinition item) {
			// Null items are rejected before the lock, so neither the list nor the indexes can
			// hold null entries.
			if (item == null) throw new ArgumentNullException("item");

			// The list and both indexes are updated under the same SyncRoot lock the indexer
			// takes, so a lookup never sees them half updated.
			lock (((ICollection)this).SyncRoot) {
				bool isReadOnly = this.IsReadOnlyCore;
				// Read-only is lifted only for this internal add and restored afterwards, so the
				// shared Empty instance and other read-only collections can still be filled from
				// inside.
				this.IsReadOnlyCore = false;

				// Inserts at index 0 so the newest item comes first when the collection is
				// enumerated.
				this.Insert(0, item);

				// Items with a null name go into the list but into neither index, so name lookups
				// never return them.
				if (item.Name != null) {
					// An index that has not been built is skipped; it is later built from the full
					// list, which already holds this item.
					if (this.caseInsensitiveNames != null) {
						// Case-insensitive keys are upper-cased with the invariant culture, so
						// "Count" and "COUNT" share one key whatever the current culture.
						string upperName = item.Name.ToUpperInvariant();
						List<ITypeMemberDefinition> matches;
						if (!this.caseInsensitiveNames.TryGetValue(upperName, out matches)) {
							matches = new List<ITypeMemberDefinition>();
							this.caseInsensitiveNames[upperName] = matches;
						}
						// Several members may share a name, such as overloads, so each key maps to
						// a list rather than to a single item.
						matches.Add(item);
					}

					if (this.caseSensitiveNames != null) {
						string name = item.Name;
						List<ITypeMemberDefinition> matches;
						if (!this.caseSensitiveNames.TryGetValue(name, out matches)) {
							matches = new List<ITypeMemberDefinition>();
							this.caseSensitiveNames[name] = matches;
						}
						matches.Add(item);
					}
				}

				// If Insert throws, this restore is skipped and the collection stays writable.
				this.IsReadOnlyCore = isReadOnly;
			}
		}

		/// <summary>
		/// Builds the index for one case mode from the current items on first use and caches it;
		/// callers must hold SyncRoot.
		/// </summary>
		private IDictionary<string, List<ITypeMemberDefinition>> GetOrCreateNamesDictionary(bool caseSensitive) {
			IDictionary<string, List<ITypeMemberDefinition>> result = caseSensitive ? this.caseSensitiveNames : this.caseInsensitiveNames;
			if (result == null) {
				result = new Dictionary<string, List<ITypeMemberDefinition>>();
				// Enumeration runs from index 0, so members within each name list keep the
				// collection's order, newest first.
				foreach (ITypeMemberDefinition item in this) {
					if (item.Name != null) {
						string name = (caseSensitive ? item.Name : item.Name.ToUpperInvariant());
						List<ITypeMemberDefinition> matches;
						if (!result.TryGetValue(name, out matches)) {
							matches = new List<ITypeMemberDefinition>();
							result[name] = matches;
						}
						matches.Add(item);
					}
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
		/// Returns the <see cref="ITypeMemberDefinition"/> instances for a specific name.
		/// </summary>
		/// <param name="name">The name for which to look.</param>
		/// <param name="caseSensitive">Whether the comparison should be case-sensitive.</param>
		/// <returns>The <see cref="ITypeMemberDefinition"/> instance.</returns>
		/// <exception cref="System.ArgumentNullException">
		///		<paramref name="name"/> is <see langword="null"/> (<see langword="Nothing"/> in Visual Basic).
		/// </exception>
		public IEnumerable<ITypeMemberDefinition> this[string name, bool caseSensitive] {
			get {
				if (name == null) throw new ArgumentNullException("name");

				lock (((ICollection)this).SyncRoot) {
					// Building the index inside the lock keeps two threads from building and
					// storing it at once.
					IDictionary<string, List<ITypeMemberDefinition>> nameDictionary = this.GetOrCreateNamesDictionary(caseSensitive);

					if (!caseSensitive) name = name.ToUpperInvariant();

					List<ITypeMemberDefinition> matches;
					// A copy is returned so callers cannot change the cached index list, and later
					// adds or removes do not change an array already handed out.
					if (nameDictionary.TryGetValue(name, out matches))
						return matches.ToArray();

					// An unknown name gives null, not an empty sequence, so callers must check for
					// null.
					return null;
				}
			}
		}

		/// <summary>
		/// Removes an item from the collection.
		/// </summary>
		/// <param name="item">The item to remove.</param>
		/// <exception cref="ArgumentNullException">
		///		<paramref name="item"/> is <see langword="null"/> (<see langword="Nothing"/> in Visual Basic).
		/// </exception>
		internal void RemoveInternal(ITypeMemberDefinition item) {
			if (item == null) throw new ArgumentNullException("item");

			lock (((ICollection)this).SyncRoot) {
				bool isReadOnly = this.IsReadOnlyCore;
				this.IsReadOnlyCore = false;

				// The indexes are touched only when the item was really in the list; removing an
				// absent item changes nothing.
				if (this.Remove(item)) {
					if (item.Name != null) {
						if (this.caseInsensitiveNames != null) {
							string upperName = item.Name.ToUpperInvariant();
							List<ITypeMemberDefinition> matches;
							if (this.caseInsensitiveNames.TryGetValue(upperName, out matches)) {
								// An emptied name list drops its key, so a lookup of that name
								// returns null rather than an empty array.
								if (matches.Remove(item) && (matches.Count == 0))
									this.caseInsensitiveNames.Remove(upperName);
							}
						}

						if (this.caseSensitiveNames != null) {
							string name = item.Name;
							List<ITypeMemberDefinition> matches;
							if (this.caseSensitiveNames.TryGetValue(name, out matches)) {
								if (matches.Remove(item) && (matches.Count == 0))
									this.caseSensitiveNames.Remove(name);
							}
						}
					}
				}

				this.IsReadOnlyCore = isReadOnly;
			}
		}
	}
}

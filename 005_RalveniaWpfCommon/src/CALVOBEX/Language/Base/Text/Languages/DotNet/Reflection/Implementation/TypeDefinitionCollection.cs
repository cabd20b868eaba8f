/*
 * A synchronized list of type definitions that callers see as read-only while internal code adds
 * and removes items, with lookup by name. Two name dictionaries, one exact and one keyed by
 * invariant upper case, are built lazily on the first lookup of each kind and then kept in step by
 * AddInternal and RemoveInternal, all under SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text.Utility;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	internal class TypeDefinitionCollection : SimpleSynchronizedCollection<ITypeDefinition>, ITypeDefinitionCollection {
		public static readonly ITypeDefinitionCollection Empty = new TypeDefinitionCollection() { IsReadOnlyCore = true };

		private IDictionary<string, ITypeDefinition> caseInsensitiveNames;
		private IDictionary<string, ITypeDefinition> caseSensitiveNames;
		internal bool IsReadOnlyCore { get; set; }

		internal void AddInternal(ITypeDefinition item) {
			if (item == null) throw new ArgumentNullException("item");
			lock (SyncRoot) {
				bool isReadOnly = IsReadOnlyCore;

				// The read-only flag is lowered only for the insert and then restored to its
				// earlier value; the item goes in at the front, and a name already in a built
				// dictionary is overwritten.
				IsReadOnlyCore = false;
				this.Insert(0, item);
				if (item.Name != null) {
					if (caseInsensitiveNames != null)
						caseInsensitiveNames[item.Name.ToUpperInvariant()] = item;
					if (caseSensitiveNames != null)
						caseSensitiveNames[item.Name] = item;
				}

				IsReadOnlyCore = isReadOnly;
			}
		}
		/// <summary>
		/// Callers hold SyncRoot. Items with a null name are left out; when names repeat, the item
		/// enumerated last wins.
		/// </summary>
		private IDictionary<string, ITypeDefinition> GetOrCreateNamesDictionary(bool caseSensitive) {
			IDictionary<string, ITypeDefinition> dict = caseSensitive ? caseSensitiveNames : caseInsensitiveNames;
			if (dict == null) {
				dict = new Dictionary<string, ITypeDefinition>();
				foreach (ITypeDefinition item in this) {
					if (item.Name != null)
						dict[caseSensitive ? item.Name : item.Name.ToUpperInvariant()] = item;
				}
				if (caseSensitive)
					caseSensitiveNames = dict;
				else
					caseInsensitiveNames = dict;
			}
			return dict;
		}
		internal void RemoveInternal(ITypeDefinition item) {
			if (item == null) throw new ArgumentNullException("item");
			lock (SyncRoot) {
				bool isReadOnly = IsReadOnlyCore;

				IsReadOnlyCore = false;
				// The dictionaries change only when the item was actually in the list.
				if ((this.Remove(item)) && (item.Name != null)) {
					if (caseInsensitiveNames != null)
						caseInsensitiveNames.Remove(item.Name.ToUpperInvariant());
					if (caseSensitiveNames != null)
						caseSensitiveNames.Remove(item.Name);
				}

				IsReadOnlyCore = isReadOnly;
			}
		}
		public override bool IsReadOnly {
			get {
				return IsReadOnlyCore;
			}
		}
		public ITypeDefinition this[string name, bool caseSensitive] {
			get {
				if (name == null) throw new ArgumentNullException("name");
				lock (SyncRoot) {
					IDictionary<string, ITypeDefinition> names = GetOrCreateNamesDictionary(caseSensitive);
					if (!caseSensitive)
						name = name.ToUpperInvariant();
					ITypeDefinition item;
					if (names.TryGetValue(name, out item)) {
						return item;
					}

					// On a miss, searches the direct nested types of each indexed type, one level
					// deep; with caseSensitive false the name Inner matches a nested inner because
					// both sides are upper-cased. Dictionary order decides which match wins when
					// several parents hold one.
					foreach (ITypeDefinition parent in names.Values) {
						if (parent != null) {
							ITypeDefinition nested = parent.NestedTypes.FirstOrDefault(nt => (caseSensitive ? nt.Name : nt.Name?.ToUpperInvariant()) == name);
							if (nested != null)
								return nested;
						}
					}

					return null;
				}
			}
		}
	}
}

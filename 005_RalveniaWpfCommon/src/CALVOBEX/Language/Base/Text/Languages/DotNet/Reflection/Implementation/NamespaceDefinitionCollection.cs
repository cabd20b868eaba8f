using System;
using System.Collections;
using System.Collections.Generic;
using ActiproSoftware.Text.Utility;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
    /// <summary>
    /// A read-only collection of namespaces.
    /// </summary>
    internal class NamespaceDefinitionCollection : SimpleSynchronizedCollection<INamespaceDefinition>, INamespaceDefinitionCollection
    {
        // Fields
        private readonly Func<string, bool, INamespaceDefinition> namespaceRedirectorFunction;
        private IDictionary<string, INamespaceDefinition> caseInsensitiveNames;
        private IDictionary<string, INamespaceDefinition> caseSensitiveNames;
        /// <summary>
        /// Decides whether keys are FullName, such as "System.Drawing", or Name, such as "Drawing".
        /// </summary>
        private bool useFullNames;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NamespaceDefinitionCollection"/> class.
        /// </summary>
        /// <param name="useFullNames"><c>true</c> if the key names should use namespace full names; otherwise, just the namespace name.</param>
        /// <param name="namespaceRedirectorFunction">An optional <see cref="Func{T1,T2,TResult}"/> to invoke for redirecting to another collection.</param>
        public NamespaceDefinitionCollection(bool useFullNames, Func<string, bool, INamespaceDefinition> namespaceRedirectorFunction = null)
        {
            this.useFullNames = useFullNames;
            this.namespaceRedirectorFunction = namespaceRedirectorFunction;
        }

        #endregion

        #region AddInternal

        /// <summary>
        /// Adds an element to the read-only collection of namespaces.
        /// </summary>
        /// <remarks>
        /// <para>This method is available for fast internal use only.</para>
        /// </remarks>
        internal void AddInternal(INamespaceDefinition item)
        {
            if (item == null) throw new ArgumentNullException("item");

            // Read-only is turned off briefly so the internal add can get past the base
            // collection's guard, and then it is put back.
            lock (((ICollection)this).SyncRoot)
            {
                bool oldIsReadOnly = IsReadOnlyCore;
                IsReadOnlyCore = false;

                // New items go to the front. In the lookup dictionaries a later item with the same
                // key replaces the earlier one.
                base.Insert(0, item);

                if (useFullNames)
                {
                    if (item.FullName != null)
                    {
                        // Only dictionaries that already exist are updated. A dictionary that has
                        // not been built yet will be built from the whole list when it is first
                        // used.
                        if (caseInsensitiveNames != null)
                            caseInsensitiveNames[item.FullName.ToUpperInvariant()] = item;
                        if (caseSensitiveNames != null)
                            caseSensitiveNames[item.FullName] = item;
                    }
                }
                else
                {
                    if (item.Name != null)
                    {
                        if (caseInsensitiveNames != null)
                            caseInsensitiveNames[item.Name.ToUpperInvariant()] = item;
                        if (caseSensitiveNames != null)
                            caseSensitiveNames[item.Name] = item;
                    }
                }

                IsReadOnlyCore = oldIsReadOnly;
            }
        }

        #endregion

        #region GetOrCreateNamesDictionary

        /// <summary>
        /// Gets the names dictionary or creates it if needed.
        /// </summary>
        /// <param name="caseSensitive">Whether the returned dictionary should contain case-sensitive keys.</param>
        /// <returns>A dictionary containing namespace definitions by name.</returns>
        private IDictionary<string, INamespaceDefinition> GetOrCreateNamesDictionary(bool caseSensitive)
        {
            IDictionary<string, INamespaceDefinition> dictionary = (caseSensitive) ? caseSensitiveNames : caseInsensitiveNames;
            if (dictionary == null)
            {
                dictionary = new Dictionary<string, INamespaceDefinition>();
                // When the dictionary is built, the first item in list order wins for a shared key,
                // which is the newest added item, as in AddInternal.
                foreach (var item in this)
                {
                    // Add the namespace by name
                    if (useFullNames)
                    {
                        if (item.FullName != null && !dictionary.ContainsKey((caseSensitive) ? item.FullName : item.FullName.ToUpperInvariant()))
                            dictionary[(caseSensitive) ? item.FullName : item.FullName.ToUpperInvariant()] = item;
                    }
                    else
                    {
                        if (item.Name != null && !dictionary.ContainsKey((caseSensitive) ? item.Name : item.Name.ToUpperInvariant()))
                            dictionary[(caseSensitive) ? item.Name : item.Name.ToUpperInvariant()] = item;
                    }
                }

                // Store the dictionary for later use
                if (caseSensitive)
                    caseSensitiveNames = dictionary;
                else
                    caseInsensitiveNames = dictionary;
            }
            return dictionary;
        }

        #endregion

        #region IsReadOnlyCore

        /// <summary>
        /// Gets or sets whether this collection is read-only.
        /// </summary>
        internal bool IsReadOnlyCore { get; set; }

        #endregion

        #region RemoveInternal

        /// <summary>
        /// Removes an element from the read-only collection of namespaces.
        /// </summary>
        /// <remarks>
        /// <para>This method is available for fast internal use only.</para>
        /// </remarks>
        internal void RemoveInternal(INamespaceDefinition item)
        {
            if (item == null) throw new ArgumentNullException("item");

            lock (((ICollection)this).SyncRoot)
            {
                bool oldIsReadOnly = IsReadOnlyCore;
                IsReadOnlyCore = false;

                // The dictionaries are touched only when the item was actually in the list. A
                // removed key is filled again from the first remaining item with the same name.
                if (base.Remove(item))
                {
                    if (useFullNames)
                    {
                        if (item.FullName != null)
                        {
                            if (caseInsensitiveNames != null)
                                caseInsensitiveNames.Remove(item.FullName.ToUpperInvariant());
                            if (caseSensitiveNames != null)
                                caseSensitiveNames.Remove(item.FullName);
                        }
                    }
                    else
                    {
                        if (item.Name != null)
                        {
                            if (caseInsensitiveNames != null)
                                caseInsensitiveNames.Remove(item.Name.ToUpperInvariant());
                            if (caseSensitiveNames != null)
                                caseSensitiveNames.Remove(item.Name);
                        }
                    }

                    string removedKey = (useFullNames) ? item.FullName : item.Name;
                    if (removedKey != null)
                    {
                        INamespaceDefinition other;
                        if (caseInsensitiveNames != null && (other = FindFirstByKey(removedKey.ToUpperInvariant(), false)) != null)
                            caseInsensitiveNames[removedKey.ToUpperInvariant()] = other;
                        if (caseSensitiveNames != null && (other = FindFirstByKey(removedKey, true)) != null)
                            caseSensitiveNames[removedKey] = other;
                    }
                }

                IsReadOnlyCore = oldIsReadOnly;
            }
        }

        #endregion

        /// <summary>
        /// Returns the first item in list order whose key matches the specified key, or null.
        /// </summary>
        private INamespaceDefinition FindFirstByKey(string key, bool caseSensitive)
        {
            foreach (var other in this)
            {
                string otherKey = (useFullNames) ? other.FullName : other.Name;
                if (otherKey != null && string.Equals((caseSensitive) ? otherKey : otherKey.ToUpperInvariant(), key, StringComparison.Ordinal))
                    return other;
            }
            return null;
        }

        #region IsReadOnly

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return IsReadOnlyCore; }
        }

        #endregion

        #region Indexer

        /// <summary>
        /// Gets the namespace definition with the specified name.
        /// </summary>
        /// <remarks>
        /// <para>This indexer returns the first namespace definition that has the specified name.</para>
        /// </remarks>
        public INamespaceDefinition this[string name, bool caseSensitive]
        {
            get
            {
                // Validate parameters
                if (name == null) throw new ArgumentNullException("name");

                lock (((ICollection)this).SyncRoot)
                {
                    // When a redirect function is set, it is asked first, and any non-null answer
                    // it gives takes priority over this collection's own items.
                    var redirectedNamespace = namespaceRedirectorFunction?.Invoke(name, caseSensitive);
                    if (redirectedNamespace != null)
                        return redirectedNamespace;

                    // The dictionary is built and stored under the lock, so two readers cannot
                    // both create it at the same time.
                    var dictionary = GetOrCreateNamesDictionary(caseSensitive);

                    // Try to find the namespace by name
                    if (!caseSensitive)
                        name = name.ToUpperInvariant();
                    INamespaceDefinition result;
                    if (dictionary.TryGetValue(name, out result))
                        return result;
                }
                return null;
            }
        }

        #endregion
    }
}

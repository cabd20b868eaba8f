using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// Used to iteratively create a namespace tree and then load types from there.
	/// </summary>
	internal class NamespaceDefinitionLoader {

		// Fields
		private NamespaceDefinition globalNamespace;
		private bool isCaseSensitive;
		private NamespaceDefinitionCollection namespaces;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="NamespaceDefinitionLoader"/> class.
		/// </summary>
		/// <param name="typeDefs">The type defs to initialize with.</param>
		public NamespaceDefinitionLoader(IEnumerable<ITypeDefinition> typeDefs) {

			// Validate arguments
			if (typeDefs == null) throw new ArgumentNullException("typeDefs");

			// Initialize
			isCaseSensitive = true;

			// Initialize the tree
			NamespaceData rootNamespaceData = CreateNamespaceDataHierarchy(typeDefs);

			// Convert the tree to actual namespace definitions
			globalNamespace = this.CreateNamespaceDefinition(rootNamespaceData);
			// The flat collection is filled parent before child by the recursive walk, then sealed
			// so callers cannot add to it directly.
			namespaces = new NamespaceDefinitionCollection(true, null);

			// Add each namespace within the hierarchy, top down
			AppendToNamespaceCollection(namespaces, globalNamespace);

			// Later changes go through AddInternal and RemoveInternal, which the merge and unmerge
			// paths use in spite of the read-only flag.
			namespaces.IsReadOnlyCore = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamespaceDefinitionLoader"/> class.
		/// </summary>
		/// <param name="globalNamespace">The global namespace.</param>
		/// <param name="namespaces">The namespaces.</param>
		/// <param name="isCaseSensitive">Whether namespaces are case sensitive.</param>
		public NamespaceDefinitionLoader(NamespaceDefinition globalNamespace, NamespaceDefinitionCollection namespaces, bool isCaseSensitive) {

			// Validate arguments
			if (globalNamespace == null) throw new ArgumentNullException("globalNamespace");
			if (namespaces == null) throw new ArgumentNullException("namespaces");

			// Initialize
			this.globalNamespace = globalNamespace;
			// This constructor shares the caller's tree and collection, so every merge or unmerge
			// changes them in place.
			this.namespaces = namespaces;
			this.isCaseSensitive = isCaseSensitive;
		}

		/// <summary>
		/// Appends a namespace definition to the tree.
		/// </summary>
		/// <param name="results">The results.</param>
		/// <param name="namespaceDef">The namespace def.</param>
		private void AppendToNamespaceCollection(INamespaceDefinitionCollection results, INamespaceDefinition namespaceDef) {

			// Add the namespace then each of its children (recursively)
			results.Add(namespaceDef);
			foreach(INamespaceDefinition childDef in namespaceDef.Children)
				this.AppendToNamespaceCollection(results, childDef);
		}

		/// <summary>
		/// Used to build a namespace tree from a specified list of type defintions.
		/// </summary>
		/// <param name="typeDefs">The type defs to initialize with.</param>
		/// <returns>A <see cref="NamespaceData"/> representing the hierarchy.</returns>
		private static NamespaceData CreateNamespaceDataHierarchy(IEnumerable<ITypeDefinition> typeDefs) {
			
			// Create the result
			NamespaceData rootNamespaceData = new NamespaceData() {
				FullName = string.Empty,
				Name = string.Empty
			};

			// Iterate through all types
			foreach (ITypeDefinition scanTypeDef in typeDefs) {
				// Nested types are skipped here because they hang off their declaring type, and
				// unnamed types have no key to file them under.
				if ((string.IsNullOrEmpty(scanTypeDef.Name)) || (scanTypeDef.DeclaringType != null))
					continue;

				// Types with a null or empty namespace stay on the root, which stands for the
				// global namespace.
				NamespaceData scanNamespaceData = rootNamespaceData;

				// Generate the namespace heirarchy, as needed
				if (!string.IsNullOrEmpty(scanTypeDef.Namespace)) {
					// Each dotted part becomes one tree level, so "A.B" walks or creates "A" and
					// then "B" with full names "A" and "A.B".
					string[] namespaceNameParts = scanTypeDef.Namespace.Split('.');
					if (namespaceNameParts != null) {
						foreach (string namespaceNamePart in namespaceNameParts) {
							NamespaceData namespaceData;
							if (!scanNamespaceData.Children.TryGetValue(namespaceNamePart, out namespaceData)) {
								namespaceData = new NamespaceData() {
									FullName = (string.IsNullOrEmpty(scanNamespaceData.FullName) ? string.Empty : scanNamespaceData.FullName + ".") + namespaceNamePart,
									Name = namespaceNamePart,
								};
								// This dictionary uses the default ordinal, case-sensitive
								// comparer, so "Foo" and "foo" become separate child namespaces
								// while the tree is built.
								scanNamespaceData.Children.Add(namespaceNamePart, namespaceData);
							}
							scanNamespaceData = namespaceData;
						}
					}
				}

				// Create the type
				scanNamespaceData.Types[scanTypeDef.Name] = scanTypeDef;
			}

			// Return the result
			return rootNamespaceData;
		}

		/// <summary>
		/// Creates a namespace definition from a specified namespace data.
		/// </summary>
		/// <param name="namespaceData">The namespace data.</param>
		/// <returns>A <see cref="NamespaceDefinition"/> representing the namespace data.</returns>
		private NamespaceDefinition CreateNamespaceDefinition(NamespaceData namespaceData) {

			// Create child namespaces
			NamespaceDefinitionCollection children = new NamespaceDefinitionCollection(false, null);
			// Children and types are sorted by name so the built tree has a stable order no matter
			// how the type definitions were enumerated.
			foreach(NamespaceData childData in namespaceData.Children.Values.OrderBy(ns => ns.Name)) {
				NamespaceDefinition childDef = this.CreateNamespaceDefinition(childData);
				children.Add(childDef);
			}
			children.IsReadOnlyCore = true;

			// Create types
			TypeDefinitionCollection types = new TypeDefinitionCollection();
			foreach(ITypeDefinition scanTypeDef in namespaceData.Types.Values.OrderBy(t => t.Name))
				types.Add(scanTypeDef);
			types.IsReadOnlyCore = true;
			
			// Create the result
			return new NamespaceDefinition(namespaceData.FullName, namespaceData.Name, children, types);
		}

		/// <summary>
		/// Returns the namespace definition referenced by a namespace name.
		/// </summary>
		/// <param name="namespaceFullName">The full name of the namespace to return the definition of.</param>
		/// <param name="createIfNotFound">Whether to create the namespace if it cannot be found, assuming it is valid.</param>
		/// <returns>A <see cref="NamespaceDefinition"/> that represents the namespace, or a null reference (<b>Nothing</b> in Visual Basic) if not found.</returns>
		private NamespaceDefinition GetNamespaceDefinition(string namespaceFullName, bool createIfNotFound) {
			
			// Locate the actual namespace definition
			NamespaceDefinition actualNamespace = this.globalNamespace;
			// A null or empty name means the global namespace itself.
			if (string.IsNullOrEmpty(namespaceFullName)) return actualNamespace;

			// Iterate through the namespace name components
			string[] namespaceNameParts = namespaceFullName.Split('.');
			if (namespaceNameParts != null)
				foreach (string namespaceNamePart in namespaceNameParts) {
					// Lookup honours the loader's case setting, unlike the build-time
					// dictionaries, which are always case sensitive.
					NamespaceDefinition childNamespaceDef = actualNamespace.Children[namespaceNamePart, this.isCaseSensitive] as NamespaceDefinition;
					if ((childNamespaceDef == null) && (createIfNotFound)) {
						// A created namespace starts with empty read-only collections; it is
						// registered both under its parent and in the flat collection so the two
						// stay in step.
						childNamespaceDef = new NamespaceDefinition((string.IsNullOrEmpty(actualNamespace.FullName) ? string.Empty : actualNamespace.FullName + ".") + namespaceNamePart, namespaceNamePart, new NamespaceDefinitionCollection(false, null) { IsReadOnlyCore = true }, new TypeDefinitionCollection() { IsReadOnlyCore = true });
						NamespaceDefinitionCollection namespaceDefChildren = actualNamespace.Children as NamespaceDefinitionCollection;
						// If the parent's children are not this concrete collection type, the new
						// namespace is still returned but left unattached.
						if (namespaceDefChildren != null) {
							namespaceDefChildren.AddInternal(childNamespaceDef);
							this.namespaces.AddInternal(childNamespaceDef);
						}
					}
					actualNamespace = childNamespaceDef;
					// Without creation, one missing part ends the walk and null is returned for
					// the whole name.
					if (actualNamespace == null)
						break;
				}

			return actualNamespace;
		}

		/// <summary>
		/// Merges a type definition into this loader's collection of namespaces and their child type definitions.
		/// </summary>
		/// <param name="typeDef">The type definition.</param>
		private void MergeTypeDefinition(ITypeDefinition typeDef) {
			// Nested types are reached through their declaring type, so only top-level named types
			// are filed into namespaces.
			if ((typeDef == null) || (typeDef.Name == null) || (typeDef.IsNested)) return;

			// Navigate to the namespace or create it if it doesn't exist
			NamespaceDefinition namespaceDef = this.GetNamespaceDefinition(typeDef.Namespace, true);
			if (namespaceDef != null) {
				TypeDefinitionCollection typeDefs = namespaceDef.Types as TypeDefinitionCollection;
				if (typeDefs != null) {
					// Check if the type is an extension
					if (typeDef.IsExtension)
						namespaceDef.MergeExtensionMethods(typeDef);

					// Check if the type is a standard module
					if (typeDef.IsStandardModule)
						namespaceDef.MergeStandardModule(typeDef);

					// Look for a definition with the same name
					ITypeDefinition existingTypeDef = typeDefs[typeDef.Name, this.isCaseSensitive];
					// Two partial declarations with the same name end up as one
					// MergedTypeDefinition that holds both parts.
					if (existingTypeDef != null) {
						// Check if it's a merged type
						MergedTypeDefinition mergedTypeDef = existingTypeDef as MergedTypeDefinition;
						if (mergedTypeDef != null) {
							mergedTypeDef.MergeTypeDefinition(typeDef);
						}
						else {
							// The plain definition is taken out before its merged replacement goes
							// in, so the name is never listed twice.
							typeDefs.RemoveInternal(existingTypeDef);
							mergedTypeDef = new MergedTypeDefinition(existingTypeDef, typeDef, this.isCaseSensitive);
							typeDefs.AddInternal(mergedTypeDef);
						}
					}
					else 
						typeDefs.AddInternal(typeDef);
				}
			}
		}

		/// <summary>
		/// Prunes empty unused namespaces.
		/// </summary>
		/// <param name="namespaceDef">The namespace def.</param>
		private void PruneEmptyNamespaces(INamespaceDefinition namespaceDef) {
			// The loop runs backwards because children may be removed while it runs; depth first,
			// so a parent emptied by pruning its children is pruned too.
			for(int i = namespaceDef.Children.Count - 1; i >= 0; i--) {
				INamespaceDefinition childNamespaceDef = namespaceDef.Children[i];
				this.PruneEmptyNamespaces(childNamespaceDef);
				// A namespace counts as empty only with no child namespaces and no types. The
				// global namespace is never removed, since only children are tested.
				if ((childNamespaceDef.Children.Count + childNamespaceDef.Types.Count == 0)) {
					NamespaceDefinitionCollection namespaceDefChildren = namespaceDef.Children as NamespaceDefinitionCollection;
					if (namespaceDefChildren != null) {
						namespaceDefChildren.RemoveInternal(childNamespaceDef);
						this.namespaces.RemoveInternal(childNamespaceDef);
					}
				}
			}
		}

		/// <summary>
		/// Unmerges a type definition from this loader's collection of namespaces and their child type definitions.
		/// </summary>
		/// <param name="typeDef">The type definition.</param>
		private void UnmergeTypeDefinition(ITypeDefinition typeDef) {
			// The same guards as in merging, so unmerge skips exactly the definitions that merge
			// skipped.
			if ((typeDef == null) || (typeDef.Name == null) || (typeDef.IsNested)) return;

			// Navigate to the namespace
			NamespaceDefinition namespaceDef = this.GetNamespaceDefinition(typeDef.Namespace, false);
			if (namespaceDef != null) {
				// Remove the definition
				TypeDefinitionCollection typeDefs = namespaceDef.Types as TypeDefinitionCollection;
				if (typeDefs != null) {
					// Look for a definition with the same name
					ITypeDefinition existingTypeDef = typeDefs[typeDef.Name, this.isCaseSensitive];
					if (existingTypeDef != null) {
						// Check if it's a merged type
						if (typeDef.IsExtension)
							namespaceDef.UnmergeExtensionMethods(typeDef);
						if (typeDef.IsStandardModule)
							namespaceDef.UnmergeStandardModule(typeDef);

						MergedTypeDefinition mergedTypeDef = existingTypeDef as MergedTypeDefinition;
						if (mergedTypeDef != null) {
							ITypeDefinition newTypeDef = mergedTypeDef.UnmergeTypeDefinition(typeDef);
							// Unmerging can return the same merged object when other parts remain,
							// a single survivor, or null when nothing is left; the entry is only
							// replaced when the result changed.
							if (newTypeDef != mergedTypeDef) {
								typeDefs.RemoveInternal(mergedTypeDef);
								if (newTypeDef != null)
									typeDefs.AddInternal(newTypeDef);
							}
						}
						else if (existingTypeDef == typeDef)
							typeDefs.RemoveInternal(existingTypeDef);
					}
				}
			}
		}

		/// <summary>
		/// Gets the global namespace.
		/// </summary>
		/// <value>The global namespace.</value>
		public INamespaceDefinition GlobalNamespace {
			get {
				return this.globalNamespace;
			}
		}

		/// <summary>
		/// Merges a source file into the namespace tree.
		/// </summary>
		/// <param name="sourceFile">The source file.</param>
		public void Merge(ISourceFile sourceFile) {
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (sourceFile.TypeDefinitions != null)
				foreach (ITypeDefinition scanTypeDef in sourceFile.TypeDefinitions)
					this.MergeTypeDefinition(scanTypeDef);
		}

		/// <summary>
		/// Gets the namespace collection that the loader manages.
		/// </summary>
		/// <value>The namespace collection.</value>
		public INamespaceDefinitionCollection Namespaces {
			get {
				return this.namespaces;
			}
		}

		/// <summary>
		/// Unmerges a source file from the namespace tree.
		/// </summary>
		/// <param name="sourceFile">The source file.</param>
		public void Unmerge(ISourceFile sourceFile) {
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (sourceFile.TypeDefinitions != null) {
				foreach (ITypeDefinition scanTypeDef in sourceFile.TypeDefinitions)
					this.UnmergeTypeDefinition(scanTypeDef);
				// Pruning runs only after every type of the file is removed, so namespaces shared
				// with other files survive while they still hold types.
				this.PruneEmptyNamespaces(this.globalNamespace);
			}
		}
		
		/// <summary>
		/// Used to refer to a namespace during a load operation.
		/// </summary>
		private class NamespaceData {
			
			public IDictionary<string, NamespaceData> Children {
				get {
					return this.children;
				}
			}
			/// <summary>
			/// Ordinal, case-sensitive keys: the loader's case setting does not apply while the
			/// initial tree is built.
			/// </summary>
			private IDictionary<string, NamespaceData> children = new Dictionary<string, NamespaceData>();

			public string FullName { get; set; }
			public string Name { get; set; }
			
			public IDictionary<string, ITypeDefinition> Types {
				get {
					return this.types;
				}
			}
			private IDictionary<string, ITypeDefinition> types = new Dictionary<string, ITypeDefinition>();
		}

	}
}

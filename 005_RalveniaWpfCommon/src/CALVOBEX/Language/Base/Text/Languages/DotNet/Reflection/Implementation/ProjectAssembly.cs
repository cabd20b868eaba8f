using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// Represents a .NET reflection-like <see cref="IAssembly"/> based on the active project's source files.
	/// </summary>
	public abstract class ProjectAssembly : IProjectAssembly, IAssembly {

		// Fields
		private IAssemblyName assemblyName;
		private IProjectAssemblyReferenceCollection assemblyReferences;
		private IAssemblyDocumentation documentation;
		private NamespaceDefinition globalNamespace;
		private ISourceFileCollection sourceFiles;
		private NamespaceDefinitionCollection namespaces;
		/// <summary>
		/// Fallback lock, used only when no ambient repository is there to supply a shared
		/// SyncRoot.
		/// </summary>
		private object mutex = new object();

		/// <summary>
		/// Gets whether the language is case sensitive.
		/// </summary>
		protected abstract bool IsLanguageCaseSensitive {
			get;
		}

		/// <summary>
		/// Gets the resolver.
		/// </summary>
		public abstract Languages.DotNet.Resolution.IResolver Resolver {
			get;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectAssembly"/> class.
		/// </summary>
		/// <param name="name">The name of the assembly.</param>
		protected ProjectAssembly(string name) : this(new AssemblyName(name)) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectAssembly"/> class.
		/// </summary>
		/// <param name="assemblyName">The assembly name.</param>
		protected ProjectAssembly(IAssemblyName assemblyName) {
			if (assemblyName == null) throw new ArgumentNullException("assemblyName");

			// Initialize
			this.assemblyName = assemblyName;

			// Initialize the assembly references collection
			this.assemblyReferences = new ProjectAssemblyReferenceCollection();
			// A reference whose assembly is binary is added to the ambient repository, and removed
			// again when the reference is removed.
			this.assemblyReferences.ItemAdded          += new EventHandler<ActiproSoftware.Text.Utility.CollectionChangeEventArgs<IProjectAssemblyReference>>(this.OnAssemblyReferencesItemAdded);
			this.assemblyReferences.ItemRemoved        += new EventHandler<ActiproSoftware.Text.Utility.CollectionChangeEventArgs<IProjectAssemblyReference>>(this.OnAssemblyReferencesItemRemoved);

			this.documentation = new ProjectAssemblyDocumentation();

			// Initialize the namespaces collection
			this.globalNamespace = new NamespaceDefinition(string.Empty, string.Empty, new NamespaceDefinitionCollection(false, null) { IsReadOnlyCore = true }, new TypeDefinitionCollection() { IsReadOnlyCore = true });
			// At the start the flat collection holds only the global namespace; source files add
			// the rest.
			this.namespaces = new NamespaceDefinitionCollection(true, null);
			this.namespaces.Add(this.globalNamespace);
			this.namespaces.IsReadOnlyCore = true;
		}

		/// <summary>
		/// Gets the update mutex.
		/// </summary>
		/// <returns>The update mutex.</returns>
		private object GetUpdateMutex() {
			IAssemblyRepository repository = AmbientAssemblyRepositoryProvider.Repository;
			// Locking on the repository's SyncRoot serialises updates with everything else using
			// that repository, not just this assembly.
			return repository?.SyncRoot ?? this.mutex;
		}

		/// <summary>
		/// Occurs when an item is added.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">A <see cref="CollectionChangeEventArgs{TCollectionItem}"/> that contains the event data.</param>
		private void OnAssemblyReferencesItemAdded(object sender, ActiproSoftware.Text.Utility.CollectionChangeEventArgs<IProjectAssemblyReference> e) {
			if (e.Item != null) {
				lock (this.GetUpdateMutex()) {
					IBinaryAssembly assembly = e.Item.Assembly as IBinaryAssembly;
					if (assembly != null) {
						IAssemblyRepository repository = AmbientAssemblyRepositoryProvider.Repository;
						if (repository != null)
							repository.Add(assembly);
					}
				}
			}
		}

		/// <summary>
		/// Occurs when an item is removed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">A <see cref="CollectionChangeEventArgs{TCollectionItem}"/> that contains the event data.</param>
		private void OnAssemblyReferencesItemRemoved(object sender, ActiproSoftware.Text.Utility.CollectionChangeEventArgs<IProjectAssemblyReference> e) {
			if (e.Item != null) {
				lock (this.GetUpdateMutex()) {
					IBinaryAssembly assembly = e.Item.Assembly as IBinaryAssembly;
					if (assembly != null) {
						IAssemblyRepository repository = AmbientAssemblyRepositoryProvider.Repository;
						if (repository != null)
							repository.Remove(assembly);
					}
				}
			}
		}

		/// <summary>
		/// Occurs when an item is added.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">A <see cref="CollectionChangeEventArgs{TCollectionItem}"/> that contains the event data.</param>
		private void OnSourceFilesItemAdded(object sender, ActiproSoftware.Text.Utility.CollectionChangeEventArgs<ISourceFile> e) {
			if (e.Item != null)
				lock (this.GetUpdateMutex()) {
					// A short-lived loader works in place on this assembly's tree, so the changes
					// stay after the loader is gone.
					NamespaceDefinitionLoader loader = new NamespaceDefinitionLoader(this.globalNamespace, this.namespaces, this.IsLanguageCaseSensitive);
					loader.Merge(e.Item);
				}
		}

		/// <summary>
		/// Occurs when an item is removed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">A <see cref="CollectionChangeEventArgs{TCollectionItem}"/> that contains the event data.</param>
		private void OnSourceFilesItemRemoved(object sender, ActiproSoftware.Text.Utility.CollectionChangeEventArgs<ISourceFile> e) {
			if (e.Item != null)
				lock (this.GetUpdateMutex()) {
					NamespaceDefinitionLoader loader = new NamespaceDefinitionLoader(this.globalNamespace, this.namespaces, this.IsLanguageCaseSensitive);
					loader.Unmerge(e.Item);
				}
		}

		#region IProjectAssembly Members

		/// <summary>
		/// Gets the reference collection.
		/// </summary>
		/// <value>The reference collection.</value>
		public IProjectAssemblyReferenceCollection AssemblyReferences {
			get {
				return this.assemblyReferences;
			}
		}

		/// <summary>
		/// Gets or sets the documentation.
		/// </summary>
		/// <value>The documentation.</value>
		public IAssemblyDocumentation Documentation {
			get {
				return this.documentation;
			}
			// Setting null is allowed, and callers then get null from the getter.
			set {
				this.documentation = value;
			}
		}

		/// <summary>
		/// Gets the assembly name.
		/// </summary>
		/// <returns>The assembly name.</returns>
		public IAssemblyName GetAssemblyName() {
			return this.assemblyName;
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
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name {
			get {
				return this.assemblyName.Name;
			}
		}

		/// <summary>
		/// Gets the namespace collection.
		/// </summary>
		/// <value>The namespace collection.</value>
		public INamespaceDefinitionCollection Namespaces {
			get {
				return this.namespaces;
			}
		}

		/// <summary>
		/// Gets the source files.
		/// </summary>
		/// <value>The source files.</value>
		public ISourceFileCollection SourceFiles {
			get {
				// The source file collection and its handlers are made on first access; files are
				// only merged after that.
				if (this.sourceFiles == null) {
					this.sourceFiles = new SourceFileCollection(this, this.IsLanguageCaseSensitive);
					if (this.sourceFiles != null) {
						this.sourceFiles.ItemAdded        += new EventHandler<ActiproSoftware.Text.Utility.CollectionChangeEventArgs<ISourceFile>>(this.OnSourceFilesItemAdded);
						this.sourceFiles.ItemRemoved      += new EventHandler<ActiproSoftware.Text.Utility.CollectionChangeEventArgs<ISourceFile>>(this.OnSourceFilesItemRemoved);
					}
				}
				return this.sourceFiles;
			}
		}

		#endregion

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString() {
			return "ProjectAssembly[Name=" + this.assemblyName.FullName + "]";
		}

		/// <summary>
		/// Returns a tree-formatted string that represents the assembly contains.
		/// </summary>
		/// <returns>A string that represents the current assembly.</returns>
		public string ToTreeString() {
			StringBuilder result = new StringBuilder();

			// Fixed indent base; the nested lines use level + 1 and level + 2 tabs.
			const int level = 0;

			// Name
			result.Append(new string('\t', level));
			result.Append("ProjectAssembly: ");
			result.AppendLine(this.assemblyName.FullName);

			// References
			lock (((System.Collections.ICollection)this.AssemblyReferences).SyncRoot)
				if (this.AssemblyReferences.Any()) {
					result.Append(new string('\t', level + 1));
					result.Append("References (");
					result.Append(this.AssemblyReferences.Count);
					result.AppendLine("):");
					foreach (IProjectAssemblyReference reference in this.AssemblyReferences)
						if ((reference != null) && (reference.AssemblyName != null)) {
							result.Append(new string('\t', level + 2));
							result.AppendLine(reference.AssemblyName.FullName);
						}
				}

			// Namespaces
			if (this.GlobalNamespace != null) {
				result.Append(new string('\t', level + 1));
				result.Append("Namespaces (");
				result.Append(this.Namespaces.Count);
				result.AppendLine("):");
				// With level at 0 the namespaces start two tabs in, one below the "Namespaces"
				// header.
				result.Append(this.GlobalNamespace.ToTreeString(Math.Min(1000000, level) + 2));
			}
			
			return result.ToString();
		}		
	}

}

using ActiproSoftware.Text.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// A collection of <see cref="IProjectAssemblyReference"/> items.
	/// </summary>
	internal class ProjectAssemblyReferenceCollection : SimpleSynchronizedCollection<IProjectAssemblyReference>, IProjectAssemblyReferenceCollection {

		/// <summary>
		/// Adds an <see cref="IProjectAssemblyReference"/> instance to the collection for an existing <see cref="IAssembly"/> instance.
		/// </summary>
		/// <param name="assembly">The assembly to add a reference for.</param>
		/// <returns>An <see cref="IProjectAssemblyReference"/>, or a null reference (<b>Nothing</b> in Visual Basic) if the assembly could not be referenced or does not exist.</returns>
		public IProjectAssemblyReference Add(IAssembly assembly) {
			if (assembly == null) throw new ArgumentNullException("assembly");

			// Check if the assemblyName is already added
			IAssemblyName assemblyName = assembly.GetAssemblyName();
			// Duplicates are found by full name ignoring case, and return null instead of adding
			// again. An assembly with no name is never added.
			if ((assemblyName != null) && (this[assemblyName.FullName] == null)) {
				ProjectAssemblyReference result = new ProjectAssemblyReference(assembly);
				this.Add(result);
				return result;
			}

			// Return a null reference (Nothing in Visual Basic) if this is a duplicate reference
			return null;
		}		

		/// <summary>
		/// Adds an <see cref="IProjectAssemblyReference"/> instance to the collection for an existing <see cref="IAssembly"/> instance.
		/// </summary>
		/// <param name="assembly">The assembly to add a reference for.</param>
		/// <returns>An <see cref="IProjectAssemblyReference"/>, or a null reference (<b>Nothing</b> in Visual Basic) if the assembly could not be referenced or does not exist.</returns>
		public IProjectAssemblyReference Add(Assembly assembly) {
			return this.Add(assembly, null);
		}

		/// <summary>
		/// Adds an <see cref="IProjectAssemblyReference"/> instance to the collection for an existing <see cref="IAssembly"/> instance.
		/// </summary>
		/// <param name="assembly">The assembly to add a reference for.</param>
		/// <param name="assemblyName">The assembly name.</param>
		/// <returns>An <see cref="IProjectAssemblyReference"/>, or a null reference (<b>Nothing</b> in Visual Basic) if the assembly could not be referenced or does not exist.</returns>
		public IProjectAssemblyReference Add(Assembly assembly, IAssemblyName assemblyName) {
			if (assembly == null) throw new ArgumentNullException("assembly");

			// Create the assembly from the repository
			IAssemblyRepository repository = AmbientAssemblyRepositoryProvider.Repository ?? new FileBasedAssemblyRepository(null);
			IBinaryAssembly result = repository.Load(assembly, assemblyName);
			// Null means the repository could not load the assembly; nothing is added.
			if (result == null)
				return null;

			return this.Add(result);
		}

		/// <summary>
		/// Adds an <see cref="IProjectAssemblyReference"/> instance to the collection for an existing <see cref="IBinaryAssembly"/> instance.
		/// </summary>
		/// <param name="fullName">The full name to add a reference for.</param>
		/// <returns>An <see cref="IProjectAssemblyReference"/>, or a null reference (<b>Nothing</b> in Visual Basic) if the assembly could not be referenced or does not exist.</returns>
		public IProjectAssemblyReference Add(string fullName) {
			// Create the assembly from the repository
			IAssemblyRepository repository = AmbientAssemblyRepositoryProvider.Repository ?? new FileBasedAssemblyRepository(null);
			IBinaryAssembly assembly = repository.Load(fullName);
			if (assembly == null)
				return null;

			return this.Add(assembly);
		}

		/// <summary>
		/// Adds an <see cref="IProjectAssemblyReference"/> instance to the collection for an existing <see cref="IBinaryAssembly"/> instance.
		/// </summary>
		/// <param name="path">The path to add a reference for.</param>
		/// <returns>An <see cref="IProjectAssemblyReference"/>, or a null reference (<b>Nothing</b> in Visual Basic) if the assembly could not be referenced or does not exist.</returns>
		public IProjectAssemblyReference AddFrom(string path) {
			// Create the assembly from the repository
			IAssemblyRepository repository = AmbientAssemblyRepositoryProvider.Repository ?? new FileBasedAssemblyRepository(null);
			IBinaryAssembly assembly = repository.LoadFrom(path);
			if (assembly == null)
				return null;

			return this.Add(assembly);
		}

		/// <summary>
		/// Adds references for all related assemblies within the running application domain and returns a collection containing all of the references.
		/// </summary>
		/// <returns>An enumerable collection of <see cref="IProjectAssemblyReference"/> instances that were created.</returns>
		public IEnumerable<IProjectAssemblyReference> AddAllInAppDomain() {
			List<IProjectAssemblyReference> result = new List<IProjectAssemblyReference>();

			Assembly[] appAssemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly scanAssembly in appAssemblies) {
				// Assemblies that fail to load or are already referenced return null and are left
				// out of the result.
				IProjectAssemblyReference assemblyReference = this.Add(scanAssembly);
				if (assemblyReference != null)
					result.Add(assemblyReference);
			}

			return result;
		}

		/// <summary>
		/// Adds an <see cref="IProjectAssemblyReference"/> for the MsCorLib assembly.
		/// </summary>
		/// <returns>An <see cref="IProjectAssemblyReference"/>.</returns>
		public IProjectAssemblyReference AddMsCorLib() {
			// The assembly holding Int32 is the core library.
			return this.Add(typeof(int).Assembly);
		}

		/// <summary>
		/// Gets the <see cref="IProjectAssemblyReference"/> for the specified assembly name.
		/// </summary>
		/// <param name="assemblyName">The name of the item to retrieve.</param>
		/// <value>The <see cref="IProjectAssemblyReference"/> for the specified assembly name.</value>
		public IProjectAssemblyReference this[IAssemblyName assemblyName] {
			get {
				IProjectAssemblyReference result;
				// Matching here uses the name object's Equals, while the string indexer compares
				// full names ignoring case.
				if ((assemblyName != null) && (this.TryFindItem((IProjectAssemblyReference r) => (r != null) && (assemblyName.Equals(r.AssemblyName)), out result)))
					return result;

				return null;
			}
		}

		/// <summary>
		/// Gets the <see cref="IProjectAssemblyReference"/> for the specified assembly full name.
		/// </summary>
		/// <param name="fullName">The name of the item to retrieve.</param>
		/// <value>The <see cref="IProjectAssemblyReference"/> for the specified assembly full name.</value>
		public IProjectAssemblyReference this[string fullName] {
			get {
				IProjectAssemblyReference result;
				if (this.TryFindItem((IProjectAssemblyReference r) => (r?.AssemblyName != null) && (string.Compare(r.AssemblyName.FullName, fullName, StringComparison.OrdinalIgnoreCase) == 0), out result))
					return result;

				return null;
			}
		}
	}

}

using System;
using System.IO;
using System.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// Provides the base of assembly repositories: loading by assembly, name or path is common; how
	/// binary assemblies are kept and shared is up to the derived repository.
	/// </summary>
	public abstract class AssemblyRepositoryBase : IAssemblyRepository
	{
		public abstract object SyncRoot { get; }

		public abstract void Add(IBinaryAssembly assembly);

		public abstract void PruneCache();

		public abstract void Remove(IBinaryAssembly assembly);

		/// <summary>Reads the public and protected types and members of the assembly into a new binary assembly.</summary>
		protected virtual IBinaryAssembly Create(Assembly assembly, IAssemblyName assemblyName, IBinaryAssemblyMetadata metadata) =>
			(assembly == null) ? null : BinaryAssemblyLoader.Load(assembly, assemblyName, metadata);

		/// <summary>Returns the binary assembly the repository holds for the assembly, creating it when there is none.</summary>
		protected abstract IBinaryAssembly GetOrCreate(Assembly assembly, IAssemblyName assemblyName, string location);

		public IBinaryAssembly Load(Assembly assembly, IAssemblyName assemblyName)
		{
			if (assembly == null) throw new ArgumentNullException(nameof(assembly));
			return GetOrCreate(assembly, assemblyName ?? new AssemblyName(assembly.GetName()), assembly.IsDynamic ? null : assembly.Location);
		}

		public IBinaryAssembly Load(string fullName)
		{
			try { return Load(Assembly.Load(fullName), null); }
			catch (Exception ex) when (ex is FileNotFoundException || ex is FileLoadException || ex is BadImageFormatException || ex is ArgumentException) { return null; }
		}

		public IBinaryAssembly LoadFrom(string path)
		{
			try { return Load(Assembly.LoadFrom(path), null); }
			catch (Exception ex) when (ex is FileNotFoundException || ex is FileLoadException || ex is BadImageFormatException || ex is ArgumentException) { return null; }
		}
	}
}

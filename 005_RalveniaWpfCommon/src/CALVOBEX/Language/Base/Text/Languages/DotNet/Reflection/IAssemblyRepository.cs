using System.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides binary assemblies to project assemblies, sharing and caching their reflection data.</summary>
	public interface IAssemblyRepository
	{
		/// <summary>Gets the object that serializes access to the repository.</summary>
		object SyncRoot { get; }

		/// <summary>Adds a reference to the assembly; an assembly already held counts one more reference.</summary>
		void Add(IBinaryAssembly assembly);

		/// <summary>Returns the binary assembly for a loaded assembly; <c>null</c> if it can't be loaded.</summary>
		IBinaryAssembly Load(Assembly assembly, IAssemblyName assemblyName);

		/// <summary>Returns the binary assembly for an assembly full name; <c>null</c> if it can't be loaded.</summary>
		IBinaryAssembly Load(string fullName);

		/// <summary>Returns the binary assembly for an assembly file; <c>null</c> if it can't be loaded.</summary>
		IBinaryAssembly LoadFrom(string path);

		/// <summary>Deletes cached reflection files that no assembly uses any more.</summary>
		void PruneCache();

		/// <summary>Removes one reference to the assembly.</summary>
		void Remove(IBinaryAssembly assembly);
	}
}

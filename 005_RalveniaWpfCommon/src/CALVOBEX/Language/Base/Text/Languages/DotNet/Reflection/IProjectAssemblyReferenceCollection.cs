using System;
using ActiproSoftware.Text.Utility;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of the assembly references of a project assembly.</summary>
	public interface IProjectAssemblyReferenceCollection : IList<IProjectAssemblyReference>
	{
		/// <summary>Adds a reference to the assembly and returns it; an assembly already referenced is not added again.</summary>
		IProjectAssemblyReference Add(IAssembly assembly);

		/// <summary>Returns the reference to the assembly with the specified name; <c>null</c> if there is none.</summary>
		IProjectAssemblyReference this[IAssemblyName assemblyName] { get; }

		event EventHandler<CollectionChangeEventArgs<IProjectAssemblyReference>> ItemAdded;
		event EventHandler<CollectionChangeEventArgs<IProjectAssemblyReference>> ItemRemoved;
	}
}

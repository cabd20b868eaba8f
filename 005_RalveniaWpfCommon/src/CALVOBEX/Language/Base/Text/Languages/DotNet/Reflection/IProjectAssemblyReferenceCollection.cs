using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of the assembly references of a project assembly.</summary>
	public interface IProjectAssemblyReferenceCollection : IList<IProjectAssemblyReference>
	{
		IProjectAssemblyReference Add(IAssembly assembly);
	}
}

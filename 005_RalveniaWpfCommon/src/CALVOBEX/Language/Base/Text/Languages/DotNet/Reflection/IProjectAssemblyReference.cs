using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a reference from a project assembly to another assembly.</summary>
	public interface IProjectAssemblyReference : IAssemblyReference
	{
		IList<string> Aliases { get; }
		IAssembly Assembly { get; }
	}
}

using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for an assembly loaded from a binary.</summary>
	public interface IBinaryAssembly : IAssembly
	{
		IBinaryAssemblyReferenceCollection AssemblyReferences { get; }
		bool HasLoadErrors { get; }
		DateTime? LastModifiedDateTime { get; }
		string Location { get; }
		long? Size { get; }
	}
}

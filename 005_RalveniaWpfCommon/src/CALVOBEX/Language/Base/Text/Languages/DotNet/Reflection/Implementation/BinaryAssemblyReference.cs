using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>A reference from a binary assembly to another assembly, by name.</summary>
	public class BinaryAssemblyReference : IAssemblyReference
	{
		public BinaryAssemblyReference(IAssemblyName assemblyName)
		{
			this.AssemblyName = assemblyName ?? throw new ArgumentNullException(nameof(assemblyName));
		}

		public IAssemblyName AssemblyName { get; }

		public override string ToString() => AssemblyName.FullName;
	}
}

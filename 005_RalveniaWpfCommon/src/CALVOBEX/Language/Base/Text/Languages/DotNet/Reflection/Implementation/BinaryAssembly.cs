using System;
using System.Collections.Generic;
using System.Text;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>An assembly whose types were read from a binary (or from its cached reflection file); its contents never change.</summary>
	internal class BinaryAssembly : IBinaryAssembly
	{
		private readonly IAssemblyName assemblyName;
		private readonly IBinaryAssemblyMetadata metadata;

		public BinaryAssembly(IAssemblyName assemblyName, IBinaryAssemblyMetadata metadata, IBinaryAssemblyReferenceCollection assemblyReferences, IEnumerable<ITypeDefinition> globalTypes, bool hasLoadErrors)
		{
			// Only the name is required. Null metadata leaves Location, Size and
			// LastModifiedDateTime null, and null references or types become empty collections.
			this.assemblyName = assemblyName ?? throw new ArgumentNullException(nameof(assemblyName));
			this.metadata = metadata;
			this.AssemblyReferences = assemblyReferences ?? new BinaryAssemblyReferenceCollection();
			this.HasLoadErrors = hasLoadErrors;
			// The namespace tree is built once here from the given types, and it never changes
			// afterwards.
			var loader = new NamespaceDefinitionLoader(globalTypes ?? Array.Empty<ITypeDefinition>());
			this.GlobalNamespace = loader.GlobalNamespace;
			this.Namespaces = loader.Namespaces;
		}

		public IBinaryAssemblyReferenceCollection AssemblyReferences { get; }
		public IAssemblyDocumentation Documentation { get; set; }
		public INamespaceDefinition GlobalNamespace { get; }
		/// <summary>Gets whether some types could not be read, so the assembly is incomplete (and is not cached).</summary>
		public bool HasLoadErrors { get; }
		public DateTime? LastModifiedDateTime => metadata?.LastModifiedDateTime;
		public string Location => metadata?.Location;
		public string Name => assemblyName.Name;
		public INamespaceDefinitionCollection Namespaces { get; }
		public long? Size => metadata?.Size;

		public IAssemblyName GetAssemblyName() => assemblyName;

		public string ToTreeString()
		{
			var result = new StringBuilder();
			result.Append("BinaryAssembly: ").AppendLine(assemblyName.FullName);
			if (AssemblyReferences.Count > 0)
			{
				result.Append('\t').Append("References (").Append(AssemblyReferences.Count).AppendLine("):");
				foreach (IAssemblyReference reference in AssemblyReferences)
					result.Append("\t\t").AppendLine(reference?.AssemblyName?.FullName);
			}
			result.Append('\t').AppendLine("Namespaces:");
			result.Append(GlobalNamespace.ToTreeString(2));
			return result.ToString();
		}

		public override string ToString() => "BinaryAssembly[Name=" + Name + "]";
	}
}

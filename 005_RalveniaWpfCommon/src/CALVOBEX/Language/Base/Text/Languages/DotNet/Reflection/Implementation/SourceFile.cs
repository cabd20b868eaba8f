using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>A source file of a project assembly, with the type definitions declared in it.</summary>
	internal class SourceFile : ISourceFile
	{
		public SourceFile(string key, ITypeDefinitionCollection typeDefinitions)
		{
			this.Key = key ?? throw new ArgumentNullException(nameof(key));
			this.TypeDefinitions = typeDefinitions ?? TypeDefinitionCollection.Empty;
		}

		public string Key { get; }

		public ITypeDefinitionCollection TypeDefinitions { get; }

		public override string ToString() => "SourceFile[Key=" + Key + "]";
	}
}

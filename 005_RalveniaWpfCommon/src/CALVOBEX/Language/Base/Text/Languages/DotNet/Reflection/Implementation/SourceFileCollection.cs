using System;
using System.Linq;
using ActiproSoftware.Text.Utility;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>The source files of a project assembly, one per key; adding a file again replaces the old one.</summary>
	internal class SourceFileCollection : SimpleSynchronizedCollection<ISourceFile>, ISourceFileCollection
	{
		private readonly IProjectAssembly projectAssembly;
		private readonly bool isCaseSensitive;

		public SourceFileCollection(IProjectAssembly projectAssembly, bool isCaseSensitive)
		{
			this.projectAssembly = projectAssembly ?? throw new ArgumentNullException(nameof(projectAssembly));
			this.isCaseSensitive = isCaseSensitive;
		}

		/// <summary>Loads the declarations of the compilation unit as the source file with the key, replacing any file with that key.</summary>
		public ISourceFile Add(string key, CompilationUnit compilationUnit)
		{
			if (string.IsNullOrEmpty(key)) throw new ArgumentNullException(nameof(key));
			ISourceFile sourceFile = new SourceFileLoader(projectAssembly.GetAssemblyName(), key, isCaseSensitive).Load(compilationUnit);
			lock (this)
			{
				Remove(key);
				Add(sourceFile);
			}
			return sourceFile;
		}

		/// <summary>Removes the source file with the key; file keys compare without case, like file names.</summary>
		public bool Remove(string key)
		{
			lock (this)
			{
				ISourceFile sourceFile = this.FirstOrDefault(f => string.Equals(f.Key, key, StringComparison.OrdinalIgnoreCase));
				return (sourceFile != null) && Remove(sourceFile);
			}
		}
	}
}

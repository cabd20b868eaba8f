using System;
using ActiproSoftware.Text.Utility;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A collection of <see cref="ISourceFile"/> objects.</summary>
	public interface ISourceFileCollection : IList<ISourceFile>
	{
		/// <summary>Adds (or replaces) the source file with the key, loading its declarations from the compilation unit, and returns it.</summary>
		ISourceFile Add(string key, CompilationUnit compilationUnit);

		/// <summary>Removes the source file with the key; returns whether one was removed.</summary>
		bool Remove(string key);

		event EventHandler<CollectionChangeEventArgs<ISourceFile>> ItemAdded;
		event EventHandler<CollectionChangeEventArgs<ISourceFile>> ItemRemoved;
	}
}

using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Describes the full name of an assembly.</summary>
	public interface IAssemblyName
	{
		/// <summary>Gets the full name, for example <c>mscorlib, Version=4.0.0.0, Culture=neutral</c>.</summary>
		string FullName { get; }
		string Name { get; }
		Version Version { get; }
	}
}

using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>Provides an implementation of <see cref="IAssemblyName"/> over <see cref="System.Reflection.AssemblyName"/>.</summary>
	public class AssemblyName : IAssemblyName
	{
		private readonly System.Reflection.AssemblyName name;

		/// <summary>Initializes a new instance from a simple or full assembly name.</summary>
		public AssemblyName(string name) : this(new System.Reflection.AssemblyName(name)) { }

		/// <summary>Initializes a new instance that wraps the specified framework assembly name.</summary>
		public AssemblyName(System.Reflection.AssemblyName name)
		{
			if (name == null) throw new ArgumentNullException(nameof(name));
			this.name = name;
		}

		public string FullName => name.FullName;
		public string Name => name.Name;
		public Version Version => name.Version;

		/// <summary>Parses a full assembly name; returns <c>null</c> for an empty or invalid name.</summary>
		public static IAssemblyName ParseFullName(string fullName)
		{
			if (string.IsNullOrEmpty(fullName)) return null;
			try { return new AssemblyName(fullName); }
			catch (Exception ex) when (ex is ArgumentException || ex is System.IO.FileLoadException) { return null; }
		}

		public override bool Equals(object obj) => obj is IAssemblyName other && string.Equals(FullName, other.FullName, StringComparison.OrdinalIgnoreCase);
		public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(FullName ?? string.Empty);
		public override string ToString() => FullName;
	}
}

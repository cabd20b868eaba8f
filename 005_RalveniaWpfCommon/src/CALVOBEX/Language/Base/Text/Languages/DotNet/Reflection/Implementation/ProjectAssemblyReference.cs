using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// Represents a project <see cref="IProjectAssemblyReference"/>.
	/// </summary>
	internal class ProjectAssemblyReference : IProjectAssemblyReference, IAssemblyReference {

		/// <summary>
		/// Initializes a new instance of the <see cref="ProjectAssemblyReference"/> class.
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		public ProjectAssemblyReference(IAssembly assembly) {
			// Aliases start empty and are filled later through the list.
			this.Aliases = new List<string>();
			this.Assembly = assembly;
		}

		/// <summary>
		/// Gets the collected aliases.
		/// </summary>
		/// <value>The collected aliases.</value>
		public IList<string> Aliases { get; private set; }

		/// <summary>
		/// Gets the assembly being referenced.
		/// </summary>
		/// <value>An <see cref="IAssembly"/> instance that represents the referenced assembly.</value>
		public IAssembly Assembly { get; private set; }

		/// <summary>
		/// Gets the name of the assembly being referenced.
		/// </summary>
		/// <value>An <see cref="IAssemblyName"/> instance that represents the assembly name information.</value>
		public IAssemblyName AssemblyName {
			get {
				// Null when no assembly was given, so lookups by name skip such references.
				return this.Assembly?.GetAssemblyName();
			}
		}
	}

}

using System;
using System.Collections.Generic;

using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>
	/// Stores information about an assembly reference in the context of a project.
	/// </summary>
	internal class ResolverAssemblyData
	{
		/// <summary>
		/// Intializes an instance of the <see cref="ResolverAssemblyData"/> class.
		/// </summary>
		/// <param name="assembly">An assembly.</param>
		public ResolverAssemblyData(IProjectAssembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}

			this.assembly = assembly;
			this.globalNamespaceScope = new ResolverScopeManager.NamespaceScopeItem(assembly.GlobalNamespace);
		}

		/// <summary>
		/// Intializes an instance of the <see cref="ResolverAssemblyData"/> class.
		/// </summary>
		/// <param name="assemblyRef">An assembly reference.</param>
		public ResolverAssemblyData(IProjectAssemblyReference assemblyRef)
		{
			if (assemblyRef == null)
			{
				throw new ArgumentNullException("assemblyRef");
			}

			// An unresolved reference leaves the assembly and global scope null and keeps the
			// default of being globally reachable.
			this.assembly = assemblyRef.Assembly;
			if (this.assembly != null)
			{
				this.globalNamespaceScope = new ResolverScopeManager.NamespaceScopeItem(assembly.GlobalNamespace);

				// If the reference has aliases, record them, otherwise leave the alias collection null
				if (assemblyRef.Aliases != null && assemblyRef.Aliases.Count > 0)
				{
					var hasGlobalAlias = false;
					foreach (var alias in assemblyRef.Aliases)
					{
						// "global" and empty aliases are not recorded. A real extern alias clears
						// isGlobal unless "global" is listed too: for a reference with aliases
						// "global" and "X", IsGlobal stays true and Aliases holds just "X".
						if (alias == "global")
						{
							hasGlobalAlias = true;
						}
						if (!String.IsNullOrEmpty(alias) && alias != "global" && !this.Aliases.Contains(alias))
						{
							this.isGlobal = false;
							this.Aliases.Add(alias);
						}
					}
					if (hasGlobalAlias)
					{
						this.isGlobal = true;
					}
				}
			}
		}

		/// <summary>
		/// Gets a hash set of case sensitive(Ordinal) extern/global/namespace aliases that this assembly is reachable by.
		/// </summary>
		public HashSet<String> Aliases
		{
			get
			{
				// The set is created on first read, so Aliases is never null, even when no aliases
				// were recorded.
				if (this.aliases == null)
				{
					this.aliases = new HashSet<String>();
				}
				return this.aliases;
			}
		}

		/// <summary>
		/// Gets the assembly.
		/// </summary>
		public IAssembly Assembly
		{
			get
			{
				return this.assembly;
			}
		}

		/// <summary>
		/// Gets the global namespace scope of this item.
		/// </summary>
		public ResolverScopeManager.IScopeItem GlobalNamespaceScope
		{
			get
			{
				return this.globalNamespaceScope;
			}
		}

		/// <summary>
		/// Gets a flag indicating if this assembly is reachable globally or by just namespace and alias hierarchies.
		/// </summary>
		public Boolean IsGlobal
		{
			get
			{
				return this.isGlobal;
			}
		}

		/// <summary>
		/// Returns a string that describes this instance.
		/// </summary>
		/// <returns>The string that describes this instance.</returns>
		public override String ToString()
		{
			// Falls back to the default description when the reference did not resolve to an assembly.
			return this.assembly != null ? this.assembly.ToString() : base.ToString();
		}

		private HashSet<String> aliases;
		private IAssembly assembly;
		private ResolverScopeManager.IScopeItem globalNamespaceScope;
		private Boolean isGlobal = true;
	}
}

/*
 * Holds the alias named by an extern alias directive. Two directives are equal when their alias
 * strings match exactly, and the hash follows the alias.
 */
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	internal class ExternalAliasDirective : IExternalAliasDirective
	{
		public ExternalAliasDirective(string alias)
		{
			// An empty alias is rejected too, with ArgumentNullException rather than
			// ArgumentException.
			if (String.IsNullOrEmpty(alias))
				throw new ArgumentNullException("alias");
			
			this.Alias = alias;
		}
		
		public string Alias
		{
			get;
			private set;
		}
		
		public override bool Equals(object obj)
		{
			ExternalAliasDirective dir = obj as ExternalAliasDirective;
			
			if (dir == null)
				return false;
			
			return this.Alias == dir.Alias;
		}
		
		public override int GetHashCode()
		{
			if (!String.IsNullOrEmpty(this.Alias))
				return this.Alias.GetHashCode();
			
			// Only reached if Alias is empty, which the constructor rules out.
			return base.GetHashCode();
		}
		
		public override string ToString()
		{
			return "ExternalAliasDirective[Alias=" + this.Alias + "]";
		}
	}
}

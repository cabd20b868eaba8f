using System;
using System.Globalization;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
	/// <summary>Resolves Visual Basic names: case-insensitively, through standard modules and imported namespaces.</summary>
	internal class VBResolver : ResolverBase
	{
		/// <summary>Initializes a new instance for the project assembly.</summary>
		public VBResolver(IProjectAssembly projectAssembly) : base(projectAssembly) { }

		public override bool IsCaseSensitive => false;
		public override bool CanResolveImplicitForEachStatementVariableDeclarators => true;
		public override bool CanResolveImplicitQueryExpressionProjections => true;
		public override bool CanResolveImportedChildNamespaces => true;
		public override bool CanResolveImportedTypes => true;
		public override bool CanResolveStandardModules => true;
		public override bool CanResolveTypeParametersBeforeNestedTypes => true;
		public override bool CanUseQualifiedNameAliases => false;

		/// <summary>Returns the type of a VB integer literal from its type character, such as <c>S</c>, <c>UI</c> or <c>&amp;</c>; without one, Integer when the value fits, else Long.</summary>
		protected override Type GetIntegerType(string stringValue)
		{
			if (string.IsNullOrEmpty(stringValue)) return null;
			string text = stringValue.ToUpperInvariant();
			if (text.EndsWith("US", StringComparison.Ordinal)) return typeof(ushort);
			if (text.EndsWith("UI", StringComparison.Ordinal)) return typeof(uint);
			if (text.EndsWith("UL", StringComparison.Ordinal)) return typeof(ulong);
			if (text.EndsWith("S", StringComparison.Ordinal)) return typeof(short);
			if (text.EndsWith("I", StringComparison.Ordinal) || text.EndsWith("%", StringComparison.Ordinal)) return typeof(int);
			if (text.EndsWith("L", StringComparison.Ordinal) || (text.EndsWith("&", StringComparison.Ordinal) && text.Length > 1)) return typeof(long);
			// Hexadecimal, octal and binary literals without a type character are Integer when they fit in 32 bits.
			if (text.StartsWith("&", StringComparison.Ordinal) && (text.Length > 2)) return text.Substring(2).TrimStart('0').Length <= (text[1] == 'H' ? 8 : text[1] == 'B' ? 32 : 11) ? typeof(int) : typeof(long);
			return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long value) && (value >= int.MinValue) && (value <= int.MaxValue) ? typeof(int) : typeof(long);
		}

		/// <summary>Returns the type of a VB real literal from its type character: Single for <c>F</c>/<c>!</c>, Decimal for <c>D</c>/<c>@</c>, otherwise Double.</summary>
		protected override Type GetRealType(string stringValue)
		{
			if (string.IsNullOrEmpty(stringValue)) return null;
			switch (char.ToUpperInvariant(stringValue[stringValue.Length - 1]))
			{
				case 'F': case '!': return typeof(float);
				case 'D': case '@': return typeof(decimal);
				default: return typeof(double);
			}
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides extension methods for the reflection model.</summary>
	public static class ReflectionExtensions
	{
		/// <summary>Creates an unresolved reference to the type that the qualified name names.</summary>
		public static ITypeReference CreateTypeReference(this IQualifiedName qualifiedName) => new TypeReference() { qualifiedName = qualifiedName };

		/// <summary>
		/// Returns a reference to the type with the specified pointer level and array ranks applied, so
		/// <c>T</c> with one rank of 1 becomes <c>T()</c>; returns the type itself when there is nothing to apply.
		/// </summary>
		public static ITypeReference ApplyPointerLevelAndArrayRanks(this ITypeDefinition typeDef, int pointerLevel, IList<int> arrayRankSpecifiers)
		{
			if ((typeDef == null) || ((pointerLevel == 0) && ((arrayRankSpecifiers == null) || (arrayRankSpecifiers.Count == 0))))
				return typeDef;
			IQualifiedName name = typeDef.QualifiedName;
			if (name == null)
				return typeDef;
			int[] ranks = name.ArrayRankSpecifiers.Concat(arrayRankSpecifiers ?? new int[0]).ToArray();
			var qualifiedName = new QualifiedName(name.ElementName, name.IsGlobal, ranks, name.PointerLevel + pointerLevel, name.Alias, name.Identifiers.ToArray());
			return new TypeReference() { qualifiedName = qualifiedName, assemblyName = typeDef.AssemblyName };
		}

		/// <summary>Returns whether the type is <c>System.Linq.Expressions.Expression(Of TDelegate)</c>, whose single type argument is the wrapped delegate.</summary>
		public static bool IsLinqExpressionClass(this ITypeDefinition typeDef) =>
			(typeDef != null) && (typeDef.Namespace == "System.Linq.Expressions") && (typeDef.Name == "Expression" || typeDef.Name == "Expression`1")
			&& (typeDef.TypeArguments != null) && (typeDef.TypeArguments.Count == 1);
	}
}

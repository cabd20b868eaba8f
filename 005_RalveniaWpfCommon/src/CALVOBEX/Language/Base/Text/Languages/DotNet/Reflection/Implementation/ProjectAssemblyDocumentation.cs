using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {

	/// <summary>
	/// Represents custom documentation for a <see cref="IProjectAssembly"/>.
	/// </summary>
	internal class ProjectAssemblyDocumentation : IAssemblyDocumentation {

		#region IAssemblyDocumentation Members

		/// <summary>
		/// Gets a documentation provider for a specified type definition.
		/// </summary>
		/// <param name="typeDef">The type definition to get documentation for.</param>
		/// <returns>
		/// A <see cref="IDocumentationProvider"/> that represents the documentation for the type definition, or a null reference (<b>Nothing</b> in Visual Basic) otherwise.
		/// </returns>
		public IDocumentationProvider GetDocumentation(ITypeDefinition typeDef) {
			// Validate arguments
			if (typeDef == null) throw new ArgumentNullException("typeDef");

			// Check for an embedded definition
			string documentationComments = typeDef.DocumentationComment;
			// Documentation comes only from the comment embedded on the definition; a null or
			// empty comment gives null, not an empty provider.
			if (!string.IsNullOrEmpty(documentationComments))
				return new DocumentationProvider(documentationComments);
			else
				return null;
		}

		/// <summary>
		/// Gets a documentation provider for a specified type member definition.
		/// </summary>
		/// <param name="typeMemberDef">The type member definition to get documentation for.</param>
		/// <returns>
		/// A <see cref="IDocumentationProvider"/> that represents the documentation for the type member definition, or a null reference (<b>Nothing</b> in Visual Basic) otherwise.
		/// </returns>
		public IDocumentationProvider GetDocumentation(ITypeMemberDefinition typeMemberDef) {
			// Validate arguments
			if (typeMemberDef == null) throw new ArgumentNullException("typeMemberDef");

			// Check for an embedded definition
			string documentationComments = typeMemberDef.DocumentationComment;
			// Same rule as for types: no embedded comment means no provider.
			if (!string.IsNullOrEmpty(documentationComments))
				return new DocumentationProvider(documentationComments);
			else
				return null;
		}
		
		#endregion
	}

}

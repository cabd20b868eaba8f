using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// Provides information about a mapping of a generic type parameter for a specific <see cref="ITypeDefinition"/> reference.
	/// </summary>
	internal class TypeParameterMapping {

		/// <summary>
		/// Initializes a new instance of the <see cref="TypeParameterMapping"/> class.
		/// </summary>
		/// <param name="typeArgument">The type argument that is mapped.</param>
		/// <exception cref="ArgumentNullException">
		///		<paramref name="typeArgument"/> is <see langword="null"/> (<see langword="Nothing"/> in Visual Basic).
		/// </exception>
		public TypeParameterMapping(ITypeReference typeArgument) {
			// Null is rejected, so QualifiedName takes the argument's name, which may still be
			// null.
			if (typeArgument == null) throw new ArgumentNullException("typeArgument");

			// Only the name is copied; the definition is kept too when the argument is itself a
			// type definition.
			this.QualifiedName = typeArgument.QualifiedName;
			// Null when the type argument is a plain reference rather than a resolved definition.
			this.TypeDefinition = typeArgument as ITypeDefinition;
		}

		/// <summary>
		/// Gets the <see cref="IQualifiedName"/>.
		/// </summary>
		/// <value>The <see cref="IQualifiedName"/> instance.</value>
		public IQualifiedName QualifiedName { get; private set; }

		/// <summary>
		/// Gets the <see cref="ITypeDefinition"/> instance or <c>null</c>.
		/// </summary>
		/// <value>The <see cref="ITypeDefinition"/> instance or <c>null</c>.</value>
		public ITypeDefinition TypeDefinition { get; private set; }

	}
}

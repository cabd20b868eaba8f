using System;
using System.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// A base implementation of an <see cref="ITypeParameter"/> instance.
	/// </summary>
	internal class TypeParameter : TypeBase, ITypeParameter {
		/// <summary>
		/// Holds the constraint and variance bits as reflection reports them; the Has and Is
		/// properties below read them directly.
		/// </summary>
		internal GenericParameterAttributes attributes;
		internal TypeReferenceCollection baseTypes;
		internal ITypeMemberDefinition declaringMember;
		internal ITypeDefinition declaringType;
		internal string name;
		internal int typeParameterPosition;

		/// <summary>
		/// Gets the base types for this generic argument position.
		/// </summary>
		/// <value>An <see cref="ITypeReferenceCollection"/> instance.</value>
		public ITypeReferenceCollection BaseTypes {
			get {
				// With no base types recorded, the defaults come from the constraint bits: a
				// struct constraint gives System.ValueType, anything else System.Object.
				if (this.baseTypes == null) {
					if ((this.attributes & GenericParameterAttributes.NotNullableValueTypeConstraint) == GenericParameterAttributes.NotNullableValueTypeConstraint)
						return TypeReferenceCollection.ValueTypeOnly;
					return TypeReferenceCollection.ObjectOnly;
				}
				return this.baseTypes;
			}
		}

		/// <summary>
		/// Gets the member in which this type parameter was declared.
		/// </summary>
		/// <value>An <see cref="ITypeMemberDefinition"/> instance.</value>
		public ITypeMemberDefinition DeclaringMember {
			get { return declaringMember; }
		}

		/// <summary>
		/// Gets the declaring type.
		/// </summary>
		/// <value>An <see cref="ITypeDefinition"/> instance.</value>
		public ITypeDefinition DeclaringType {
			get { return declaringType; }
		}

		/// <summary>
		/// Gets the documentation comment for the definition.
		/// </summary>
		/// <value>A <see cref="String"/> value.</value>
		public string DocumentationComment {
			get { return null; }
		}

		/// <summary>
		/// Gets the fully qualified name of the type.
		/// </summary>
		/// <value>A <see cref="String"/> value.</value>
		public string FullName {
			// A type parameter has no namespace or enclosing type name, so its full name is just
			// its bare name, such as "T".
			get { return this.name; }
		}

		/// <summary>
		/// Gets the <see cref="INamespaceDeclaration"/> that applies to the specified <see cref="ISourceFileLocation"/>.
		/// </summary>
		/// <param name="location">An <see cref="ISourceFileLocation"/> that identifies the location for which to retrieve a <see cref="INamespaceDeclaration"/>.</param>
		/// <returns>The <see cref="INamespaceDeclaration"/> instance that is applicable for the <see cref="ISourceFileLocation"/>.</returns>
		public INamespaceDeclaration GetNamespaceDeclaration(ISourceFileLocation location) {
			return null;
		}

		/// <summary>
		/// Gets a value indicating whether the type has a default constructor constraint.
		/// </summary>
		/// <value>
		/// <c>true</c> if the type has a default constructor constraint; otherwise, <c>false</c>.
		/// </value>
		public bool HasDefaultConstructorConstraint {
			get { return (this.attributes & GenericParameterAttributes.DefaultConstructorConstraint) == GenericParameterAttributes.DefaultConstructorConstraint; }
		}

		/// <summary>
		/// Gets a value indicating whether the type has not nullable value type constraint.
		/// </summary>
		/// <value>
		/// <c>true</c> if the type has not nullable value type constraint; otherwise, <c>false</c>.
		/// </value>
		public bool HasNotNullableValueTypeConstraint {
			get { return (this.attributes & GenericParameterAttributes.NotNullableValueTypeConstraint) == GenericParameterAttributes.NotNullableValueTypeConstraint; }
		}

		/// <summary>
		/// Gets a value indicating whether the type has a reference type constraint.
		/// </summary>
		/// <value>
		/// <c>true</c> if the type has a reference type constraint; otherwise, <c>false</c>.
		/// </value>
		public bool HasReferenceTypeConstraint {
			get { return (this.attributes & GenericParameterAttributes.ReferenceTypeConstraint) == GenericParameterAttributes.ReferenceTypeConstraint; }
		}

		/// <summary>
		/// Gets a value indicating whether the type is anonymously generated.
		/// </summary>
		/// <value>
		/// <c>true</c> if the type is anonymously generated; otherwise, <c>false</c>.
		/// </value>
		public bool IsAnonymous {
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the type is contravariant.
		/// </summary>
		/// <value>
		/// <c>true</c> if the type is contravariant; otherwise, <c>false</c>.
		/// </value>
		public bool IsContravariant {
			get { return (this.attributes & GenericParameterAttributes.Contravariant) == GenericParameterAttributes.Contravariant; }
		}

		/// <summary>
		/// Gets a value indicating whether the type is covariant.
		/// </summary>
		/// <value>
		/// <c>true</c> if the type is covariant; otherwise, <c>false</c>.
		/// </value>
		public bool IsCovariant {
			get { return (this.attributes & GenericParameterAttributes.Covariant) == GenericParameterAttributes.Covariant; }
		}

		/// <summary>
		/// Gets a value indicating whether the type is nested.
		/// </summary>
		/// <value>
		/// <c>true</c> if the type is nested; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>If the type is nested, the <see cref="DeclaringType"/> will return a valid value.</remarks>
		public bool IsNested {
			// Always reported as nested, since a type parameter belongs to a declaring type or
			// member.
			get { return true; }
		}

		/// <summary>
		/// Gets a value indicating whether the type is a type parameter.
		/// </summary>
		/// <value>
		/// <c>true</c> if the type is a type parameter; otherwise, <c>false</c>.
		/// </value>
		public override bool IsTypeParameter {
			get { return true; }
		}

		/// <summary>
		/// Gets a list of members that exist in the type.
		/// </summary>
		/// <value>An <see cref="ITypeMemberDefinitionCollection"/> instance.</value>
		public ITypeMemberDefinitionCollection Members {
			get { return TypeMemberDefinitionCollection.Empty; }
		}

		/// <summary>
		/// Gets the name in which the type is represented.
		/// </summary>
		/// <value>A <see cref="String"/> value.</value>
		public override string Name {
			get { return this.name; }
		}

		/// <summary>
		/// Gets the namespace.
		/// </summary>
		/// <value>A <see cref="String"/> value.</value>
		public string Namespace {
			get { return string.Empty; }
		}

		/// <summary>
		/// Gets a list of nested types that exist in the type.
		/// </summary>
		/// <value>An <see cref="ITypeDefinitionCollection"/> instance.</value>
		public ITypeDefinitionCollection NestedTypes {
			get { return TypeDefinitionCollection.Empty; }
		}

		/// <summary>
		/// Gets the <see cref="IQualifiedName"/>.
		/// </summary>
		/// <value>The <see cref="IQualifiedName"/> instance.</value>
		public override IQualifiedName QualifiedName {
			// A new one-part name is built on each call, so two reads give equal names but not the
			// same instance.
			get { return new QualifiedName(null, false, new ISimpleName[] { new SimpleName(this.name) }); }
		}

		/// <summary>
		/// Gets the <see cref="ISourceFileLocationCollection"/> for the definition.
		/// </summary>
		/// <value>An <see cref="ISourceFileLocationCollection"/> instance.</value>
		public ISourceFileLocationCollection SourceFileLocations {
			get { return SourceFileLocationCollection.Empty; }
		}

		/// <summary>
		/// Returns a <see cref="String"/> representation of the <see cref="TypeParameter"/>.
		/// </summary>
		/// <returns>A <see cref="String"/> representation of the <see cref="TypeParameter"/>.</returns>
		public override string ToString() {
			return "TypeParameter[Name=" + this.Name + "]";
		}

		/// <summary>
		/// Gets the zero-based position that specifies which type argument this parameter is associated with.
		/// </summary>
		/// <value>An <see cref="Int32"/> value.</value>
		public int TypeParameterPosition {
			get { return typeParameterPosition; }
		}

		/// <summary>
		/// Gets a list of generic parameters or a void list.
		/// </summary>
		/// <value>An <see cref="ITypeParameterCollection"/> instance.</value>
		/// <remarks>This will always return a void list as a type parameter cannot have type parameters.</remarks>
		public ITypeParameterCollection TypeParameters {
			get { return TypeParameterCollection.Empty; }
		}
	}
}

using System;
using System.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// A base implementation of an <see cref="ITypeReference"/> instance that can be targeted at a static or contextually-resolved definition.
	/// </summary>
	internal class TypeReference : TypeBase {
		internal IAssemblyName assemblyName;
		internal IQualifiedName qualifiedName;
		private ITypeReferenceCollection typeArguments;
		private static ITypeReference systemCollectionsGenericIEnumerable;
		private static ITypeReference systemObject;

		/// <summary>
		/// Gets the assembly in which this reference is declared.
		/// </summary>
		/// <value>An <see cref="IAssemblyName"/> instance.</value>
		public override IAssemblyName AssemblyName {
			get { return this.assemblyName; }
		}

		/// <summary>
		/// Determines whether the specified <see cref="Object"/> is equal to the current <see cref="Object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="Object"/> to compare with the current <see cref="Object"/>.</param>
		/// <returns>
		/// <c>true</c> if the specified <see cref="Object"/> is equal to the current <see cref="Object"/>; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj) {
			// Two references are equal when both their qualified names and assembly names are
			// equal, with null equal only to null; type arguments are not compared apart from what
			// the qualified name holds.
			if (obj == this) return true;

			TypeReference typeRef = obj as TypeReference;
			if (typeRef == null) return false;

			if (this.qualifiedName != null) {
				if ((typeRef.qualifiedName == null) || (!this.qualifiedName.Equals(typeRef.qualifiedName))) return false;
			}
			else {
				if (typeRef.qualifiedName != null) return false;
			}

			if (this.assemblyName != null) {
				if ((typeRef.assemblyName == null) || (!this.assemblyName.Equals(typeRef.assemblyName))) return false;
			}
			else {
				if (typeRef.assemblyName != null) return false;
			}

			return true;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="Object"/>.
		/// </returns>
		public override int GetHashCode() {
			return
				(this.qualifiedName != null ? this.qualifiedName.GetHashCode() : base.GetHashCode()) ^
				(this.assemblyName != null ? this.assemblyName.GetHashCode() : 0);
		}

		/// <summary>
		/// Returns the name portion of an <see cref="ITypeReference"/> instance.
		/// </summary>
		/// <param name="typeRef">An <see cref="ITypeReference"/> instance.</param>
		/// <returns>The <see cref="Name"/> portion of the <see cref="ITypeReference"/> instance.</returns>
		public static string GetName(ITypeReference typeRef) {
			if (typeRef != null) {
				IQualifiedName qualifiedName = typeRef.QualifiedName;
				// The last identifier is the simple name, for example "IEnumerable`1" from
				// System.Collections.Generic.IEnumerable`1; an empty or null name gives null.
				if ((qualifiedName != null) && (qualifiedName.Identifiers.Count > 0))
					return qualifiedName.Identifiers[qualifiedName.Identifiers.Count - 1].Text;
			}
			return null;
		}

		/// <summary>
		/// Returns the name in which the type is represented.
		/// </summary>
		/// <value>A <see cref="String"/> value.</value>
		public override string Name {
			get { return GetName(this); }
		}

		/// <summary>
		/// Returns the <see cref="IQualifiedName"/> used to reference a type.
		/// </summary>
		/// <value>An <see cref="IQualifiedName"/> instance.</value>
		public override IQualifiedName QualifiedName {
			get { return this.qualifiedName; }
		}

		/// <summary>
		/// Gets a pre-defined instance of <see cref="ITypeReference"/> representing <c>System.Collections.Generic.IEnumerable{T}</c>.
		/// </summary>
		public static ITypeReference SystemCollectionsGenericIEnumerable {
			get {
				// Created lazily with no lock or volatile, so a race may create two equal
				// instances and keep either one.
				if (systemCollectionsGenericIEnumerable == null) {
					systemCollectionsGenericIEnumerable =
						ReflectionExtensions.CreateTypeReference(
							new QualifiedName(null, true,
								new ISimpleName[] {
									new SimpleName("System"),
									new SimpleName("Collections"),
									new SimpleName("Generic"),
									new SimpleName("IEnumerable`1")
								}));
				}
				return systemCollectionsGenericIEnumerable;
			}
		}

		/// <summary>
		/// Gets a pre-defined instance of <see cref="ITypeReference"/> representing <c>System.Object</c>.
		/// </summary>
		public static ITypeReference SystemObject {
			get {
				if (systemObject == null) {
					systemObject =
						ReflectionExtensions.CreateTypeReference(
							new QualifiedName(null, true,
								new ISimpleName[] {
									new SimpleName("System"),
									new SimpleName("Object"),
								}));
				}
				return systemObject;
			}
		}

		/// <summary>
		/// Returns a <see cref="String"/> representation of the <see cref="TypeReference"/>.
		/// </summary>
		/// <returns>A <see cref="String"/> representation of the <see cref="TypeReference"/>.</returns>
		public override string ToString() {
			return "TypeReference[QualifiedName=" + this.QualifiedName?.ToString() + "]";
		}

		/// <summary>
		/// Gets the collection of type arguments used with this definition.
		/// </summary>
		/// <value>An <see cref="ITypeReferenceCollection"/> instance.</value>
		public override ITypeReferenceCollection TypeArguments {
			get {
				if (this.typeArguments == null) {
					// Set to Empty first, so a name without type arguments is cached as Empty and
					// not worked out again.
					this.typeArguments = TypeReferenceCollection.Empty;

					if (this.qualifiedName != null) {
						if (this.qualifiedName.Identifiers.Count > 0) {
							ISimpleName simpleName = this.qualifiedName.Identifiers[this.qualifiedName.Identifiers.Count - 1];
							// Type arguments are read only from the last identifier, for example
							// the "T" in "List<T>"; arguments on outer names are ignored.
							if ((simpleName != null) && (simpleName.HasTypeArguments)) {
								this.typeArguments = new TypeReferenceCollection();

								foreach (IQualifiedName item in simpleName.TypeArguments) {
									// Null argument names are skipped, so the count may be lower
									// than the number of argument slots.
									if (item != null)
										this.typeArguments.Add(ReflectionExtensions.CreateTypeReference(item));
								}

								((TypeReferenceCollection)this.typeArguments).IsReadOnlyCore = true;
							}
						}
					}
				}
				return this.typeArguments;
			}
		}

	}
}

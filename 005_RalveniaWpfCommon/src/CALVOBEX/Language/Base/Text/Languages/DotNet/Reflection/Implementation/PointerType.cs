using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// Represents a type definition that is based on a pointer.
	/// </summary>
	internal class PointerType : WrappedTypeDefinitionBase {

		// Fields
		private IQualifiedName qualifiedName;
		/// <summary>
		/// Appended to the element's name, so a pointer to "Int32" is named "Int32*".
		/// </summary>
		private static string Suffix {
			get {
				return "*";
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PointerType"/> class.
		/// </summary>
		/// <param name="elementType">The type that this type wraps.</param>
		public PointerType(ITypeDefinition elementType) : base(elementType) { }

		/// <summary>
		/// Gets the element type that the type wraps.
		/// </summary>
		/// <value>A <see cref="ITypeDefinition"/> for the type that the type references, or a null reference (<b>Nothing</b> in Visual Basic) otherwise.</value>
		public override ITypeDefinition ElementType {
			get {
				return this.WrappedTypeDefinition;
			}
		}

		/// <summary>
		/// Gets whether the element is an array.
		/// </summary>
		/// <value><b>True</b> if the element is an array; otherwise, <b>false</b>.</value>
		public override bool IsArray {
			get {
				return false;
			}
		}

		/// <summary>
		/// Gets whether the element is a reference type.
		/// </summary>
		/// <value><b>True</b> if the element is a reference type; otherwise, <b>false</b>.</value>
		public override bool IsByReference {
			get {
				return false;
			}
		}

		/// <summary>
		/// Gets whether the element is a pointer.
		/// </summary>
		/// <value><b>True</b> if the element is a pointer; otherwise, <b>false</b>.</value>
		public override bool IsPointer {
			get {
				return true;
			}
		}

		/// <summary>
		/// The element's name.
		/// </summary>
		/// <value>The name.</value>
		public override string Name {
			get {
				return base.Name + PointerType.Suffix;
			}
		}

		/// <summary>
		/// The qualified name of the element.
		/// </summary>
		/// <value>An <see cref="IQualifiedName"/> instance.</value>
		public override IQualifiedName QualifiedName {
			get {
				// Computed once and cached; if the base name is null the null is kept and the work
				// is tried again next time.
				if (this.qualifiedName == null) {
					this.qualifiedName = base.QualifiedName;
					if (this.qualifiedName != null) {
						List<ISimpleName> identifiers = new List<ISimpleName>();
						if (this.qualifiedName.HasIdentifiers)
							foreach (ISimpleName scanIdentifier in this.qualifiedName.Identifiers)
								identifiers.Add(scanIdentifier.Clone());

						List<int> arrayRankSpecifiers = new List<int>();
						if (this.qualifiedName.HasArrayRankSpecifiers)
							arrayRankSpecifiers.AddRange(this.qualifiedName.ArrayRankSpecifiers);

						// The same name with one more pointer level, so wrapping a pointer again
						// gives level 2, as in "T**".
						this.qualifiedName = new QualifiedName(this.qualifiedName.Alias, this.qualifiedName.IsGlobal, arrayRankSpecifiers.ToArray(), this.qualifiedName.PointerLevel + 1, identifiers.ToArray());
					}
				}
				return this.qualifiedName;
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString() {
			return "PointerType[ElementType=" + this.ElementType?.ToString() + "]";
		}
	}
}

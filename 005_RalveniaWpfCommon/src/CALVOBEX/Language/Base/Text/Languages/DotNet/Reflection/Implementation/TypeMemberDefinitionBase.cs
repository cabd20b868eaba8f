using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// A base implementation of an <see cref="ITypeMemberDefinition"/> instance.
	/// </summary>
	internal abstract class TypeMemberDefinitionBase : ITypeMemberDefinition {
		internal ITypeDefinition declaringType;
		internal string documentationComment;
		/// <summary>
		/// Packs member kind, access, property accessor access and modifier bits into one int; each
		/// group is read through its own mask, so the groups must not share bits.
		/// </summary>
		internal Flags flags;
		internal string name;
		internal ISourceFileLocation sourceFileLocation;

		[Flags]
		internal enum Flags {
			/// <summary>
			/// Indicates no flags.
			/// </summary>
			None = 0,
			/// <summary>
			/// Indicates this is a constructor.
			/// </summary>
			IsConstructor = 0x01,
			/// <summary>
			/// Indicates this is a event.
			/// </summary>
			IsEvent = 0x02,
			/// <summary>
			/// Indicates this is a field.
			/// </summary>
			IsField = 0x04,
			/// <summary>
			/// Indicates this is a method.
			/// </summary>
			IsMethod = 0x08,
			/// <summary>
			/// Indicates this is an operator.
			/// </summary>
			IsOperator = 0x10,
			/// <summary>
			/// Indicates this is a property.
			/// </summary>
			IsProperty = 0x20,
			/// <summary>
			/// Indicates this type member definition represents a masked kind.
			/// </summary>
			TypeMemberDefinitionKindMask = IsConstructor | IsEvent | IsField | IsMethod | IsOperator | IsProperty,
			/// <summary>
			/// Indicates this type member is private.
			/// </summary>
			IsPrivate = 0x40,
			/// <summary>
			/// Indicates this type member is assembly.
			/// </summary>
			IsAssembly = 0x80,
			/// <summary>
			/// Indicates this type member is family.
			/// </summary>
			IsFamily = 0x100,
			/// <summary>
			/// Indicates this type member is famORassem.
			/// </summary>
			IsFamilyOrAssembly = IsFamily | IsAssembly,
			/// <summary>
			/// Indicates this type member is public.
			/// </summary>
			IsPublic = 0x200,
			/// <summary>
			/// Indicates this type member represents a masked type member reference.
			/// </summary>
			AccessMask = IsPrivate | IsFamilyOrAssembly | IsPublic,
			/// <summary>
			/// Indicates this property has a getter access change.
			/// </summary>
			PropertyGetAccessorAccessChange = 0x400,
			/// <summary>
			/// Indicates this property has a setter access change.
			/// </summary>
			PropertySetAccessorAccessChange = 0x800,
			/// <summary>
			/// Indicates this type member represents a masked property type member reference.
			/// </summary>
			PropertyAccessorAccessChangeMask = PropertyGetAccessorAccessChange | PropertySetAccessorAccessChange,
			/// <summary>
			/// Indicates this type member defines accessor is private.
			/// </summary>
			PropertyAccessorIsPrivate = 0x1000,
			/// <summary>
			/// Indicates this type member defines accessor is assembly.
			/// </summary>
			PropertyAccessorIsAssembly = 0x2000,
			/// <summary>
			/// Indicates this type member defines accessor is family.
			/// </summary>
			PropertyAccessorIsFamily = 0x4000,
			/// <summary>
			/// Indicates this type member defines accessor is famORassem.
			/// </summary>
			PropertyAccessorIsFamilyOrAssembly = PropertyAccessorIsFamily | PropertyAccessorIsAssembly,
			/// <summary>
			/// Indicates this type member represents a masked type member reference.
			/// </summary>
			PropertyAccessorAccessMask = PropertyAccessorIsPrivate | PropertyAccessorIsFamilyOrAssembly,
			/// <summary>
			/// Indicates that this member is abstract.
			/// </summary>
			IsAbstract = 0x8000,
			/// <summary>
			/// Indicates that this member is advanced.
			/// </summary>
			IsAdvanced = 0x10000,
			/// <summary>
			/// Indicates that this member is asynchronous.
			/// </summary>
			IsAsync = 0x20000,
			/// <summary>
			/// Indicates that this member is the default one.
			/// </summary>
			IsDefault = 0x40000,
			/// <summary>
			/// Indicates that this is an extension method.
			/// </summary>
			IsExtension = 0x80000,
			/// <summary>
			/// Indicates that this member is a final specialization of a member.
			/// </summary>
			IsFinal = 0x100000,
			/// <summary>
			/// Indicates that this is a generic method.
			/// </summary>
			IsGenericMethod = 0x200000,
			/// <summary>
			/// Indicates that this is a generic method definition.
			/// </summary>
			IsGenericMethodDefinition = 0x400000,
			/// <summary>
			/// Indicates that this member is hidden.
			/// </summary>
			IsHidden = 0x800000,
			/// <summary>
			/// Indicates that this is a literal field.
			/// </summary>
			IsLiteral = 0x1000000,
			/// <summary>
			/// Indicates that this member is obsolete.
			/// </summary>
			IsObsolete = 0x2000000,
			/// <summary>
			/// Indicates that this is a read-only field.
			/// </summary>
			IsReadOnly = 0x4000000,
			/// <summary>
			/// Indicates that this is a static member.
			/// </summary>
			IsStatic = 0x8000000,
			/// <summary>
			/// Indicates that this is a virtual member.
			/// </summary>
			IsVirtual = 0x10000000,
			/// <summary>
			/// Indicates that this is a write-only property.
			/// </summary>
			IsWriteOnly = 0x20000000,
			/// <summary>
			/// Indicates that this method has a return type that is dynamic.
			/// </summary>
			IsDynamicReturnType = 0x40000000
		}

		/// <summary>
		/// Returns the <see cref="TypeMemberAccess"/> for the member.
		/// </summary>
		/// <returns>The <see cref="TypeMemberAccess"/> for the member.</returns>
		public TypeMemberAccess Access {
			get {
				// Only one access value is kept at a time; the masked bits are matched whole, so
				// IsFamily together with IsAssembly (0x180) reads as FamilyOrAssembly, not as
				// either one alone.
				switch (flags & Flags.AccessMask) {
					case Flags.IsPublic:
						return TypeMemberAccess.Public;
					case Flags.IsFamilyOrAssembly:
						return TypeMemberAccess.FamilyOrAssembly;
					case Flags.IsFamily:
						return TypeMemberAccess.Family;
					case Flags.IsAssembly:
						return TypeMemberAccess.Assembly;
					// No access bits, or any combination not listed (for example IsPrivate with
					// IsPublic), falls back to Private rather than failing.
					default:
						return TypeMemberAccess.Private;
				}
			}
		}

		/// <summary>
		/// Returns the <see cref="ITypeDefinition"/> in which this member was declared.
		/// </summary>
		/// <returns>The <see cref="ITypeDefinition"/> in which this type member was declared.</returns>
		public ITypeDefinition DeclaringType {
			get { return this.declaringType; }
		}

		/// <summary>
		/// Returns the documentation comment declared on the member.
		/// </summary>
		/// <returns>The documentation comment declared on the member.</returns>
		public string DocumentationComment {
			get { return this.documentationComment; }
		}

		/// <summary>
		/// Returns the <see cref="ITypeDefinition"/> that the member extends or <c>null</c> if it's not an extension method.
		/// </summary>
		/// <returns>The <see cref="ITypeDefinition"/> that the member extends or <c>null</c> if it's not an extension method.</returns>
		public ITypeDefinition ExtensionType {
			get { return null; }
		}

		/// <summary>
		/// Returns the <see cref="TypeMemberAccess"/> for the property getter.
		/// </summary>
		/// <returns>The <see cref="TypeMemberAccess"/> for the property getter.</returns>
		public TypeMemberAccess GetterAccess {
			get {
				// The accessor override applies to the getter only when the get change bit is set
				// and the set change bit is clear; with both set, or neither, the getter reports
				// the member's own access.
				if ((this.flags & Flags.PropertyAccessorAccessChangeMask) == Flags.PropertyGetAccessorAccessChange) {
					// Public is not a case here because PropertyAccessorAccessMask has no public
					// bit, so an accessor can only narrow access.
					switch (flags & Flags.PropertyAccessorAccessMask) {
						case Flags.PropertyAccessorIsFamilyOrAssembly:
							return TypeMemberAccess.FamilyOrAssembly;
						case Flags.PropertyAccessorIsFamily:
							return TypeMemberAccess.Family;
						case Flags.PropertyAccessorIsAssembly:
							return TypeMemberAccess.Assembly;
						case Flags.PropertyAccessorIsPrivate:
							return TypeMemberAccess.Private;
					}
				}
				// Reached when there is no getter override or the accessor bits match no case; the
				// getter then shares the member's access.
				return this.Access;
			}
		}

		/// <summary>
		/// Returns a value indicating whether the member is an abstract member.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is an abstract member; otherwise, <c>false</c>.
		/// </value>
		public bool IsAbstract {
			// Each modifier is tested as its own bit, so any number of modifiers can be set
			// together without changing Kind or Access.
			get { return (this.flags & Flags.IsAbstract) == Flags.IsAbstract; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is an advanced member.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is an advanced member; otherwise, <c>false</c>.
		/// </value>
		public bool IsAdvanced {
			get { return (this.flags & Flags.IsAdvanced) == Flags.IsAdvanced; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is an asynchronous member.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is an asynchronous member; otherwise, <c>false</c>.
		/// </value>
		public bool IsAsync {
			get { return (this.flags & Flags.IsAsync) == Flags.IsAsync; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is the default member.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is the default member; otherwise, <c>false</c>.
		/// </value>
		public bool IsDefault {
			get { return (this.flags & Flags.IsDefault) == Flags.IsDefault; }
		}

		/// <summary>
		/// Returns a value indicating whether the method has a return type that is dynamic.
		/// </summary>
		/// <value>
		/// <c>true</c> if the method has a return type that is dynamic; otherwise, <c>false</c>.
		/// </value>
		public bool IsDynamicReturnType {
			get { return (this.flags & Flags.IsDynamicReturnType) == Flags.IsDynamicReturnType; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is an extension method.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is an extension method; otherwise, <c>false</c>.
		/// </value>
		public bool IsExtension {
			get { return (this.flags & Flags.IsExtension) == Flags.IsExtension; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is an implicit default constructor.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is an implicit default constructor; otherwise, <c>false</c>.
		/// </value>
		/// <remarks>
		/// <para>This only applies to constructors where this definition will not be included in file's source; it was simply created for convenience.</para>
		/// </remarks>
		public virtual bool IsImplicitDefaultConstructor {
			get { return false; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is a final member.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is a final member; otherwise, <c>false</c>.
		/// </value>
		public bool IsFinal {
			get { return (this.flags & Flags.IsFinal) == Flags.IsFinal; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is a generic method.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is a generic method; otherwise, <c>false</c>.
		/// </value>
		public bool IsGenericMethod {
			get { return (this.flags & Flags.IsGenericMethod) == Flags.IsGenericMethod; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is a generic method definition.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is a generic method definition; otherwise, <c>false</c>.
		/// </value>
		public bool IsGenericMethodDefinition {
			get { return (this.flags & Flags.IsGenericMethodDefinition) == Flags.IsGenericMethodDefinition; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is hidden.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is hidden; otherwise, <c>false</c>.
		/// </value>
		public bool IsHidden {
			get { return (this.flags & Flags.IsHidden) == Flags.IsHidden; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is compile-time constant.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is compile-time constant; otherwise, <c>false</c>.
		/// </value>
		public bool IsLiteral {
			get { return (this.flags & Flags.IsLiteral) == Flags.IsLiteral; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is obsolete.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is obsolete; otherwise, <c>false</c>.
		/// </value>
		public bool IsObsolete {
			get { return (this.flags & Flags.IsObsolete) == Flags.IsObsolete; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is an read-only field.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is an read-only field; otherwise, <c>false</c>.
		/// </value>
		public bool IsReadOnly {
			get { return (this.flags & Flags.IsReadOnly) == Flags.IsReadOnly; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is a static member.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is a static member; otherwise, <c>false</c>.
		/// </value>
		public bool IsStatic {
			get { return (this.flags & Flags.IsStatic) == Flags.IsStatic; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is a virtual member.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is a virtual member; otherwise, <c>false</c>.
		/// </value>
		public bool IsVirtual {
			get { return (this.flags & Flags.IsVirtual) == Flags.IsVirtual; }
		}

		/// <summary>
		/// Returns a value indicating whether the member is a write-only property.
		/// </summary>
		/// <value>
		/// <c>true</c> if the member is a write-only property; otherwise, <c>false</c>.
		/// </value>
		public bool IsWriteOnly {
			get { return (this.flags & Flags.IsWriteOnly) == Flags.IsWriteOnly; }
		}

		/// <summary>
		/// Returns the <see cref="TypeMemberDefinitionKind"/>.
		/// </summary>
		/// <returns>The <see cref="TypeMemberDefinitionKind"/>.</returns>
		public TypeMemberDefinitionKind Kind {
			get {
				// Kind bits are matched as a whole, so exactly one kind bit must be set; two kind
				// bits together, or none, give Unknown.
				switch (this.flags & Flags.TypeMemberDefinitionKindMask) {
					case Flags.IsConstructor:
						return TypeMemberDefinitionKind.Constructor;
					case Flags.IsEvent:
						return TypeMemberDefinitionKind.Event;
					case Flags.IsField:
						return TypeMemberDefinitionKind.Field;
					case Flags.IsMethod:
						return TypeMemberDefinitionKind.Method;
					case Flags.IsOperator:
						return TypeMemberDefinitionKind.Operator;
					case Flags.IsProperty:
						return TypeMemberDefinitionKind.Property;
					default:
						return TypeMemberDefinitionKind.Unknown;
				}
			}
		}

		/// <summary>
		/// Returns the name in which the member is represented.
		/// </summary>
		/// <value>A <see cref="String"/> value.</value>
		public string Name {
			get { return this.name; }
		}

		/// <summary>
		/// Returns the <see cref="IParameterDefinition"/> list.
		/// </summary>
		/// <value>The <see cref="IParameterDefinitionCollection"/> instance.</value>
		public virtual IParameterDefinitionCollection Parameters {
			// Members without parameters get the shared read-only empty collection, so callers
			// never see null here.
			get { return ParameterDefinitionCollection.Empty; }
		}

		/// <summary>
		/// Returns the <see cref="ITypeReference"/> representing the return type of this method or <c>null</c> if no return type applies.
		/// </summary>
		/// <value>The <see cref="ITypeReference"/> instance containing this item.</value>
		public virtual ITypeReference ReturnType {
			// Null means no return type applies, as for a field or constructor unless a subclass
			// overrides it.
			get { return null; }
		}

		/// <summary>
		/// Returns the <see cref="TypeMemberAccess"/> for the property setter.
		/// </summary>
		/// <returns>The <see cref="TypeMemberAccess"/> for the property setter.</returns>
		public TypeMemberAccess SetterAccess {
			get {
				// Mirrors GetterAccess: the setter override is honoured only when the set change
				// bit is the only change bit set.
				if ((this.flags & Flags.PropertyAccessorAccessChangeMask) == Flags.PropertySetAccessorAccessChange) {
					switch (flags & Flags.PropertyAccessorAccessMask) {
						case Flags.PropertyAccessorIsFamilyOrAssembly:
							return TypeMemberAccess.FamilyOrAssembly;
						case Flags.PropertyAccessorIsFamily:
							return TypeMemberAccess.Family;
						case Flags.PropertyAccessorIsAssembly:
							return TypeMemberAccess.Assembly;
						case Flags.PropertyAccessorIsPrivate:
							return TypeMemberAccess.Private;
					}
				}
				// Without a setter override the setter shares the member's access.
				return this.Access;
			}
		}

		/// <summary>
		/// Returns the <see cref="ISourceFileLocation"/> for the definition.
		/// </summary>
		/// <value>An <see cref="ISourceFileLocation"/> instance that contains the source file location.</value>
		public ISourceFileLocation SourceFileLocation {
			get { return this.sourceFileLocation; }
		}

		/// <summary>
		/// Returns a <see cref="String"/> representation of the <see cref="TypeMemberDefinitionBase"/>.
		/// </summary>
		/// <returns>A <see cref="String"/> representation of the <see cref="TypeMemberDefinitionBase"/>.</returns>
		public override string ToString() {
			// Name may be null, which then shows as an empty name in the text.
			return "TypeMemberDefinition[Name=" + this.name + "]";
		}

		/// <summary>
		/// Gets the collection of type arguments used with this definition.
		/// </summary>
		/// <value>An <see cref="ITypeReferenceCollection"/> instance.</value>
		public virtual ITypeReferenceCollection TypeArguments {
			get {
				return TypeReferenceCollection.Empty;
			}
		}

		/// <summary>
		/// Returns any generic type parameters associated with this item or returns an empty collection.
		/// </summary>
		/// <value>An <see cref="ITypeParameter"/> list.</value>
		public virtual ITypeParameterCollection TypeParameters {
			get {
				return TypeParameterCollection.Empty;
			}
		}

	}
}

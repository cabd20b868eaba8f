/*
 * Base for type references that keeps access, kind and boolean attributes in one bit field, flags,
 * and decodes them through properties. Shape-related members such as ArrayRank, ElementType and
 * IsArray return neutral defaults here (zero, null, false, an empty argument list) for subclasses
 * to override.
 */
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	internal abstract class TypeBase : ITypeReference {

		/// <summary>
		/// Internal, so code in the same assembly writes it directly; every attribute property here
		/// reads only these bits.
		/// </summary>
		internal Flags flags;

		public TypeAccess Access {
			get {
				// Only the exact masked values listed map to their access; anything else,
				// including IsAssembly alone or no access bits, gives Assembly. IsFamily plus
				// IsAssembly yields 0xC0, which is FamilyOrAssembly.
				switch (flags & Flags.AccessMask) {
					case Flags.IsPrivate:
						return TypeAccess.Private;
					case Flags.IsFamily:
						return TypeAccess.Family;
					case Flags.IsFamilyOrAssembly:
						return TypeAccess.FamilyOrAssembly;
					case Flags.IsPublic:
						return TypeAccess.Public;
					default:
						return TypeAccess.Assembly;
				}
			}
		}
		public virtual int ArrayRank {
			get {
				return 0;
			}
		}
		public virtual IAssemblyName AssemblyName {
			get {
				return null;
			}
		}
		public virtual ITypeDefinition ElementType {
			get {
				return null;
			}
		}
		public bool IsAbstract {
			get {
				return (flags & Flags.IsAbstract) == Flags.IsAbstract;
			}
		}
		public bool IsAdvanced {
			get {
				return (flags & Flags.IsAdvanced) == Flags.IsAdvanced;
			}
		}
		public virtual bool IsArray {
			get {
				return false;
			}
		}
		public virtual bool IsByReference {
			get {
				return false;
			}
		}
		public bool IsExtension {
			get {
				return (flags & Flags.IsExtension) == Flags.IsExtension;
			}
		}
		public bool IsGenericType {
			get {
				return (flags & Flags.IsGenericType) == Flags.IsGenericType;
			}
		}
		public bool IsGenericTypeDefinition {
			get {
				return (flags & Flags.IsGenericTypeDefinition) == Flags.IsGenericTypeDefinition;
			}
		}
		public bool IsHidden {
			get {
				return (flags & Flags.IsHidden) == Flags.IsHidden;
			}
		}
		public bool IsObsolete {
			get {
				return (flags & Flags.IsObsolete) == Flags.IsObsolete;
			}
		}
		public virtual bool IsPointer {
			get {
				return false;
			}
		}
		public bool IsSealed {
			get {
				return (flags & Flags.IsSealed) == Flags.IsSealed;
			}
		}
		public bool IsStandardModule {
			get {
				return (flags & Flags.IsStandardModule) == Flags.IsStandardModule;
			}
		}
		public virtual bool IsTypeDefinition {
			get {
				return false;
			}
		}
		public virtual bool IsTypeParameter {
			get {
				return false;
			}
		}
		public TypeDefinitionKind Kind {
			get {
				// Exactly one kind bit must be set; none, or several such as IsClass with
				// IsInterface, gives Unknown.
				switch (flags & Flags.TypeDefinitionKindMask) {
					case Flags.IsClass:
						return TypeDefinitionKind.Class;
					case Flags.IsDelegate:
						return TypeDefinitionKind.Delegate;
					case Flags.IsEnumeration:
						return TypeDefinitionKind.Enumeration;
					case Flags.IsInterface:
						return TypeDefinitionKind.Interface;
					case Flags.IsStructure:
						return TypeDefinitionKind.Structure;
					default:
						return TypeDefinitionKind.Unknown;
				}
			}
		}
		public abstract string Name { get; }
		public abstract IQualifiedName QualifiedName { get; }
		public virtual ITypeReferenceCollection TypeArguments {
			get {
				return TypeReferenceCollection.Empty;
			}
		}

		[Flags]
		internal enum Flags {
			None = 0,
			IsClass = 0x1,
			IsDelegate = 0x2,
			IsEnumeration = 0x4,
			IsInterface = 0x8,
			IsStructure = 0x10,
			/// <summary>
			/// Covers the five kind bits 0x1 to 0x10.
			/// </summary>
			TypeDefinitionKindMask = 0x1F,
			IsPrivate = 0x20,
			IsAssembly = 0x40,
			IsFamily = 0x80,
			IsFamilyOrAssembly = 0xC0,
			IsPublic = 0x400,
			/// <summary>
			/// Covers the access bits 0x20, 0x40, 0x80 and 0x400; IsFamilyOrAssembly is the union
			/// of IsAssembly and IsFamily.
			/// </summary>
			AccessMask = 0x4E0,
			IsAbstract = 0x1000,
			IsAdvanced = 0x2000,
			IsExtension = 0x4000,
			IsGenericType = 0x8000,
			IsGenericTypeDefinition = 0x10000,
			IsHidden = 0x20000,
			IsObsolete = 0x40000,
			IsSealed = 0x80000,
			IsStandardModule = 0x100000,
		}
	}
}

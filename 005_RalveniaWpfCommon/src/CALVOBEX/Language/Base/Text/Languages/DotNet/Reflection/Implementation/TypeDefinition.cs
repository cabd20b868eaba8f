/*
 * Stores a type's definition in internal fields that code in the same assembly fills in, and
 * exposes them as read-only properties. Collection properties return the shared Empty instances
 * while their field is null, so callers never receive null collections; nested types are the one
 * list this class builds itself.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	internal class TypeDefinition : TypeBase, ITypeDefinition {
		internal IAssemblyName assemblyName;
		internal TypeReferenceCollection baseTypes;
		internal ITypeDefinition declaringType;
		internal string documentationComment;
		internal TypeMemberDefinitionCollection members;
		internal string name;
		internal string @namespace;
		internal INamespaceDeclaration namespaceDeclaration;
		internal TypeDefinitionCollection nestedTypes;
		internal IQualifiedName qualifiedName;
		internal SourceFileLocationCollection sourceFileLocations;

		/// <summary>
		/// Creates the list on first use, then opens it only for the add and relocks it;
		/// AddInternal inserts at the front, so the latest nested type comes first.
		/// </summary>
		internal void AddNestedType(ITypeDefinition nestedType) {
			if (nestedTypes == null)
				nestedTypes = new TypeDefinitionCollection() { IsReadOnlyCore = true };
			nestedTypes.IsReadOnlyCore = false;
			nestedTypes.AddInternal(nestedType);
			nestedTypes.IsReadOnlyCore = true;
		}
		public override IAssemblyName AssemblyName {
			get {
				return assemblyName;
			}
		}
		public ITypeReferenceCollection BaseTypes {
			get {
				if (baseTypes == null)
					return TypeReferenceCollection.Empty;
				return baseTypes;
			}
		}
		public ITypeDefinition DeclaringType {
			get {
				return declaringType;
			}
		}
		public string DocumentationComment {
			get {
				return documentationComment;
			}
		}
		public string FullName {
			get {
				// Nested types join the declaring type's full name with a plus sign, otherwise the
				// namespace is prefixed with a dot: Inner declared in Outer in namespace N gives
				// N.Outer+Inner. The reference check stops a type listed as its own declaring type
				// from recursing forever.
				if ((declaringType != null) && !object.ReferenceEquals(declaringType, this))
					return declaringType.FullName + "+" + Name;
				if (!string.IsNullOrEmpty(Namespace))
					return Namespace + "." + Name;
				return Name;
			}
		}
		/// <summary>
		/// The location is ignored; every call returns the one stored declaration.
		/// </summary>
		public INamespaceDeclaration GetNamespaceDeclaration(ISourceFileLocation location) {
			return namespaceDeclaration;
		}
		public bool IsAnonymous {
			get {
				return false;
			}
		}
		public bool IsNested {
			get {
				return declaringType != null;
			}
		}
		public override bool IsTypeDefinition {
			get {
				return true;
			}
		}
		public ITypeMemberDefinitionCollection Members {
			get {
				if (members == null)
					return TypeMemberDefinitionCollection.Empty;
				return members;
			}
		}
		public override string Name {
			get {
				return name;
			}
		}
		public string Namespace {
			get {
				return @namespace;
			}
		}
		public ITypeDefinitionCollection NestedTypes {
			get {
				if (nestedTypes == null)
					return TypeDefinitionCollection.Empty;
				return nestedTypes;
			}
		}
		public override IQualifiedName QualifiedName {
			get {
				return qualifiedName;
			}
		}
		public ISourceFileLocationCollection SourceFileLocations {
			get {
				if (sourceFileLocations == null)
					return SourceFileLocationCollection.Empty;
				return sourceFileLocations;
			}
		}
		public override string ToString() {
			return "TypeDefinition[FullName=" + FullName + "]";
		}
		public virtual ITypeParameterCollection TypeParameters {
			get {
				return TypeParameterCollection.Empty;
			}
		}
	}
}

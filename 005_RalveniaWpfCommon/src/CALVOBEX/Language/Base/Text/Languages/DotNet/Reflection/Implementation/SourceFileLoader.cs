using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using Ast = Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// Builds the reflection data of a source file from its AST: namespaces, types with their members,
	/// parameters and type parameters, each with its location in the file.
	/// </summary>
	internal class SourceFileLoader
	{
		private readonly IAssemblyName assemblyName;
		private readonly string sourceKey;
		private readonly bool isCaseSensitive;

		public SourceFileLoader(IAssemblyName assemblyName, string sourceKey, bool isCaseSensitive)
		{
			this.assemblyName = assemblyName;
			this.sourceKey = sourceKey;
			this.isCaseSensitive = isCaseSensitive;
		}

		/// <summary>Returns the source file with the top-level types declared in the compilation unit.</summary>
		public ISourceFile Load(CompilationUnit compilationUnit)
		{
			var types = new TypeDefinitionCollection();
			// A null compilation unit still yields a source file, with an empty read-only type
			// list.
			if (compilationUnit != null)
				LoadMembers(compilationUnit.Members, new Reflection.Implementation.NamespaceDeclaration(string.Empty, null), string.Empty, types);
			types.IsReadOnlyCore = true;
			return new SourceFile(sourceKey, types);
		}

		/// <summary>Returns the global qualified name of the type, such as <c>Global.Outer.Inner(Of T)</c>.</summary>
		public static IQualifiedName CreateQualifiedName(ITypeDefinition typeDef)
		{
			if (typeDef == null) return null;
			var identifiers = new List<ISimpleName>();
			// Walks from the innermost type outward, inserting at the front, so the result reads
			// outer to inner: Inner nested in Outer in namespace A.B gives Global.A.B.Outer.Inner.
			for (ITypeDefinition current = typeDef; current != null; current = current.DeclaringType)
			{
				// A constructed type names its type arguments. A definition uses its own type
				// parameter names as unqualified names.
				IQualifiedName[] typeArguments = (current.TypeArguments.Count > 0) ? current.TypeArguments.Select(a => a?.QualifiedName).ToArray()
					: current.TypeParameters.Select(p => (IQualifiedName)new QualifiedName(null, false, new SimpleName(p.Name))).ToArray();
				// Names built by CreateTypeDefinition end in a backtick and parameter count. They
				// pass through StripGenericParameterCountMark before becoming the simple name.
				identifiers.Insert(0, new SimpleName(BinaryAssemblyLoader.StripGenericParameterCountMark(current.Name), typeArguments));
				// Only the outermost type contributes its namespace. Empty parts are dropped, so
				// the global namespace adds nothing.
				if (current.DeclaringType == null)
					identifiers.InsertRange(0, (current.Namespace ?? string.Empty).Split('.').Where(part => part.Length > 0).Select(part => new SimpleName(part)));
			}
			return new QualifiedName(null, true, identifiers.ToArray());
		}

		public ITypeMemberDefinition CreateMemberDefinition(ITypeDefinition typeDef, ConstructorDeclaration decl)
		{
			// A constructor without a name node is named New.
			var def = new ConstructorDefinition() { name = decl.Name?.Text ?? "New" };
			InitializeMember(def, typeDef, decl, TypeMemberDefinitionBase.Flags.IsConstructor, decl.Name);
			def.parameters = CreateParameters(def, decl.Parameters);
			return def;
		}

		public ITypeMemberDefinition CreateMemberDefinition(ITypeDefinition typeDef, MethodDeclaration decl)
		{
			MethodDefinition def = decl.HasTypeParameters ? new GenericMethodDefinition() : new MethodDefinition();
			def.name = decl.Name?.Text;
			InitializeMember(def, typeDef, decl, TypeMemberDefinitionBase.Flags.IsMethod, decl.Name);
			if (def is GenericMethodDefinition genericDef)
			{
				// These flags are added after InitializeMember, which replaces the flags it is
				// given. Method type parameters belong to the method, so their declaring type is
				// null.
				genericDef.flags |= TypeMemberDefinitionBase.Flags.IsGenericMethod | TypeMemberDefinitionBase.Flags.IsGenericMethodDefinition;
				genericDef.typeParameters = CreateTypeParameters(decl.TypeParameters, null, genericDef);
			}
			def.parameters = CreateParameters(def, decl.Parameters);
			// A missing return type reads as System.Void, as for a Sub.
			def.returnType = CreateTypeReference(decl.ReturnType?.Type, "System", "Void");
			return def;
		}

		public ITypeMemberDefinition CreateMemberDefinition(ITypeDefinition typeDef, OperatorDeclaration decl)
		{
			var def = new OperatorDefinition() { name = decl.Operator.GetOverloadedOperatorMethodName() };
			// Operators pass no name node, so the navigation offset of the location is the
			// declaration start.
			InitializeMember(def, typeDef, decl, TypeMemberDefinitionBase.Flags.IsOperator, null);
			def.parameters = CreateParameters(def, decl.Parameters);
			// Without a declared type, operators, properties, fields and parameters fall back to
			// System.Object.
			def.returnType = CreateTypeReference(decl.ReturnType?.Type, "System", "Object");
			return def;
		}

		public ITypeMemberDefinition CreateMemberDefinition(ITypeDefinition typeDef, PropertyDeclaration decl)
		{
			var def = new PropertyDefinition() { name = decl.Name?.Text };
			InitializeMember(def, typeDef, decl, TypeMemberDefinitionBase.Flags.IsProperty, decl.Name);
			def.parameters = CreateParameters(def, decl.Parameters);
			def.returnType = CreateTypeReference(decl.Type?.Type, "System", "Object");
			return def;
		}

		/// <summary>
		/// Recurses into nested namespaces, carrying the dotted name: Namespace A holding Namespace
		/// B.C gives types in A.B.C. All top-level types land in the one flat result.
		/// </summary>
		private void LoadMembers(IEnumerable<IAstNode> members, Reflection.Implementation.NamespaceDeclaration namespaceDecl, string namespaceName, TypeDefinitionCollection result)
		{
			foreach (IAstNode member in members ?? Enumerable.Empty<IAstNode>())
			{
				switch (member)
				{
					// A namespace without a name is skipped together with all its members.
					case Ast.Implementation.NamespaceDeclaration nestedDecl when nestedDecl.Name != null:
						string name = string.Join(".", nestedDecl.Name.Identifiers.Select(i => i.Text));
						var childDecl = new Reflection.Implementation.NamespaceDeclaration(name, namespaceDecl);
						LoadMembers(nestedDecl.Body?.Members, childDecl, (namespaceName.Length > 0) ? namespaceName + "." + name : name, result);
						break;
					case UsingDirectiveSection section:
						// Only named imports without an alias become using directives of the
						// enclosing namespace declaration.
						foreach (Ast.Implementation.UsingDirective directive in section.Directives.Where(d => (d?.Name != null) && (d.Alias == null)))
							namespaceDecl.UsingDirectives.Add(new UsingDirective(directive.Name));
						break;
					case TypeDeclaration typeDecl:
						result.Add(CreateTypeDefinition(typeDecl, namespaceName, namespaceDecl, null));
						break;
				}
			}
		}

		private TypeDefinition CreateTypeDefinition(TypeDeclaration decl, string namespaceName, INamespaceDeclaration namespaceDecl, TypeDefinition declaringType)
		{
			// Type parameters are read only from classes, structures, interfaces and delegates.
			// Other kinds get an empty list.
			IList<Ast.Implementation.TypeParameter> typeParameters = (decl as ClassDeclaration)?.TypeParameters ?? (decl as StructureDeclaration)?.TypeParameters
				?? (decl as InterfaceDeclaration)?.TypeParameters ?? (decl as DelegateDeclaration)?.TypeParameters ?? new List<Ast.Implementation.TypeParameter>();
			TypeDefinition def = (typeParameters.Count > 0) ? new GenericTypeDefinition() : new TypeDefinition();
			// The name carries the parameter count: Foo(Of T, U) becomes Foo`2.
			def.name = (decl.Name?.Text ?? string.Empty) + ((typeParameters.Count > 0) ? "`" + typeParameters.Count : string.Empty);
			def.@namespace = namespaceName;
			def.assemblyName = assemblyName;
			def.declaringType = declaringType;
			def.namespaceDeclaration = namespaceDecl;
			def.documentationComment = decl.DocumentationComment?.Text;
			def.flags = GetTypeAccess(decl.Modifiers, declaringType != null) | GetTypeKind(decl.Kind);
			// A module is a sealed class that is also marked as a standard module.
			if ((decl as ClassDeclaration)?.IsModule == true)
				def.flags |= TypeBase.Flags.IsStandardModule | TypeBase.Flags.IsSealed;
			if (decl.Kind == TypeDeclarationKind.Structure || decl.Kind == TypeDeclarationKind.Enumeration || decl.Kind == TypeDeclarationKind.Delegate)
				def.flags |= TypeBase.Flags.IsSealed;
			if (def is GenericTypeDefinition genericDef)
			{
				def.flags |= TypeBase.Flags.IsGenericType | TypeBase.Flags.IsGenericTypeDefinition;
				genericDef.typeParameters = CreateTypeParameters(typeParameters, def, null);
			}
			def.sourceFileLocations = new SourceFileLocationCollection() { CreateLocation(decl, decl.Name) };
			def.sourceFileLocations.IsReadOnlyCore = true;
			def.baseTypes = CreateBaseTypes(decl);
			// Computed last among these, because CreateQualifiedName reads the name, namespace,
			// declaring type and type parameters set above.
			def.qualifiedName = CreateQualifiedName(def);

			var memberDefs = new TypeMemberDefinitionCollection();
			IEnumerable<IAstNode> members = (decl as ClassDeclaration)?.Body?.Members ?? (decl as StructureDeclaration)?.Body?.Members
				?? (decl as InterfaceDeclaration)?.Body?.Members ?? (decl as EnumerationDeclaration)?.Body?.Members ?? Enumerable.Empty<IAstNode>();
			foreach (IAstNode member in members)
			{
				// Nested types share this namespace and namespace declaration, and are kept apart
				// from the member list.
				if (member is TypeDeclaration nestedDecl)
					def.AddNestedType(CreateTypeDefinition(nestedDecl, namespaceName, namespaceDecl, def));
				else
					foreach (ITypeMemberDefinition memberDef in CreateMemberDefinitions(def, member))
					memberDefs.Add(memberDef);
			}
			// A delegate gets a public Invoke built from its signature. With no declaration behind
			// it, Invoke has no documentation or location.
			if (decl is DelegateDeclaration delegateDecl)
			{
				var invoke = new MethodDefinition() { name = "Invoke" };
				InitializeMember(invoke, def, null, TypeMemberDefinitionBase.Flags.IsMethod | TypeMemberDefinitionBase.Flags.IsPublic, null);
				invoke.parameters = CreateParameters(invoke, delegateDecl.Parameters);
				invoke.returnType = CreateTypeReference(delegateDecl.ReturnType?.Type, "System", "Void");
				memberDefs.Add(invoke);
			}
			memberDefs.IsReadOnlyCore = true;
			def.members = memberDefs;
			return def;
		}

		private IEnumerable<ITypeMemberDefinition> CreateMemberDefinitions(TypeDefinition typeDef, IAstNode member)
		{
			switch (member)
			{
				case ConstructorDeclaration decl: return new[] { CreateMemberDefinition(typeDef, decl) };
				case MethodDeclaration decl: return new[] { CreateMemberDefinition(typeDef, decl) };
				case OperatorDeclaration decl: return new[] { CreateMemberDefinition(typeDef, decl) };
				case PropertyDeclaration decl: return new[] { CreateMemberDefinition(typeDef, decl) };
				// One field is made per named declarator, and a constant is also literal and
				// static. ToList runs the projection once rather than on every enumeration.
				case FieldDeclaration decl:
					return decl.Declarators.Where(d => d?.Name != null).Select(d =>
					{
						var def = new FieldDefinition() { name = d.Name.Text };
						InitializeMember(def, typeDef, decl, TypeMemberDefinitionBase.Flags.IsField, d.Name);
						if (d.Kind == VariableDeclaratorKind.Constant) def.flags |= TypeMemberDefinitionBase.Flags.IsLiteral | TypeMemberDefinitionBase.Flags.IsStatic;
						def.returnType = CreateTypeReference(d.Type, "System", "Object");
						return (ITypeMemberDefinition)def;
					}).ToList();
				case EventDeclaration decl:
					return decl.Declarators.Where(d => d?.Name != null).Select(d =>
					{
						var def = new EventDefinition() { name = d.Name.Text };
						InitializeMember(def, typeDef, decl, TypeMemberDefinitionBase.Flags.IsEvent, d.Name);
						def.returnType = CreateTypeReference(decl.DelegateType, "System", "EventHandler");
						return (ITypeMemberDefinition)def;
					}).ToList();
				// Enum members are public static literal fields typed as the enum. This needs the
				// qualified name of the type, which is set before its members are built.
				case EnumerationMemberDeclaration decl when decl.Name != null:
					var enumMember = new FieldDefinition() { name = decl.Name.Text, returnType = typeDef.QualifiedName.CreateTypeReference() };
					InitializeMember(enumMember, typeDef, decl, TypeMemberDefinitionBase.Flags.IsField | TypeMemberDefinitionBase.Flags.IsPublic
						| TypeMemberDefinitionBase.Flags.IsStatic | TypeMemberDefinitionBase.Flags.IsLiteral, decl.Name);
					return new[] { enumMember };
				default:
					return Enumerable.Empty<ITypeMemberDefinition>();
			}
		}

		/// <summary>Sets the declaring type, kind and modifier flags, documentation and location of a member.</summary>
		private void InitializeMember(TypeMemberDefinitionBase def, ITypeDefinition typeDef, TypeMemberDeclaration decl, TypeMemberDefinitionBase.Flags kindFlags, IAstNode nameNode)
		{
			def.declaringType = typeDef;
			def.flags = kindFlags;
			// Without a declaration, only the declaring type and kind flags are set.
			if (decl != null)
			{
				Ast.Modifiers modifiers = decl.Modifiers;
				// Access is derived only when the kind flags hold none, so the synthetic Invoke
				// keeps IsPublic. FamilyOrAssembly maps to both IsFamily and IsAssembly, and no
				// access modifier maps to Public.
				if ((kindFlags & TypeMemberDefinitionBase.Flags.AccessMask) == 0)
					def.flags |= ((modifiers & Ast.Modifiers.FamilyOrAssembly) == Ast.Modifiers.FamilyOrAssembly) ? TypeMemberDefinitionBase.Flags.IsFamily | TypeMemberDefinitionBase.Flags.IsAssembly
						: ((modifiers & Ast.Modifiers.Family) != 0) ? TypeMemberDefinitionBase.Flags.IsFamily
						: ((modifiers & Ast.Modifiers.Assembly) != 0) ? TypeMemberDefinitionBase.Flags.IsAssembly
						: ((modifiers & Ast.Modifiers.Private) != 0) ? TypeMemberDefinitionBase.Flags.IsPrivate : TypeMemberDefinitionBase.Flags.IsPublic;
				if ((modifiers & Ast.Modifiers.Static) != 0) def.flags |= TypeMemberDefinitionBase.Flags.IsStatic;
				if ((modifiers & Ast.Modifiers.ReadOnly) != 0) def.flags |= TypeMemberDefinitionBase.Flags.IsReadOnly;
				if ((modifiers & Ast.Modifiers.Async) != 0) def.flags |= TypeMemberDefinitionBase.Flags.IsAsync;
				def.documentationComment = decl.DocumentationComment?.Text;
				def.sourceFileLocation = CreateLocation(decl, nameNode);
			}
		}

		private ParameterDefinitionCollection CreateParameters(ITypeMemberDefinition declaringMember, IEnumerable<ParameterDeclaration> parameters)
		{
			var result = new ParameterDefinitionCollection();
			foreach (ParameterDeclaration parameter in parameters ?? Enumerable.Empty<ParameterDeclaration>())
			{
				if (parameter == null) continue;
				var def = new ParameterDefinition()
				{
					declaringMember = declaringMember,
					name = parameter.Name?.Text,
					type = CreateTypeReference(parameter.Type, "System", "Object"),
					sourceFileLocation = CreateLocation(parameter, parameter.Name),
				};
				if ((parameter.Modifiers & ParameterModifiers.ByReference) != 0) def.flags |= ParameterDefinition.Flags.IsByReference;
				if ((parameter.Modifiers & ParameterModifiers.Output) != 0) def.flags |= ParameterDefinition.Flags.IsOutput;
				if ((parameter.Modifiers & ParameterModifiers.Optional) != 0) def.flags |= ParameterDefinition.Flags.IsOptional;
				if ((parameter.Modifiers & ParameterModifiers.ParameterArray) != 0) def.flags |= ParameterDefinition.Flags.IsParameterArray;
				result.Add(def);
			}
			result.IsReadOnlyCore = true;
			return result;
		}

		private TypeParameterCollection CreateTypeParameters(IList<Ast.Implementation.TypeParameter> typeParameters, ITypeDefinition declaringType, ITypeMemberDefinition declaringMember)
		{
			var result = new TypeParameterCollection();
			// Each type parameter's position is its index in the declaration. Null constraints are
			// skipped.
			for (int i = 0; i < typeParameters.Count; i++)
			{
				var baseTypes = new TypeReferenceCollection();
				foreach (Ast.Implementation.QualifiedName constraint in typeParameters[i].TypeConstraints.Where(c => c != null))
					baseTypes.Add(constraint.CreateTypeReference());
				baseTypes.IsReadOnlyCore = true;
				result.Add(new TypeParameter() { name = typeParameters[i].Name, declaringType = declaringType, declaringMember = declaringMember, typeParameterPosition = i, baseTypes = baseTypes });
			}
			result.IsReadOnlyCore = true;
			return result;
		}

		private TypeReferenceCollection CreateBaseTypes(TypeDeclaration decl)
		{
			IEnumerable<Ast.Implementation.QualifiedName> declared = (decl as ClassDeclaration)?.BaseTypes ?? (decl as StructureDeclaration)?.BaseTypes
				?? (decl as InterfaceDeclaration)?.BaseTypes ?? Enumerable.Empty<Ast.Implementation.QualifiedName>();
			var result = new TypeReferenceCollection();
			foreach (Ast.Implementation.QualifiedName baseType in declared.Where(b => b != null))
				result.Add(baseType.CreateTypeReference());
			// Classes without declared base types get System.Object at the front, and structures
			// get System.ValueType there. Enumerations and delegates get System.Enum and
			// System.MulticastDelegate. Interfaces get no implicit base.
			if ((decl.Kind == TypeDeclarationKind.Class) && !((decl as ClassDeclaration)?.HasBaseTypes ?? false))
				result.Insert(0, CreateTypeReference(null, "System", "Object"));
			else if (decl.Kind == TypeDeclarationKind.Structure)
				result.Insert(0, CreateTypeReference(null, "System", "ValueType"));
			else if (decl.Kind == TypeDeclarationKind.Enumeration)
				result.Add(CreateTypeReference(null, "System", "Enum"));
			else if (decl.Kind == TypeDeclarationKind.Delegate)
				result.Add(CreateTypeReference(null, "System", "MulticastDelegate"));
			result.IsReadOnlyCore = true;
			return result;
		}

		/// <summary>Returns a reference to the named type, or to the global fallback type when there is no name.</summary>
		private static ITypeReference CreateTypeReference(IQualifiedName name, string fallbackNamespace, string fallbackName) =>
			(name ?? new QualifiedName(null, true, new SimpleName(fallbackNamespace), new SimpleName(fallbackName))).CreateTypeReference();

		/// <summary>
		/// Missing offsets fall back to zero or to the start offset. The navigation offset is the
		/// name when there is one, else the declaration start.
		/// </summary>
		private ISourceFileLocation CreateLocation(IAstNode node, IAstNode nameNode) =>
			new SourceFileLocation(sourceKey, new TextRange(node.StartOffset ?? 0, node.EndOffset ?? node.StartOffset ?? 0), nameNode?.StartOffset ?? node.StartOffset);

		private static TypeBase.Flags GetTypeKind(TypeDeclarationKind kind)
		{
			switch (kind)
			{
				case TypeDeclarationKind.Structure: return TypeBase.Flags.IsStructure;
				case TypeDeclarationKind.Interface: return TypeBase.Flags.IsInterface | TypeBase.Flags.IsAbstract;
				case TypeDeclarationKind.Enumeration: return TypeBase.Flags.IsEnumeration;
				case TypeDeclarationKind.Delegate: return TypeBase.Flags.IsDelegate;
				// Modules and any other kind are classes. Interfaces are also abstract.
				default: return TypeBase.Flags.IsClass;
			}
		}

		/// <summary>Returns the access flag; a type without an access modifier is Friend at namespace level and Public when nested.</summary>
		private static TypeBase.Flags GetTypeAccess(Ast.Modifiers modifiers, bool isNested)
		{
			// Tested first, as a full-mask match, ahead of the single access modifiers.
			if ((modifiers & Ast.Modifiers.FamilyOrAssembly) == Ast.Modifiers.FamilyOrAssembly) return TypeBase.Flags.IsFamilyOrAssembly;
			if ((modifiers & Ast.Modifiers.Family) != 0) return TypeBase.Flags.IsFamily;
			if ((modifiers & Ast.Modifiers.Assembly) != 0) return TypeBase.Flags.IsAssembly;
			if ((modifiers & Ast.Modifiers.Private) != 0) return TypeBase.Flags.IsPrivate;
			if ((modifiers & Ast.Modifiers.Public) != 0) return TypeBase.Flags.IsPublic;
			return isNested ? TypeBase.Flags.IsPublic : TypeBase.Flags.IsAssembly;
		}
	}
}

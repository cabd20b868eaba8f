using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>Reads the types of a loaded assembly into reflection-model type definitions.</summary>
	internal static class BinaryAssemblyLoader
	{
		/// <summary>
		/// DeclaredOnly keeps inherited members out, so each member is listed once, on the type
		/// that declares it. Non-public members are read too and filtered later by access.
		/// </summary>
		private const BindingFlags DeclaredMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

		/// <summary>Returns the name without its generic parameter count mark, so <c>List`1</c> becomes <c>List</c>.</summary>
		internal static string StripGenericParameterCountMark(string name)
		{
			// A null name gives -1 and is returned unchanged. Example: Dictionary`2 becomes
			// Dictionary, and a name without a backtick is returned as it is.
			int index = name?.IndexOf('`') ?? -1;
			return (index >= 0) ? name.Substring(0, index) : name;
		}

		/// <summary>Moves every nested type of the list into its declaring type's nested types, so the list keeps the top-level types only.</summary>
		internal static void UpdateNestedTypeCollections(IList<ITypeDefinition> typeDefs)
		{
			// Walks backward so that RemoveAt(i) does not shift the entries still to be visited.
			for (int i = typeDefs.Count - 1; i >= 0; i--)
			{
				// Types whose declaring type is null or not a TypeDefinition stay in the list as
				// top-level types.
				if ((typeDefs[i] is TypeDefinition typeDef) && (typeDef.declaringType is TypeDefinition declaringType))
				{
					// The Contains check keeps a nested type from being added twice to its
					// declaring type.
					if (!declaringType.NestedTypes.Contains(typeDef))
						declaringType.AddNestedType(typeDef);
					typeDefs.RemoveAt(i);
				}
			}
		}

		/// <summary>Reads the exported types of the assembly; types that fail to load are left out and mark the result as having load errors.</summary>
		internal static IBinaryAssembly Load(Assembly assembly, IAssemblyName assemblyName, IBinaryAssemblyMetadata metadata)
		{
			// When no name is given, one is built from the loaded assembly's own name.
			assemblyName ??= new AssemblyName(assembly.GetName());
			bool hasLoadErrors = false;
			Type[] types;
			// ReflectionTypeLoadException still carries the types that did load, with nulls for
			// the rest. The public ones are kept and the result is flagged as incomplete.
			try { types = assembly.GetExportedTypes(); }
			catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => (t != null) && (t.IsPublic || t.IsNestedPublic)).ToArray(); hasLoadErrors = true; }
			catch (Exception ex) when (ex is NotSupportedException || ex is FileNotFoundException || ex is FileLoadException || ex is TypeLoadException) { types = Type.EmptyTypes; hasLoadErrors = true; }

			// All definitions are created before any is filled, so FillTypeDefinition can find a
			// declaring type's definition whatever the order.
			var typeDefs = types.ToDictionary(t => t, t => CreateTypeDefinition(t, assemblyName));
			foreach (KeyValuePair<Type, TypeDefinition> pair in typeDefs)
			{
				// A failure in one type leaves its definition partly filled but keeps the rest of
				// the assembly. Only the listed exception types are caught.
				try { FillTypeDefinition(pair.Key, pair.Value, typeDefs); }
				catch (Exception ex) when (ex is TypeLoadException || ex is FileNotFoundException || ex is FileLoadException || ex is NotSupportedException) { hasLoadErrors = true; }
			}
			// The list starts with every type, nested ones included. UpdateNestedTypeCollections
			// then moves the nested ones under their declaring types.
			List<ITypeDefinition> globalTypes = typeDefs.Values.Cast<ITypeDefinition>().ToList();
			UpdateNestedTypeCollections(globalTypes);

			var references = new BinaryAssemblyReferenceCollection();
			foreach (System.Reflection.AssemblyName reference in assembly.GetReferencedAssemblies())
				references.Add(new BinaryAssemblyReference(new AssemblyName(reference)));
			// The reference list is marked read-only once filled, as the other collections built
			// here are.
			references.IsReadOnlyCore = true;
			return new BinaryAssembly(assemblyName, metadata, references, globalTypes, hasLoadErrors);
		}

		private static TypeDefinition CreateTypeDefinition(Type type, IAssemblyName assemblyName)
		{
			// Open generic types get a GenericTypeDefinition so that FillTypeDefinition can attach
			// their type parameters.
			TypeDefinition def = type.IsGenericTypeDefinition ? new GenericTypeDefinition() : new TypeDefinition();
			// type.Name keeps the backtick mark, such as List`1. CreateQualifiedName strips it for
			// the qualified name.
			def.name = type.Name;
			def.@namespace = type.Namespace ?? string.Empty;
			def.assemblyName = assemblyName;
			// The test order matters. Enums are value types, so IsEnum must be checked before
			// IsValueType, and delegates are classes, so they are tested before the class
			// fallback.
			def.flags = type.IsEnum ? TypeBase.Flags.IsEnumeration : type.IsValueType ? TypeBase.Flags.IsStructure : type.IsInterface ? TypeBase.Flags.IsInterface
				: typeof(Delegate).IsAssignableFrom(type) ? TypeBase.Flags.IsDelegate : TypeBase.Flags.IsClass;
			// Anything not public, protected-or-internal, protected or private falls to
			// IsAssembly. That covers non-public top-level types and nested internal or
			// protected-and-internal ones.
			def.flags |= (type.IsPublic || type.IsNestedPublic) ? TypeBase.Flags.IsPublic : type.IsNestedFamORAssem ? TypeBase.Flags.IsFamilyOrAssembly
				: type.IsNestedFamily ? TypeBase.Flags.IsFamily : type.IsNestedPrivate ? TypeBase.Flags.IsPrivate : TypeBase.Flags.IsAssembly;
			if (type.IsAbstract) def.flags |= TypeBase.Flags.IsAbstract;
			if (type.IsSealed) def.flags |= TypeBase.Flags.IsSealed;
			if (type.IsGenericType) def.flags |= TypeBase.Flags.IsGenericType;
			if (type.IsGenericTypeDefinition) def.flags |= TypeBase.Flags.IsGenericTypeDefinition;
			// Attributes are matched by full name through the custom attribute data, so the
			// attribute types are never instantiated.
			if (HasAttribute(type, "System.ObsoleteAttribute")) def.flags |= TypeBase.Flags.IsObsolete;
			if (HasAttribute(type, "System.Runtime.CompilerServices.ExtensionAttribute")) def.flags |= TypeBase.Flags.IsExtension;
			if (HasAttribute(type, "Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute")) def.flags |= TypeBase.Flags.IsStandardModule;
			return def;
		}

		private static void FillTypeDefinition(Type type, TypeDefinition def, IDictionary<Type, TypeDefinition> typeDefs)
		{
			// Only a declaring type that was itself read is linked. Otherwise declaringType stays
			// unset and the type remains top-level.
			if ((type.DeclaringType != null) && typeDefs.TryGetValue(type.DeclaringType, out TypeDefinition declaringDef))
				def.declaringType = declaringDef;
			if (def is GenericTypeDefinition genericDef)
				genericDef.typeParameters = CreateTypeParameters(type.GetGenericArguments().Skip(type.DeclaringType?.GetGenericArguments().Length ?? 0), def, null);
			def.qualifiedName = CreateQualifiedName(type);

			var baseTypes = new TypeReferenceCollection();
			// The base class comes first, then every interface, including those inherited through
			// the base class.
			if (type.BaseType != null) baseTypes.Add(CreateTypeReference(type.BaseType));
			foreach (Type interfaceType in type.GetInterfaces()) baseTypes.Add(CreateTypeReference(interfaceType));
			baseTypes.IsReadOnlyCore = true;
			def.baseTypes = baseTypes;

			var members = new TypeMemberDefinitionCollection();
			foreach (MemberInfo member in type.GetMembers(DeclaredMembers))
			{
				TypeMemberDefinitionBase memberDef = CreateMemberDefinition(member, def);
				// Null means the member is left out: an accessor, a special-name field, another
				// member kind, or a member other assemblies can't reach.
				if (memberDef != null) members.Add(memberDef);
			}
			members.IsReadOnlyCore = true;
			def.members = members;
		}

		private static TypeMemberDefinitionBase CreateMemberDefinition(MemberInfo member, TypeDefinition declaringType)
		{
			TypeMemberDefinitionBase def;
			MethodBase accessMethod;
			switch (member)
			{
				case ConstructorInfo constructor:
					var constructorDef = new ConstructorDefinition() { flags = TypeMemberDefinitionBase.Flags.IsConstructor };
					constructorDef.parameters = CreateParameters(constructor.GetParameters(), constructorDef);
					(def, accessMethod) = (constructorDef, constructor);
					break;
				// Special-name methods are skipped except op_ ones, which drops property and event
				// accessors but keeps operator overloads.
				case MethodInfo method when !method.IsSpecialName || method.Name.StartsWith("op_", StringComparison.Ordinal):
					MethodDefinition methodDef = method.IsSpecialName ? new OperatorDefinition() : method.IsGenericMethodDefinition ? new GenericMethodDefinition() : new MethodDefinition();
					methodDef.flags = method.IsSpecialName ? TypeMemberDefinitionBase.Flags.IsOperator : TypeMemberDefinitionBase.Flags.IsMethod;
					if (methodDef is GenericMethodDefinition genericDef)
					{
						genericDef.flags |= TypeMemberDefinitionBase.Flags.IsGenericMethod | TypeMemberDefinitionBase.Flags.IsGenericMethodDefinition;
						genericDef.typeParameters = CreateTypeParameters(method.GetGenericArguments(), null, genericDef);
					}
					methodDef.parameters = CreateParameters(method.GetParameters(), methodDef);
					methodDef.returnType = CreateTypeReference(method.ReturnType);
					if (HasAttribute(method, "System.Runtime.CompilerServices.ExtensionAttribute")) methodDef.flags |= TypeMemberDefinitionBase.Flags.IsExtension;
					if (method.IsAbstract) methodDef.flags |= TypeMemberDefinitionBase.Flags.IsAbstract;
					// A virtual method marked final, such as a sealed override or an implicit
					// interface implementation, is not flagged virtual.
					if (method.IsVirtual && !method.IsFinal) methodDef.flags |= TypeMemberDefinitionBase.Flags.IsVirtual;
					(def, accessMethod) = (methodDef, method);
					break;
				case PropertyInfo property:
					var propertyDef = new PropertyDefinition() { flags = TypeMemberDefinitionBase.Flags.IsProperty };
					propertyDef.parameters = CreateParameters(property.GetIndexParameters(), propertyDef);
					propertyDef.returnType = CreateTypeReference(property.PropertyType);
					// Read-only and write-only depend on whether an accessor exists, not on its
					// access, so a private setter still counts as writable.
					if (!property.CanWrite) propertyDef.flags |= TypeMemberDefinitionBase.Flags.IsReadOnly;
					if (!property.CanRead) propertyDef.flags |= TypeMemberDefinitionBase.Flags.IsWriteOnly;
					(def, accessMethod) = (propertyDef, property.GetMethod ?? property.SetMethod);
					break;
				// Special-name fields, such as an enum's underlying value field, are skipped.
				case FieldInfo field when !field.IsSpecialName:
					var fieldDef = new FieldDefinition() { flags = TypeMemberDefinitionBase.Flags.IsField, returnType = CreateTypeReference(field.FieldType) };
					if (field.IsLiteral) fieldDef.flags |= TypeMemberDefinitionBase.Flags.IsLiteral;
					if (field.IsInitOnly) fieldDef.flags |= TypeMemberDefinitionBase.Flags.IsReadOnly;
					def = fieldDef;
					// Fields carry their own access, so it is set right here and accessMethod
					// stays null.
					accessMethod = null;
					// Protected-or-internal sets both the Family and the Assembly bits.
					def.flags |= field.IsPublic ? TypeMemberDefinitionBase.Flags.IsPublic : field.IsFamilyOrAssembly ? TypeMemberDefinitionBase.Flags.IsFamily | TypeMemberDefinitionBase.Flags.IsAssembly
						: field.IsFamily ? TypeMemberDefinitionBase.Flags.IsFamily : field.IsAssembly ? TypeMemberDefinitionBase.Flags.IsAssembly : TypeMemberDefinitionBase.Flags.IsPrivate;
					if (field.IsStatic) def.flags |= TypeMemberDefinitionBase.Flags.IsStatic;
					break;
				case EventInfo eventInfo:
					(def, accessMethod) = (new EventDefinition() { flags = TypeMemberDefinitionBase.Flags.IsEvent, returnType = CreateTypeReference(eventInfo.EventHandlerType) }, eventInfo.AddMethod);
					break;
				default:
					return null;
			}
			// Only fields leave accessMethod null here, since they set their access above.
			if (accessMethod != null)
			{
				def.flags |= accessMethod.IsPublic ? TypeMemberDefinitionBase.Flags.IsPublic : accessMethod.IsFamilyOrAssembly ? TypeMemberDefinitionBase.Flags.IsFamily | TypeMemberDefinitionBase.Flags.IsAssembly
					: accessMethod.IsFamily ? TypeMemberDefinitionBase.Flags.IsFamily : accessMethod.IsAssembly ? TypeMemberDefinitionBase.Flags.IsAssembly : TypeMemberDefinitionBase.Flags.IsPrivate;
				if (accessMethod.IsStatic) def.flags |= TypeMemberDefinitionBase.Flags.IsStatic;
			}
			// Only members a referencing assembly can reach are kept.
			if ((def.flags & (TypeMemberDefinitionBase.Flags.IsPublic | TypeMemberDefinitionBase.Flags.IsFamily)) == 0)
				return null;
			// Name and declaring type are set only on members that passed the access filter.
			def.name = member.Name;
			def.declaringType = declaringType;
			if (HasAttribute(member, "System.ObsoleteAttribute")) def.flags |= TypeMemberDefinitionBase.Flags.IsObsolete;
			return def;
		}

		private static ParameterDefinitionCollection CreateParameters(ParameterInfo[] parameters, ITypeMemberDefinition declaringMember)
		{
			var result = new ParameterDefinitionCollection();
			foreach (ParameterInfo parameter in parameters)
			{
				var def = new ParameterDefinition() { declaringMember = declaringMember, name = parameter.Name, type = CreateTypeReference(parameter.ParameterType) };
				// An out by-ref parameter becomes IsOutput and any other by-ref one IsByReference.
				// CreateQualifiedName unwraps the by-ref type, so the reference names the element
				// type.
				if (parameter.ParameterType.IsByRef) def.flags |= parameter.IsOut ? ParameterDefinition.Flags.IsOutput : ParameterDefinition.Flags.IsByReference;
				if (parameter.IsOptional) def.flags |= ParameterDefinition.Flags.IsOptional;
				// Only the first parameter of a method carrying ExtensionAttribute is marked as
				// the extended one.
				if (HasAttribute(parameter.Member, "System.Runtime.CompilerServices.ExtensionAttribute") && (parameter.Position == 0)) def.flags |= ParameterDefinition.Flags.IsExtension;
				// ParamArrayAttribute on the parameter marks a params array.
				if (parameter.GetCustomAttributesData().Any(a => a.AttributeType.FullName == "System.ParamArrayAttribute")) def.flags |= ParameterDefinition.Flags.IsParameterArray;
				result.Add(def);
			}
			result.IsReadOnlyCore = true;
			return result;
		}

		/// <summary>
		/// Callers set exactly one of the two owners: declaringType for generic types,
		/// declaringMember for generic methods.
		/// </summary>
		private static TypeParameterCollection CreateTypeParameters(IEnumerable<Type> genericArguments, ITypeDefinition declaringType, ITypeMemberDefinition declaringMember)
		{
			var result = new TypeParameterCollection();
			foreach (Type argument in genericArguments)
			{
				var baseTypes = new TypeReferenceCollection();
				foreach (Type constraint in argument.GetGenericParameterConstraints()) baseTypes.Add(CreateTypeReference(constraint));
				baseTypes.IsReadOnlyCore = true;
				// GenericParameterPosition counts across the declaring types' parameters too, so a
				// nested type's first own parameter can have a position above zero.
				result.Add(new TypeParameter() { name = argument.Name, declaringType = declaringType, declaringMember = declaringMember,
					typeParameterPosition = argument.GenericParameterPosition, attributes = argument.GenericParameterAttributes, baseTypes = baseTypes });
			}
			result.IsReadOnlyCore = true;
			return result;
		}

		/// <summary>Returns the global qualified name of the type: namespace, declaring types and name, with type arguments, array ranks and pointer levels.</summary>
		private static IQualifiedName CreateQualifiedName(Type type)
		{
			// Arrays and pointers are peeled off to reach the element type. Ranks go in front, so
			// typeof(int[][,]), named Int32[,][], gives ranks [2, 1].
			int pointerLevel = 0;
			var ranks = new List<int>();
			while (type.HasElementType)
			{
				if (type.IsArray) ranks.Insert(0, type.GetArrayRank());
				else if (type.IsPointer) pointerLevel++;
				type = type.GetElementType();
			}
			// A generic parameter is named alone, with no namespace, and is not globally
			// qualified.
			if (type.IsGenericParameter)
				return new QualifiedName(null, false, ranks.ToArray(), pointerLevel, new SimpleName(type.Name));

			var identifiers = new List<ISimpleName>();
			// The innermost type's GetGenericArguments holds every argument, outer types' first.
			// Each level takes its own slice from the end.
			Type[] arguments = type.GetGenericArguments();
			int used = arguments.Length;
			for (Type current = type; current != null; current = current.DeclaringType)
			{
				// Example: for Outer<int>.Inner<string>, Inner owns 2 - 1 = 1 argument (string),
				// and Outer owns 1 (int).
				int ownCount = current.GetGenericArguments().Length - (current.DeclaringType?.GetGenericArguments().Length ?? 0);
				IQualifiedName[] ownArguments = arguments.Skip(used - ownCount).Take(ownCount).Select(CreateQualifiedName).ToArray();
				used -= ownCount;
				// Each level is inserted at the front, so the outermost declaring type ends up
				// first.
				identifiers.Insert(0, new SimpleName(StripGenericParameterCountMark(current.Name), ownArguments));
			}
			// Namespace parts go in front, and an empty or missing namespace adds none. Example:
			// List<int> yields System, Collections, Generic, List<Int32>.
			identifiers.InsertRange(0, (type.Namespace ?? string.Empty).Split('.').Where(p => p.Length > 0).Select(p => new SimpleName(p)));
			return new QualifiedName(null, true, ranks.ToArray(), pointerLevel, identifiers.ToArray());
		}

		private static ITypeReference CreateTypeReference(Type type) =>
			new TypeReference() { qualifiedName = CreateQualifiedName(type), assemblyName = type.IsGenericParameter ? null : new AssemblyName(type.Assembly.GetName()) };

		/// <summary>
		/// Only full names are compared, so an attribute of that name from any assembly matches.
		/// </summary>
		private static bool HasAttribute(MemberInfo member, string attributeFullName) =>
			member.GetCustomAttributesData().Any(a => a.AttributeType.FullName == attributeFullName);
	}
}

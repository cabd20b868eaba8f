using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
  /// <summary>
  /// Provides serialization and deserialization support for an
  /// <see cref="IBinaryAssembly"/>.
  /// </summary>
  public class BinaryAssemblySerializer {

    private const string FileHeader = "Actipro Software .NET Languages Add-on Reflection Data";
    private const int SerializerVersion = 1028;

    private enum SerializedTypeKind {
      TypeReference,
      TypeDefinition,
      GenericTypeDefinition,
      TypeParameter
    }

    private class SerializationData {

      private Dictionary<string, IAssemblyName> cachedAssemblyNames = new Dictionary<string, IAssemblyName>();
      private Dictionary<string, IQualifiedName> cachedQualifiedNames = new Dictionary<string, IQualifiedName>();
      private Dictionary<string, ISimpleName> cachedSimpleNames = new Dictionary<string, ISimpleName>();
      private Dictionary<string, string> cachedStrings = new Dictionary<string, string>();
      private Dictionary<ITypeReference, int> typeToIndexMappings = new Dictionary<ITypeReference, int>();
      private IList<TypeReferenceData> types = new List<TypeReferenceData>();

      /// <summary>
      /// Gets the types list.
      /// </summary>
      public IList<TypeReferenceData> Types {
        get {
          return this.types;
        }
      }

      /// <summary>
      /// Adds a new type to the data set of the given kind.
      /// </summary>
      /// <param name="kind">The kind of type to create.</param>
      /// <returns>The new reference data.</returns>
      public TypeReferenceData AddForKind(SerializedTypeKind kind) {
        // Create the type object
        ITypeReference typeRef = null;
        // Kinds not listed, including TypeReference and any unknown value, become a plain
        // TypeReference.
        switch (kind) {
          case SerializedTypeKind.GenericTypeDefinition:
            typeRef = new GenericTypeDefinition();
            break;
          case SerializedTypeKind.TypeDefinition:
            typeRef = new TypeDefinition();
            break;
          case SerializedTypeKind.TypeParameter:
            typeRef = new TypeParameter();
            break;
          default:
            typeRef = new TypeReference();
            break;
        }

        // Add to the data set
        return this.AddType(typeRef);
      }

      /// <summary>
      /// Adds a new type to the data set.
      /// </summary>
      /// <param name="typeRef">The type reference.</param>
      /// <returns>The new reference data.</returns>
      public TypeReferenceData AddType(ITypeReference typeRef) {
        var newRef = new TypeReferenceData() {
          ReferenceIndex = this.types.Count,
          Type = typeRef
        };

        this.types.Add(newRef);
        // The index is assigned as the current count, so indexes are dense and start at 0. Adding
        // the same reference again creates a second entry and remaps the reference to the newer
        // index.
        this.typeToIndexMappings[typeRef] = newRef.ReferenceIndex;

        return newRef;
      }

      /// <summary>
      /// Gets an assembly name from a full name.
      /// </summary>
      /// <param name="fullName">The full name.</param>
      /// <returns>The assembly name.</returns>
      public IAssemblyName GetAssemblyName(string fullName) {
        if (fullName != null) {
          // The parsed name is cached by its full text, so each distinct assembly name is parsed
          // only once per load.
          if (!this.cachedAssemblyNames.TryGetValue(fullName, out IAssemblyName result)) {
            result = AssemblyName.ParseFullName(fullName);
            this.cachedAssemblyNames[fullName] = result;
          }

          return result;
        }

        return null;
      }

      /// <summary>
      /// Gets a cached qualified name from a temporary name.
      /// </summary>
      /// <param name="qualifiedName">The qualified name.</param>
      /// <returns>The qualified name.</returns>
      public IQualifiedName GetQualifiedName(IQualifiedName qualifiedName) {
        if (qualifiedName != null) {
          // Names are shared by their string form. The first instance seen for a given text is
          // kept, and later equal names return that instance, so the deserialized graph reuses one
          // object per distinct name.
          string key = qualifiedName.ToString();
          if (!this.cachedQualifiedNames.TryGetValue(key, out IQualifiedName result)) {
            result = qualifiedName;
            this.cachedQualifiedNames[key] = result;
          }

          return result;
        }

        return qualifiedName;
      }

      /// <summary>
      /// Gets a cached simple name from a temporary name.
      /// </summary>
      /// <param name="simpleName">The simple name.</param>
      /// <returns>The simple name.</returns>
      public ISimpleName GetSimpleName(ISimpleName simpleName) {
        if (simpleName != null) {
          string key = simpleName.ToString();
          if (!this.cachedSimpleNames.TryGetValue(key, out ISimpleName result)) {
            result = simpleName;
            this.cachedSimpleNames[key] = result;
          }

          return result;
        }

        return simpleName;
      }

      /// <summary>
      /// Gets a cached string from a temporary string.
      /// </summary>
      /// <param name="text">The text to get the cached string of.</param>
      /// <returns>A cached string.</returns>
      public string GetString(string text) {
        if (text != null) {
          // Interning is limited to this load, so repeated identifiers such as parameter names
          // share one string instance.
          if (!this.cachedStrings.TryGetValue(text, out string result)) {
            result = text;
            this.cachedStrings[result] = result;
          }

          return result;
        }

        return null;
      }

      /// <summary>
      /// Gets the type reference with the given index.
      /// </summary>
      /// <param name="index">The type index.</param>
      /// <returns>The type reference at the corresponding index.</returns>
      public ITypeReference GetType(int index) {
        // An index of -1, which the writer uses for a null type, or any index out of range, gives
        // null. Callers then leave the slot null or skip it.
        if ((index >= 0) && (index < this.types.Count))
          return this.types[index].Type;

        return null;
      }

      /// <summary>
      /// Gets the data container data for the given type reference.
      /// </summary>
      /// <param name="typeRef">The type reference.</param>
      /// <returns>The container for serialization data.</returns>
      public TypeReferenceData GetTypeData(ITypeReference typeRef) {
        // See if a mapping already exists for the type reference...get data if found, otherwise add it
        if (this.typeToIndexMappings.TryGetValue(typeRef, out int index))
          return this.types[index];

        return this.AddType(typeRef);
      }
    }

    private class TypeReferenceData {

      /// <summary>
      /// Gets the serialized kind of the type.
      /// </summary>
      public SerializedTypeKind Kind {
        // The kind is derived from the object's flags, not stored. A type parameter wins over the
        // other checks, and a generic definition is distinguished from a non-generic one by
        // IsGenericType.
        get {
          if (this.Type != null) {
            if (this.Type.IsTypeParameter)
              return SerializedTypeKind.TypeParameter;
            if (this.Type.IsTypeDefinition)
              return this.Type.IsGenericType ? SerializedTypeKind.GenericTypeDefinition : SerializedTypeKind.TypeDefinition;
          }
          return SerializedTypeKind.TypeReference;
        }
      }

      /// <summary>
      /// Gets or sets the index of the type reference within the collection.
      /// </summary>
      public int ReferenceIndex { get; set; }

      /// <summary>
      /// Gets or sets the type reference.
      /// </summary>
      public ITypeReference Type { get; set; }
    }

    /// <summary>
    /// Returns a new assembly reference collection based on the given assembly names.
    /// </summary>
    /// <param name="referencedAssemblyNames">The assembly names to base the result on.</param>
    /// <returns>The new assembly reference collection.</returns>
    private static IBinaryAssemblyReferenceCollection CreateAssemblyReferences(IEnumerable<IAssemblyName> referencedAssemblyNames) {
      var result = new BinaryAssemblyReferenceCollection();

      if (referencedAssemblyNames != null) {
        // LINQ ordering is stable, so the second OrderBy sorts by name while keeping descending
        // version order among equal names. For example, A 2.0, B 1.0 and A 1.0 come out as A 2.0,
        // A 1.0, B 1.0. A null entry would throw inside the key selector before the null check
        // below is reached.
        foreach (var an in referencedAssemblyNames.OrderByDescending((an) => {
                                                                       return an.Version;
                                                                     }).OrderBy((an) => {
                                                                                  return an.Name;
                                                                                })) {
          if (an != null) {
            var assemblyRef = new BinaryAssemblyReference(an);
            result.Add(assemblyRef);
          }
        }
      }

      // The collection is made read-only only after it has been filled.
      result.IsReadOnlyCore = true;

      return result;
    }

    /// <summary>
    /// Deserializes a <see cref="ConstructorDefinition"/>.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="name">The member name.</param>
    /// <param name="flags">The flags.</param>
    /// <returns>The new member definition.</returns>
    private static ITypeMemberDefinition DeserializeConstructorDefinition(BinaryReader reader, SerializationData serializationData, string name, TypeMemberDefinitionBase.Flags flags) {
      var result = new ConstructorDefinition() {
        name = name,
        flags = flags
      };

      result.parameters = DeserializeParameterDefinitionCollection(reader, serializationData, result);

      return result;
    }

    /// <summary>
    /// Deserializes a <see cref="EventDefinition"/>.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="name">The member name.</param>
    /// <param name="flags">The flags.</param>
    /// <returns>The new member definition.</returns>
    private static ITypeMemberDefinition DeserializeEventDefinition(BinaryReader reader, SerializationData serializationData, string name, TypeMemberDefinitionBase.Flags flags) {
      var result = new EventDefinition() {
        name = name,
        flags = flags,
        returnType = serializationData.GetType(reader.ReadInt32())
      };

      return result;
    }

    /// <summary>
    /// Deserializes a <see cref="FieldDefinition"/>.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="name">The member name.</param>
    /// <param name="flags">The flags.</param>
    /// <returns>The new member definition.</returns>
    private static ITypeMemberDefinition DeserializeFieldDefinition(BinaryReader reader, SerializationData serializationData, string name, TypeMemberDefinitionBase.Flags flags) {
      var result = new FieldDefinition() {
        name = name,
        flags = flags,
        returnType = serializationData.GetType(reader.ReadInt32())
      };

      return result;
    }

    /// <summary>
    /// Deserializes a <see cref="MethodDefinition"/>.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="name">The member name.</param>
    /// <param name="flags">The flags.</param>
    /// <returns>The new member definition.</returns>
    private static ITypeMemberDefinition DeserializeMethodDefinition(BinaryReader reader, SerializationData serializationData, string name, TypeMemberDefinitionBase.Flags flags) {
      // Method type parameters are written before the parameters, so they must be read first. A
      // method becomes a GenericMethodDefinition only if at least one type parameter resolves.
      var typeParameters = DeserializeTypeParameterCollection(reader, serializationData);

      MethodDefinition result;
      if ((typeParameters != null) && (typeParameters.Count > 0)) {
        result = new GenericMethodDefinition() {
          name = name,
          flags = flags,
          typeParameters = typeParameters
        };

        // Each type parameter points back to this method as its declaring member.
        foreach (ITypeParameter tp in typeParameters)
          ((TypeParameter)tp).declaringMember = result;
      }
      else
        result = new MethodDefinition() {
          name = name,
          flags = flags,
        };

      // The parameters come before the return type index, to match SerializeMethodDefinition.
      result.parameters = DeserializeParameterDefinitionCollection(reader, serializationData, result);
      result.returnType = serializationData.GetType(reader.ReadInt32());

      return result;
    }

    /// <summary>
    /// Deserializes a <see cref="OperatorDefinition"/>.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="name">The member name.</param>
    /// <param name="flags">The flags.</param>
    /// <returns>The new member definition.</returns>
    private static ITypeMemberDefinition DeserializeOperatorDefinition(BinaryReader reader, SerializationData serializationData, string name, TypeMemberDefinitionBase.Flags flags) {
      var result = new OperatorDefinition() {
        name = name,
        flags = flags
      };

      result.parameters = DeserializeParameterDefinitionCollection(reader, serializationData, result);
      result.returnType = serializationData.GetType(reader.ReadInt32());

      return result;
    }

    /// <summary>
    /// Deserializes a single <see cref="IParameterDefinition"/> object.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="declaringMember">The member that declares the given parameter.</param>
    /// <returns>An <see cref="IParameterDefinition"/>.</returns>
    private static IParameterDefinition DeserializeParameterDefinition(BinaryReader reader, SerializationData serializationData, ITypeMemberDefinition declaringMember) {
      // The member initializers run in textual order, so the stream is read as name, flags, then
      // type index, matching SerializeParameterDefinition.
      var result = new ParameterDefinition() {
        declaringMember = declaringMember,
        name = serializationData.GetString(reader.ReadString()),
        flags = (ParameterDefinition.Flags)reader.ReadInt32(),
        type = serializationData.GetType(reader.ReadInt32())
      };

      return result;
    }

    /// <summary>
    /// Deserializes a <see cref="ParameterDefinitionCollection"/>.
    /// </summary>
    /// <param name="reader">The reader to deserialize from.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="declaringMember">The member that declares the given parameter.</param>
    /// <returns>A <see cref="ParameterDefinitionCollection"/> or <see langword="null"/>.</returns>
    private static ParameterDefinitionCollection DeserializeParameterDefinitionCollection(BinaryReader reader, SerializationData serializationData, ITypeMemberDefinition declaringMember) {
      // A count of zero or less gives a null collection, never an empty one, and the same holds
      // for the other collection readers.
      var count = reader.ReadInt32();

      ParameterDefinitionCollection result = null;
      if (count > 0) {
        result = new ParameterDefinitionCollection();

        while (count-- > 0) {
          var item = DeserializeParameterDefinition(reader, serializationData, declaringMember);
          // DeserializeParameterDefinition never returns null, so the null check never skips
          // anything here.
          if (item != null)
            result.Add(item);
        }

        result.IsReadOnlyCore = true;
      }

      return result;
    }

    /// <summary>
    /// Deserializes a <see cref="PropertyDefinition"/>.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="name">The member name.</param>
    /// <param name="flags">The flags.</param>
    /// <returns>The new member definition.</returns>
    private static ITypeMemberDefinition DeserializePropertyDefinition(BinaryReader reader, SerializationData serializationData, string name, TypeMemberDefinitionBase.Flags flags) {
      var result = new PropertyDefinition() {
        name = name,
        flags = flags
      };

      result.parameters = DeserializeParameterDefinitionCollection(reader, serializationData, result);
      result.returnType = serializationData.GetType(reader.ReadInt32());

      return result;
    }

    /// <summary>
    /// Deserializes a single <see cref="IQualifiedName"/> object.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <returns>An <see cref="IQualifiedName"/>.</returns>
    private static IQualifiedName DeserializeQualifiedName(BinaryReader reader, SerializationData serializationData) {
      // Empty strings stand for null, because the writer replaces null with an empty string. The
      // alias and the element name come back as null when empty.
      var name = serializationData.GetString(reader.ReadString());
      if (string.IsNullOrEmpty(name))
        name = null;

      var isGlobal = reader.ReadBoolean();

      var alias = serializationData.GetString(reader.ReadString());
      if (string.IsNullOrEmpty(alias))
        alias = null;

      var pointerLevel = reader.ReadInt32();

      var count = reader.ReadInt32();

      // Zero array ranks give a null array rather than an empty one, and the same holds for type
      // arguments in DeserializeSimpleName.
      List<int> arrayRanks = null;
      if (count > 0) {
        arrayRanks = new List<int>();

        while (count-- > 0)
          arrayRanks.Add(reader.ReadInt32());
      }

      count = reader.ReadInt32();

      var simpleNames = new List<ISimpleName>();
      while (count-- > 0) {
        var item = DeserializeSimpleName(reader, serializationData);
        if (item != null)
          simpleNames.Add(item);
      }

      // A new name is always built, but the cached instance with the same text is returned when
      // one exists.
      return serializationData.GetQualifiedName(new QualifiedName(name, isGlobal, arrayRanks?.ToArray(), pointerLevel, alias, simpleNames.ToArray()));
    }

    /// <summary>
    /// Deserializes the list of references to other assemblies.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    private static IList<IAssemblyName> DeserializeReferences(BinaryReader reader) {
      var result = new List<IAssemblyName>();

      var count = reader.ReadInt32();
      while (count-- > 0) {
        var fullName = reader.ReadString();
        // Entries that were null on save were written as empty strings, and they are dropped here.
        // So the loaded reference count can be lower than the stored count.
        if (!string.IsNullOrEmpty(fullName))
          result.Add(AssemblyName.ParseFullName(fullName));
      }

      return result;
    }

    /// <summary>
    /// Deserializes a single <see cref="ISimpleName"/> object.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <returns>An <see cref="ISimpleName"/>.</returns>
    private static ISimpleName DeserializeSimpleName(BinaryReader reader, SerializationData serializationData) {
      var text = serializationData.GetString(reader.ReadString());

      var count = reader.ReadInt32();

      List<IQualifiedName> typeArguments = null;
      if (count > 0) {
        typeArguments = new List<IQualifiedName>();

        while (count-- > 0) {
          var item = DeserializeQualifiedName(reader, serializationData);
          if (item != null)
            typeArguments.Add(item);
        }
      }

      return serializationData.GetSimpleName(new SimpleName(text, typeArguments?.ToArray()));
    }

    /// <summary>
    /// Deserializes the bulk of a type definition.
    /// </summary>
    /// <param name="typeDef">The type definition to deserialize into.</param>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    private static void DeserializeTypeDefinition(BinaryReader reader, SerializationData serializationData, TypeDefinition typeDef) {
      // These values must be read in the order SerializeTypeDefinition writes them: namespace,
      // name, flags, qualified name, type parameters, base types, members, nested types.
      typeDef.@namespace = serializationData.GetString(reader.ReadString());
      typeDef.name = serializationData.GetString(reader.ReadString());
      typeDef.flags = (TypeBase.Flags)reader.ReadInt32();
      typeDef.qualifiedName = DeserializeQualifiedName(reader, serializationData);

      var typeParameters = DeserializeTypeParameterCollection(reader, serializationData);
      // Type parameters are linked back to the declaring type even when the type is not a
      // GenericTypeDefinition. The collection is kept only on GenericTypeDefinition.
      if (typeParameters != null) {
        foreach (ITypeParameter tp in typeParameters)
          ((TypeParameter)tp).declaringType = typeDef;
      }

      if (typeDef is GenericTypeDefinition genTypeDef)
        genTypeDef.typeParameters = typeParameters;

      typeDef.baseTypes = DeserializeTypeReferenceCollection(reader, serializationData);

      typeDef.members = DeserializeTypeMemberDefinitionCollection(reader, serializationData);
      if (typeDef.members != null) {
        foreach (ITypeMemberDefinition member in typeDef.members)
          ((TypeMemberDefinitionBase)member).declaringType = typeDef;
      }

      // Nested types are stored as indexes into the shared table. Their own data is read at their
      // own position in the main loop, not here.
      typeDef.nestedTypes = DeserializeTypeDefinitionCollection(reader, serializationData);
      if (typeDef.nestedTypes != null) {
        foreach (ITypeDefinition nestedDeclaringTypeDef in typeDef.nestedTypes)
          ((TypeDefinition)nestedDeclaringTypeDef).declaringType = typeDef;
      }
    }

    /// <summary>
    /// Deserializes a <see cref="TypeDefinitionCollection"/>.
    /// </summary>
    /// <param name="reader">The reader to deserialize from.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <returns>A <see cref="TypeDefinitionCollection"/> or <see langword="null"/>.</returns>
    private static TypeDefinitionCollection DeserializeTypeDefinitionCollection(BinaryReader reader, SerializationData serializationData) {
      var count = reader.ReadInt32();

      TypeDefinitionCollection result = null;
      if (count > 0) {
        result = new TypeDefinitionCollection();

        while (count-- > 0) {
          // Indexes that resolve to null, or to something other than a TypeDefinition, are skipped
          // silently, so the collection can be shorter than the stored count.
          if (serializationData.GetType(reader.ReadInt32()) is TypeDefinition item)
            result.Add(item);
        }

        result.IsReadOnlyCore = true;
      }

      return result;
    }

    /// <summary>
    /// Deserializes a single <see cref="ITypeMemberDefinition"/> object.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <returns>An <see cref="ITypeMemberDefinition"/> or <see langword="null"/>.</returns>
    private static ITypeMemberDefinition DeserializeTypeMemberDefinition(BinaryReader reader, SerializationData serializationData) {
      // The kind, name and flags are always read first. The kind-specific data follows. An unknown
      // kind returns null without reading that data, and the rest of the stream would then be read
      // out of place.
      var kind = (TypeMemberDefinitionKind)reader.ReadInt32();
      var name = serializationData.GetString(reader.ReadString());
      var flags = (TypeMemberDefinitionBase.Flags)reader.ReadInt32();

      switch (kind) {

        case TypeMemberDefinitionKind.Constructor:
          return DeserializeConstructorDefinition(reader,
                                                  serializationData,
                                                  name,
                                                  flags);

        case TypeMemberDefinitionKind.Event:
          return DeserializeEventDefinition(reader,
                                            serializationData,
                                            name,
                                            flags);

        case TypeMemberDefinitionKind.Field:
          return DeserializeFieldDefinition(reader,
                                            serializationData,
                                            name,
                                            flags);

        case TypeMemberDefinitionKind.Method:
          return DeserializeMethodDefinition(reader,
                                             serializationData,
                                             name,
                                             flags);

        case TypeMemberDefinitionKind.Operator:
          return DeserializeOperatorDefinition(reader,
                                               serializationData,
                                               name,
                                               flags);

        case TypeMemberDefinitionKind.Property:
          return DeserializePropertyDefinition(reader,
                                               serializationData,
                                               name,
                                               flags);

      }

      return null;
    }

    /// <summary>
    /// Deserializes a <see cref="TypeMemberDefinitionCollection"/>.
    /// </summary>
    /// <param name="reader">The reader to deserialize from.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <returns>A <see cref="TypeMemberDefinitionCollection"/> or <see langword="null"/>.</returns>
    private static TypeMemberDefinitionCollection DeserializeTypeMemberDefinitionCollection(BinaryReader reader, SerializationData serializationData) {
      var count = reader.ReadInt32();

      TypeMemberDefinitionCollection result = null;
      if (count > 0) {
        result = new TypeMemberDefinitionCollection();

        while (count-- > 0) {
          var item = DeserializeTypeMemberDefinition(reader, serializationData);
          if (item != null)
            result.Add(item);
        }

        result.IsReadOnlyCore = true;
      }

      return result;
    }

    /// <summary>
    /// Deserializes the bulk of a type parameter.
    /// </summary>
    /// <param name="typeParameter">The type parameter definition to deserialize into.</param>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    private static void DeserializeTypeParameter(BinaryReader reader, SerializationData serializationData, TypeParameter typeParameter) {
      typeParameter.name = serializationData.GetString(reader.ReadString());
      // Name, position, attributes and base types are read in the order SerializeTypeParameter
      // writes them.
      typeParameter.typeParameterPosition = reader.ReadInt32();
      typeParameter.attributes = (GenericParameterAttributes)reader.ReadInt32();
      typeParameter.baseTypes = DeserializeTypeReferenceCollection(reader, serializationData);
    }

    /// <summary>
    /// Deserializes a <see cref="TypeParameterCollection"/>.
    /// </summary>
    /// <param name="reader">The reader to deserialize from.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <returns>A <see cref="TypeParameterCollection"/> or <see langword="null"/>.</returns>
    private static TypeParameterCollection DeserializeTypeParameterCollection(BinaryReader reader, SerializationData serializationData) {
      var count = reader.ReadInt32();

      TypeParameterCollection result = null;
      if (count > 0) {
        result = new TypeParameterCollection();

        while (count-- > 0) {
          // Only TypeParameter instances are kept. A -1 or out-of-range index is skipped silently.
          if (serializationData.GetType(reader.ReadInt32()) is TypeParameter item)
            result.Add(item);
        }

        result.IsReadOnlyCore = true;
      }

      return result;
    }

    /// <summary>
    /// Deserializes the bulk of a type reference.
    /// </summary>
    /// <param name="typeRef">The type reference to deserialize into.</param>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="serializationData">The serialization data.</param>
    private static void DeserializeTypeReference(BinaryReader reader, SerializationData serializationData, TypeReference typeRef) {
      // An empty assembly name leaves assemblyName unset, which is the reader's form of the null
      // the writer replaced with an empty string.
      var assemblyName = serializationData.GetString(reader.ReadString());
      if (!string.IsNullOrEmpty(assemblyName))
        typeRef.assemblyName = serializationData.GetAssemblyName(assemblyName);

      typeRef.qualifiedName = DeserializeQualifiedName(reader, serializationData);
      // The generic flag is not stored for plain references. It is inferred from type arguments on
      // the last identifier. For example, a reference written with one type argument on its last
      // part is marked generic.
      if ((typeRef.qualifiedName != null) && typeRef.qualifiedName.HasIdentifiers && (typeRef.qualifiedName.Identifiers != null)) {
        ISimpleName identifier = typeRef.qualifiedName.Identifiers.LastOrDefault();
        if ((identifier != null) && identifier.HasTypeArguments && (identifier.TypeArguments != null) && (identifier.TypeArguments.Count > 0))
          typeRef.flags |= TypeBase.Flags.IsGenericType;
      }
    }

    /// <summary>
    /// Deserializes a <see cref="TypeReferenceCollection"/>.
    /// </summary>
    /// <param name="reader">The reader to deserialize from.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <returns>A <see cref="TypeReferenceCollection"/> or <see langword="null"/>.</returns>
    private static TypeReferenceCollection DeserializeTypeReferenceCollection(BinaryReader reader, SerializationData serializationData) {
      var count = reader.ReadInt32();

      TypeReferenceCollection result = null;
      if (count > 0) {
        result = new TypeReferenceCollection();

        while (count-- > 0) {
          var item = serializationData.GetType(reader.ReadInt32());
          if (item != null)
            result.Add(item);
        }

        result.IsReadOnlyCore = true;
      }

      return result;
    }

    /// <summary>
    /// Deserializes the list of types themselves.
    /// </summary>
    /// <param name="reader">The reader containing the data.</param>
    /// <param name="assemblyName">The assembly name object.</param>
    private static IList<ITypeDefinition> DeserializeTypes(BinaryReader reader, IAssemblyName assemblyName) {
      // Read in all types which allows their order to be preserved when deserializing
      var count = reader.ReadInt32();
      // This table is separate from the one used when saving. Its indexes line up only because
      // both sides add types in the order the kind bytes appear.
      var serializationData = new SerializationData();

      var result = new List<ITypeDefinition>();
      while (count-- > 0) {
        // The kind is stored as a single byte. Any value outside the enum falls through to a plain
        // TypeReference in AddForKind.
        var kind = (SerializedTypeKind)reader.ReadByte();
        var typeData = serializationData.AddForKind(kind);

        switch (kind) {
          case SerializedTypeKind.GenericTypeDefinition:
          case SerializedTypeKind.TypeDefinition:
            var typeDef = (TypeDefinition)typeData.Type;
            typeDef.assemblyName = assemblyName;
            // Only definitions are returned, in file order. Type parameters and references exist
            // only so that indexes can resolve to them.
            result.Add(typeDef);
            break;
        }
      }

      // Read in all data for types
      for (var index = 0; index < serializationData.Types.Count; index++) {
        var typeData = serializationData.Types[index];
        // The kind comes from the created object, not the stored byte. So it agrees with the
        // writer's kind only if AddForKind builds objects whose flags report the same kind.
        switch (typeData.Kind) {
          case SerializedTypeKind.GenericTypeDefinition:
          case SerializedTypeKind.TypeDefinition:
            DeserializeTypeDefinition(reader, serializationData, (TypeDefinition)typeData.Type);
            break;
          case SerializedTypeKind.TypeParameter:
            DeserializeTypeParameter(reader, serializationData, (TypeParameter)typeData.Type);
            break;
          default:
            DeserializeTypeReference(reader, serializationData, (TypeReference)typeData.Type);
            break;
        }
      }

      return result;
    }

    /// <summary>
    /// Finds all type references and adds them to the given serialization data.
    /// </summary>
    /// <param name="serializationData">The serialization data to use.</param>
    /// <param name="typeDef">The type definition.</param>
    private static void FindTypeReferences(SerializationData serializationData, ITypeDefinition typeDef) {
      // Get base types
      {
        // This walk only registers the types a definition refers to, so each one gets an index.
        // Nothing is written here.
        var baseTypeRefCollection = typeDef.BaseTypes;
        if (baseTypeRefCollection != null) {
          foreach (ITypeReference baseTypeRef in baseTypeRefCollection) {
            if (baseTypeRef != null)
              serializationData.GetTypeData(baseTypeRef);
          }
        }
      }

      // Get declaring type
      {
        // The declaring and element types are registered, but SerializeTypeDefinition writes
        // neither, so they are only ever stored as plain reference blocks.
        var declaringTypeRef = typeDef.DeclaringType;
        if (declaringTypeRef != null)
          serializationData.GetTypeData(declaringTypeRef);
      }

      // Get element type
      {
        var elementTypeRef = typeDef.ElementType;
        if (elementTypeRef != null)
          serializationData.GetTypeData(elementTypeRef);
      }

      // Get members
      {
        var memberCollection = typeDef.Members;
        if (memberCollection != null) {
          foreach (var member in memberCollection) {
            if (member != null) {

              // Parameters
              {
                var parameterDefCollection = member.Parameters;
                if (parameterDefCollection != null) {
                  foreach (var parameterDef in parameterDefCollection) {
                    if (parameterDef != null) {
                      var parameterTypeRef = parameterDef.Type;
                      if (parameterTypeRef != null)
                        serializationData.GetTypeData(parameterTypeRef);
                    }
                  }
                }
              }

              // Return type
              {
                var returnTypeRef = member.ReturnType;
                if (returnTypeRef != null)
                  serializationData.GetTypeData(returnTypeRef);
              }

              // Type parameters
              {
                var typeParameterCollection = member.TypeParameters;
                if (typeParameterCollection != null) {
                  foreach (var typeParameter in typeParameterCollection) {
                    if (typeParameter != null) {
                      // Each type parameter is registered and then walked as a definition, so the
                      // types in its constraints get indexes too.
                      serializationData.GetTypeData(typeParameter);
                      FindTypeReferences(serializationData, typeParameter);
                    }
                  }
                }
              }
            }
          }
        }
      }

      // Get type arguments
      {
        var typeArgumentCollection = typeDef.TypeArguments;
        if (typeArgumentCollection != null) {
          foreach (ITypeReference typeArgument in typeArgumentCollection) {
            if (typeArgument != null)
              serializationData.GetTypeData(typeArgument);
          }
        }
      }

      // Get type parameters
      {
        var typeParameterCollection = typeDef.TypeParameters;
        if (typeParameterCollection != null) {
          foreach (var typeParameter in typeParameterCollection) {
            if (typeParameter != null) {
              serializationData.GetTypeData(typeParameter);
              FindTypeReferences(serializationData, typeParameter);
            }
          }
        }
      }
    }

    /// <summary>
    /// Recursively collects all nested types of the given namespace.
    /// </summary>
    /// <param name="results">The results to add the type definitions to.</param>
    /// <param name="namespaceDef">The namespace to collect types from.</param>
    private static void CollectTypeDefinitions(List<ITypeDefinition> results, INamespaceDefinition namespaceDef) {
      if (namespaceDef != null) {
        // Iterate types in namespace
        var typeDefCollection = namespaceDef.Types;
        if (typeDefCollection != null) {
          foreach (var typeDef in typeDefCollection)
            CollectTypeDefinitions(results, typeDef);
        }

        // Iterate child namespaces
        var childNamespaceDefCollection = namespaceDef.Children;
        if (childNamespaceDefCollection != null) {
          foreach (var childNamespaceDef in childNamespaceDefCollection)
            CollectTypeDefinitions(results, childNamespaceDef);
        }
      }
    }

    /// <summary>
    /// Recursively collects all nested types of the given type.
    /// </summary>
    /// <param name="results">The results to add the type definitions to.</param>
    /// <param name="typeDef">The type to added.</param>
    private static void CollectTypeDefinitions(List<ITypeDefinition> results, ITypeDefinition typeDef) {
      // Check for recursion
      if (results != null && typeDef != null && !results.Contains(typeDef)) {
        // Add the nested type to results
        results.Add(typeDef);

        // Iterate nested types
        var nestedTypeDefCollection = typeDef.NestedTypes;
        if (nestedTypeDefCollection != null) {
          foreach (var nestedTypeDef in nestedTypeDefCollection)
            CollectTypeDefinitions(results, nestedTypeDef);
        }
      }
    }

    /// <summary>
    /// Serializes a <see cref="ConstructorDefinition"/>.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="member">The constructor.</param>
    private static void SerializeConstructorDefinition(BinaryWriter writer, SerializationData serializationData, ITypeMemberDefinition member) {
      // A constructor stores only its parameters, with no return type, to match
      // DeserializeConstructorDefinition.
      SerializeParameterDefinitionCollection(writer, serializationData, member.Parameters);
    }

    /// <summary>
    /// Serializes a <see cref="EventDefinition"/>.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="member">The event.</param>
    private static void SerializeEventDefinition(BinaryWriter writer, SerializationData serializationData, ITypeMemberDefinition member) {
      // A null return type is written as -1 and reads back as null. Every member kind that has a
      // return type writes it last.
      var returnTypeRef = member.ReturnType;
      if (returnTypeRef != null)
        writer.Write(serializationData.GetTypeData(returnTypeRef).ReferenceIndex);
      else
        writer.Write(-1);
    }

    /// <summary>
    /// Serializes a <see cref="FieldDefinition"/>.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="member">The field.</param>
    private static void SerializeFieldDefinition(BinaryWriter writer, SerializationData serializationData, ITypeMemberDefinition member) {
      var returnTypeRef = member.ReturnType;
      if (returnTypeRef != null)
        writer.Write(serializationData.GetTypeData(returnTypeRef).ReferenceIndex);
      else
        writer.Write(-1);
    }

    /// <summary>
    /// Serializes a <see cref="MethodDefinition"/>.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="member">The method.</param>
    private static void SerializeMethodDefinition(BinaryWriter writer, SerializationData serializationData, ITypeMemberDefinition member) {
      // The type parameters must be written before the parameters, in the order
      // DeserializeMethodDefinition reads them.
      SerializeTypeParameterCollection(writer, serializationData, member.TypeParameters);
      SerializeParameterDefinitionCollection(writer, serializationData, member.Parameters);

      var returnTypeRef = member.ReturnType;
      if (returnTypeRef != null)
        writer.Write(serializationData.GetTypeData(returnTypeRef).ReferenceIndex);
      else
        writer.Write(-1);
    }

    /// <summary>
    /// Serializes a <see cref="OperatorDefinition"/>.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="member">The operator.</param>
    private static void SerializeOperatorDefinition(BinaryWriter writer, SerializationData serializationData, ITypeMemberDefinition member) {
      SerializeParameterDefinitionCollection(writer, serializationData, member.Parameters);

      var returnTypeRef = member.ReturnType;
      if (returnTypeRef != null)
        writer.Write(serializationData.GetTypeData(returnTypeRef).ReferenceIndex);
      else
        writer.Write(-1);
    }

    /// <summary>
    /// Serializes a single <see cref="IParameterDefinition"/> object.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="parameterDef">The parameter definition.</param>
    private static void SerializeParameterDefinition(BinaryWriter writer, SerializationData serializationData, IParameterDefinition parameterDef) {
      // A null name is written as an empty string. It reads back as an empty string, not as null.
      writer.Write(parameterDef.Name ?? string.Empty);

      // Only these six properties survive a round trip. Any other parameter state is lost.
      var flags = ParameterDefinition.Flags.None;
      if (parameterDef.IsByReference)
        flags |= ParameterDefinition.Flags.IsByReference;
      if (parameterDef.IsDynamicType)
        flags |= ParameterDefinition.Flags.IsDynamicType;
      if (parameterDef.IsExtension)
        flags |= ParameterDefinition.Flags.IsExtension;
      if (parameterDef.IsOptional)
        flags |= ParameterDefinition.Flags.IsOptional;
      if (parameterDef.IsOutput)
        flags |= ParameterDefinition.Flags.IsOutput;
      if (parameterDef.IsParameterArray)
        flags |= ParameterDefinition.Flags.IsParameterArray;

      writer.Write((int)flags);

      var typeRef = parameterDef.Type;
      // A null type is written as -1, which the reader's GetType turns back into null.
      if (typeRef != null)
        writer.Write(serializationData.GetTypeData(typeRef).ReferenceIndex);
      else
        writer.Write(-1);
    }

    /// <summary>
    /// Serializes a <see cref="ParameterDefinitionCollection"/>.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="parameterDefs">The collection to serialize.</param>
    private static void SerializeParameterDefinitionCollection(BinaryWriter writer, SerializationData serializationData, IList<IParameterDefinition> parameterDefs) {
      // A null collection and an empty one both become a count of 0, and both read back as null.
      if (parameterDefs != null) {
        writer.Write(parameterDefs.Count);

        foreach (var item in parameterDefs)
          SerializeParameterDefinition(writer, serializationData, item);
      }
      else
        writer.Write(0);
    }

    /// <summary>
    /// Serializes a <see cref="PropertyDefinition"/>.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="member">The property.</param>
    private static void SerializePropertyDefinition(BinaryWriter writer, SerializationData serializationData, ITypeMemberDefinition member) {
      SerializeParameterDefinitionCollection(writer, serializationData, member.Parameters);

      var returnTypeRef = member.ReturnType;
      if (returnTypeRef != null)
        writer.Write(serializationData.GetTypeData(returnTypeRef).ReferenceIndex);
      else
        writer.Write(-1);
    }

    /// <summary>
    /// Serializes a single <see cref="IQualifiedName"/> object.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="qualifiedName">The qualified name.</param>
    private static void SerializeQualifiedName(BinaryWriter writer, IQualifiedName qualifiedName) {
      // Writes the element name, global flag, alias, pointer level, array ranks, then identifiers,
      // in the order DeserializeQualifiedName reads them.
      writer.Write(qualifiedName.ElementName ?? string.Empty);
      writer.Write(qualifiedName.IsGlobal);
      writer.Write(qualifiedName.Alias ?? string.Empty);
      writer.Write(qualifiedName.PointerLevel);

      var arrayRankSpecifiers = qualifiedName.ArrayRankSpecifiers;
      if (arrayRankSpecifiers != null) {
        writer.Write(arrayRankSpecifiers.Count);
        // Each rank is written as a 32-bit value after the count, so the reader takes exactly
        // count integers.
        foreach (var i in arrayRankSpecifiers)
          writer.Write(i);
      }
      else
        writer.Write(0);

      var identifiers = qualifiedName.Identifiers;
      if (identifiers != null) {
        writer.Write(identifiers.Count);
        // Identifiers and their type arguments nest recursively, so a name such as one with a
        // generic argument writes its arguments in full, inline.
        foreach (var item in identifiers)
          SerializeSimpleName(writer, item);
      }
      else
        writer.Write(0);
    }

    /// <summary>
    /// Serializes the list of references to other assemblies.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="assembly">The assembly.</param>
    private static void SerializeReferences(BinaryWriter writer, IBinaryAssembly assembly) {
      var references = assembly.AssemblyReferences;
      if (references != null) {
        writer.Write(references.Count);

        foreach (var reference in references) {
          // Null entries are written as empty strings, so the stored count stays equal to the
          // collection's count. The reader drops them.
          if ((reference != null) && (reference.AssemblyName != null))
            writer.Write(reference.AssemblyName.FullName);
          else
            writer.Write(string.Empty);
        }
      }
      else
        writer.Write(0);
    }

    /// <summary>
    /// Serializes a single <see cref="ISimpleName"/> object.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="simpleName">The simple name.</param>
    private static void SerializeSimpleName(BinaryWriter writer, ISimpleName simpleName) {
      writer.Write(simpleName.Text ?? string.Empty);

      var typeArguments = simpleName.TypeArguments;
      if (typeArguments != null) {
        writer.Write(typeArguments.Count);
        foreach (var item in typeArguments)
          SerializeQualifiedName(writer, item);
      }
      else
        writer.Write(0);
    }

    /// <summary>
    /// Serializes the bulk of a type definition.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="typeDef">The type definition.</param>
    private static void SerializeTypeDefinition(BinaryWriter writer, SerializationData serializationData, ITypeDefinition typeDef) {
      writer.Write(typeDef.Namespace ?? string.Empty);
      // The generic parameter count mark is removed from the name before it is stored.
      writer.Write(BinaryAssemblyLoader.StripGenericParameterCountMark(typeDef.Name) ?? string.Empty);

      var flags = TypeBase.Flags.None;
      // Only one kind flag and one access flag are set. Kinds or access levels not listed add no
      // flag.
      switch (typeDef.Kind) {
        case TypeDefinitionKind.Class:
          flags |= TypeBase.Flags.IsClass;
          break;

        case TypeDefinitionKind.Delegate:
          flags |= TypeBase.Flags.IsDelegate;
          break;

        case TypeDefinitionKind.Enumeration:
          flags |= TypeBase.Flags.IsEnumeration;
          break;

        case TypeDefinitionKind.Interface:
          flags |= TypeBase.Flags.IsInterface;
          break;

        case TypeDefinitionKind.Structure:
          flags |= TypeBase.Flags.IsStructure;
          break;
      }
      switch (typeDef.Access) {
        case TypeAccess.Private:
          flags |= TypeBase.Flags.IsPrivate;
          break;

        case TypeAccess.Assembly:
          flags |= TypeBase.Flags.IsAssembly;
          break;

        case TypeAccess.Family:
          flags |= TypeBase.Flags.IsFamily;
          break;

        case TypeAccess.FamilyOrAssembly:
          flags |= TypeBase.Flags.IsFamilyOrAssembly;
          break;

        case TypeAccess.Public:
          flags |= TypeBase.Flags.IsPublic;
          break;
      }
      if (typeDef.IsAbstract)
        flags |= TypeBase.Flags.IsAbstract;
      if (typeDef.IsAdvanced)
        flags |= TypeBase.Flags.IsAdvanced;
      if (typeDef.IsExtension)
        flags |= TypeBase.Flags.IsExtension;
      if (typeDef.IsGenericType)
        flags |= TypeBase.Flags.IsGenericType;
      if (typeDef.IsGenericTypeDefinition)
        flags |= TypeBase.Flags.IsGenericTypeDefinition;
      if (typeDef.IsHidden)
        flags |= TypeBase.Flags.IsHidden;
      if (typeDef.IsObsolete)
        flags |= TypeBase.Flags.IsObsolete;
      if (typeDef.IsSealed)
        flags |= TypeBase.Flags.IsSealed;
      if (typeDef.IsStandardModule)
        flags |= TypeBase.Flags.IsStandardModule;
      // The flags are stored as a 32-bit integer, so every TypeBase.Flags value must fit in an
      // int.
      writer.Write((int)flags);

      // QualifiedName must not be null here, because SerializeQualifiedName reads its members
      // without checking.
      SerializeQualifiedName(writer, typeDef.QualifiedName);

      // Serialize generic parameters
      SerializeTypeParameterCollection(writer, serializationData, typeDef.TypeParameters);

      // Serialize base types
      SerializeTypeReferenceCollection(writer, serializationData, typeDef.BaseTypes);

      // Serialize members
      {
        var memberCollection = typeDef.Members;
        if (memberCollection != null) {
          writer.Write(memberCollection.Count);

          // Members are written inline, one full record each, not as indexes.
          foreach (var member in memberCollection)
            SerializeTypeMemberDefinition(writer, serializationData, member);
        }
        else
          writer.Write(0);
      }

      // Serialize nested types
      SerializeTypeDefinitionCollection(writer, serializationData, typeDef.NestedTypes);
    }

    /// <summary>
    /// Serializes a <see cref="TypeDefinitionCollection"/>.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="typeDefs">The collection to serialize.</param>
    private static void SerializeTypeDefinitionCollection(BinaryWriter writer, SerializationData serializationData, IList<ITypeDefinition> typeDefs) {
      if (typeDefs != null) {
        writer.Write(typeDefs.Count);

        foreach (var item in typeDefs) {
          // Nested types are written as indexes only. Their full data is written at their own
          // position in the type table.
          if (item != null)
            writer.Write(serializationData.GetTypeData(item).ReferenceIndex);
          else
            writer.Write(-1);
        }
      }
      else
        writer.Write(0);
    }

    /// <summary>
    /// Serializes a <see cref="ITypeMemberDefinition"/>.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="member">The member.</param>
    private static void SerializeTypeMemberDefinition(BinaryWriter writer, SerializationData serializationData, ITypeMemberDefinition member) {
      // The kind comes before the name and flags, and the kind-specific data follows. The reader
      // depends on this exact order.
      writer.Write((int)member.Kind);

      writer.Write(member.Name ?? string.Empty);

      var flags = TypeMemberDefinitionBase.Flags.None;

      // The kind is also folded into the flags, so the reader gets it both from the kind value and
      // from the flags.
      switch (member.Kind) {
        case TypeMemberDefinitionKind.Constructor:
          flags |= TypeMemberDefinitionBase.Flags.IsConstructor;
          break;

        case TypeMemberDefinitionKind.Event:
          flags |= TypeMemberDefinitionBase.Flags.IsEvent;
          break;

        case TypeMemberDefinitionKind.Field:
          flags |= TypeMemberDefinitionBase.Flags.IsField;
          break;

        case TypeMemberDefinitionKind.Method:
          flags |= TypeMemberDefinitionBase.Flags.IsMethod;
          break;

        case TypeMemberDefinitionKind.Operator:
          flags |= TypeMemberDefinitionBase.Flags.IsOperator;
          break;

        case TypeMemberDefinitionKind.Property:
          flags |= TypeMemberDefinitionBase.Flags.IsProperty;
          break;
      }
      switch (member.Access) {
        case TypeMemberAccess.Private:
          flags |= TypeMemberDefinitionBase.Flags.IsPrivate;
          break;

        case TypeMemberAccess.Assembly:
          flags |= TypeMemberDefinitionBase.Flags.IsAssembly;
          break;

        case TypeMemberAccess.Family:
          flags |= TypeMemberDefinitionBase.Flags.IsFamily;
          break;

        case TypeMemberAccess.FamilyOrAssembly:
          flags |= TypeMemberDefinitionBase.Flags.IsFamilyOrAssembly;
          break;

        case TypeMemberAccess.Public:
          flags |= TypeMemberDefinitionBase.Flags.IsPublic;
          break;
      }
      if (member.IsAbstract)
        flags |= TypeMemberDefinitionBase.Flags.IsAbstract;
      if (member.IsAdvanced)
        flags |= TypeMemberDefinitionBase.Flags.IsAdvanced;
      if (member.IsDefault)
        flags |= TypeMemberDefinitionBase.Flags.IsDefault;
      if (member.IsExtension)
        flags |= TypeMemberDefinitionBase.Flags.IsExtension;
      if (member.IsFinal)
        flags |= TypeMemberDefinitionBase.Flags.IsFinal;
      if (member.IsGenericMethod)
        flags |= TypeMemberDefinitionBase.Flags.IsGenericMethod;
      if (member.IsGenericMethodDefinition)
        flags |= TypeMemberDefinitionBase.Flags.IsGenericMethodDefinition;
      if (member.IsHidden)
        flags |= TypeMemberDefinitionBase.Flags.IsHidden;
      if (member.IsLiteral)
        flags |= TypeMemberDefinitionBase.Flags.IsLiteral;
      if (member.IsObsolete)
        flags |= TypeMemberDefinitionBase.Flags.IsObsolete;
      if (member.IsReadOnly)
        flags |= TypeMemberDefinitionBase.Flags.IsReadOnly;
      if (member.IsStatic)
        flags |= TypeMemberDefinitionBase.Flags.IsStatic;
      if (member.IsVirtual)
        flags |= TypeMemberDefinitionBase.Flags.IsVirtual;
      if (member.IsWriteOnly)
        flags |= TypeMemberDefinitionBase.Flags.IsWriteOnly;

      writer.Write((int)flags);

      // A kind not listed writes no extra data. The reader returns null for such a kind.
      switch (member.Kind) {
        case TypeMemberDefinitionKind.Constructor:
          SerializeConstructorDefinition(writer, serializationData, member);
          break;

        case TypeMemberDefinitionKind.Event:
          SerializeEventDefinition(writer, serializationData, member);
          break;

        case TypeMemberDefinitionKind.Field:
          SerializeFieldDefinition(writer, serializationData, member);
          break;

        case TypeMemberDefinitionKind.Method:
          SerializeMethodDefinition(writer, serializationData, member);
          break;

        case TypeMemberDefinitionKind.Operator:
          SerializeOperatorDefinition(writer, serializationData, member);
          break;

        case TypeMemberDefinitionKind.Property:
          SerializePropertyDefinition(writer, serializationData, member);
          break;
      }
    }

    /// <summary>
    /// Serializes the bulk of a type parameter.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="typeParameter">The type parameter.</param>
    private static void SerializeTypeParameter(BinaryWriter writer, SerializationData serializationData, ITypeParameter typeParameter) {
      writer.Write(typeParameter.Name ?? string.Empty);
      writer.Write(typeParameter.TypeParameterPosition);

      // Only these five constraint and variance flags are kept. Other GenericParameterAttributes
      // bits are not written.
      var attributes = GenericParameterAttributes.None;
      if (typeParameter.HasDefaultConstructorConstraint)
        attributes |= GenericParameterAttributes.DefaultConstructorConstraint;
      if (typeParameter.HasNotNullableValueTypeConstraint)
        attributes |= GenericParameterAttributes.NotNullableValueTypeConstraint;
      if (typeParameter.HasReferenceTypeConstraint)
        attributes |= GenericParameterAttributes.ReferenceTypeConstraint;
      if (typeParameter.IsContravariant)
        attributes |= GenericParameterAttributes.Contravariant;
      if (typeParameter.IsCovariant)
        attributes |= GenericParameterAttributes.Covariant;

      writer.Write((int)attributes);

      // Constraint types are written as indexes, and each was registered earlier by
      // FindTypeReferences.
      SerializeTypeReferenceCollection(writer, serializationData, typeParameter.BaseTypes);
    }

    /// <summary>
    /// Serializes a <see cref="TypeParameterCollection"/>.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="typeParameters">The collection to serialize.</param>
    private static void SerializeTypeParameterCollection(BinaryWriter writer, SerializationData serializationData, IList<ITypeParameter> typeParameters) {
      if (typeParameters != null) {
        writer.Write(typeParameters.Count);

        foreach (var item in typeParameters) {
          if (item != null)
            writer.Write(serializationData.GetTypeData(item).ReferenceIndex);
          else
            writer.Write(-1);
        }
      }
      else
        writer.Write(0);
    }

    /// <summary>
    /// Serializes a <see cref="TypeReferenceCollection"/>.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="serializationData">The serialization data.</param>
    /// <param name="typeRefs">The collection to serialize.</param>
    private static void SerializeTypeReferenceCollection(BinaryWriter writer, SerializationData serializationData, IList<ITypeReference> typeRefs) {
      if (typeRefs != null) {
        writer.Write(typeRefs.Count);

        foreach (var item in typeRefs) {
          // A null entry is written as -1. The reader drops it, so the loaded collection can be
          // shorter.
          if (item != null)
            writer.Write(serializationData.GetTypeData(item).ReferenceIndex);
          else
            writer.Write(-1);
        }
      }
      else
        writer.Write(0);
    }

    /// <summary>
    /// Serializes a single <see cref="ITypeReference"/> object.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="typeRef">The type reference.</param>
    private static void SerializeTypeReference(BinaryWriter writer, ITypeReference typeRef) {
      var assemblyName = typeRef.AssemblyName;
      // Only the assembly name and the qualified name describe a plain reference. The generic flag
      // is rebuilt from the name on load.
      writer.Write(assemblyName?.FullName ?? string.Empty);

      SerializeQualifiedName(writer, typeRef.QualifiedName);
    }

    /// <summary>
    /// Serializes the list of types in the given assembly.
    /// </summary>
    /// <param name="writer">The writer to serialize to.</param>
    /// <param name="assembly">The assembly.</param>
    private static void SerializeTypes(BinaryWriter writer, IBinaryAssembly assembly) {
      // Collect all types
      var typeDefs = new List<ITypeDefinition>();
      // The nested types of every type are collected recursively, and duplicates are skipped. So
      // each type definition appears once, and it precedes its nested types in this list.
      CollectTypeDefinitions(typeDefs, assembly.GlobalNamespace);

      // Build unique base the set of types to be serialized in their block, all references will be references to these
      var serializationData = new SerializationData();
      // The type definitions are registered first, so they take indexes 0 to n-1. For example,
      // three collected types get indexes 0, 1 and 2. Any type reached only through references is
      // numbered after them.
      foreach (var typeDef in typeDefs)
        serializationData.AddType(typeDef);

      // Find all type references outside of that block, which get serialized too
      foreach (var typeDef in typeDefs)
        FindTypeReferences(serializationData, typeDef);

      // Serialize all the types first
      writer.Write(serializationData.Types.Count);
      foreach (var typeData in serializationData.Types)
        writer.Write((byte)typeData.Kind);

      // Serialize all the data about types
      foreach (var typeData in serializationData.Types.ToArray()) {
        switch (typeData.Kind) {
          case SerializedTypeKind.GenericTypeDefinition:
          case SerializedTypeKind.TypeDefinition:
            SerializeTypeDefinition(writer, serializationData, (ITypeDefinition)typeData.Type);
            break;
          case SerializedTypeKind.TypeParameter:
            SerializeTypeParameter(writer, serializationData, (ITypeParameter)typeData.Type);
            // The continue and the break here act the same, because nothing follows the switch in
            // the loop.
            continue;
          default:
            SerializeTypeReference(writer, typeData.Type);
            continue;
        }
      }
    }

    /// <summary>
    /// Loads an assembly metadata from the given stream that was previously stored with the <see cref="SaveToStream"/>
    /// method.
    /// </summary>
    /// <param name="stream">The stream to read from.</param>
    /// <returns>The new <see cref="IBinaryAssemblyMetadata"/> or <see langword="null"/> if the file is invalid/not found.</returns>
    public IBinaryAssemblyMetadata LoadMetadataFromStream(Stream stream) {
      if (stream == null)
        throw new ArgumentNullException(nameof(stream));

      // Only IOException is caught here. A truncated stream makes BinaryReader throw
      // EndOfStreamException, which derives from IOException, so a short file yields null rather
      // than an exception. Other exception types still propagate.
      try {
        // The reader owns the stream and disposes it when this block exits, so the caller's stream
        // can't be used after this call returns.
        using (var reader = new BinaryReader(stream)) {
          // Make sure file format version is correct
          var header = reader.ReadString();
          // The header string is the first value written by SaveToStream. A file with any other
          // leading string is treated as not ours, and null is returned without reading further.
          if (header != FileHeader)
            return null;

          // Make sure version is correct
          var version = reader.ReadInt32();
          // Only files written with exactly this serializer version are accepted. Any change to
          // the binary layout in the Serialize or Deserialize methods must come with a change to
          // SerializerVersion, or old files will be misread.
          if (version != SerializerVersion)
            return null;

          // Create metadata object
          var result = new BinaryAssemblyMetadata() {
            Location = reader.ReadString(),
            LastModifiedDateTime = new DateTime(reader.ReadInt64()),
            Size = reader.ReadInt64()
          };

          return result;
        }
      }
      catch (IOException) {
        // Ignore...expected if file not found, etc.
      }

      return null;
    }

    /// <summary>
    /// Loads an assembly from a stream that was previously stored with the <see cref="SaveToStream"/> method.
    /// </summary>
    /// <param name="metadata">An assembly metadata object or <see langword="null"/> to use what's internally serialized.</param>
    /// <param name="stream">The stream to read from.</param>
    /// <returns>The new <see cref="IBinaryAssembly"/> or <see langword="null"/> if the file is invalid/not found.</returns>
    public IBinaryAssembly LoadFromStream(IBinaryAssemblyMetadata metadata, Stream stream) {
      if (stream == null)
        throw new ArgumentNullException(nameof(stream));

      BinaryAssembly result = null;

      try {
        using (var reader = new BinaryReader(stream)) {
          // Make sure file format version is correct
          var header = reader.ReadString();
          if (header != FileHeader)
            return null;

          // Make sure version is correct
          var version = reader.ReadInt32();
          if (version != SerializerVersion)
            return null;

          // Verify metadata if provided separately
          if (metadata != null) {
            // When the caller passes metadata, the stored location, ticks and size must all match
            // it, or the file counts as stale. A null location on either side is compared as an
            // empty string, and the comparison ignores case. For example, "C:\Lib\A.dll" matches
            // "c:\lib\a.dll".
            if (string.Compare(reader.ReadString(), metadata.Location ?? string.Empty, StringComparison.OrdinalIgnoreCase) != 0)
              return null;
            // The writer stores 0 ticks when the assembly has no last-modified time, so a null
            // LastModifiedDateTime here matches only a file saved without one.
            if (reader.ReadInt64() != (metadata.LastModifiedDateTime?.Ticks ?? 0L))
              return null;
            // The size follows the same rule as the time: a null size is written and compared as
            // 0.
            if (reader.ReadInt64() != (metadata.Size ?? 0))
              return null;
          }

          // Otherwise load metadata from stream
          else {
            // With no metadata supplied, the three values are read and kept as they are, so the
            // stream is positioned at the assembly name either way. All three values must be
            // consumed in this order, even if unused.
            metadata = new BinaryAssemblyMetadata() {
              Location = reader.ReadString(),
              LastModifiedDateTime = new DateTime(reader.ReadInt64()),
              Size = reader.ReadInt64()
            };
          }

          // Get assembly name
          var assemblyName = AssemblyName.ParseFullName(reader.ReadString());


          // Get references and types
          var assemblyReferences = CreateAssemblyReferences(DeserializeReferences(reader));
          // Every type is deserialized against this assembly name. The names of referenced types
          // come from their own stored assembly names instead.
          var globalTypes = DeserializeTypes(reader, assemblyName);

          // Update collections after structure is set
          BinaryAssemblyLoader.UpdateNestedTypeCollections(globalTypes);

          // Create and return read-only assembly, the parameters here are so it won't try to serialize it again
          result = new BinaryAssembly(assemblyName, metadata, assemblyReferences, globalTypes, false);
        }
      }
      catch (IOException) {
        // Ignore...expected if file not found, etc.

        result = null;
      }

      return result;
    }

    /// <summary>
    /// Serializes an assembly to a stream.
    /// </summary>
    /// <param name="assembly">The assembly to serialize.</param>
    /// <param name="stream">The stream to write to.</param>
    public void SaveToStream(IBinaryAssembly assembly, Stream stream) {
      if (assembly == null)
        throw new ArgumentNullException(nameof(assembly));
      if (stream == null)
        throw new ArgumentNullException(nameof(stream));

      // The name is read before the writer is created. A null name is written as an empty string,
      // and AssemblyName.ParseFullName will then see that empty string on load.
      var assemblyName = assembly.GetAssemblyName();

      try {
        // The writer owns the stream and closes it on exit. IOExceptions are swallowed, so a
        // failed save can leave a partial file behind. A later load rejects such a file or returns
        // null, unless the cut falls after every value has been read.
        using (var writer = new BinaryWriter(stream)) {
          // Write file format version
          writer.Write(FileHeader);

          // Write version
          writer.Write(SerializerVersion);

          // Write original assembly location, last modified date/time, and file size, which is useful for if you store the files but are verifying the original assembly hasn't changed
          writer.Write(assembly.Location ?? string.Empty);
          // The size and the time are written as 64-bit values. LoadMetadataFromStream and
          // LoadFromStream both read them with ReadInt64, so their types must stay long.
          writer.Write(assembly.LastModifiedDateTime?.Ticks ?? 0);
          writer.Write(assembly.Size ?? 0);

          // Write assembly name
          writer.Write(assemblyName?.FullName ?? string.Empty);

          // Write references to other assemblies
          SerializeReferences(writer, assembly);

          // Write data for types
          SerializeTypes(writer, assembly);
        }
      }
      catch (IOException) {
        // Ignore...expected if file not found, etc.
      }
    }
  }
}

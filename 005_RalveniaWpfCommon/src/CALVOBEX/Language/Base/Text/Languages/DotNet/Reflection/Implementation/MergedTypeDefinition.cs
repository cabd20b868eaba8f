using System;
using System.Collections;
using System.Collections.Generic;
using ActiproSoftware.Text;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
    /// <summary>
    /// Represents a type definition that has been merged with multiple partial types.
    /// </summary>
    [Serializable]
    internal class MergedTypeDefinition : TypeBase, ITypeDefinition
    {

        // Fields
        private List<ITypeDefinition> partialTypeDefs = new List<ITypeDefinition>();
        /// <summary>
        /// Built lazily from every part on first read and set back to null whenever the set of
        /// parts changes, so a reader never sees a view that is missing a part.
        /// </summary>
        private TypeReferenceCollection baseTypes;
        private bool isCaseSensitive;
        private TypeMemberDefinitionCollection members;
        private TypeDefinitionCollection nestedTypes;
        private SourceFileLocationCollection sourceFileLocations;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MergedTypeDefinition"/> class.
        /// </summary>
        /// <param name="partialTypeDef1">An <see cref="ITypeDefinition"/> representing a partial type.</param>
        /// <param name="partialTypeDef2">An <see cref="ITypeDefinition"/> representing another partial type.</param>
        /// <param name="isCaseSensitive">Whether this <see cref="MergedTypeDefinition"/> uses case-sensitive comparisons.</param>
        /// <exception cref="ArgumentNullException"><paramref name="partialTypeDef1"/> is a null reference (<c>Nothing</c> in Visual Basic).</exception>
        /// <exception cref="ArgumentNullException"><paramref name="partialTypeDef2"/> is a null reference (<c>Nothing</c> in Visual Basic).</exception>
        public MergedTypeDefinition(ITypeDefinition partialTypeDef1, ITypeDefinition partialTypeDef2, bool isCaseSensitive)
        {
            // Validate parameters
            if (partialTypeDef1 == null) throw new ArgumentNullException("partialTypeDef1");
            // A merged definition always starts from two parts, because a single part needs no
            // merging.
            if (partialTypeDef2 == null) throw new ArgumentNullException("partialTypeDef2");

            // Set internal variables
            this.isCaseSensitive = isCaseSensitive;

            // Add the type(s)
            partialTypeDefs.Add(partialTypeDef1);
            // Order matters: the scalar properties below return the value of the first part that
            // has one, so the first part given here wins over later ones.
            partialTypeDefs.Add(partialTypeDef2);

            // Update the flags
            UpdateFlags(null);
        }

        #endregion

        #region ResetCachedVariables

        /// <summary>
        /// Resets all cached variables.
        /// </summary>
        private void ResetCachedVariables()
        {
            // These caches are rebuilt on their next read; the flags are not stored here and have
            // to be updated on their own.
            baseTypes = null;
            members = null;
            nestedTypes = null;
            sourceFileLocations = null;
        }

        #endregion

        #region UpdateFlags

        /// <summary>
        /// Updates the flags that represent data returned by the <see cref="IReflectionDefinition"/> interface.
        /// </summary>
        private void UpdateFlags(ITypeDefinition typeDef)
        {
            // Updates flags either by one more part, added on top of the current flags, or by a
            // full rebuild from all parts. A removal must use the full rebuild, because flags can
            // only be ORed in and never taken away one part at a time.
            IEnumerable<ITypeDefinition> checkItems;
            TypeBase.Flags flags;
            if (typeDef != null)
            {
                checkItems = new ITypeDefinition[] { typeDef };
                flags = this.flags;
            }
            else
            {
                checkItems = partialTypeDefs;
                flags = Flags.None;
            }

            foreach (var item in checkItems)
            {
                // Update type definition kind
                if ((flags & Flags.TypeDefinitionKindMask) == Flags.None)
                {
                    switch (item.Kind)
                    {
                        case TypeDefinitionKind.Class:
                            flags |= Flags.IsClass;
                            break;
                        case TypeDefinitionKind.Delegate:
                            flags |= Flags.IsDelegate;
                            break;
                        case TypeDefinitionKind.Enumeration:
                            flags |= Flags.IsEnumeration;
                            break;
                        case TypeDefinitionKind.Interface:
                            flags |= Flags.IsInterface;
                            break;
                        case TypeDefinitionKind.Structure:
                            flags |= Flags.IsStructure;
                            break;
                    }
                }

                // Update access
                Flags itemAccessFlags = Flags.None;
                switch (item.Access)
                {
                    case TypeAccess.Private:
                        itemAccessFlags |= Flags.IsPrivate;
                        break;
                    case TypeAccess.Assembly:
                        itemAccessFlags |= Flags.IsAssembly;
                        break;
                    case TypeAccess.Family:
                        itemAccessFlags |= Flags.IsFamily;
                        break;
                    case TypeAccess.FamilyOrAssembly:
                        itemAccessFlags |= Flags.IsFamilyOrAssembly;
                        break;
                    case TypeAccess.Public:
                        itemAccessFlags |= Flags.IsPublic;
                        break;
                }
                // Access flags are compared by their numeric value, so the widest access across
                // all parts wins, on the assumption that wider access has higher flag bits. For
                // example, a part with Private access and a part with Public access give Public.
                if (itemAccessFlags > (flags & Flags.AccessMask))
                {
                    flags &= ~Flags.AccessMask;
                    flags |= itemAccessFlags;
                }

                // Update other flags
                if (item.IsAbstract) flags |= Flags.IsAbstract;
                if (item.IsAdvanced) flags |= Flags.IsAdvanced;
                if (item.IsExtension) flags |= Flags.IsExtension;
                if (item.IsGenericType) flags |= Flags.IsGenericType;
                if (item.IsGenericTypeDefinition) flags |= Flags.IsGenericTypeDefinition;
                if (item.IsHidden) flags |= Flags.IsHidden;
                if (item.IsObsolete) flags |= Flags.IsObsolete;
                if (item.IsSealed) flags |= Flags.IsSealed;
                if (item.IsStandardModule) flags |= Flags.IsStandardModule;
            }

            this.flags = flags;
        }

        #endregion

        #region IQualifiedNameItem Members

        /// <summary>
        /// Gets the assembly name.
        /// </summary>
        /// <value></value>
        /// <returns>An <see cref="IAssemblyName"/> instance that represents the assembly name; or <c>null</c> if this item is defined in
        /// a module whose owning assembly is unknown.</returns>
        /// <remarks>
        /// <para>The assembly name should not be confused with the <see cref="INamespaceDeclaration"/>.</para>
        /// </remarks>
        public override IAssemblyName AssemblyName
        {
            get
            {
                // The first part with an assembly name wins; this follows the order in which the
                // parts were added.
                lock (SyncRoot)
                {
                    foreach (var partialTypeDef in partialTypeDefs)
                        if (partialTypeDef.AssemblyName != null)
                            return partialTypeDef.AssemblyName;
                }
                return null;
            }
        }

        #endregion

        #region ITypeDefinition Members

        /// <summary>
        /// Gets a collection of reference types from which this type derives.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// An ordered or unordered <see cref="ITypeReferenceCollection"/> that represents 1 or more reference types from which this type
        /// derives; or an empty collection if this type derives from <see cref="TypeReference.SystemObject"/>.
        /// </returns>
        /// <remarks>
        /// <para>If this type has an explicit base type of another class (e.g., the type derives from a class
        /// other than <see cref="TypeReference.SystemObject"/>), the first type will always be the class; 
        /// all remaining types will be an unordered list of derived interfaces.</para>
        /// </remarks>
        public ITypeReferenceCollection BaseTypes
        {
            get
            {
                lock (SyncRoot)
                {
                    if (baseTypes == null)
                    {
                        // explicitIndex marks the end of the explicit base types. Those go in
                        // front in the order they are found, and System.Object is added only once,
                        // at the end, and only while nothing follows it. For example, part 1 gives
                        // (Object) and part 2 gives (Base, IFoo), which yields (Base, IFoo,
                        // Object).
                        int explicitIndex = 0;
                        baseTypes = new TypeReferenceCollection();
                        foreach (var partialTypeDef in partialTypeDefs)
                        {
                            if (partialTypeDef.BaseTypes != null)
                            {
                                foreach (var typeRef in partialTypeDef.BaseTypes)
                                {
                                    // By convention, implicit System.Object must be last
                                    if (TypeReference.SystemObject.Equals(typeRef))
                                    {
                                        // Object is added only when it would be the last item. A
                                        // second Object found after it is already in the list is
                                        // skipped, because the count has then moved past
                                        // explicitIndex.
                                        if (explicitIndex == baseTypes.Count)
                                            baseTypes.Add(typeRef);
                                    }
                                    else
                                        baseTypes.Insert(explicitIndex++, typeRef);
                                }
                            }
                        }
                        // The merged list is frozen so that callers cannot change the cache; any
                        // change must go through MergeTypeDefinition or UnmergeTypeDefinition,
                        // which throw the cache away.
                        baseTypes.IsReadOnlyCore = true;
                    }
                    return baseTypes;
                }
            }
        }

        /// <summary>
        /// Gets the type definition in which this type is nested.
        /// </summary>
        /// <value></value>
        /// <returns>An <see cref="ITypeDefinition"/> in which this type is nested; if the type is defined in a module, the value is a null
        /// reference (<c>Nothing</c> in Visual Basic).</returns>
        public ITypeDefinition DeclaringType
        {
            get
            {
                lock (SyncRoot)
                {
                    foreach (var partialTypeDef in partialTypeDefs)
                        if (partialTypeDef.DeclaringType != null)
                            return partialTypeDef.DeclaringType;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the documentation comment string.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// A string containing documentation comments about this definition, can be in XML format; or <c>null</c> if 
        /// no comment string exists.
        /// </returns>
        /// <remarks>
        /// <para>This string may contain XML-formatted information, as defined by the ActiproWriter schema.</para>
        /// </remarks>
        public string DocumentationComment
        {
            get
            {
                lock (SyncRoot)
                {
                    foreach (var partialTypeDef in partialTypeDefs)
                    {
                        string documentationComment = partialTypeDef.DocumentationComment;
                        // An empty comment on one part is skipped, so the first part that has a
                        // real comment supplies the merged one.
                        if (!String.IsNullOrEmpty(documentationComment))
                            return documentationComment;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the full name of the namespace declaration that contains this type.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="String"/> value that represents the full name of the namespace declarations that contains this type.</returns>
        public string FullName
        {
            get
            {
                lock (SyncRoot)
                {
                    foreach (var partialTypeDef in partialTypeDefs)
                    {
                        string fullName = partialTypeDef.FullName;
                        if (fullName != null)
                            return fullName;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the first <see cref="INamespaceDeclaration"/> that contains this type definition.
        /// </summary>
        /// <param name="location">The location to search from.</param>
        /// <returns>
        /// <para>An <see cref="INamespaceDeclaration"/> containing this type definition or <c>null</c> if this type
        /// definition is contained in the global namespace.</para>
        /// </returns>
        public INamespaceDeclaration GetNamespaceDeclaration(ISourceFileLocation location)
        {
            // Starts with the namespace of the first part that has one. When a location is given,
            // a part whose source range in the same file contains the start offset is preferred
            // over that default.
            INamespaceDeclaration result = null;
            TextRange bestRange = TextRange.Deleted;
            lock (SyncRoot)
            {
                foreach (var item in partialTypeDefs)
                {
                    var itemNamespace = item.GetNamespaceDeclaration(location);
                    if (itemNamespace != null)
                    {
                        // Set the default value
                        if (result == null)
                            result = itemNamespace;

                        // Try to get a better match
                        if (location != null)
                        {
                            var sourceFileLocations = item.SourceFileLocations;
                            if (sourceFileLocations != null)
                            {
                                foreach (var sourceFileLocation in sourceFileLocations)
                                {
                                    if (sourceFileLocation != null)
                                    {
                                        // Locations in other files are ignored, because their
                                        // offsets mean nothing for this location.
                                        if (sourceFileLocation.Key == location.Key)
                                        {
                                            var sourceFileRange = sourceFileLocation.TextRange;
                                            bool containsOffset = sourceFileRange.Contains(location.TextRange.StartOffset);
                                            // With no match yet, the first location in the same
                                            // file is taken as a fallback. A location that holds
                                            // the offset replaces it, and the loop stops on the
                                            // first range that contains the offset.
                                            if (bestRange.IsDeleted || containsOffset)
                                            {
                                                result = itemNamespace;
                                                bestRange = sourceFileLocation.TextRange;
                                                if (containsOffset)
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets whether this type is an anonymous type.
        /// </summary>
        /// <value>
        /// <c>true</c> if this type is an anonymous type; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>Anonymous types are not supported by all languages.</remarks>
        public bool IsAnonymous
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether this type is nested within another.
        /// </summary>
        /// <value></value>
        /// <returns><c>true</c> if this type is nested; otherwise, <c>false</c>.</returns>
        public bool IsNested
        {
            // This goes through DeclaringType, which takes the lock, so the answer reflects the
            // parts as they are at the time of the call.
            get { return (DeclaringType != null); }
        }

        /// <summary>
        /// Gets whether this instance represents a type definition.
        /// </summary>
        /// <value></value>
        /// <returns><c>true</c> if this instance represents a type definition; otherwise, <c>false</c>.</returns>
        /// <remarks>
        /// <para>If <c>false</c>, the instance represents a type reference.</para>
        /// </remarks>
        public override bool IsTypeDefinition
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a collection of members within this type definition.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// An unordered <see cref="ITypeMemberDefinitionCollection"/> that represents 0 or more members of this type definition.
        /// </returns>
        public ITypeMemberDefinitionCollection Members
        {
            get
            {
                lock (SyncRoot)
                {
                    if (members == null)
                    {
                        // Members from all parts are simply joined, with no check for duplicates.
                        members = new TypeMemberDefinitionCollection();
                        foreach (var partialTypeDef in partialTypeDefs)
                        {
                            if (partialTypeDef.Members != null)
                            {
                                foreach (var typeMemberDef in partialTypeDef.Members)
                                    members.Add(typeMemberDef);
                            }
                        }
                        members.IsReadOnlyCore = true;
                    }
                    return members;
                }
            }
        }

        /// <summary>
        /// Merges another partial type into this <see cref="MergedTypeDefinition"/>.
        /// </summary>
        /// <param name="partialTypeDef">An <see cref="ITypeDefinition"/> representing a partial type.</param>
        /// <exception cref="ArgumentNullException"><paramref name="partialTypeDef"/> is a null reference (<c>Nothing</c> in Visual Basic).</exception>
        public void MergeTypeDefinition(ITypeDefinition partialTypeDef)
        {
            if (partialTypeDef == null) throw new ArgumentNullException("partialTypeDef");

            lock (SyncRoot)
            {
                // Add the type
                if (partialTypeDefs.Contains(partialTypeDef)) return;
                // The flags must be updated before the caches are cleared, so the next reader sees
                // both changes.
                partialTypeDefs.Add(partialTypeDef);

                // Update the flags
                UpdateFlags(partialTypeDef);

                // Reset so the next call rebuilds it
                ResetCachedVariables();
            }
        }

        /// <summary>
        /// Gets the name of this data type definition.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// The name of the data type definition; this cannot be a null reference (<c>Nothing</c> in Visual Basic).
        /// </returns>
        /// <remarks>
        /// <para>If this instance instance represents a type definition and <see cref="IsTypeDefinition"/> is <c>true,</c> the
        /// name should be fully-qualified.  If this instance represents a type reference, it should be
        /// the name as it appears within the code and <see cref="IsTypeDefinition"/> is <c>false,</c> it does not need to 
        /// be fully-qualified.</para>
        /// </remarks>
        public override string Name
        {
            get
            {
                lock (SyncRoot)
                {
                    foreach (var partialTypeDef in partialTypeDefs)
                        if (partialTypeDef.Name != null)
                            return partialTypeDef.Name;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the namespace name in which this type is defined.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="String"/> value that represents the namespace name in which this type is defined.</returns>
        public string Namespace
        {
            get
            {
                lock (SyncRoot)
                {
                    foreach (var partialTypeDef in partialTypeDefs)
                        if (partialTypeDef.Namespace != null)
                            return partialTypeDef.Namespace;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets a collection of type definitions nested within this type definition.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// An ordered or unordered <see cref="ITypeDefinitionCollection"/> that represents the nested type definitions; returns
        /// an empty collection if this type contains no nested types.
        /// </returns>
        public ITypeDefinitionCollection NestedTypes
        {
            get
            {
                lock (SyncRoot)
                {
                    if (nestedTypes == null)
                    {
                        nestedTypes = new TypeDefinitionCollection();
                        foreach (var partialTypeDef in partialTypeDefs)
                        {
                            if (partialTypeDef.NestedTypes != null)
                            {
                                foreach (var nestedTypeDef in partialTypeDef.NestedTypes)
                                {
                                    // Nested partial types that share a name, matched with this
                                    // type's case rule, are merged into a single nested
                                    // MergedTypeDefinition.
                                    var existingNestedType = nestedTypes[nestedTypeDef.Name, isCaseSensitive];
                                    if (existingNestedType != null)
                                    {
                                        var mergedNestedType = existingNestedType as MergedTypeDefinition;
                                        if (mergedNestedType != null)
                                            mergedNestedType.MergeTypeDefinition(nestedTypeDef);
                                        else
                                        {
                                            // A plain nested type is replaced by a new merged type
                                            // that wraps it together with the newly found part.
                                            nestedTypes.RemoveInternal(existingNestedType);
                                            mergedNestedType = new MergedTypeDefinition(existingNestedType, nestedTypeDef, isCaseSensitive);
                                            nestedTypes.AddInternal(mergedNestedType);
                                        }
                                    }
                                    else
                                        nestedTypes.AddInternal(nestedTypeDef);
                                }
                            }
                        }
                        nestedTypes.IsReadOnlyCore = true;
                    }
                    return nestedTypes;
                }
            }
        }

        /// <summary>
        /// Gets an enumerable collection of partial type definitions.
        /// </summary>
        /// <value>The partial types.</value>
        public IEnumerable<ITypeDefinition> PartialTypes
        {
            // Returns the live list without taking the lock, so callers must hold SyncRoot while
            // they enumerate it.
            get { return partialTypeDefs; }
        }

        /// <summary>
        /// Gets the fully-qualified name of a named data type (that is, a data type namespace
        /// plus the data type name).
        /// </summary>
        /// <value></value>
        /// <returns>An <see cref="IQualifiedName"/> that represents the fully-qualified name
        /// for this type definition (for example: System.Drawing.Color); this value cannot be a null
        /// reference (<c>Nothing</c> in Visual Basic).</returns>
        /// <remarks>
        /// <para>If <c>IsNested</c> is <c>true,</c> the <see cref="ITypeDefinition.FullName"/> will contain only the namespace; the
        /// remainder of the <see cref="IQualifiedName"/> will contain the type name and all nested types.</para>
        /// </remarks>
        public override IQualifiedName QualifiedName
        {
            get
            {
                lock (SyncRoot)
                {
                    foreach (var partialTypeDef in partialTypeDefs)
                        if (partialTypeDef.QualifiedName != null)
                            return partialTypeDef.QualifiedName;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets a collection of file locations that indicate where source code for
        /// this type definition can be located.
        /// </summary>
        /// <value></value>
        /// <returns>An ordered or unordered <see cref="ISourceFileLocationCollection"/> that represents 0 or more file locations
        /// that indicate where source code for this type definition can be located; this will be a null reference
        /// (<c>Nothing</c> in Visual Basic) if the file locations are unknown.</returns>
        public ISourceFileLocationCollection SourceFileLocations
        {
            get
            {
                lock (SyncRoot)
                {
                    if (sourceFileLocations == null)
                    {
                        sourceFileLocations = new SourceFileLocationCollection();
                        foreach (var partialTypeDef in partialTypeDefs)
                        {
                            if (partialTypeDef.SourceFileLocations != null)
                            {
                                foreach (var sourceFileLocation in partialTypeDef.SourceFileLocations)
                                    sourceFileLocations.Add(sourceFileLocation);
                            }
                        }
                        sourceFileLocations.IsReadOnlyCore = true;
                    }
                    return sourceFileLocations;
                }
            }
        }

        /// <summary>
        /// Gets the thread synchronization root.
        /// </summary>
        /// <value>The sync root.</value>
        public object SyncRoot
        {
            // The lock is the list's own SyncRoot, so every instance has its own lock.
            get { return ((ICollection)partialTypeDefs).SyncRoot; }
        }

        /// <summary>
        /// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </returns>
        public override string ToString()
        {
            lock (SyncRoot)
            {
                return "MergedTypeDefinition[FullName=" + FullName + ", " + partialTypeDefs.Count + " MergedTypes]";
            }
        }

        /// <summary>
        /// Gets the type parameter collection.
        /// </summary>
        /// <value>A read-only collection of type parameters.</value>
        public ITypeParameterCollection TypeParameters
        {
            get
            {
                lock (SyncRoot)
                {
                    // Only the first part's type parameters are used; all parts are taken to
                    // declare the same ones.
                    foreach (var partialTypeDef in partialTypeDefs)
                        return partialTypeDef.TypeParameters;
                }
                return null;
            }
        }

        /// <summary>
        /// Unmerges another partial type from this <see cref="MergedTypeDefinition"/>.
        /// </summary>
        /// <param name="partialTypeDef">An <see cref="ITypeDefinition"/> representing a partial type.</param>
        /// <returns>
        /// If only 1 unmerged type remains, it will be returned.
        /// If no types remain, <c>null</c> is returned.
        /// Otherwise this instance is returned.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="partialTypeDef"/> is a null reference (<c>Nothing</c> in Visual Basic).</exception>
        public ITypeDefinition UnmergeTypeDefinition(ITypeDefinition partialTypeDef)
        {
            if (partialTypeDef == null) throw new ArgumentNullException("partialTypeDef");

            lock (SyncRoot)
            {
                // Remove the type
                if (partialTypeDefs.Remove(partialTypeDef))
                {
                    // Update the flags
                    UpdateFlags(null);

                    // Reset so the next call rebuilds it
                    ResetCachedVariables();

                    // Return a definition if needed
                    if (partialTypeDefs.Count == 1)
                        return partialTypeDefs[0];
                    else if (partialTypeDefs.Count == 0)
                        return null;
                }
            }
            return this;
        }

        #endregion

    }
}

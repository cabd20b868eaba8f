using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
    /// <summary>
    /// A base implementation of the <see cref="INamespaceDefinition"/> interface.
    /// </summary>
    [Serializable]
    internal class NamespaceDefinition : INamespaceDefinition
    {
        // Fields
        private TypeMemberDefinitionCollection extensionMethods;
        private TypeDefinitionCollection standardModules;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NamespaceDefinition"/> class.
        /// </summary>
        /// <param name="fullName">The fully-qualified name of the namespace.</param>
        /// <param name="name">The simple name of the namespace.</param>
        /// <param name="children">An <see cref="INamespaceDefinitionCollection"/> containing child namespaces.</param>
        /// <param name="types">An <see cref="ITypeDefinitionCollection"/> containing type definitions defined in this namespace.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fullName"/> is a null reference (<c>Nothing</c> in Visual Basic).</exception>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is a null reference (<c>Nothing</c> in Visual Basic).</exception>
        /// <exception cref="ArgumentNullException"><paramref name="children"/> is a null reference (<c>Nothing</c> in Visual Basic).</exception>
        /// <exception cref="ArgumentNullException"><paramref name="types"/> is a null reference (<c>Nothing</c> in Visual Basic).</exception>
        public NamespaceDefinition(string fullName, string name, INamespaceDefinitionCollection children, ITypeDefinitionCollection types)
        {
            // Validate parameters
            if (fullName == null) throw new ArgumentNullException("fullName");
            if (name == null) throw new ArgumentNullException("name");
            if (children == null) throw new ArgumentNullException("children");
            if (types == null) throw new ArgumentNullException("types");

            // Set instance variables
            FullName = fullName;
            Name = name;
            Children = children;
            Types = types;
        }

        #endregion

        #region MergeExtensionMethods

        /// <summary>
        /// Merges extension methods defined in the specified type.
        /// </summary>
        /// <param name="type">The type to merge.</param>
        internal void MergeExtensionMethods(ITypeDefinition type)
        {
            // Incremental updates only apply once the lazy collection has been built. Before that,
            // the first read of ExtensionMethods picks up every type anyway.
            if (extensionMethods == null)
                return;
            if (Object.ReferenceEquals(extensionMethods, TypeMemberDefinitionCollection.Empty))
                extensionMethods = new TypeMemberDefinitionCollection() { IsReadOnlyCore = true };

            if ((type != null) && type.IsExtension)
            {
                var members = type.Members;
                if (members != null)
                {
                    foreach (var member in members)
                    {
                        if ((member != null) && member.IsExtension && (member.Kind == TypeMemberDefinitionKind.Method))
                            extensionMethods.AddInternal(member);
                    }
                }
            }
        }

        #endregion

        #region MergeStandardModule

        /// <summary>
        /// Merges a module.
        /// </summary>
        /// <param name="type">The type to merge.</param>
        internal void MergeStandardModule(ITypeDefinition type)
        {
            // Before the first read there is nothing to update, because StandardModules will scan
            // Types when it is read.
            if (standardModules == null)
                return;
            if (Object.ReferenceEquals(standardModules, TypeDefinitionCollection.Empty))
                standardModules = new TypeDefinitionCollection() { IsReadOnlyCore = true };

            if ((type != null) && type.IsStandardModule)
                standardModules.AddInternal(type);
        }

        #endregion

        #region UnmergeExtensionMethods

        /// <summary>
        /// Unmerges extension methods defined in the specified type.
        /// </summary>
        /// <param name="type">The type to unmerge.</param>
        internal void UnmergeExtensionMethods(ITypeDefinition type)
        {
            if (extensionMethods == null)
                return;

            if ((type != null) && type.IsExtension)
            {
                var members = type.Members;
                if (members != null)
                {
                    foreach (var member in members)
                    {
                        if ((member != null) && member.IsExtension && (member.Kind == TypeMemberDefinitionKind.Method))
                            extensionMethods.RemoveInternal(member);
                    }
                }
            }
        }

        #endregion

        #region UnmergeStandardModule

        /// <summary>
        /// Unmerges a module.
        /// </summary>
        /// <param name="type">The type to unmerge.</param>
        internal void UnmergeStandardModule(ITypeDefinition type)
        {
            if (standardModules == null)
                return;

            if ((type != null) && type.IsStandardModule)
                standardModules.RemoveInternal(type);
        }

        #endregion

        #region INamespaceDefinition Members

        /// <summary>
        /// Gets the collection of child namespaces nested within this namespace.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// An ordered or unordered <see cref="INamespaceDefinitionCollection"/> that represents the child
        /// definitions; this cannot be a null reference (<c>Nothing</c> in Visual Basic) and if this namespace contains no
        /// defined children, <see cref="System.Collections.Generic.ICollection{T}.Count"/> will be zero.
        /// </returns>
        public INamespaceDefinitionCollection Children { get; private set; }

        /// <summary>
        /// Gets a collection of extension methods defined within this namespace.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// <para>An unordered <see cref="ITypeMemberDefinitionCollection"/> that represents method defintions.</para>
        /// </returns>
        public ITypeMemberDefinitionCollection ExtensionMethods
        {
            get
            {
                if (extensionMethods == null)
                {
                    // Only types that are marked as extensions and members that are extension
                    // methods are collected. If none are found, the shared empty collection is
                    // used instead of creating a new one.
                    foreach (var type in this.Types)
                    {
                        if ((type != null) && type.IsExtension)
                        {
                            var members = type.Members;
                            if (members != null)
                            {
                                foreach (var member in members)
                                {
                                    if ((member != null) && member.IsExtension && (member.Kind == TypeMemberDefinitionKind.Method))
                                    {
                                        if (extensionMethods == null)
                                            extensionMethods = new TypeMemberDefinitionCollection();
                                        extensionMethods.Add(member);
                                    }
                                }
                            }
                        }
                    }

                    // Either way the cache is set to a non-null value, so the scan runs only once.
                    // After that, changes come only through the Merge and Unmerge methods.
                    if (extensionMethods != null)
                        extensionMethods.IsReadOnlyCore = true;
                    else
                        extensionMethods = (TypeMemberDefinitionCollection)TypeMemberDefinitionCollection.Empty;
                }
                return extensionMethods;
            }
        }

        /// <summary>
        /// Gets the fully-qualified name of the namespace definition; namespace declarations can also include
        /// other namespaces defined in other files, but this gets the name of the namespace
        /// definition.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="String"/> that represents the full name of the definition (eg: System.Drawing); 
        /// this value cannot be a null reference (<c>Nothing</c> in Visual Basic); it will be a <see cref="String.Empty"/>
        /// string if the namespace is global. It will never contain leading or ending periods.</returns>
        /// <remarks>
        /// <para>The name should not be confused with the unqualified simple namespace name provided by the
        /// <see cref="INamespaceDefinition.Name"/> property.</para>
        /// </remarks>
        public string FullName { get; private set; }

        /// <summary>
        /// Gets the name of the namespace definition; namespace declarations can also include
        /// other namespaces defined in other files, but this gets the name of the namespace
        /// definition.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="String"/> that represents the name of the definition (eg: Drawing); 
        /// this value cannot be a null reference (<c>Nothing</c> in Visual Basic); it will be a <see cref="String.Empty"/>
        /// string if the namespace is global.</returns>
        /// <remarks>
        /// <para>Use the <see cref="INamespaceDefinition.FullName"/> property to get the
        /// fully-qualified namespace name.</para>
        /// </remarks>
        public string Name { get; private set; }

        /// <summary>
        /// Gets a collection of standard modules defined within this namespace.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// <para>An unordered <see cref="ITypeDefinitionCollection"/> that represents module defintions.</para>
        /// </returns>
        public ITypeDefinitionCollection StandardModules
        {
            get
            {
                if (standardModules == null)
                {
                    foreach (var type in this.Types)
                    {
                        if ((type != null) && type.IsStandardModule)
                        {
                            if (standardModules == null)
                                standardModules = new TypeDefinitionCollection();
                            // Types are kept only if they are marked as standard modules.
                            standardModules.Add(type);
                        }
                    }

                    if (standardModules != null)
                        standardModules.IsReadOnlyCore = true;
                    else
                        standardModules = (TypeDefinitionCollection)TypeDefinitionCollection.Empty;
                }
                return standardModules;
            }
        }

        /// <summary>
        /// Gets a collection of type definitions defined within this namespace.
        /// </summary>
        /// <value></value>
        /// <returns>
        /// An ordered or unordered <see cref="ITypeDefinitionCollection"/> that represents the member definitions;
        /// this cannot be a null reference (<c>Nothing</c> in Visual Basic) and if this namespace contains no
        /// member definitions, <see cref="System.Collections.Generic.ICollection{T}.Count"/> will be zero.
        /// </returns>
        public ITypeDefinitionCollection Types { get; private set; }

        #endregion

        #region IObject Members

        /// <summary>
        /// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> that represents the current <see cref="Object"/>.
        /// </returns>
        public override string ToString()
        {
            return "NamespaceDefinition[FullName=" + ((!String.IsNullOrEmpty(FullName)) ? FullName : "(global)") + ", " + Types.Count + " TypeDeclarations]";
        }

        #endregion

        #region ToTreeString

        /// <summary>
        /// Returns a multi-line string that represents this instance, including all child namespaces.
        /// </summary>
        /// <param name="indentLevel">The indentation level.</param>
        /// <returns>
        /// A multi-line <see cref="String"/> that represents the current <see cref="Object"/> with all child namespaces.
        /// </returns>
        public string ToTreeString(int indentLevel)
        {
            var builder = new StringBuilder();
            builder.Append(new string('\t', indentLevel));
            builder.Append((!String.IsNullOrEmpty(Name)) ? Name : "(global)");
            builder.Append(" (");
            builder.Append(Types.Count);
            builder.AppendLine(" types)");

            if (Children.Any())
            {
                foreach (var childDefinition in Children)
                    builder.Append(childDefinition.ToTreeString(Math.Min(1000000, indentLevel) + 1));
            }

            return builder.ToString();
        }

        #endregion

    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
    /// <summary>
    /// A default implementation of <see cref="INamespaceDeclaration"/>.
    /// </summary>
    [Serializable]
    internal class NamespaceDeclaration : INamespaceDeclaration
    {
        // Fields
        private string fullName;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NamespaceDeclaration"/> class.
        /// </summary>
        /// <param name="name">The unqualified simple name for this namespace instance.</param>
        /// <param name="parent">The parent <see cref="INamespaceDeclaration"/> instance.</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is a null reference (<c>Nothing</c> in Visual Basic).</exception>
        public NamespaceDeclaration(string name, INamespaceDeclaration parent)
        {
            // Validate parameters
            if (name == null) throw new ArgumentNullException("name");

            // Set instance variables
            this.Name = name;
            this.Parent = parent;
            // The lists start as mutable so they can be filled while parsing; Freeze later
            // replaces them with arrays.
            this.ExternalAliasDirectives = new List<IExternalAliasDirective>();
            this.AliasedUsingDirectives = new List<IAliasedUsingDirective>();
            this.UsingDirectives = new List<IUsingDirective>();
        }

        #endregion

        #region Freeze

        /// <summary>
        /// Freezes all directives so they are read-only.
        /// </summary>
        internal void Freeze()
        {
            // ToArray copies each list into a fixed-size array. After that, adding or removing
            // through IList throws, while replacing an item by index still works.
            if (AliasedUsingDirectives != null) AliasedUsingDirectives = AliasedUsingDirectives.ToArray();
            if (ExternalAliasDirectives != null) ExternalAliasDirectives = ExternalAliasDirectives.ToArray();
            if (UsingDirectives != null) UsingDirectives = UsingDirectives.ToArray();
        }

        #endregion

        #region INamespaceDeclaration Members

        /// <summary>
        /// Gets a collection of using directives with aliases.
        /// </summary>
        /// <value></value>
        /// <returns>An ordered or unordered <see cref="IAliasedUsingDirective"/> collection that represents the using directives
        /// with aliases; this cannot be a null reference.</returns>
        public IList<IAliasedUsingDirective> AliasedUsingDirectives { get; private set; }

        /// <summary>
        /// Gets a collection of using external alias directives.
        /// </summary>
        /// <value></value>
        /// <returns>An ordered or unordered <see cref="IExternalAliasDirective"/> collection that represents the using external alias
        /// directives; this cannot be a null reference.</returns>
        public IList<IExternalAliasDirective> ExternalAliasDirectives { get; private set; }

        /// <summary>
        /// Gets the full name of the namespace definition; namespace declarations can also include
        /// other namespaces defined in other files, but this gets the name of the namespace
        /// definition.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="String"/> that represents the full name of the definition (eg: System.Drawing); 
        /// this value will not contain a dot prefix (eg: .Drawing).  It will be string.Empty if the namespace is considered
        /// global.</returns>
        public string FullName
        {
            get
            {
                // The name is cached on first read. Parent and Name cannot change after
                // construction, so the cache is never invalidated.
                if (fullName == null)
                {
                    var fullNameBuilder = new StringBuilder();
                    INamespaceDeclaration currentDeclaration = this;
                    while (currentDeclaration != null)
                    {
                        // A dot is written only between two parts that are not empty, so a global
                        // parent with an empty name adds no leading dot. For example, Drawing
                        // under System under global gives "System.Drawing".
                        if (!String.IsNullOrEmpty(currentDeclaration.Name) && (fullNameBuilder.Length > 0))
                            fullNameBuilder.Insert(0, ".");
                        fullNameBuilder.Insert(0, currentDeclaration.Name);
                        currentDeclaration = currentDeclaration.Parent;
                    }
                    fullName = fullNameBuilder.ToString();
                }
                return fullName;
            }
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures
        /// like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash comes only from the simple name, so declarations with the same name under
            // different parents share a hash.
            return Name.GetHashCode();
        }

        /// <summary>
        /// Gets the unqualified simple name of this namespace definition as it 
        /// would be written in source code; namespace declarations can also include
        /// other namespaces defined in other files, but this gets the name of the namespace
        /// definition.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="String"/> that contains the simple name of the namespace
        /// definition, without any periods (ex, "Drawing"); this value cannot be a null reference.</returns>
        /// <remarks>
        /// <para>The name should not be confused with the fully-qualified name provided by the
        /// <see cref="INamespaceDeclaration.FullName"/> property.</para>
        /// </remarks>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the parent qualified namespace declaration.
        /// </summary>
        /// <value></value>
        /// <returns>An <see cref="INamespaceDeclaration"/> that is the parent qualified namespace declaration; this
        /// value will be <c>null</c> if this is a top-level declaration.</returns>
        public INamespaceDeclaration Parent { get; private set; }

        /// <summary>
        /// Gets a collection of using directives.
        /// </summary>
        /// <value></value>
        /// <returns>An ordered or unordered <see cref="IUsingDirective"/> collection that represents the using directives;
        /// this cannot be a null reference.</returns>
        public IList<IUsingDirective> UsingDirectives { get; private set; }

        #endregion

    }
}

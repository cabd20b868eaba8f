namespace Ralvenia.Common.Code.DataTypes.Sequence.DataManagement
{
    using System;

    /// <summary>
    /// Class <see cref="ModuleResourceInfo"/> defines module string resource metadata.
    /// </summary>
    public class ModuleResourceInfo
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public Guid Identifier { get; private set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the version.
        /// </summary>
        public int Version { get; private set; }

        /// <summary>
        /// Gets the resource start.
        /// </summary>
        public int ResourceStart { get; private set; }

        /// <summary>
        /// Gets the resource length.
        /// </summary>
        public int ResourceLength { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleResourceInfo"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="name">The name.</param>
        /// <param name="version">The version.</param>
        /// <param name="start">The start.</param>
        /// <param name="length">The length.</param>
        public ModuleResourceInfo(Guid identifier, string name, int version, int start, int length)
        {
            // Stores the values as given, with no checks on the range or the length.
            this.Identifier = identifier;
            this.Version = version;
            this.Name = name;
            this.ResourceStart = start;
            this.ResourceLength = length;
        }
    }
}

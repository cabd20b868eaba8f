using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// A compiler trick to support using Portable libraries on non-portable platforms.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1050:Declare types in namespaces", Justification = "Compiler Reference")]
    sealed class EmbeddedAttribute : Attribute { }
}

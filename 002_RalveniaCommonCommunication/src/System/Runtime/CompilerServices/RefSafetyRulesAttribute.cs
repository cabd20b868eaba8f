namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// A compiler trick to support using Ref Structs and Spans on
    /// non-portable platforms
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    sealed partial class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// A Compiler trick that lets the compiler know what the current
        /// ref safety rule is.
        /// </summary>
        /// <param name="version">The version number.</param>
        public int Version { get; }

        public RefSafetyRulesAttribute(int version)
        {
            // Keeps the ref safety rule version passed in, so code reading this attribute from the
            // module sees the same number the compiler recorded.
            Version = version;
        }
    }
}

namespace Ralvenia.Common.Code.Generation
{
    /// <summary>
    /// A local variable a segment declares. Its lines use TokenName (e.g. "@RESULT@"); the sequence
    /// generator picks the final Name from BaseName, and when a Reference (e.g. "^{id}^" of an
    /// output argument) is given, other statements that read that output get the same name.
    /// </summary>
    public class GplCodeVariable
    {
        public string TokenName { get; private set; }
        public string BaseName { get; private set; }
        public string Reference { get; private set; }

        /// <summary>
        /// The name written in place of the token; starts as the base name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// When true the generator may change the name (e.g. "count2") so it is unique in the
        /// module; when false the base name is kept as typed.
        /// </summary>
        public bool ResolveName { get; set; }

        public GplCodeVariable(string tokenName, string baseName, string reference)
        {
            TokenName = tokenName;
            BaseName = baseName;
            Reference = reference;
            Name = baseName;
            ResolveName = true;
        }
    }
}

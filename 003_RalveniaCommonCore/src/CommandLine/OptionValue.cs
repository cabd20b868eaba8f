namespace Ralvenia.Common.Core.CommandLine
{
    /// <summary>
    /// A command line option made by ArgumentParser.Add; Value is filled in by Parse.
    /// </summary>
    public abstract class OptionValue
    {
        protected OptionValue(string name, string description, bool isRequired)
        {
            Name = name;
            Description = description;
            IsRequired = isRequired;
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public bool IsRequired { get; private set; }

        public bool IsValueSet { get; protected set; }

        internal abstract void SetValue(string text);
    }

    public class OptionValue<T> : OptionValue
    {
        internal OptionValue(string name, string description, bool isRequired)
            : base(name, description, isRequired)
        {
        }

        public T Value { get; private set; }

        /// <summary>
        /// Converts the text with the invariant culture; throws when it does not convert.
        /// </summary>
        internal override void SetValue(string text)
        {
            Value = (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
            IsValueSet = true;
        }
    }
}

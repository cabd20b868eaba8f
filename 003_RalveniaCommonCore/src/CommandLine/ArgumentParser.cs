using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ralvenia.Common.Core.CommandLine
{
    /// <summary>
    /// Reads options of the form "-name value" (names match without regard to case). "-help",
    /// "-h", "-?" or "/?" select help. An unknown option, a missing or unconvertible value, or a
    /// missing required option sets ParseErrors and throws ArgumentException.
    /// </summary>
    public class ArgumentParser
    {
        private static readonly string[] HelpOptions = { "-help", "-h", "-?", "/?" };

        private readonly List<OptionValue> options = new List<OptionValue>();

        public bool ParseErrors { get; private set; }

        public bool WasHelpSelected { get; private set; }

        public OptionValue<T> Add<T>(string name, string description, bool isRequired)
        {
            OptionValue<T> option = new OptionValue<T>(name, description, isRequired);
            options.Add(option);
            return option;
        }

        public void Parse(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (HelpOptions.Contains(args[i], StringComparer.OrdinalIgnoreCase))
                {
                    WasHelpSelected = true;
                    continue;
                }

                OptionValue option = options.FirstOrDefault(o => string.Equals(o.Name, args[i], StringComparison.OrdinalIgnoreCase));
                if (option == null)
                {
                    Fail("Unknown option: " + args[i]);
                }

                if (i + 1 >= args.Length)
                {
                    Fail("Missing value for option: " + args[i]);
                }

                try
                {
                    option.SetValue(args[++i]);
                }
                catch (Exception ex)
                {
                    Fail("Invalid value for option " + option.Name + ": " + ex.Message);
                }
            }

            OptionValue missing = options.FirstOrDefault(o => o.IsRequired && !o.IsValueSet);
            if (missing != null && !WasHelpSelected)
            {
                Fail("Missing required option: " + missing.Name);
            }
        }

        /// <summary>
        /// One line per option: its name, whether it is required and its description.
        /// </summary>
        public string HelpMessage()
        {
            StringBuilder builder = new StringBuilder("Options:");
            foreach (OptionValue option in options)
            {
                builder.AppendLine();
                builder.Append("  " + option.Name + " <value>" + (option.IsRequired ? " (required)" : string.Empty) + "  " + option.Description);
            }

            return builder.ToString();
        }

        private void Fail(string message)
        {
            ParseErrors = true;
            throw new ArgumentException(message);
        }
    }
}

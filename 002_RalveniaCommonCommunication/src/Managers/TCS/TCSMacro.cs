/*
 * Keeps a named macro as an ordered list of instruction texts. Any change to the Commands
 * collection raises a "Commands" notification. Serialize stores only the name and the text of each
 * instruction as a string array. Deserialize rebuilds each instruction from its text and gives all
 * of them the caller's lookup function, which turns a text into a command definition whenever
 * Command is read.
 */
using System;
using System.Collections.Specialized;
using System.Linq;

using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Serialization;

namespace Ralvenia.Common.Communication.Managers.TCS
{
    public class TCSMacro : NotifierBase
    {
        public const string FileExtension = ".tcs";

        private string fileName;
        private string name;

        public string FileName
        {
            get { return fileName; }
            set { UpdateValue(value, ref fileName, "FileName"); }
        }

        public string Name
        {
            get { return name; }
            set { UpdateValue(value, ref name, "Name"); }
        }

        /// <summary>
        /// An extended observable collection, used for its AddRange when loading.
        /// </summary>
        public ExtendedObservableCollection<TCSMacroInstruction> Commands { get; private set; }

        public TCSMacro()
        {
            Commands = new ExtendedObservableCollection<TCSMacroInstruction>();
            Commands.CollectionChanged += Commands_CollectionChanged;
        }

        private void Commands_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Commands");
        }

        /// <summary>
        /// The resolved definitions are not saved; only each instruction's Text is written, in list
        /// order.
        /// </summary>
        public static string Serialize(TCSMacro macro)
        {
            SerializationContainer container = new SerializationContainer("TCSMacro");
            var general = container.Add("General");
            general.Add("Name", macro.Name);

            string[] commandStrings = macro.Commands.Select(c => c.Text).ToArray();
            general.Add("Collection", commandStrings);

            return Serializer.ToString(container);
        }

        public static TCSMacro Deserialize(string text, Func<string, TCSCommandDefinition> commandLookupFunction)
        {
            SerializationContainer container = Serializer.FromString(text);
            var general = container.GetProperty("General");

            TCSMacro macro = new TCSMacro();
            macro.Name = general.GetAttribute<string>("Name");
            // Select is lazy, so the instructions are created while AddRange enumerates them, in
            // stored order.
            var commands = general.GetAttributeList<string>("Collection").Select(a => new TCSMacroInstruction(a, commandLookupFunction));
            macro.Commands.AddRange(commands);

            return macro;
        }


    }
}

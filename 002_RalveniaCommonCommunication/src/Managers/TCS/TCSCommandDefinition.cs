/*
 * Holds one command's name, localized texts and argument list, and raises change notifications for
 * each of them. Adding arguments, and any later property change on an added argument, is reported
 * as a change of "Arguments", so anything bound to the list is refreshed. Serialize flattens
 * everything into keys under a "General" section, with an argument count and indexed argument
 * keys. Deserialize reads the same keys back, so the two methods must stay in step.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Communication.Managers;

namespace Ralvenia.Common.Communication.Managers.TCS
{
    public class TCSCommandDefinition : PropertyNotifierBase
    {
        public const string FileExtension = ".custom";

        private string fileName;
        private string name;
        private string displayName;
        private string description;
        private string notes;
        private string category;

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

        public string DisplayName
        {
            get { return displayName; }
            set { UpdateValue(value, ref displayName, "DisplayName"); }
        }

        public string Description
        {
            get { return description; }
            set { UpdateValue(value, ref description, "Description"); }
        }

        public string Notes
        {
            get { return notes; }
            set { UpdateValue(value, ref notes, "Notes"); }
        }

        public string Category
        {
            get { return category; }
            set { UpdateValue(value, ref category, "Category"); }
        }

        /// <summary>
        /// Set once in the constructor; the private setter keeps callers from swapping the
        /// collection, which would drop the change hook.
        /// </summary>
        public ObservableCollection<TCSArgument> Arguments { get; private set; }

        public bool AnyArguments
        {
            get { return Arguments.Any(); }
        }

        public TCSCommandDefinition(ILanguageService languageService, ILogService logService) :
            base(languageService, logService)
        {
            Arguments = new ObservableCollection<TCSArgument>();
            // The hook is attached here so that arguments added later, including those added by
            // Deserialize, are tracked.
            Arguments.CollectionChanged += Arguments_CollectionChanged;
        }

        /// <summary>
        /// Every collection change raises "Arguments", but a PropertyChanged handler is attached
        /// only to items that arrive through an Add action.
        /// </summary>
        private void Arguments_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Arguments");

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    TCSArgument arg = item as TCSArgument;
                    if (arg != null)
                    {
                        arg.PropertyChanged += Arg_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Any property change on an argument is forwarded as a change of the whole Arguments list.
        /// </summary>
        private void Arg_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Arguments");
        }

        /// <summary>
        /// Argument keys are zero-based. For two arguments the output holds ArgumentCount 2, then
        /// Argument_0_Name, Argument_0_Description, Argument_1_Name and Argument_1_Description.
        /// </summary>
        public static string Serialize(TCSCommandDefinition command)
        {
            SerializationContainer container = new SerializationContainer("TCSCommandDefinition");
            var general = container.Add("General");

            general.Add("Name", command.Name);
            general.Add("DisplayName", command.DisplayName);
            general.Add("Description", command.Description);
            general.Add("Notes", command.Notes);
            general.Add("Category", command.Category);
            general.Add("ArgumentCount", command.Arguments.Count);

            for (int i = 0; i < command.Arguments.Count; i++)
            {
                TCSArgument argument = command.Arguments[i];
                general.Add("Argument_" + i.ToString() + "_Name", argument.Name);
                general.Add("Argument_" + i.ToString() + "_Description", argument.Description);
            }

            return Serializer.ToString(container);
        }

        /// <summary>
        /// Texts are taken as stored and are not translated again. The stored ArgumentCount, not
        /// the number of argument keys found, decides how many arguments are read.
        /// </summary>
        public static TCSCommandDefinition Deserialize(ILanguageService languageService, ILogService logService, string text)
        {
            SerializationContainer container = Serializer.FromString(text);
            var general = container.GetProperty("General");

            TCSCommandDefinition command = new TCSCommandDefinition(languageService, logService);
            command.Name = general.GetAttribute<string>("Name");
            command.DisplayName = general.GetAttribute<string>("DisplayName");
            command.Description = general.GetAttribute<string>("Description");
            command.Notes = general.GetAttribute<string>("Notes");
            command.Category = general.GetAttribute<string>("Category");

            // A count of 0 leaves Arguments empty and AnyArguments false.
            int number = general.GetAttribute<int>("ArgumentCount");
            for (int i = 0; i < number; i++)
            {
                TCSArgument argument = new TCSArgument(languageService, logService);
                argument.Name = general.GetAttribute<string>("Argument_" + i.ToString() + "_Name");
                argument.Description = general.GetAttribute<string>("Argument_" + i.ToString() + "_Description");
                command.Arguments.Add(argument);
            }

            return command;
        }
    }
}

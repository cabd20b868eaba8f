using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>A watched String variable.</summary>
    public class StringVariableItem : ProjectDataItemBase<StringVariableData, string>
    {
        public override string ValueTypeName => this.Data.TypeName;

        /// <summary>
        /// Starts from the value in the data file until the first read.
        /// </summary>
        public StringVariableItem(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, StringVariableData data)
            : base(languageService, controller, isProjectRunning, projectName, data, null, data.Value)
        {
        }

        protected override bool TryReadValue(out string value)
        {
            value = this.ReadText(this.BaseName);
            // Only null counts as a failed read.
            return value != null;
        }

        protected override void WriteValue(string value)
        {
            this.Write(this.BaseName, value);
        }
    }
}

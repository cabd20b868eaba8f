using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>A watched Single variable.</summary>
    public class SingleVariableItem : ProjectDataItemBase<SingleVariableData, float>
    {
        public override string ValueTypeName => this.Data.TypeName;

        /// <summary>
        /// Starts from the value in the data file until the first read.
        /// </summary>
        public SingleVariableItem(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, SingleVariableData data)
            : base(languageService, controller, isProjectRunning, projectName, data, null, data.Value)
        {
        }

        protected override bool TryReadValue(out float value)
        {
            bool isRead = this.TryReadNumber(this.BaseName, out double number);
            // Narrowed from double, so precision is lost. A number beyond the range of float
            // becomes infinity.
            value = (float)number;
            return isRead;
        }

        protected override void WriteValue(float value)
        {
            this.Write(this.BaseName, value);
        }
    }
}

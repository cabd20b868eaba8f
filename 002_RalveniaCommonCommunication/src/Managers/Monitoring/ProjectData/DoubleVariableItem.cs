using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>A watched Double variable.</summary>
    public class DoubleVariableItem : ProjectDataItemBase<DoubleVariableData, double>
    {
        public override string ValueTypeName => this.Data.TypeName;

        /// <summary>
        /// Starts from the value in the data file until the first read.
        /// </summary>
        public DoubleVariableItem(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, DoubleVariableData data)
            : base(languageService, controller, isProjectRunning, projectName, data, null, data.Value)
        {
        }

        protected override bool TryReadValue(out double value)
        {
            // The whole variable is read by its base name.
            return this.TryReadNumber(this.BaseName, out value);
        }

        protected override void WriteValue(double value)
        {
            this.Write(this.BaseName, value);
        }
    }
}

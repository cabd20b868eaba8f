using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>A watched Integer variable.</summary>
    public class IntegerVariableItem : ProjectDataItemBase<IntegerVariableData, int>
    {
        public override string ValueTypeName => this.Data.TypeName;

        /// <summary>
        /// Starts from the value in the data file until the first read.
        /// </summary>
        public IntegerVariableItem(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, IntegerVariableData data)
            : base(languageService, controller, isProjectRunning, projectName, data, null, data.Value)
        {
        }

        protected override bool TryReadValue(out int value)
        {
            // The number is converted even when the read fails; only the returned flag tells the
            // two cases apart.
            bool isRead = this.TryReadNumber(this.BaseName, out double number);
            value = number.ConvertToInteger();
            return isRead;
        }

        protected override void WriteValue(int value)
        {
            this.Write(this.BaseName, value);
        }
    }
}

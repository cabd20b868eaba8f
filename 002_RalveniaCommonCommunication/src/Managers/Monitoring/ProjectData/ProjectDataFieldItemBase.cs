using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>
    /// A watched single field of a location, profile or frame (e.g. "prof.Speed"), shown as a
    /// number whatever the field's GPL type: Boolean fields read as 1 or 0 and are written as
    /// True for any non-zero value. Without a field the item is only a group row and reads nothing.
    /// </summary>
    public abstract class ProjectDataFieldItemBase<TData> : ProjectDataItemBase<TData, double>
        where TData : GplProjectData
    {
        protected const string SingleType = "Single";
        protected const string IntegerType = "Integer";
        protected const string BooleanType = "Boolean";

        private readonly bool hasField;
        private readonly string fieldTypeName;

        /// <summary>The GPL type of the field, or the variable's type for a group row.</summary>
        public override string ValueTypeName => this.hasField ? this.fieldTypeName : this.Data.TypeName;

        protected ProjectDataFieldItemBase(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, TData data, string field, string fieldTypeName)
            : base(languageService, controller, isProjectRunning, projectName, data, field, 0)
        {
            this.hasField = field != null;
            this.fieldTypeName = fieldTypeName;
        }

        protected override bool TryReadValue(out double value)
        {
            value = 0;
            return this.hasField && this.TryReadNumber(this.BaseName, out value);
        }

        protected override void WriteValue(double value)
        {
            if (!this.hasField)
                return;

            if (this.fieldTypeName == BooleanType)
                this.Write(this.BaseName, value != 0);
            else if (this.fieldTypeName == IntegerType)
                this.Write(this.BaseName, (int)value);
            else
                this.Write(this.BaseName, (float)value);
        }
    }
}

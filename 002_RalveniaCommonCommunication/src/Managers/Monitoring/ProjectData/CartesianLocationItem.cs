using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>A watched Cartesian location: its X, Y, Z, Yaw, Pitch and Roll.</summary>
    public class CartesianLocationItem : ProjectDataItemBase<LocationData, GplTransform>
    {
        public override string ValueTypeName => this.Data.TypeName;

        /// <summary>
        /// The starting value is a transform built from the location in the data file.
        /// </summary>
        public CartesianLocationItem(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, LocationData data)
            : base(languageService, controller, isProjectRunning, projectName, data, null, new GplTransform(data.CartesianLocation))
        {
        }

        protected override bool TryReadValue(out GplTransform value)
        {
            // Null from the read means failure, and the value stays null.
            value = this.ReadTransform(this.BaseName);
            return value != null;
        }

        protected override void WriteValue(GplTransform value)
        {
            this.WriteTransform(this.BaseName, value);
        }
    }
}

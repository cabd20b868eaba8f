using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>One field of a watched location: Config, ZClearance or ZWorld, as <see cref="Mode"/> says.</summary>
    public class LocationItem : ProjectDataFieldItemBase<LocationData>
    {
        public LocationItemMode Mode { get; private set; }

        public LocationItem(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, LocationData data, LocationItemMode mode)
            : base(languageService, controller, isProjectRunning, projectName, data, mode.ToString(), GetFieldTypeName(mode))
        {
            this.Mode = mode;
        }

        /// <summary>
        /// Config is an integer and ZWorld a boolean. Every other mode, ZClearance among them, is a
        /// single.
        /// </summary>
        private static string GetFieldTypeName(LocationItemMode mode)
        {
            switch (mode)
            {
                case LocationItemMode.Config:
                    return IntegerType;
                case LocationItemMode.ZWorld:
                    return BooleanType;
                default:
                    return SingleType;
            }
        }
    }
}

using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>
    /// One field of a watched profile, named as <see cref="Mode"/> (Speed, Accel, ...). With
    /// <see cref="ProfileItemMode.None"/> it is the profile's group row, holding the fields as children.
    /// </summary>
    public class ProfileItem : ProjectDataFieldItemBase<ProfileData>
    {
        public ProfileItemMode Mode { get; private set; }

        public ProfileItem(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, ProfileData data, ProfileItemMode mode)
            : base(languageService, controller, isProjectRunning, projectName, data,
                  mode == ProfileItemMode.None ? null : mode.ToString(),
                  mode == ProfileItemMode.Straight ? BooleanType : SingleType)
        {
            this.Mode = mode;
        }
    }
}

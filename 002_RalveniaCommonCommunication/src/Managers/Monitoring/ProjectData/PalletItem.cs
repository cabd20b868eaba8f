using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>
    /// One pallet field of a watched pallet frame. The mode's group picks the GPL member
    /// (PalletPitch, PalletMaxIndex or PalletIndex) and its place in the group the element:
    /// 1 row, 2 column, 3 layer.
    /// </summary>
    public class PalletItem : ProjectDataFieldItemBase<FrameData>
    {
        private static readonly string[] Members = { "PalletPitch", "PalletMaxIndex", "PalletIndex" };

        public PalletItemMode Mode { get; private set; }

        public PalletItem(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, FrameData data, PalletItemMode mode)
            : base(languageService, controller, isProjectRunning, projectName, data,
                  Indexed(Members[(int)mode / 3], (int)mode % 3 + 1),
                  (int)mode < 3 ? SingleType : IntegerType)
        {
            this.Mode = mode;
        }
    }
}

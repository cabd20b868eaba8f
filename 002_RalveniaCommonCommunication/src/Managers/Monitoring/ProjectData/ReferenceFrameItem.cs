using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>
    /// A watched reference or pallet frame: the offset held in its Loc member. Pallet frames get
    /// a <see cref="PalletItem"/> child for each pallet field.
    /// </summary>
    public class ReferenceFrameItem : ProjectDataItemBase<FrameData, GplTransform>
    {
        public override string ValueTypeName => this.Data.TypeName;

        public ReferenceFrameItem(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, FrameData data)
            : base(languageService, controller, isProjectRunning, projectName, data, null, new GplTransform(data.Offset))
        {
        }

        protected override bool TryReadValue(out GplTransform value)
        {
            value = this.ReadTransform(this.Member("Loc"));
            return value != null;
        }

        protected override void WriteValue(GplTransform value)
        {
            this.WriteTransform(this.Member("Loc"), value);
        }
    }
}

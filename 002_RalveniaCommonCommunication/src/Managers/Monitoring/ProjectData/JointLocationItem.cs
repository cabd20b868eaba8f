using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.Managers.Monitoring.ProjectData
{
    /// <summary>
    /// A watched joint (angles) location: Angle(1) to Angle(n), n being the number of joints the
    /// location holds in the data file.
    /// </summary>
    public class JointLocationItem : ProjectDataItemBase<LocationData, GplJointPosition>
    {
        public override string ValueTypeName => this.Data.TypeName;

        public JointLocationItem(ILanguageService languageService, ControllerHelper controller, Func<bool> isProjectRunning, string projectName, LocationData data)
            : base(languageService, controller, isProjectRunning, projectName, data, null, new GplJointPosition(data.JointPosition))
        {
        }

        protected override bool TryReadValue(out GplJointPosition value)
        {
            // The joint count comes from the data file, not the controller, so exactly that many
            // angles are read.
            double[] values = new double[this.Data.JointPosition.Length];
            value = null;
            for (int i = 0; i < values.Length; i++)
            {
                // Angles are indexed from 1: i = 0 reads Angle(1). The first failed read returns
                // false with a null value.
                if (!this.TryReadNumber(this.Member(Indexed("Angle", i + 1)), out values[i]))
                    return false;
            }
            value = new GplJointPosition(values);
            return true;
        }

        protected override void WriteValue(GplJointPosition value)
        {
            // Writes as many angles as the value holds, which can differ from the count in the
            // data file.
            for (int i = 0; i < value.Length; i++)
            {
                this.Write(this.Member(Indexed("Angle", i + 1)), value[i]);
            }
        }
    }
}

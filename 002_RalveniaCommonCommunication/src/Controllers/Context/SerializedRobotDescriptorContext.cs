/*
 * Persists a robot descriptor context through a settings service, storing each descriptor field,
 * the tool transformation and the two custom resource identifiers under keys prefixed with
 * "RobotDescriptorContext.". On construction it reads every value, falling back to a standard
 * default descriptor for missing keys, applies them through the base properties, then writes the
 * full set back. After that, each actual descriptor replacement or tool change reaches the
 * overridden hook and saves every value again, while the isLoading flag keeps the load from saving
 * half-applied values.
 */
using System.Linq;

using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers.Kinematics;

namespace Ralvenia.Common.Communication.Controllers.Context
{
    public class SerializedRobotDescriptorContext : RobotDescriptorContext
    {
        private readonly ISettingsService settingsService;
        /// <summary>
        /// True only while InitializeDefaultRobotDescriptor applies loaded values; it stops the
        /// hook from saving.
        /// </summary>
        private bool isLoading;

        public SerializedRobotDescriptorContext(ISettingsService settingsService, IKinematicService kinematicService)
            : base(kinematicService)
        {
            this.settingsService = settingsService;
            // Runs after the base constructor, once settingsService is assigned; the base
            // constructor writes fields directly, so the override is not reached while
            // settingsService is still unset.
            InitializeDefaultRobotDescriptor();
        }

        // Private Methods
        protected override void HandleRobotDefinitionChanged()
        {
            // Each save writes the whole set, not only the value that changed.
            if (!isLoading)
                SaveDefaultRobotDescriptor();

        }
        /// <summary>
        /// Separate from the private base method of the same name; the base one runs in the base
        /// constructor, this one afterwards.
        /// </summary>
        private void InitializeDefaultRobotDescriptor()
        {
            // Supplies the fallback for every setting that is not stored yet.
            RobotDescriptor defaultDescriptor = SolverPRRR.CreatePF400RobotDescriptor(
                PF400ZColumnLength.Short, PF400Size.Standard, PF400TransverseLength.None, PF400TransverseMount.Standard, PF400Head.SingleHead23N);

            string robotName = GetSetting("RobotName", defaultDescriptor.RobotName);
            // Enums are stored as their integer values and cast back.
            RobotModel robotModel = (RobotModel)GetSetting("RobotModel", (int)defaultDescriptor.RobotModel);
            int robotModelExtraInfo = GetSetting("RobotModelExtraInfo", defaultDescriptor.RobotModelExtraInfo);
            KinematicModel kinematicModel = (KinematicModel)GetSetting("KinematicModel", (int)defaultDescriptor.KinematicModel);
            double[] kinematicConstants = GetSettingArray("KinematicConstants", defaultDescriptor.KinematicConstants);
            int optionFlags = GetSetting("OptionFlags", defaultDescriptor.OptionFlags);
            int axisMask = GetSetting("AxisMask", defaultDescriptor.AxisMask);
            double[] jointSoftMinimumLimits = GetSettingArray("JointSoftMinimumLimits", defaultDescriptor.JointSoftMinimumLimits);
            double[] jointSoftMaximumLimits = GetSettingArray("JointSoftMaximumLimits", defaultDescriptor.JointSoftMaximumLimits);
            double[] jointMaxSpeeds = GetSettingArray("JointMaxSpeeds", defaultDescriptor.JointMaxSpeeds);
            double[] jointMaxAccelerations = GetSettingArray("JointMaxAccelerations", defaultDescriptor.JointMaxAccelerations);
            double[] cartesianMaxSpeeds = GetSettingArray("CartesianMaxSpeeds", defaultDescriptor.CartesianMaxSpeeds);
            double[] cartesianMaxAccelerations = GetSettingArray("CartesianMaxAccelerations", defaultDescriptor.CartesianMaxAccelerations);
            double coupleAccelerationDecelerationToSpeedFactor = GetSetting("CoupleAccelerationDecelerationToSpeedFactor", defaultDescriptor.CoupleAccelerationDecelerationToSpeedFactor);
            int[] encoderTypeValues = defaultDescriptor.EncoderTypes.Select(et => (int)et).ToArray();
            // Encoder types are stored as an int array and converted back element by element.
            EncoderType[] encoderTypes = GetSettingArray("EncoderTypes", encoderTypeValues).Select(v => (EncoderType)v).ToArray();

            // Assigning through the property fires the change events; saving waits until every
            // value has been read.
            isLoading = true;
            // The setter raises the change events and calls the hook, which skips saving because
            // isLoading is set; if the loaded descriptor equals the current one, the setter does
            // nothing.
            RobotDescriptor = new RobotDescriptor(0x00000001, robotName, robotModel, robotModelExtraInfo, kinematicModel, kinematicConstants,
                optionFlags, axisMask, jointSoftMinimumLimits, jointSoftMaximumLimits, encoderTypes, jointMaxSpeeds, jointMaxAccelerations,
                cartesianMaxSpeeds, cartesianMaxAccelerations, coupleAccelerationDecelerationToSpeedFactor);

            GplTransform defaultTransform = GetDefaultToolOffset();
            // Setting the tool after the descriptor matters: the default tool depends on the
            // loaded descriptor.
            ToolTransformation = GetSetting("DefaultToolTransformation", defaultTransform);

            // The identifier setters do not call HandleRobotDefinitionChanged, so in this class
            // changing only them causes no save until the next descriptor or tool change.
            CustomHeadResourceIdentifier = GetSetting("CustomHeadResourceIdentifier", (string)null);
            CustomGripperResourceIdentifier = GetSetting("CustomGripperResourceIdentifier", (string)null);
            isLoading = false;
            // A single save after loading writes back every value, including the defaults used for
            // missing keys, so the store then holds a complete set.
            SaveDefaultRobotDescriptor();
        }
        private void SaveDefaultRobotDescriptor()
        {
            RobotDescriptor descriptor = RobotDescriptor;

            SetSetting("RobotName", descriptor.RobotName);
            SetSetting("RobotModel", (int)descriptor.RobotModel);
            SetSetting("RobotModelExtraInfo", descriptor.RobotModelExtraInfo);
            SetSetting("KinematicModel", (int)descriptor.KinematicModel);
            SetSettingArray("KinematicConstants", descriptor.KinematicConstants);
            SetSetting("OptionFlags", descriptor.OptionFlags);
            SetSetting("AxisMask", descriptor.AxisMask);
            SetSettingArray("JointSoftMinimumLimits", descriptor.JointSoftMinimumLimits);
            SetSettingArray("JointSoftMaximumLimits", descriptor.JointSoftMaximumLimits);
            SetSettingArray("JointMaxSpeeds", descriptor.JointMaxSpeeds);
            SetSettingArray("JointMaxAccelerations", descriptor.JointMaxAccelerations);
            SetSettingArray("CartesianMaxSpeeds", descriptor.CartesianMaxSpeeds);
            SetSettingArray("CartesianMaxAccelerations", descriptor.CartesianMaxAccelerations);
            SetSetting("CoupleAccelerationDecelerationToSpeedFactor", descriptor.CoupleAccelerationDecelerationToSpeedFactor);
            int[] encoderTypeValues = descriptor.EncoderTypes.Select(et => (int)et).ToArray();
            SetSettingArray("EncoderTypes", encoderTypeValues);
            SetSetting("DefaultToolTransformation", ToolTransformation);
            SetSetting("CustomHeadResourceIdentifier", CustomHeadResourceIdentifier);
            SetSetting("CustomGripperResourceIdentifier", CustomGripperResourceIdentifier);
        }

        /// <summary>
        /// All four helpers add the same prefix, so the names used for loading and saving match.
        /// </summary>
        private T GetSetting<T>(string settingName, T defaultValue)
        {
            return settingsService.GetSetting("RobotDescriptorContext." + settingName, defaultValue);
        }
        private T[] GetSettingArray<T>(string settingName, T[] defaultValue)
        {
            return settingsService.GetSettingArray("RobotDescriptorContext." + settingName, defaultValue);
        }
        private void SetSetting<T>(string settingName, T value)
        {
            settingsService.UpdateSetting("RobotDescriptorContext." + settingName, value);
        }
        private void SetSettingArray<T>(string settingName, T[] value)
        {
            settingsService.UpdateSettingArray("RobotDescriptorContext." + settingName, value);
        }
    }
}

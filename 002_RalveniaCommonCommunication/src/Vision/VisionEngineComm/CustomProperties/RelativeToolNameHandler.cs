/*
 * Builds the choices for a property that names the tool this tool's coordinates are relative to.
 * It also maps between the stored empty value and a localized "none" entry. The list holds that
 * entry, then every other linkable tool instance. The two conversions keep the stored form an
 * empty string while the editor shows the translated text.
 */
namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.CustomProperties
{
    using System.Collections.Generic;
    using System.Linq;

    using Ralvenia.Common.Core.Language;

    internal class RelativeToolNameHandler : CustomPropertyHandler
    {
        public RelativeToolNameHandler(ILanguageService languageService, IVisionEngineClientService communicationService, string visionToolInstanceName)
            : base(languageService, communicationService, visionToolInstanceName)
        {
        }

        public override string[] CustomListing()
        {
            // The localized "none" text is looked up again on each call, so it follows a language
            // switch.
            var none = this.Translate("PVCommon_RelativeTool_None");

            var names = new List<string> { none };

            // The owning tool is excluded by instance name so it cannot be made relative to
            // itself. Only tools that VisionToolUtils.IsToolLinkable accepts are offered.
            var objects = this.CommunicationService.VisionToolInstances.Where(vt => vt.InstanceName != this.VisionToolInstanceName)
                .Where(vt => VisionToolUtils.IsToolLinkable(vt))
                .Select(vt => vt.InstanceName).ToArray();
            names.AddRange(objects);

            return names.ToArray();
        }

        public override string ConvertToDisplay(string value)
        {
            // Both null and empty count as "no relative tool", and both display as the translated
            // none text.
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }

            return this.Translate("PVCommon_RelativeTool_None");
        }

        public override string ConvertFromDisplay(string value)
        {
            // Reverses ConvertToDisplay. Picking the none entry stores an empty string; any other
            // name is stored unchanged.
            if (value == this.Translate("PVCommon_RelativeTool_None"))
            {
                return string.Empty;
            }

            return value;
        }
    }
}

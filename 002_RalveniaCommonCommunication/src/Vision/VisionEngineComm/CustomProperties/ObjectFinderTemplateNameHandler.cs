/*
 * Builds the choices for a property that names an object finder template. The list starts with an
 * empty entry, followed by the names of the templates the vision engine client currently reports.
 * For example, templates "A" and "B" give { "", "A", "B" }.
 */
namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.CustomProperties
{
    using System.Collections.Generic;
    using System.Linq;

    using Ralvenia.Common.Core.Language;

    internal class ObjectFinderTemplateNameHandler : CustomPropertyHandler
    {
        public ObjectFinderTemplateNameHandler(ILanguageService languageService, IVisionEngineClientService communicationService, string visionToolInstanceName)
            : base(languageService, communicationService, visionToolInstanceName)
        {
        }

        public override string[] CustomListing()
        {
            // The leading empty string lets the user pick no template. It is stored as-is, because
            // the display conversions are not overridden here.
            var names = new List<string> { string.Empty };

            var objects = this.CommunicationService.ObjectFinderTemplates.Select(oft => oft.Name).ToArray();
            names.AddRange(objects);

            return names.ToArray();
        }
    }
}

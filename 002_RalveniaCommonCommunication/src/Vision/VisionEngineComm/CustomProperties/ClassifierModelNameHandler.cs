/*
 * Builds the list of choices for a property that names a classifier model, taken from the names of
 * the models the vision engine client currently reports. No empty entry is added, so a model must
 * be chosen.
 */
namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.CustomProperties
{
    using System.Linq;

    using Ralvenia.Common.Core.Language;

    internal class ClassifierModelNameHandler : CustomPropertyHandler
    {
        public ClassifierModelNameHandler(ILanguageService languageService, IVisionEngineClientService communicationService, string visionToolInstanceName)
            : base(languageService, communicationService, visionToolInstanceName)
        {
        }

        public override string[] CustomListing()
        {
            var objects = this.CommunicationService.ClassifierModels.Select(m => m.Name).ToArray();

            return objects;
        }
    }
}

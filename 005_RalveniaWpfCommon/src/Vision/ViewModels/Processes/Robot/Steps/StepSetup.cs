using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps
{
    // Defines the step for the Setup page.
    class StepSetup : StepBase
    {
        /// <summary>
        /// A file name under Resources/Images in this assembly. For example, "a.png" gives
        /// "/Ralvenia.Wpf.Common;component/Resources/Images/a.png".
        /// </summary>
        public string ImageName { get; set; }
        public bool UseSetupDetails { get; set; }
        public string[] SetupDetails { get; set; }

        // Returns the resource string used to display the image.
        public string ImageResource
        {
            get
            {
                return string.Format("/Ralvenia.Wpf.Common;component/Resources/Images/{0}", this.ImageName);
            }
        }

        public StepSetup(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "StepSetupTemplate")
        {
            this.IsPreviousAvailable = false;
            this.IsNextAvailable = true;

            this.Title = Translate("PV_Step_Setup_Title");
            this.TableOfContentsTitle = Translate("PV_Step_Setup_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_Setup_Instructions");
            this.Details = Translate("PV_Step_Setup_Details");

            // Defaults to no details and an empty array, so the view never binds to null.
            this.UseSetupDetails = false;
            this.SetupDetails = new string[0];
        }
    }
}

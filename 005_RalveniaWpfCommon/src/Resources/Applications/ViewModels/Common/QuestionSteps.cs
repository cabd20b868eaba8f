/*
 * Presents single-choice wizard questions whose answers are written straight into shared process
 * properties. QuestionItem is one selectable row. StepAskCamera and StepAskUseDump each fill the
 * option list and supply a getter and setter that convert between the option index and the stored
 * property value. StepAskQuestion uses that getter to pre-select an option and calls the setter
 * when the user picks one.
 */
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using System;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    /// <summary>
    /// One answer row. Its IsSelected change notification is what StepAskQuestion listens to in
    /// order to keep only one row selected.
    /// </summary>
    internal class QuestionItem : NotifierBase
    {
        public string Text { get; private set; }

        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set => UpdateValue(value, ref isSelected, nameof(IsSelected));
        }

        public QuestionItem(string text)
        {
            Text = text;
        }
    }

    /// <summary>
    /// Offers one option per camera known to the vision engine client, in the order the service
    /// lists them, and stores the choice as a camera number.
    /// </summary>
    internal class StepAskCamera : StepAskQuestion
    {
        public StepAskCamera(ILanguageService languageService, ILogService logService, IVisionEngineClientService visionEngineClientService, Ralvenia.Common.Code.Processes.Common.VisionProperties properties, bool isPick)
            : base(languageService, logService)
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            if (isPick)
            {
                Title = Translate("CALVOBEX_Step_AskCamera_Pick_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_AskCamera_Pick_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_AskCamera_Pick_Instructions");
                Details = Translate("CALVOBEX_Step_AskCamera_Pick_Details");
            }
            else
            {
                Title = Translate("CALVOBEX_Step_AskCamera_Place_Title");
                TableOfContentsTitle = Translate("CALVOBEX_Step_AskCamera_Place_TableOfContents_Title");
                Instructions = Translate("CALVOBEX_Step_AskCamera_Place_Instructions");
                Details = Translate("CALVOBEX_Step_AskCamera_Place_Details");
            }            

            foreach (var camera in visionEngineClientService.Cameras)
            {
                var alias = camera.Alias;
                // Cameras without an alias are listed by their name, so every camera gets some
                // label.
                if(string.IsNullOrEmpty(alias))
                {
                    alias = camera.Name;
                }

                AddOption(alias);
            }            

            // CameraNumber is 1-based and the option index is 0-based. CameraNumber 2 maps to
            // index 1, and picking index 0 stores 1. CameraNumber 0 gives index -1, which the base
            // step ignores, so no option is pre-selected.
            GetCurrentOption = new Func<int>(() => properties.CameraNumber - 1);
            SetCurrentOption = new Action<int>(value => properties.CameraNumber = (value + 1));
        }
    }

    internal class StepAskUseDump : StepAskQuestion
    {
        public StepAskUseDump(ILanguageService languageService, ILogService logService, InitialPositionProperties properties)
            : base(languageService, logService)
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_AskUseDump_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_AskUseDump_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_AskUseDump_Instructions");
            Details = Translate("CALVOBEX_Step_AskUseDump_Details");

            // The order of these options fixes their indexes: index 0 is No and index 1 is Yes, as
            // the getter and setter below assume.
            AddOption("CALVOBEX_Step_AskUseDump_No");
            AddOption("CALVOBEX_Step_AskUseDump_Yes");

            // Any value other than true shows as No. Only index 1 stores true.
            GetCurrentOption = new Func<int>(() => properties.UseDumpPosition == true ? 1 : 0);
            SetCurrentOption = new Action<int>(value => properties.UseDumpPosition = (value == 1));
        }
    }
}

/*
 * Two wizard step view models that bind a step template to a shared properties object: one only
 * holds approach properties and its translated texts, the other holds pallet properties and
 * derives two dimension flags from the pallet mode. The pallet step listens for mode changes only
 * between OnSelected and OnUnselected, and in that window re-raises the flags so bound views
 * refresh.
 */
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepAskApproachHeights : StepBase
    {
        #region Properties

        public ApproachProperties Properties { get; private set; }

        #endregion

        public StepAskApproachHeights(ILanguageService languageService,
            ILogService logService,
            ApproachProperties properties) : base(languageService, logService, "StepAskApproachHeightsTemplate")
        {
            Properties = properties;

            // Both navigation directions are open from the start, and nothing in this step changes
            // them later.
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_AskApproachHeights_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_AskApproachHeights_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_AskApproachHeightss_Instructions");
            Details = Translate("CALVOBEX_Step_AskApproachHeights_Details");
        }
    }

    internal class StepAskPalletDimensions : StepBase
    {
        #region Properties

        public PalletProperties PalletProperties { get; private set; }

        /// <summary>
        /// True for OriginXY and OriginXYZ, so with OriginXYZ both this and IsThreeDimensional are
        /// true, while any other mode makes both false.
        /// </summary>
        public bool IsTwoDimensional
        {
            get { return PalletProperties.Mode == PalletMode.OriginXY || PalletProperties.Mode == PalletMode.OriginXYZ; }
        }

        public bool IsThreeDimensional
        {
            get { return PalletProperties.Mode == PalletMode.OriginXYZ; }
        }

        #endregion

        public StepAskPalletDimensions(ILanguageService languageService,
            ILogService logService,
            PalletProperties palletProperties) : base(languageService, logService, "StepAskPalletDimensionsTemplate")
        {
            PalletProperties = palletProperties;

            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_AsPalletDimensions_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_AsPalletDimensions_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_AsPalletDimensions_Instructions");
            Details = Translate("CALVOBEX_Step_AsPalletDimensions_Details");
        }

        #region Event handler

        /// <summary>
        /// Both flags are computed from Mode on each read, so Mode is the only property whose
        /// change needs them re-announced; other pallet changes are ignored here.
        /// </summary>
        private void PalletProperties_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PalletProperties.Mode))
            {
                OnPropertyChanged(nameof(IsTwoDimensional));
                OnPropertyChanged(nameof(IsThreeDimensional));
            }
        }

        #endregion

        #region Overrides

        protected override void OnSelected()
        {
            // This subscription is paired with the removal in OnUnselected. A new delegate for the
            // same instance method compares equal, so that removal detaches this one. While it is
            // attached, the shared properties object keeps this step reachable.
            PalletProperties.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PalletProperties_PropertyChanged);

            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            PalletProperties.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(PalletProperties_PropertyChanged);

            base.OnUnselected();
        }

        #endregion
    }
}

using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Processes.Vision.ObjectFinding
{
    /// <summary>
    /// Keeps an edit copy of the template apart from the source template. Edits are copied back to
    /// the source only when a solution is generated or the offset is set.
    /// </summary>
    public class ObjectFinderTrainSettings : VisionSettings
    {
        #region Members

        private ObjectFinderTemplateInformation templateInformation;
        private ObjectFinderTemplateInformation editCopy;
        private bool solutionGenerated;
        private bool offsetSet;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the template information associated with the object finder solution.
        /// </summary>
        public ObjectFinderTemplateInformation TemplateInformation
        {
            get
            {
                // Returns the edit copy, not the object that was assigned, so callers only ever
                // edit the copy.
                return editCopy;
            }
            set
            {
                templateInformation = value;

                if (templateInformation != null)
                {
                    // A null assignment leaves the edit copy as it was, but then clears the
                    // source, so a later SolutionGenerated or OffsetSet of true would dereference
                    // null.
                    editCopy.Update(templateInformation);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a solution was generated or not.
        /// </summary>
        public bool SolutionGenerated
        {
            get
            {
                return solutionGenerated;
            }
            set
            {
                // Copies back only on a change to true; setting it to true again does nothing.
                if (UpdateValue(value, ref solutionGenerated, "SolutionGenerated") && SolutionGenerated)
                {
                    // Update the source objects with the processed values.
                    templateInformation.Update(this.editCopy);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the offset has been set
        /// </summary>
        public bool OffsetSet
        {
            get
            {
                return offsetSet;
            }
            set
            {
                if (UpdateValue(value, ref offsetSet, "OffsetSet") && OffsetSet)
                {
                    // Update the source objects with the processed values.
                    templateInformation.Update(this.editCopy);
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes an object finder training settings instance.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public ObjectFinderTrainSettings(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            // Initialize the data context for all editable template PIM settings.
            editCopy = new ObjectFinderTemplateInformation("Temp");
        }

        #endregion
    }
}

using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    /// <summary>
    /// Prescribes parameters for the visual pallet location training command
    /// </summary>
    public class AutoTeachCommandParameters : VisionLocationCommandParameters
    {
        /// <summary>
        /// Location to visually train
        /// </summary>
        public LocationData PalletLocation { get; private set; }

        /// <summary>
        /// True if training was successful, false if cancelled
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Initialize an instance of the <see cref="AutoTeachCommandParameters"/> class
        /// </summary>
        /// <param name="palletLocation">Visually train this pallet location</param>
        /// <param name="projectData">All GPL projects from the solution</param>
        public AutoTeachCommandParameters(LocationData palletLocation, IEnumerable<GplProjectData> projectData)
            : base(projectData)
        {
            // The setter is private, so the location to train is fixed for the life of this
            // object; only Success changes afterwards.
            PalletLocation = palletLocation;
        }
    }
}

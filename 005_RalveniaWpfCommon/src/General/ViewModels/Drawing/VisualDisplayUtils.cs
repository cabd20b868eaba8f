using System;
using System.Linq;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;

namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing
{
    /// <summary>
    /// Tells whether a link of a visual display refers to given project data. Project and file
    /// are compared as objects; data names ignore case, so "Loc1" and "LOC1" match.
    /// </summary>
    internal static class VisualDisplayUtils
    {
        /// <summary>True when the link names the dropped project, file and data entry.</summary>
        public static bool DoesMatch(ProjectDataDropDescriptor dropDescriptor, GplProjectData projectData, VisualProjectDataLinkBase link)
        {
            return DoesMatch(link, dropDescriptor.Project, dropDescriptor.File, projectData, false);
        }

        /// <summary>
        /// True when the link belongs to the project and file and names the data entry. With
        /// includeTrajectories, a trajectory link also matches when the data is one of its
        /// locations or its profile.
        /// </summary>
        public static bool DoesMatch(VisualProjectDataLinkBase link, GplProject project, GplFile file, GplProjectData projectData, bool includeTrajectories)
        {
            if (link.Project != project || link.File != file)
                return false;

            string name = projectData.ReferenceName;
            switch (link)
            {
                case VisualProjectDataLinkFrame frame:
                    return string.Compare(frame.ProjectDataName, name, true) == 0;
                case VisualProjectDataLinkLocation location:
                    return string.Compare(location.ProjectDataName, name, true) == 0;
                case VisualProjectDataLinkTrajectory trajectory:
                    return includeTrajectories &&
                        (trajectory.ProjectDataNames.Any(n => string.Compare(n, name, true) == 0) ||
                         string.Compare(trajectory.ProfileDataName, name, true) == 0);
                default:
                    return false;
            }
        }

        /// <summary>True when the trajectory link runs through exactly these locations, in this order.</summary>
        public static bool DoesMatch(VisualProjectDataLinkTrajectory trajectory, GplProject project, GplFile file, LocationData[] locations)
        {
            if (trajectory.Project != project || trajectory.File != file)
                return false;

            var names = trajectory.ProjectDataNames;
            return names.Length == locations.Length &&
                names.Zip(locations, (n, l) => string.Compare(n, l.ReferenceName, true) == 0).All(m => m);
        }
    }
}

/*
 * Case-insensitive tests of whether a virtual project-data link points at a given project, file
 * and project data entry. Each test compares the link's stored names field by field and returns
 * false at the first mismatch.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Displays {
	internal static class VirtualDisplayUtils {
	
		/// <summary>
		/// Matches a drop descriptor's project and file, plus the dropped data, against the link.
		/// For example, a descriptor file named Main.gpl matches a link file name MAIN.GPL because
		/// the comparisons ignore case. String.Compare treats two nulls as equal and a null
		/// compared with text as different.
		/// </summary>
		public static bool DoesMatch(ProjectDataDropDescriptor dropDescriptor, GplProjectData projectData,
			VirtualProjectDataLink projectDataLink) {

			if (String.Compare(dropDescriptor.Project.Name, projectDataLink.ProjectName, true) != 0) return false;
			if (String.Compare(dropDescriptor.Project.SourcePath, projectDataLink.SourcePath, true) != 0) return false;
			if (String.Compare(dropDescriptor.File.Name, projectDataLink.FileName, true) != 0) return false;
			if (String.Compare(projectData.ReferenceName, projectDataLink.ProjectDataName, true) != 0) return false;

			return true;
		}

		/// <summary>
		/// Same four checks as the overload above, with the project and file passed directly
		/// instead of through a drop descriptor.
		/// </summary>
		public static bool DoesMatch(VirtualProjectDataLink projectDataLink, GplProject project, GplFile file, GplProjectData projectData) {

			if (String.Compare(project.Name, projectDataLink.ProjectName, true) != 0) return false;
			if (String.Compare(project.SourcePath, projectDataLink.SourcePath, true) != 0) return false;
			if (String.Compare(file.Name, projectDataLink.FileName, true) != 0) return false;
			if (String.Compare(projectData.ReferenceName, projectDataLink.ProjectDataName, true) != 0) return false;

			return true;
		}

		/// <summary>
		/// Omits the project data name check, so every link stored under the given project, source
		/// path and file passes.
		/// </summary>
		public static bool BelongsTo(VirtualProjectDataLink projectDataLink, GplProject project, GplFile file) {
			if (String.Compare(project.Name, projectDataLink.ProjectName, true) != 0) return false;
			if (String.Compare(project.SourcePath, projectDataLink.SourcePath, true) != 0) return false;
			if (String.Compare(file.Name, projectDataLink.FileName, true) != 0) return false;
			return true;
		}
	}
}

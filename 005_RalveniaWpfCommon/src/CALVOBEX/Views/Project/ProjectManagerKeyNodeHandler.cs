/*
 * Provides type-ahead navigation for a project tree: a pressed letter or digit picks the next item
 * whose name starts with it. ProcessKey builds the candidate set from the tree's current
 * selection, which is either all projects or the files of the selected or owning project.
 * FindIndexWithWrapAround then scans the candidate names cyclically from a start position. The
 * match goes back to the caller through an out parameter with a success flag, and this class never
 * changes the tree's selection itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Project {
    /// <summary>
    /// Class containing handling of key nodes
    /// </summary>

    internal class ProjectManagerKeyNodeHandler {
        private readonly IEnumerable<GplProject> projects;
        private readonly TreeView treeView;

        public ProjectManagerKeyNodeHandler(IEnumerable<GplProject> projects, TreeView treeView) {
            this.projects = projects;
            this.treeView = treeView;
        }


        /// <summary>
        /// Returns false with objectToSelect null when the key is not a single letter or digit,
        /// when no candidate set can be built, or when no name matches.
        /// </summary>
        public bool ProcessKey(KeyEventArgs e, out object objectToSelect) {
            objectToSelect = null;

            KeyConverter converter = new KeyConverter();

            // Get the string representation of the pressed key
            string keyString = converter.ConvertToString(e.Key);

            // Key.A converts to "A", while keys whose names are longer, such as Space, are
            // rejected here.
            if (string.IsNullOrEmpty(keyString) || keyString.Length != 1 || !char.IsLetterOrDigit(keyString[0])) {
                return false;
            }

            Dictionary<object, string> dictionary = null;
            int index = 0;

            // With nothing selected, or the repository node selected, the search runs over the
            // top-level projects from index 0.
            if (this.treeView.SelectedItem == null || this.treeView.SelectedItem is ProjectRepository) {
                dictionary = this.projects.ToDictionary(x => (object)x, x => x.Name);
            } else {
                GplProject selectedProject = null;

                if (this.treeView.SelectedItem is GplFile file) {
                    // Finds the project that owns the selected file by taking the first element
                    // with a GplProject data context from what GetTreeViewItem returns.
                    selectedProject = this.treeView.GetTreeViewItem(this.treeView.SelectedItem).FirstOrDefault(i => i.DataContext is GplProject)?.DataContext as GplProject;

                    if (selectedProject != null) {
                        // Starting one past the selected file makes repeated presses cycle. With
                        // files [Alpha, Beta, Apex] and Alpha selected, the start is 1, so
                        // pressing A finds Apex. IndexOf returning -1 gives a start of 0.
                        index = selectedProject.Files.IndexOf(file) + 1;
                    }
                } else {
                    selectedProject = this.treeView.SelectedItem as GplProject;
                }

                if (selectedProject != null) {
                    dictionary = selectedProject.Files.ToDictionary(x => (object)x, x => x.Name);
                }
            }

            // Reached when a file's owning project was not found or the selection is another type.
            if (dictionary == null) {
                return false;
            }

            index = this.FindIndexWithWrapAround(dictionary.Values.ToList(), keyString, index);

            if (index >= 0) {
                // Dictionary Keys and Values enumerate in matching order, so an index into the
                // value list picks the same entry's key.
                objectToSelect = dictionary.Keys.ToArray()[index];
            }

            return objectToSelect != null;
        }

        /// <summary>
        /// The prefix test ignores case under the invariant culture. With count 3 and start 2, it
        /// checks 2, 0, then 1. A start equal to count, reached when the last file is selected,
        /// wraps to 0.
        /// </summary>
        private int FindIndexWithWrapAround(List<string> list, string target, int startIndex) {
            int count = list.Count;

            if (count == 0) {
                return -1; // Handle empty list case
            }

            for (int i = 0; i < count; i++) {
                // Calculate the index wrapping around using the modulo operator
                int currentIndex = (startIndex + i) % count;

                string currentStringFromList = list[currentIndex];

                if (currentStringFromList.StartsWith(target, StringComparison.InvariantCultureIgnoreCase)) {
                    return currentIndex;
                }
            }

            return -1; // String not found
        }




    }
}

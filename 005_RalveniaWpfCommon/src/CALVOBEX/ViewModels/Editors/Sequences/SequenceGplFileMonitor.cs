using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
    /// <summary>
    /// Watches a sequence and the program file generated from it: edits of the sequence are
    /// reported through SequenceUpdated, and every change on either side asks for a new difference
    /// check.
    /// </summary>
    public class SequenceGplFileMonitor : IDisposable
    {
        #region - Members -

        private readonly GplProject project;
        private readonly GplSequence sequence;

        private GplFile gplFile;

        #endregion

        #region - Properties -

        /// <summary>
        /// Called when the sequence or its program file changed.
        /// </summary>
        public Action PerformDifferenceCheck { get; set; }

        /// <summary>
        /// Called with the sequence's change, possibly off the UI thread.
        /// </summary>
        public Action<PropertyChangedEventArgs> SequenceUpdated { get; set; }

        /// <summary>
        /// The generated program file of the sequence, or null while the project has none.
        /// </summary>
        public GplFile GplFile => gplFile;

        /// <summary>
        /// Name of the generated program, e.g. "Pick.gpl" for the sequence "Pick".
        /// </summary>
        public string GplFileName => gplFile?.Name ?? sequence.Name + ".gpl";

        #endregion

        #region - Constructor -

        public SequenceGplFileMonitor(IStatementRegistry statementRegistry, SequenceDataManager sequenceDataManager, GplProject project, GplFile file, GplSequence sequence)
        {
            this.project = project;
            this.sequence = sequence;

            UpdateGplFile();

            sequence.PropertyChanged += Sequence_PropertyChanged;
            project.Files.CollectionChanged += Files_CollectionChanged;
        }

        #endregion

        #region - Public Methods -

        public void Dispose()
        {
            sequence.PropertyChanged -= Sequence_PropertyChanged;
            project.Files.CollectionChanged -= Files_CollectionChanged;
            if (gplFile != null)
            {
                gplFile.PropertyChanged -= GplFile_PropertyChanged;
            }
        }

        #endregion

        #region - Private Methods -

        /// <summary>
        /// The program is the code-kind file whose base name is the sequence name, ignoring case:
        /// the generated <name>.gpl.
        /// </summary>
        private void UpdateGplFile()
        {
            var found = project.ProjectFiles.FirstOrDefault(p => string.Compare(p.BaseName, sequence.Name, true) == 0 && p.Kind == GplFileType.Code);
            if (found == gplFile)
            {
                return;
            }

            if (gplFile != null)
            {
                gplFile.PropertyChanged -= GplFile_PropertyChanged;
            }
            gplFile = found;
            if (gplFile != null)
            {
                gplFile.PropertyChanged += GplFile_PropertyChanged;
            }
        }

        private void Sequence_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SequenceUpdated?.Invoke(e);
            PerformDifferenceCheck?.Invoke();
        }

        private void Files_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateGplFile();
            PerformDifferenceCheck?.Invoke();
        }

        private void GplFile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PerformDifferenceCheck?.Invoke();
        }

        #endregion
    }
}

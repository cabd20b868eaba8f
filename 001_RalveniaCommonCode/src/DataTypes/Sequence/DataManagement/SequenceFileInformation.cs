/*
 * Extends FileInformation for a GPL file with a GplSequence and a GplSequenceValidator that
 * callers attach after construction.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;

namespace Ralvenia.Common.Code.DataTypes.Sequence.DataManagement
{
    public class SequenceFileInformation : FileInformation
    {
        #region Public Properties

        public GplSequence Sequence { get; set; }
        public GplSequenceValidator SequenceValidator { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the base is set up here; Sequence and SequenceValidator stay null until assigned.
        /// </summary>
        public SequenceFileInformation(GplProject project, GplFile file) :
            base(project, file)
        {
        }

        #endregion
    }
}

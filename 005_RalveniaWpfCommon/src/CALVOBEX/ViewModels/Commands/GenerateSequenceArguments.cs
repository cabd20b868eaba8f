/*
 * Bundles the project, file and sequence for sequence generation. These three values are fixed at
 * construction, while the before and after callbacks can be set at any time.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class GenerateSequenceArguments
    {
        public GplProject Project { get; private set; }
        public GplFile File { get; private set; }
        public GplSequence Sequence { get; private set; }
        public Action BeforeGeneration { get; set; }
        public Action AfterGeneration { get; set; }

        public GenerateSequenceArguments(GplProject project, GplFile file, GplSequence sequence)
        {
            Project = project;
            File = file;
            Sequence = sequence;
        }
    }
}

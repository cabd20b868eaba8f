/*
 * Command that empties the output held by the OutputManager it is given; it adds no enable
 * condition of its own and clears on every execution.
 */
using Ralvenia.Common.Communication.Managers.Output;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class ClearOutputCommand : CommandBase
    {
        private readonly OutputManager outputManager;

        public ClearOutputCommand(OutputManager outputManager)
        {
            this.outputManager = outputManager;
        }

        protected override void OnExecute()
        {
            this.outputManager.Clear();
        }
    }
}

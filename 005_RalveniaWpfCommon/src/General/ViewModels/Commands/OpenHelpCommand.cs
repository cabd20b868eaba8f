/*
 * Shows help through the injected help service on each execution and adds no enabling condition of
 * its own.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Help;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class OpenHelpCommand : CommandBase
    {
        private readonly IHelpService helpService;

        public OpenHelpCommand(IHelpService helpService)
        {
            this.helpService = helpService;
        }

        protected override void OnExecute()
        {
            helpService.ShowHelp();
        }
    }
}

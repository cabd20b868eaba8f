/*
 * Shows the about display by calling the injected about service's Show method on each execution,
 * without adding any enabling condition.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.About;
using System.Windows;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class ShowAboutCommand : CommandBase
    {
        private readonly IAboutService aboutService;

        public ShowAboutCommand(IAboutService aboutService)
        {
            this.aboutService = aboutService;
        }

        protected override void OnExecute()
        {
            aboutService.Show();
        }
    }
}

/*
 * Loads a layout picked by its position in the layout manager's list of available layouts, with
 * the position taken from the command parameter's text.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using System.Linq;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    public class SelectLayoutCommand : CommandBase
    {
        public const int MaximumShortcutCount = 8;
        private readonly ILayoutManager layoutManager;

        public SelectLayoutCommand(ILayoutManager layoutManager)
        {
            this.layoutManager = layoutManager;
        }

        protected override void OnExecute()
        {
            // A parameter that is null, not an integer, negative or past the end of the list makes
            // the command do nothing; for example, "2" with three layouts loads the third.
            if (int.TryParse(CommandParameter?.ToString(), out int index) == false)
            {
                return;
            }

            string[] availableLayouts = layoutManager.AvailableLayouts.ToArray();
            if ((index < 0) || (index >= availableLayouts.Length))
            {
                return;
            }
            
            string layoutName = availableLayouts[index];
            layoutManager.LoadLayout(layoutName);
        }
    }
}

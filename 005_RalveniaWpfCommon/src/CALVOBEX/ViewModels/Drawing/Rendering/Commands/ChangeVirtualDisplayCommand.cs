/*
 * Defines a toolbar command for the visualizer that is tied to virtual display changes. The
 * constructor stores the given VirtualDisplayManager, sets the translated description and short
 * name, and places the command in toolbar scope. ControlTemplateName points the view at a
 * dedicated template named for this command.
 */
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    public class ChangeVirtualDisplayCommand : VisualizerCommandBase
    {
        /// <summary>
        /// Assigned once in the constructor. The public getter is the only way other code reaches
        /// the manager through this command.
        /// </summary>
        public VirtualDisplayManager VirtualDisplayManager { get; private set; }

        public override string ControlTemplateName
        {
            get
            {
                return "Template_ChangeVirtualDisplayCommand";
            }
        }

        public ChangeVirtualDisplayCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext, VirtualDisplayManager virtualDisplayManager)
            : base(logService, languageService, visualizerContext)
        {
            VirtualDisplayManager = virtualDisplayManager;
            Description = Translate("CALVOBEX_VisualizerControl_ChangeVirtualDisplay");
            ShortName = Translate("CALVOBEX_VisualizerControl_ChangeVirtualDisplay_ShortName");
            Scope = VisualizerCommandScope.Toolbar;
        }

        protected override void OnExecute()
        {
        }
    }
}

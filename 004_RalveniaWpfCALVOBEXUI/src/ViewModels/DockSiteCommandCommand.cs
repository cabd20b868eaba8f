/*
 * Runs one fixed DockSite operation, chosen when the command is built, against the given dock
 * site: closing all documents, cascading them, or tiling them horizontally or vertically. Each
 * operation maps directly to a single DockSite call.
 */
using ActiproSoftware.Windows.Controls.Docking;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.CALVOBEX.UI.ViewModels
{
    internal class DockSiteCommandCommand : CommandBase
    {
        private readonly DockSite dockSite;
        private readonly Operation operation;

        public DockSiteCommandCommand(DockSite dockSite, Operation operation)
        {
            this.dockSite = dockSite;
            this.operation = operation;
        }

        protected override void OnExecute()
        {
            // A value outside the four listed cases matches no branch, so executing the command
            // then does nothing.
            switch (operation)
            {
                case Operation.CloseAllDocuments:
                    dockSite.CloseAllDocuments();
                    break;
                case Operation.Cascade:
                    dockSite.CascadeDocuments();
                    break;
                case Operation.TileHorizontal:
                    dockSite.TileDocumentsHorizontally();
                    break;
                case Operation.TileVertical:
                    dockSite.TileDocumentsVertically();
                    break;
            }
        }

        /// <summary>
        /// Nested so each command instance names its operation without a separate type.
        /// </summary>
        public enum Operation
        {
            CloseAllDocuments,
            Cascade,
            TileHorizontal,
            TileVertical,
        }
    }
}

/*
 * Code-behind for the main window, which keeps the window placement and the docking layout across
 * sessions under the "CALVOBEX" settings key and the "Default" layout name. The SourceInitialized
 * handler restores placement and then loads the saved layout. The Closing handler first lets the
 * view model veto the close, then saves placement and the current layout and closes all editors.
 * Layouts applied by the layout manager arrive through its LayoutApply event, which sets the
 * ribbon mode, the dock site arrangement and the view model's data logger flag.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Layout;

namespace Ralvenia.Wpf.CALVOBEX.UI.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Setup
        private readonly ISettingsService settingsService;
        private readonly ILayoutManager layoutManager;

        private MainDeveloperViewModel ViewModel => DataContext as MainDeveloperViewModel;

        public MainWindow(ISettingsService settingsService, ILayoutManager layoutManager)
        {
            InitializeComponent();
            this.settingsService = settingsService;
            this.layoutManager = layoutManager;
            // Routes every layout that the manager applies into this window's ribbon, dock site
            // and view model.
            this.layoutManager.LayoutApply += LayoutManager_LayoutApply;
        }
        #endregion Setup

        #region Initialization
        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            // Any exception during restore is caught and ignored, so a bad saved state still lets
            // the window open.
            try
            {
                WindowLayoutUtils.RestoreWindowState(settingsService, this, "CALVOBEX");
                if (layoutManager.DoesLayoutExist("Default"))
                {
                    layoutManager.LoadLayout("Default");
                }
                else
                {
                    // When no "Default" layout has been saved yet, such as on the first run, the
                    // ribbon starts in Classic mode.
                    mainDeveloperView.ribbonBar.ribbon.LayoutMode = ActiproSoftware.Windows.Controls.Bars.RibbonLayoutMode.Classic;
                }
            }
            catch { }
        }
        #endregion Initialization

        #region Closing Operations
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (DataContext is MainDeveloperViewModel model)
            {
                // BeforeExit returning true cancels the close. When the DataContext is not a
                // MainDeveloperViewModel, closing always proceeds.
                e.Cancel = model.BeforeExit();
            }

            // Settings are saved only for a close that goes ahead, so a vetoed close leaves the
            // window open without saving its state.
            if (!e.Cancel)
            {
                try
                {
                    // Save User settings
                    WindowLayoutUtils.SaveWindowState(settingsService, this, "CALVOBEX");

                    // Saved under the same "Default" name that SourceInitialized loads, so the
                    // next start restores this arrangement.
                    var layout = mainDeveloperView.GetCurrentLayout();
                    layoutManager.SaveLayout("Default", layout);
                }
                catch { }

                // Placed outside the try, so editors are closed even if saving settings or the
                // layout throws.
                CloseAllEditors();
            }
        }
        #endregion Closing Operations

        #region Layout Operations
        void LayoutManager_LayoutApply(object sender, LayoutEventArgs e)
        {
            var layout = e.Layout;
            // For example, ShowClassicRibbonBar set to true gives Classic mode, and false gives
            // Office2007.
            mainDeveloperView.ribbonBar.ribbon.LayoutMode = layout.ShowClassicRibbonBar ?
                ActiproSoftware.Windows.Controls.Bars.RibbonLayoutMode.Classic : ActiproSoftware.Windows.Controls.Bars.RibbonLayoutMode.Office2007;

            layoutManager.Apply(mainDeveloperView.dockSite, layout);

            var vm = ViewModel;
            // ViewModel is null when the DataContext is not a MainDeveloperViewModel. In that case
            // the data logger setting from the layout is not applied.
            if (vm != null)
            {
                vm.ShowDataLogger = layout.ShowDataLogger;
            }
        }

        private void CloseAllEditors()
        {
            mainDeveloperView.CloseAllEditors();
        }

        #endregion Layout Operations
    }
}

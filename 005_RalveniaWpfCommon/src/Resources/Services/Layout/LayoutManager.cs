using System;
using System.IO;
using System.Linq;
using ActiproSoftware.Windows.Controls.Docking;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Services.Layout
{
    /// <summary>
    /// Keeps each named layout as "name.layout" in the layout folder. Loading a layout raises
    /// <see cref="LayoutApply"/>; the main window then applies it to its dock site. The name of the
    /// layout loaded last is kept in the settings.
    /// </summary>
    public class LayoutManager : ILayoutManager
    {
        private const string Extension = ".layout";
        private readonly ILogSource logSource;
        private readonly ISettingsService settingsService;
        private readonly string layoutFolder;

        public event EventHandler<LayoutEventArgs> LayoutApply;

        public ExtendedObservableCollection<String> AvailableLayouts { get; } = new ExtendedObservableCollection<string>();

        public LayoutManager(ILogService logService, ISettingsService settingsService, string layoutFolder)
        {
            this.logSource = logService.GetLogSource(nameof(LayoutManager));
            this.settingsService = settingsService;
            this.layoutFolder = layoutFolder;
            // Listed once at construction; a missing folder gives an empty list.
            RefreshAvailableLayouts();
        }

        public void LoadLayout(String layoutName)
        {
            // A missing file throws here, before the setting changes, so the stored name stays at
            // the last layout that loaded.
            LayoutData layout = LayoutData.Load(File.ReadAllText(GetLayoutFile(layoutName)));
            settingsService.UpdateSetting(SettingsIdentifiers.Layout_CALVOBEX, layoutName);
            // Nothing is applied here; handlers call Apply with their own dock site.
            LayoutApply?.Invoke(this, new LayoutEventArgs(layout));
        }

        public void DeleteLayout(String layoutName)
        {
            FileUtils.DeleteFile(GetLayoutFile(layoutName));
            RefreshAvailableLayouts();
        }

        public void SaveLayout(String layoutName, LayoutData layoutData)
        {
            // The layout folder is not created here.
            File.WriteAllText(GetLayoutFile(layoutName), layoutData.Save());
            RefreshAvailableLayouts();
        }

        public Boolean DoesLayoutExist(String layoutName)
        {
            return File.Exists(GetLayoutFile(layoutName));
        }

        public void Apply(DockSite dockSite, LayoutData layoutData)
        {
            try
            {
                layoutData.ApplyTo(dockSite);
            }
            catch (Exception ex)
            {
                // A layout that fails to apply is only logged.
                logSource.Log(ex, "Apply layout");
            }
        }

        private string GetLayoutFile(string layoutName)
        {
            // The name is used as given, e.g. "Debug" becomes "Debug.layout" in the layout folder.
            return Path.Combine(layoutFolder, layoutName + Extension);
        }

        private void RefreshAvailableLayouts()
        {
            // Names are listed without the extension, sorted with the default string order.
            string[] names = Directory.Exists(layoutFolder)
                ? Directory.GetFiles(layoutFolder, "*" + Extension).Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray()
                : new string[0];

            // Listeners see a reset followed by one add per name.
            AvailableLayouts.Clear();
            foreach (string name in names)
            {
                AvailableLayouts.Add(name);
            }
        }
    }
}

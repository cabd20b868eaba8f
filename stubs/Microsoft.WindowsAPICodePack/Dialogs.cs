// Stand-in for Microsoft.WindowsAPICodePack.Dialogs, with only the members this product's callers use.
// The save dialog is WPF's own Microsoft.Win32.SaveFileDialog.
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { None, Ok, Cancel }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            Extensions = extensionList.Split(',', ';').Select(e => e.Trim().TrimStart('*', '.')).Where(e => e.Length > 0).ToArray();
        }

        private string DisplayName { get; }
        private string[] Extensions { get; }
        public override string ToString() { var patterns = string.Join(";", Extensions.Select(e => "*." + e)); return DisplayName + " (" + patterns + ")|" + patterns; }
    }

    public class CommonSaveFileDialog
    {
        public string Title { get; set; }
        public Collection<CommonFileDialogFilter> Filters { get; } = new Collection<CommonFileDialogFilter>();
        public string DefaultExtension { get; set; }
        public string DefaultFileName { get; set; }
        public string FileName { get; private set; }
        public bool AddToMostRecentlyUsedList { get; set; } = true;
        public bool EnsureFileExists { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool EnsureReadOnly { get; set; }
        public bool EnsureValidNames { get; set; }
        public bool ShowPlacesList { get; set; } = true;

        /// <summary>
        /// EnsureReadOnly and ShowPlacesList are not passed on here, while the library's dialog
        /// applies both.
        /// </summary>
        public CommonFileDialogResult ShowDialog()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                Title = Title, Filter = string.Join("|", Filters), DefaultExt = DefaultExtension, FileName = DefaultFileName, AddToRecent = AddToMostRecentlyUsedList,
                CheckFileExists = EnsureFileExists, CheckPathExists = EnsurePathExists, ValidateNames = EnsureValidNames,
            };
            if (dialog.ShowDialog() != true) return CommonFileDialogResult.Cancel;
            FileName = dialog.FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}

using System;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs.Edit
{
    /// <summary>
    /// One parameter database entry, shown under its section (the name part before '_').
    /// </summary>
    public class ParameterDatabaseGroupItem
    {
        /// <summary>
        /// Entries are built from ParameterDatabase values and split on the first '_' only. A
        /// member Axis_Limit with value 7 gets Group "Axis" and DisplayName "Limit (7)". A name
        /// without '_' gets an empty Group and its full name.
        /// </summary>
        public ParameterDatabase Item { get; private set; }
        public string Group { get; private set; }
        public string DisplayName { get; private set; }

        public ParameterDatabaseGroupItem(ParameterDatabase item)
        {
            Item = item;
            string name = item.ToString();
            int split = name.IndexOf('_');
            Group = split < 0 ? string.Empty : name.Substring(0, split);
            DisplayName = (split < 0 ? name : name.Substring(split + 1)) + " (" + ((int)item).ToString() + ")";
        }
    }

    /// <summary>
    /// Picks a parameter database ID for a data log element. Every ID but None is offered, in ID
    /// order.
    /// </summary>
    public class SelectParameterDatabaseIDViewModel : ViewModelBase
    {
        private ParameterDatabaseGroupItem selectedGroupItem;

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public ParameterDatabaseGroupItem[] GroupItems { get; private set; }

        public ParameterDatabaseGroupItem SelectedGroupItem
        {
            get => selectedGroupItem;
            set
            {
                // Accept is enabled only while an entry is selected, so its state must be
                // re-queried on every change.
                if (UpdateValue(value, ref selectedGroupItem))
                    AcceptCommand.RaiseCanExecuteChanged();
            }
        }

        public SelectParameterDatabaseIDViewModel(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
            // Distinct keeps one entry per value when several members share a value. Ordering by
            // the numeric value, not the name, keeps the list in ID order.
            GroupItems = ((ParameterDatabase[])Enum.GetValues(typeof(ParameterDatabase)))
                .Where(p => p != ParameterDatabase.None).Distinct().OrderBy(p => (int)p)
                .Select(p => new ParameterDatabaseGroupItem(p)).ToArray();
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), () => SelectedGroupItem != null);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }
    }
}

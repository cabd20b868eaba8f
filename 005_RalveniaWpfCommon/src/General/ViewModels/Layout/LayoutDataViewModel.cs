using System;
using System.Linq;
using System.Windows.Input;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Layout;

namespace Ralvenia.Wpf.Common.General.ViewModels.Layout
{
    /// <summary>
    /// Picks a saved window layout (load, delete) or names a new one (save, when AllowNewLayout
    /// is set; picking a listed layout then copies its name so it can be overwritten).
    /// </summary>
    public class LayoutDataViewModel : ViewModelBase
    {
        private LayoutItem selectedLayout;
        private string newName;
        private bool allowNewLayout;
        private readonly DelegateCommand acceptCommand;

        /// <summary>The saved layouts.</summary>
        public LayoutItem[] Layouts { get; private set; }

        public LayoutItem SelectedLayout
        {
            get => selectedLayout;
            set
            {
                if (UpdateValue(value, ref selectedLayout))
                {
                    if (AllowNewLayout && value != null)
                        NewName = value.LayoutName;
                    acceptCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Name typed for a new layout.</summary>
        public string NewName
        {
            get => newName;
            set
            {
                if (UpdateValue(value, ref newName))
                    acceptCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>True when a new layout name may be typed (saving).</summary>
        public bool AllowNewLayout
        {
            get => allowNewLayout;
            set
            {
                if (UpdateValue(value, ref allowNewLayout))
                    acceptCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        /// <summary>Typed as ICommand, since the view executes it with a parameter.</summary>
        public ICommand AcceptCommand => acceptCommand;

        public DelegateCommand CancelCommand { get; private set; }

        public LayoutDataViewModel(ILanguageService languageService, ILogService logService, ILayoutManager layoutManager)
            : base(languageService, logService)
        {
            Layouts = layoutManager.AvailableLayouts.Select(n => new LayoutItem(n)).ToArray();
            acceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true),
                () => AllowNewLayout ? !string.IsNullOrWhiteSpace(NewName) : SelectedLayout != null);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }

        /// <summary>One saved layout in the list.</summary>
        public class LayoutItem
        {
            public string LayoutName { get; private set; }

            public LayoutItem(string layoutName)
            {
                LayoutName = layoutName;
            }

            public override string ToString() => LayoutName;
        }
    }
}

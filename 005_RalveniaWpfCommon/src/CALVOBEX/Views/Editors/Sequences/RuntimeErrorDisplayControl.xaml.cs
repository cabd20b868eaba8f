/*
 * A user control whose code-behind builds its XAML and reads its DataContext as a sequence
 * document view model.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;

using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;

#endregion

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences
{
    public partial class RuntimeErrorDisplayControl : UserControl
    {
        /// <summary>
        /// The "as" cast gives null instead of throwing when DataContext holds another type.
        /// </summary>
        private GplSequenceDocumentData ViewModel { get { return DataContext as GplSequenceDocumentData; } }

        #region Constructor

        public RuntimeErrorDisplayControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}

/*
 * Page code-behind that only loads its XAML markup when constructed.
 */
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Vision.Views.Acquire
{
    public partial class LightChangeView : Page
    {
        public LightChangeView()
        {
            InitializeComponent();
        }
    }
}

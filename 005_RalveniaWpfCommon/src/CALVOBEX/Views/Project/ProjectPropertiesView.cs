/*
 * Page whose code-behind only loads its XAML layout through InitializeComponent.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Project
{
    using System.Windows.Controls;

    public partial class ProjectPropertiesView : Page
    {
        public ProjectPropertiesView()
        {
            this.InitializeComponent();
        }
    }
}

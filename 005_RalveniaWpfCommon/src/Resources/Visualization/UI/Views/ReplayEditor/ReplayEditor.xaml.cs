/*
 * Code-behind for a WPF user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Resources.Visualization.UI.Views.ReplayEditor
{
	public partial class ReplayEditor : UserControl
	{
		#region Constructor

		/// <summary>
		/// Instantiate the window.
		/// </summary>
		public ReplayEditor() : base()
		{
			// Without this call the control renders empty.
			this.InitializeComponent();
		}
		#endregion
	}
}

/*
 * Hosts an IOState in a user control whose layout lives in the paired XAML, exposing it as a
 * dependency property so the XAML can bind it.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.IO;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.IO
{
	/// <summary>
	/// Interaction logic for AnalogIOControl.xaml
	/// </summary>
	public partial class AnalogIOControl : UserControl
	{
		public AnalogIOControl()
		{
			this.InitializeComponent();
		}

		public static readonly DependencyProperty IOStateProperty = DependencyProperty.Register(
			"IOState", typeof(IOState), typeof(AnalogIOControl), new PropertyMetadata(null));

		public IOState IOState
		{
			// The property's default metadata is null, so this returns null until a value is set
			// or bound.
			get => GetValue(IOStateProperty) as IOState;
			set => SetValue(IOStateProperty, value);
		}
	}
}

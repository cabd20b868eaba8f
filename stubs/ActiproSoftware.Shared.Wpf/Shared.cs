// Stand-in for the ActiproSoftware shared WPF library: only the members this project's callers use; holds no logic.
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace ActiproSoftware.Products {
	public static class ActiproLicenseManager {
		public static void RegisterLicense(string licensee, string licenseKey) { }
	}
}

namespace ActiproSoftware.Windows.Media {
	public interface IImageSourceProvider { }
}

namespace ActiproSoftware.Windows.Themes {
	public enum UserInterfaceDensity { Normal, Compact }
}

namespace ActiproSoftware.Windows.Extensions {
	public static class CollectionExtensions {
		public static void AddRange<T>(this System.Collections.Generic.ICollection<T> collection, System.Collections.Generic.IEnumerable<T> items) { foreach (T item in items) collection.Add(item); }
	}

	public static class DependencyObjectExtensions {
		public static BindingExpressionBase BindToProperty(this DependencyObject target, DependencyProperty property, object source, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null)
			=> BindingOperations.SetBinding(target, property, new Binding(path) { Source = source, Mode = mode, Converter = converter, ConverterParameter = converterParameter });
	}
}

namespace ActiproSoftware.Windows.Input {
	public class InputPointerEventArgs : EventArgs {
		public bool Handled { get; set; }
		/// <summary>
		/// This always gives (0,0) in this stub, while the library gives the pointer's position
		/// relative to the element.
		/// </summary>
		public Point GetPosition(IInputElement relativeTo) => default;
	}

	public class InputPointerButtonEventArgs : InputPointerEventArgs { }
	public class InputPointerWheelEventArgs : InputPointerEventArgs { }
}

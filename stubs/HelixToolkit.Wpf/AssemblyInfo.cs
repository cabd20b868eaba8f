// Stand-in for HelixToolkit.Wpf, with only the members this product's callers use.
[assembly: System.Windows.Markup.XmlnsDefinition("http://helix-toolkit.org/wpf", "HelixToolkit.Wpf")]

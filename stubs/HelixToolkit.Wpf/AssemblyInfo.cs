// Stand-in for HelixToolkit.Wpf, written from this product's callers (not the maker's code or docs).
[assembly: System.Windows.Markup.XmlnsDefinition("http://helix-toolkit.org/wpf", "HelixToolkit.Wpf")]

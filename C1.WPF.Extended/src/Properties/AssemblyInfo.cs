using System.Windows;
using System.Windows.Markup;

// The application's XAML places the picker under the C1 xmlns, so the namespace is mapped to it.
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.Extended")]
// The default styles of the controls are looked up in Themes/generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

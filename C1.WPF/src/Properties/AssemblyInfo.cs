using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF")]
[assembly: InternalsVisibleTo("C1.WPF.FlexGrid.4.6.2")]
[assembly: InternalsVisibleTo("C1.WPF.Extended.4.6.2")]

// Stand-in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit): maps its XAML namespace to this
// assembly so views written against the toolkit load these controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsPrefix("http://schemas.xceed.com/wpf/xaml/toolkit", "xctk")]

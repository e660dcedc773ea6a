// Stand-in for ComponentOne's WPF FlexGrid filter (C1.WPF.FlexGridFilter.4): a small working
// replacement written from this program's callers.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.FlexGrid")]


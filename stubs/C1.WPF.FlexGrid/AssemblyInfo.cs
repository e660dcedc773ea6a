// Stand-in for ComponentOne's WPF FlexGrid (C1.WPF.FlexGrid.4): a small working replacement
// written from this program's callers.
using System.Runtime.CompilerServices;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.FlexGrid")]
// The filter assembly hooks the column headers and reads the grid's inner parts.
[assembly: InternalsVisibleTo("C1.WPF.FlexGridFilter.4")]


// Plain stand-in for the ColorFont font/colour picker controls (colour picker), written from
// this program's callers. It lists the named colours of System.Windows.Media.Colors as swatches
// and raises the routed ColorChanged event when one is picked.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ColorFont
{
    /// <summary>The colour picked in a ColorPicker.</summary>
    public class ColorInfo
    {
        public SolidColorBrush Brush { get; private set; }

        internal ColorInfo(SolidColorBrush brush)
        {
            Brush = brush;
        }
    }

    /// <summary>A list of the named colours; picking one raises ColorChanged.</summary>
    public class ColorPicker : UserControl
    {
        public static readonly RoutedEvent ColorChangedEvent = EventManager.RegisterRoutedEvent(
            "ColorChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColorPicker));

        private readonly ComboBox cmbColor = new ComboBox();

        public ColorPicker()
        {
            foreach (PropertyInfo property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color color = (Color)property.GetValue(null, null);
                StackPanel item = new StackPanel { Orientation = Orientation.Horizontal, Tag = color, ToolTip = property.Name };
                item.Children.Add(new Rectangle
                {
                    Width = 16,
                    Height = 16,
                    Fill = new SolidColorBrush(color),
                    Stroke = System.Windows.Media.Brushes.Gray,
                    Margin = new Thickness(0, 0, 4, 0)
                });
                item.Children.Add(new TextBlock { Text = property.Name, VerticalAlignment = VerticalAlignment.Center });
                cmbColor.Items.Add(item);
            }
            cmbColor.MinWidth = 120;
            cmbColor.SelectionChanged += cmbColor_SelectionChanged;
            Content = cmbColor;
        }

        /// <summary>Raised when a colour is picked; SelectedColor then holds it.</summary>
        public event RoutedEventHandler ColorChanged
        {
            add { AddHandler(ColorChangedEvent, value); }
            remove { RemoveHandler(ColorChangedEvent, value); }
        }

        /// <summary>The last picked colour (null until one is picked).</summary>
        public ColorInfo SelectedColor { get; private set; }

        private void cmbColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StackPanel item = cmbColor.SelectedItem as StackPanel;
            if (item == null)
            {
                return;
            }
            SelectedColor = new ColorInfo(new SolidColorBrush((Color)item.Tag));
            RaiseEvent(new RoutedEventArgs(ColorChangedEvent, this));
        }
    }
}

// Plain stand-in for the ColorFont font/colour picker controls (font chooser), written from this
// program's callers. It lists the installed font families, sizes and the weights that
// wpfFontAndColor and ReportPrint read, and exposes the current choice as SelectedFont.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ColorFont
{
    /// <summary>The font picked in a ColorFontChooser.</summary>
    public class FontInfo
    {
        public FontFamily Family { get; private set; }
        public double Size { get; private set; }
        public FontWeight Weight { get; private set; }

        internal FontInfo(FontFamily family, double size, FontWeight weight)
        {
            Family = family;
            Size = size;
            Weight = weight;
        }
    }

    /// <summary>
    /// Three lists (family, size, weight); the first entries that fit the usual defaults are
    /// selected at start, so SelectedFont always has a value.
    /// </summary>
    public class ColorFontChooser : UserControl
    {
        private readonly ListBox lstFamily = new ListBox();
        private readonly ListBox lstSize = new ListBox();
        private readonly ListBox lstWeight = new ListBox();

        public ColorFontChooser()
        {
            foreach (FontFamily family in Fonts.SystemFontFamilies.OrderBy(f => f.Source))
            {
                lstFamily.Items.Add(new ListBoxItem { Content = family.Source, FontFamily = family, Tag = family });
            }
            double[] sizes = { 8, 9, 10, 10.5, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };
            foreach (double size in sizes)
            {
                lstSize.Items.Add(new ListBoxItem { Content = size.ToString(), Tag = size });
            }
            // Only the weights that wpfFontAndColor turns into a style ReportPrint knows: Light and
            // Normal become Regular, SemiBold and Bold become Bold.
            FontWeight[] weights = { FontWeights.Light, FontWeights.Normal, FontWeights.SemiBold, FontWeights.Bold };
            foreach (FontWeight weight in weights)
            {
                lstWeight.Items.Add(new ListBoxItem { Content = weight.ToString(), FontWeight = weight, Tag = weight });
            }

            lstFamily.SelectedItem = lstFamily.Items.Cast<ListBoxItem>()
                .FirstOrDefault(i => ((FontFamily)i.Tag).Source == SystemFonts.MessageFontFamily.Source);
            if (lstFamily.SelectedIndex < 0 && lstFamily.Items.Count > 0)
            {
                lstFamily.SelectedIndex = 0;
            }
            lstSize.SelectedIndex = System.Array.IndexOf(sizes, 12.0);
            lstWeight.SelectedIndex = System.Array.IndexOf(weights, FontWeights.Normal);

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            AddColumn(grid, 0, "字体", lstFamily);
            AddColumn(grid, 1, "大小", lstSize);
            AddColumn(grid, 2, "字形", lstWeight);
            Content = grid;
        }

        /// <summary>The current choice of the three lists.</summary>
        public FontInfo SelectedFont
        {
            get
            {
                FontFamily family = lstFamily.SelectedItem != null
                    ? (FontFamily)((ListBoxItem)lstFamily.SelectedItem).Tag
                    : SystemFonts.MessageFontFamily;
                double size = lstSize.SelectedItem != null ? (double)((ListBoxItem)lstSize.SelectedItem).Tag : 12;
                FontWeight weight = lstWeight.SelectedItem != null
                    ? (FontWeight)((ListBoxItem)lstWeight.SelectedItem).Tag
                    : FontWeights.Normal;
                return new FontInfo(family, size, weight);
            }
        }

        private static void AddColumn(Grid grid, int column, string header, ListBox list)
        {
            TextBlock title = new TextBlock { Text = header, Margin = new Thickness(2) };
            Grid.SetColumn(title, column);
            Grid.SetRow(title, 0);
            list.Margin = new Thickness(2);
            Grid.SetColumn(list, column);
            Grid.SetRow(list, 1);
            grid.Children.Add(title);
            grid.Children.Add(list);
        }
    }
}

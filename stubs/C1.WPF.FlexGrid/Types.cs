// Stand-in for ComponentOne's WPF FlexGrid (C1.WPF.FlexGrid.4): a small working replacement
// written from this program's callers.
using System;
using System.Globalization;
using System.Windows.Data;

namespace C1.WPF.FlexGrid
{
    /// <summary>The current cell of a grid; -1 where there is none.</summary>
    public class CellRange
    {
        internal CellRange(int row, int column)
        {
            Row = row;
            Column = column;
            Column2 = column;
        }

        public int Row { get; private set; }
        public int Column { get; private set; }
        public int Column2 { get; private set; }
    }

    /// <summary>Row and column of the cell whose edit begins or ends.</summary>
    public class CellEditEventArgs : EventArgs
    {
        internal CellEditEventArgs(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; private set; }
        public int Column { get; private set; }
    }

    /// <summary>
    /// A list of values for a column: the column then edits through a drop-down of them whose
    /// text stays editable (every caller passes exclusive false, so only that kind is made).
    /// </summary>
    public class ColumnValueConverter : IValueConverter
    {
        public ColumnValueConverter(string[] values, bool exclusive)
        {
            Values = values ?? new string[0];
        }

        internal string[] Values { get; private set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    public enum FileFormat
    {
        Htm,
        Csv,
        Text
    }

    public enum SaveOptions
    {
        SaveCellStyles
    }
}

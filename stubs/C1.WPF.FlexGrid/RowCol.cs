// Stand-in for ComponentOne's WPF FlexGrid (C1.WPF.FlexGrid.4): a small working replacement
// written from this program's callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF.FlexGrid
{
    /// <summary>The base of a column; two windows set HorizontalAlignment through it.</summary>
    public class RowCol
    {
        private bool _visible = true;
        private bool _isReadOnly;
        private HorizontalAlignment _horizontalAlignment = HorizontalAlignment.Left;

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; OnChanged(); }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; OnChanged(); }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            set { _horizontalAlignment = value; OnChanged(); }
        }

        internal virtual void OnChanged()
        {
        }
    }

    /// <summary>
    /// A grid row. A row of a grid bound to a DataView reads and writes the fields of its
    /// DataRowView; the footer row keeps its own values.
    /// </summary>
    public class Row
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();
        private double _height = -1;

        internal C1FlexGrid Grid { get; set; }

        /// <summary>The bound DataRowView, or null for the footer or the new-row line.</summary>
        internal DataRowView DataItem { get; set; }

        internal bool IsNewRowPlaceholder { get; set; }

        /// <summary>Rows holds only the rows shown (a filter leaves the others out), so always true.</summary>
        public bool Visible
        {
            get { return true; }
        }

        /// <summary>Height in pixels; -1 keeps the grid's default.</summary>
        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                if (Grid != null)
                {
                    Grid.OnRowHeightChanged(this);
                }
            }
        }

        /// <summary>
        /// A field of the bound row as it is stored (DBNull for an empty field, so that
        /// ToString() gives ""); null on the new-row line, which has no data yet.
        /// </summary>
        public object this[int col]
        {
            get
            {
                if (DataItem != null)
                {
                    return DataItem[Grid.Columns[col].ColumnName];
                }
                if (IsNewRowPlaceholder)
                {
                    return null;
                }
                object o;
                return _values.TryGetValue(col, out o) ? o : null;
            }
            set
            {
                if (DataItem != null)
                {
                    Column c = Grid.Columns[col];
                    DataItem[c.ColumnName] = Column.ToFieldValue(value, c.DataType);
                }
                else if (!IsNewRowPlaceholder)
                {
                    _values[col] = value;
                    if (Grid != null)
                    {
                        Grid.OnUnboundRowChanged(this);
                    }
                }
            }
        }
    }

    /// <summary>A grid column, shown through an inner DataGrid column.</summary>
    public class Column : RowCol
    {
        private string _columnName;
        private string _header;
        private GridLength _width = GridLength.Auto;
        private HorizontalAlignment _headerHorizontalAlignment = HorizontalAlignment.Left;
        private VerticalAlignment _verticalAlignment = VerticalAlignment.Center;
        private Type _dataType = typeof(object);
        private string _format;
        private IValueConverter _valueConverter;

        internal C1FlexGrid Grid { get; set; }

        internal FlexBoundColumn GridColumn { get; set; }

        /// <summary>The field of the DataView this column shows (set when columns are generated).</summary>
        public string ColumnName
        {
            get { return _columnName; }
            internal set { _columnName = value; OnChanged(); }
        }

        public string Header
        {
            get { return _header; }
            set { _header = value; OnChanged(); }
        }

        /// <summary>
        /// The set width; an automatic width reads back as the width shown (100 before the grid
        /// has been laid out).
        /// </summary>
        public GridLength Width
        {
            get
            {
                if (_width.IsAbsolute)
                {
                    return _width;
                }
                double w = GridColumn != null ? GridColumn.ActualWidth : 0;
                return new GridLength(w > 0 ? w : 100);
            }
            set { _width = value; OnChanged(); }
        }

        public HorizontalAlignment HeaderHorizontalAlignment
        {
            get { return _headerHorizontalAlignment; }
            set { _headerHorizontalAlignment = value; OnChanged(); }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return _verticalAlignment; }
            set { _verticalAlignment = value; OnChanged(); }
        }

        /// <summary>The type of the field (set when columns are generated).</summary>
        public Type DataType
        {
            get { return _dataType; }
            internal set { _dataType = value ?? typeof(object); OnChanged(); }
        }

        /// <summary>.NET format string used to show the values, e.g. "N2" or "#000".</summary>
        public string Format
        {
            get { return _format; }
            set { _format = value; OnChanged(); }
        }

        public IValueConverter ValueConverter
        {
            get { return _valueConverter; }
            set { _valueConverter = value; OnChanged(); }
        }

        internal GridLength SetWidth
        {
            get { return _width; }
        }

        internal override void OnChanged()
        {
            if (GridColumn != null)
            {
                GridColumn.Refresh();
            }
            if (Grid != null)
            {
                Grid.RefreshFooter();
            }
        }

        /// <summary>The text a cell of this column shows for a value.</summary>
        internal string FormatValue(object value)
        {
            if (value == null || value is DBNull)
            {
                return "";
            }
            IFormattable f = value as IFormattable;
            if (!string.IsNullOrEmpty(_format) && f != null)
            {
                return f.ToString(_format, CultureInfo.CurrentCulture);
            }
            return value.ToString();
        }

        /// <summary>
        /// A value as it goes into a field: null, and an empty text for a field that is not text,
        /// become DBNull; a text is converted to the field's type.
        /// </summary>
        internal static object ToFieldValue(object value, Type type)
        {
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            string s = value as string;
            if (s != null && type != typeof(string) && type != typeof(object))
            {
                if (s.Trim().Length == 0)
                {
                    return DBNull.Value;
                }
                if (type == typeof(Guid))
                {
                    return new Guid(s);
                }
                if (typeof(IConvertible).IsAssignableFrom(type))
                {
                    return System.Convert.ChangeType(s, type, CultureInfo.CurrentCulture);
                }
            }
            return value;
        }
    }
}

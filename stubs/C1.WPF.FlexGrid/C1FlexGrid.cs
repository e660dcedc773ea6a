// Stand-in for ComponentOne's WPF FlexGrid (C1.WPF.FlexGrid.4): a small working replacement
// written from this program's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// A data grid bound to a DataView: a WPF DataGrid with this program's grid members around it,
    /// and a footer row under it for totals.
    /// </summary>
    public class C1FlexGrid : Control
    {
        private readonly DockPanel _root = new DockPanel();
        private readonly DataGrid _dg = new DataGrid();
        private readonly Border _footer = new Border();
        private readonly ScrollViewer _footerScroll = new ScrollViewer();
        private readonly StackPanel _footerCells = new StackPanel();
        private readonly RowCollection _rows;
        private readonly ColumnCollection _columns;
        private readonly RowCollection _footerRows = new RowCollection(null);
        private readonly Row _newRow = new Row { IsNewRowPlaceholder = true };
        private Dictionary<DataRow, Row> _rowMap = new Dictionary<DataRow, Row>();
        private IEnumerable _itemsSource;
        private DataView _view;
        // The cell whose edit begins or ends while BeginningEdit, CellEditEnding and CellEditEnded
        // run; null otherwise.
        private CellRange _editCell;
        private bool _allowAddNew;
        private bool _autoGenerateColumns = true;

        public C1FlexGrid()
        {
            _rows = new RowCollection(this);
            _columns = new ColumnCollection(this);
            // The stub has exactly one footer row from the start, and only that first row is ever
            // drawn; in the library ColumnFooterRows starts empty and shows each row added to it.
            Row footer = new Row();
            _footerRows.Add(footer);
            footer.Grid = this;

            Template = null;
            Focusable = false;
            IsTabStop = false;

            _dg.AutoGenerateColumns = false;
            _dg.CanUserAddRows = false;
            _dg.CanUserDeleteRows = false;
            _dg.CanUserReorderColumns = false;
            _dg.SelectionMode = DataGridSelectionMode.Single;
            _dg.SelectionUnit = DataGridSelectionUnit.FullRow;
            _dg.HeadersVisibility = DataGridHeadersVisibility.Column;
            _dg.IsSynchronizedWithCurrentItem = true;
            _dg.BeginningEdit += OnBeginningEdit;
            _dg.CellEditEnding += OnCellEditEnding;
            _dg.LoadingRow += OnLoadingRow;
            _dg.MouseDoubleClick += OnMouseDoubleClick;
            _dg.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp), true);
            _dg.AddHandler(UIElement.PreviewMouseRightButtonDownEvent, new MouseButtonEventHandler(OnPreviewRightButtonDown), true);
            _dg.AddHandler(UIElement.PreviewMouseRightButtonUpEvent, new MouseButtonEventHandler(OnPreviewRightButtonUp));
            _dg.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(OnScrollChanged));

            _footerCells.Orientation = Orientation.Horizontal;
            _footerScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _footerScroll.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            _footerScroll.Focusable = false;
            _footerScroll.Content = _footerCells;
            _footer.Child = _footerScroll;
            _footer.BorderBrush = Brushes.Gray;
            _footer.BorderThickness = new Thickness(1, 0, 1, 1);
            _footer.Background = new SolidColorBrush(Color.FromRgb(0xF0, 0xF0, 0xF0));
            _footer.Visibility = Visibility.Collapsed;
            DockPanel.SetDock(_footer, Dock.Bottom);
            _root.Children.Add(_footer);
            _root.Children.Add(_dg);
            AddLogicalChild(_root);
            AddVisualChild(_root);
        }

        #region events

        public event EventHandler<CellEditEventArgs> BeginningEdit;
        public event EventHandler<CellEditEventArgs> CellEditEnding;
        public event EventHandler<CellEditEventArgs> CellEditEnded;
        /// <summary>Raised when a cell is clicked with the left button.</summary>
        public event MouseButtonEventHandler Click;
        /// <summary>Raised when a cell is double-clicked.</summary>
        public event MouseButtonEventHandler DoubleClick;

        /// <summary>A column header was right-clicked (the filter opens its editor on it).</summary>
        internal event Action<Column, FrameworkElement> ColumnHeaderRightClick;
        /// <summary>ItemsSource was replaced.</summary>
        internal event EventHandler ItemsSourceChanged;

        #endregion

        #region properties

        /// <summary>The data shown; a DataView gives columns from its table and rows from the view.</summary>
        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                // Setting the same source again changes nothing.
                if (value == _itemsSource)
                {
                    return;
                }
                // An edit still open on the old rows ends before they go.
                if (!_dg.CommitEdit(DataGridEditingUnit.Row, true))
                {
                    _dg.CancelEdit(DataGridEditingUnit.Row);
                }
                if (_view != null)
                {
                    _view.ListChanged -= OnViewListChanged;
                }
                _itemsSource = value;
                // Only a DataView yields generated columns and entries in Rows; any other source
                // still reaches the inner DataGrid, but Rows stays empty and no columns are made,
                // whereas the library binds and generates columns for any IEnumerable.
                _view = value as DataView;
                if (_view != null && _autoGenerateColumns && _view.Table != null)
                {
                    GenerateColumns(_view.Table);
                }
                else if (value == null && _autoGenerateColumns)
                {
                    // No data: the generated columns go as well, and the grid is empty.
                    _columns.Clear();
                }
                _dg.ItemsSource = value;
                if (_view != null)
                {
                    _view.ListChanged += OnViewListChanged;
                }
                SyncRows();
                if (ItemsSourceChanged != null)
                {
                    ItemsSourceChanged(this, EventArgs.Empty);
                }
            }
        }

        public RowCollection Rows
        {
            get { return _rows; }
        }

        public ColumnCollection Columns
        {
            get { return _columns; }
        }

        /// <summary>One unbound row shown under the grid, aligned with the columns.</summary>
        public RowCollection ColumnFooterRows
        {
            get { return _footerRows; }
        }

        /// <summary>Shows an empty last row; typing into it adds a row to the data.</summary>
        public bool AllowAddNew
        {
            get { return _allowAddNew; }
            set
            {
                _allowAddNew = value;
                _dg.CanUserAddRows = value;
                SyncRows();
            }
        }

        public bool IsReadOnly
        {
            get { return _dg.IsReadOnly; }
            set { _dg.IsReadOnly = value; }
        }

        /// <summary>When true (the default) a DataView set as ItemsSource brings its own columns.</summary>
        public bool AutoGenerateColumns
        {
            get { return _autoGenerateColumns; }
            set { _autoGenerateColumns = value; }
        }

        /// <summary>
        /// The current cell (Row, Column, Column2), -1 where there is none. While the edit events
        /// run it is the cell being edited, also when the edit ends because another cell was
        /// clicked.
        /// </summary>
        public CellRange Selection
        {
            get
            {
                if (_editCell != null)
                {
                    return _editCell;
                }
                int row = -1;
                int col = -1;
                DataGridCellInfo cc = _dg.CurrentCell;
                if (cc.IsValid)
                {
                    row = _dg.Items.IndexOf(cc.Item);
                    FlexBoundColumn fc = cc.Column as FlexBoundColumn;
                    col = fc == null ? -1 : _columns.IndexOf(fc.Owner);
                }
                if (row < 0)
                {
                    row = _dg.SelectedIndex;
                }
                return new CellRange(row, col);
            }
        }

        public int SelectedIndex
        {
            get { return _editCell != null ? _editCell.Row : _dg.SelectedIndex; }
            set
            {
                _editCell = null;
                _dg.SelectedIndex = value;
                if (value >= 0 && value < _dg.Items.Count)
                {
                    MoveCurrentCell(value, Selection.Column);
                }
            }
        }

        /// <summary>The selected item: a DataRowView for a grid bound to a DataView.</summary>
        public object SelectedItem
        {
            get
            {
                if (_editCell != null)
                {
                    return _editCell.Row >= 0 && _editCell.Row < _dg.Items.Count ? _dg.Items[_editCell.Row] : null;
                }
                return _dg.SelectedItem;
            }
        }

        /// <summary>
        /// The value of a cell of the shown rows: the field as stored (DBNull when empty); null on
        /// the new-row line. A text written into a typed field is converted ("" gives DBNull).
        /// </summary>
        public object this[int row, int col]
        {
            get { return _rows[row][col]; }
            set { _rows[row][col] = value; }
        }

        internal DataView View
        {
            get { return _view; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Ends a cell edit (its value goes to the field), then makes (row, col) the current cell
        /// and scrolls it into view.
        /// </summary>
        public void Select(int row, int col)
        {
            _editCell = null;
            _dg.CommitEdit(DataGridEditingUnit.Cell, true);
            if (row < 0 || row >= _dg.Items.Count)
            {
                return;
            }
            _dg.SelectedIndex = row;
            MoveCurrentCell(row, col);
        }

        /// <summary>Commits a pending cell and row edit to the data.</summary>
        public void FinishEditing()
        {
            _dg.CommitEdit(DataGridEditingUnit.Row, true);
        }

        /// <summary>Sets a column's width to fit its header and the shown values, plus extraSpace.</summary>
        public void AutoSizeColumn(int col, double extraSpace)
        {
            Column c = _columns[col];
            Typeface face = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            double dip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            double w = TextWidth(c.Header ?? c.ColumnName ?? "", face, FontSize, dip) + 16;
            for (int r = 0; r < _rows.Count; r++)
            {
                w = Math.Max(w, TextWidth(c.FormatValue(_rows[r][col]), face, FontSize, dip) + 8);
            }
            c.Width = new GridLength(Math.Ceiling(w + extraSpace));
        }

        /// <summary>Writes the shown columns' headers and the shown rows as HTML, CSV or tab-separated text.</summary>
        public void Save(string fileName, FileFormat format, SaveOptions options)
        {
            // The options argument is ignored: the output always has the header line and the
            // visible columns, with values as formatted text, plus the footer while it is shown;
            // the library applies the SaveOptions it is given.
            List<Column> cols = new List<Column>();
            foreach (Column c in _columns)
            {
                if (c.Visible)
                {
                    cols.Add(c);
                }
            }
            List<List<string>> lines = new List<List<string>>();
            List<string> line = new List<string>();
            foreach (Column c in cols)
            {
                line.Add(c.Header ?? c.ColumnName);
            }
            lines.Add(line);
            foreach (Row r in DataRows())
            {
                lines.Add(RowTexts(r, cols));
            }
            if (_footer.Visibility == Visibility.Visible)
            {
                lines.Add(RowTexts(_footerRows[0], cols));
            }

            StringBuilder sb = new StringBuilder();
            if (format == FileFormat.Htm)
            {
                sb.AppendLine("<html>");
                sb.AppendLine("<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"></head>");
                sb.AppendLine("<body>");
                sb.AppendLine("<table border=\"1\" cellspacing=\"0\" cellpadding=\"2\">");
                for (int i = 0; i < lines.Count; i++)
                {
                    sb.Append("<tr>");
                    for (int j = 0; j < cols.Count; j++)
                    {
                        string tag = i == 0 ? "th" : "td";
                        string align = (i == 0 ? cols[j].HeaderHorizontalAlignment : cols[j].HorizontalAlignment).ToString().ToLowerInvariant();
                        sb.Append("<" + tag);
                        if (align == "left" || align == "right" || align == "center")
                        {
                            sb.Append(" style=\"text-align:" + align + "\"");
                        }
                        sb.Append(">" + WebUtility.HtmlEncode(lines[i][j]) + "</" + tag + ">");
                    }
                    sb.AppendLine("</tr>");
                }
                sb.AppendLine("</table>");
                sb.AppendLine("</body>");
                sb.AppendLine("</html>");
            }
            else
            {
                foreach (List<string> l in lines)
                {
                    for (int j = 0; j < l.Count; j++)
                    {
                        if (j > 0)
                        {
                            sb.Append(format == FileFormat.Csv ? "," : "\t");
                        }
                        string s = l[j];
                        if (format == FileFormat.Csv)
                        {
                            if (s.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
                            {
                                s = "\"" + s.Replace("\"", "\"\"") + "\"";
                            }
                        }
                        else
                        {
                            s = s.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
                        }
                        sb.Append(s);
                    }
                    sb.AppendLine();
                }
            }
            File.WriteAllText(fileName, sb.ToString(), Encoding.UTF8);
        }

        #endregion

        #region rows and columns

        private static double TextWidth(string text, Typeface face, double size, double dip)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, face, size, Brushes.Black, dip).WidthIncludingTrailingWhitespace;
        }

        private IEnumerable<Row> DataRows()
        {
            foreach (Row r in _rows)
            {
                if (!r.IsNewRowPlaceholder)
                {
                    yield return r;
                }
            }
        }

        private List<string> RowTexts(Row r, List<Column> cols)
        {
            List<string> l = new List<string>();
            foreach (Column c in cols)
            {
                l.Add(c.FormatValue(r[_columns.IndexOf(c)]));
            }
            return l;
        }

        private void GenerateColumns(DataTable table)
        {
            _columns.Clear();
            foreach (DataColumn dc in table.Columns)
            {
                Column c = new Column();
                c.ColumnName = dc.ColumnName;
                c.Header = dc.ColumnName;
                c.DataType = dc.DataType;
                TypeCode tc = Type.GetTypeCode(dc.DataType);
                if (tc >= TypeCode.SByte && tc <= TypeCode.Decimal)
                {
                    c.HorizontalAlignment = HorizontalAlignment.Right;
                }
                _columns.Add(c);
            }
        }

        internal void AttachColumn(int index, Column c)
        {
            c.Grid = this;
            c.GridColumn = new FlexBoundColumn(c);
            _dg.Columns.Insert(index, c.GridColumn);
            RefreshFooter();
        }

        internal void DetachColumn(Column c)
        {
            if (c.GridColumn != null)
            {
                _dg.Columns.Remove(c.GridColumn);
            }
            c.GridColumn = null;
            c.Grid = null;
            RefreshFooter();
        }

        private void OnViewListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemChanged
                && e.ListChangedType != ListChangedType.PropertyDescriptorChanged)
            {
                SyncRows();
            }
        }

        /// <summary>Rebuilds Rows from the view, keeping the Row object of each DataRow.</summary>
        private void SyncRows()
        {
            Dictionary<DataRow, Row> map = new Dictionary<DataRow, Row>();
            List<Row> list = new List<Row>();
            if (_view != null)
            {
                foreach (DataRowView drv in _view)
                {
                    Row r;
                    if (!_rowMap.TryGetValue(drv.Row, out r))
                    {
                        r = new Row();
                    }
                    r.DataItem = drv;
                    map[drv.Row] = r;
                    list.Add(r);
                }
                if (_allowAddNew)
                {
                    list.Add(_newRow);
                }
            }
            _rowMap = map;
            _rows.Reset(list);
        }

        /// <summary>
        /// Rows.Add on a bound grid: a new DataRow in the view, bound to the given Row. Such a row
        /// (a new bill's header, which the program inserts itself and then reloads) stays out of
        /// the data's changes: what is written into it is accepted at once, so saving the grid's
        /// changes neither inserts nor updates it.
        /// </summary>
        internal void AddBoundRow(Row row)
        {
            // In the library, a Row added to a bound grid stays unbound and keeps its own values;
            // here a DataRow is added to the view instead, and AcceptChanges after each change
            // keeps that row out of the table's pending changes.
            DataRowView drv = _view.AddNew();
            drv.EndEdit();
            DataRow added = drv.Row;
            added.AcceptChanges();
            added.Table.RowChanged += (sender, e) =>
            {
                if (e.Row == added && e.Action == DataRowAction.Change)
                {
                    added.AcceptChanges();
                }
            };
            row.Grid = this;
            row.DataItem = drv;
            _rowMap[drv.Row] = row;
            SyncRows();
        }

        internal void OnRowHeightChanged(Row row)
        {
            int i = _rows.IndexOf(row);
            DataGridRow dgr = i < 0 || i >= _dg.Items.Count ? null : _dg.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
            if (dgr != null)
            {
                dgr.Height = row.Height > 0 ? row.Height : double.NaN;
            }
        }

        private void OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            int i = e.Row.GetIndex();
            double h = i >= 0 && i < _rows.Count ? _rows[i].Height : -1;
            e.Row.Height = h > 0 ? h : double.NaN;
        }

        internal void OnUnboundRowChanged(Row row)
        {
            if (row == _footerRows[0])
            {
                RefreshFooter();
            }
        }

        /// <summary>Shows the footer row's values under their columns, or hides it when it is empty.</summary>
        internal void RefreshFooter()
        {
            _footerCells.Children.Clear();
            Row values = _footerRows.Count > 0 ? _footerRows[0] : null;
            bool any = false;
            for (int i = 0; i < _columns.Count && values != null; i++)
            {
                object v = values[i];
                if (v != null && !(v is DBNull) && v.ToString().Length > 0)
                {
                    any = true;
                }
            }
            // The footer is collapsed while every value is null, DBNull or empty; in the library a
            // footer row is shown whether or not it holds values.
            _footer.Visibility = any ? Visibility.Visible : Visibility.Collapsed;
            if (!any)
            {
                return;
            }
            for (int i = 0; i < _columns.Count; i++)
            {
                Column c = _columns[i];
                object v = values[i];
                TextBlock tb = new TextBlock();
                tb.Text = c.FormatValue(v);
                tb.FontWeight = FontWeights.Bold;
                tb.Padding = new Thickness(3, 2, 3, 2);
                tb.TextTrimming = TextTrimming.CharacterEllipsis;
                tb.TextAlignment = c.HorizontalAlignment == HorizontalAlignment.Right ? TextAlignment.Right
                    : (c.HorizontalAlignment == HorizontalAlignment.Center ? TextAlignment.Center : TextAlignment.Left);
                if (c.GridColumn != null)
                {
                    tb.SetBinding(WidthProperty, new Binding("ActualWidth") { Source = c.GridColumn });
                    tb.SetBinding(VisibilityProperty, new Binding("Visibility") { Source = c.GridColumn });
                }
                _footerCells.Children.Add(tb);
            }
        }

        private void MoveCurrentCell(int row, int col)
        {
            object item = _dg.Items[row];
            DataGridColumn dc = null;
            if (col >= 0 && col < _columns.Count && _columns[col].Visible)
            {
                dc = _columns[col].GridColumn;
            }
            else
            {
                foreach (Column c in _columns)
                {
                    if (c.Visible)
                    {
                        dc = c.GridColumn;
                        break;
                    }
                }
            }
            if (dc != null)
            {
                _dg.CurrentCell = new DataGridCellInfo(item, dc);
                _dg.ScrollIntoView(item, dc);
            }
            else
            {
                _dg.ScrollIntoView(item);
            }
        }

        #endregion

        #region inner grid events

        private int RowIndex(object item)
        {
            return _dg.Items.IndexOf(item);
        }

        private int ColumnIndex(DataGridColumn dc)
        {
            FlexBoundColumn fc = dc as FlexBoundColumn;
            return fc == null ? -1 : _columns.IndexOf(fc.Owner);
        }

        private void OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (BeginningEdit == null)
            {
                return;
            }
            CellEditEventArgs args = new CellEditEventArgs(RowIndex(e.Row.Item), ColumnIndex(e.Column));
            CellRange outer = _editCell;
            _editCell = new CellRange(args.Row, args.Column);
            try
            {
                BeginningEdit(this, args);
            }
            finally
            {
                _editCell = outer;
            }
        }

        private void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit)
            {
                return;
            }
            CellEditEventArgs args = new CellEditEventArgs(RowIndex(e.Row.Item), ColumnIndex(e.Column));
            // The inner grid may already have moved its current cell to the clicked one; the
            // handlers read Selection and SelectedItem as the edited cell.
            CellRange outer = _editCell;
            _editCell = new CellRange(args.Row, args.Column);
            try
            {
                if (CellEditEnding != null)
                {
                    CellEditEnding(this, args);
                }
                // The value goes to the field here, so CellEditEnded reads it from the row.
                FlexBoundColumn fc = e.Column as FlexBoundColumn;
                if (fc != null && !fc.CommitEditing(e.EditingElement))
                {
                    return;
                }
                if (CellEditEnded != null)
                {
                    CellEditEnded(this, args);
                }
            }
            finally
            {
                _editCell = outer;
            }
        }

        private static T Ancestor<T>(object source) where T : DependencyObject
        {
            DependencyObject d = source as DependencyObject;
            while (d != null && !(d is T))
            {
                d = d is Visual || d is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            }
            return d as T;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = Ancestor<DataGridCell>(e.OriginalSource);
            if (Click != null && cell != null && !cell.IsEditing)
            {
                Click(this, e);
            }
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DoubleClick != null && Ancestor<DataGridCell>(e.OriginalSource) != null)
            {
                DoubleClick(this, e);
            }
        }

        private void OnPreviewRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right-click makes the clicked cell the current one, as a left-click does.
            DataGridCell cell = Ancestor<DataGridCell>(e.OriginalSource);
            if (cell != null && !cell.IsEditing)
            {
                DataGridRow dgr = Ancestor<DataGridRow>(cell);
                if (dgr != null && dgr.Item != null)
                {
                    _dg.SelectedItem = dgr.Item;
                    _dg.CurrentCell = new DataGridCellInfo(dgr.Item, cell.Column);
                }
            }
        }

        private void OnPreviewRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGridColumnHeader header = Ancestor<DataGridColumnHeader>(e.OriginalSource);
            FlexBoundColumn fc = header == null ? null : header.Column as FlexBoundColumn;
            if (fc != null && ColumnHeaderRightClick != null)
            {
                e.Handled = true;
                ColumnHeaderRightClick(fc.Owner, header);
            }
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer sv = e.OriginalSource as ScrollViewer;
            if (sv != null && sv.TemplatedParent == _dg)
            {
                _footerScroll.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        #endregion

        #region hosting the inner grid

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _root;
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { _root }.GetEnumerator(); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _root.Measure(constraint);
            return _root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        #endregion
    }
}

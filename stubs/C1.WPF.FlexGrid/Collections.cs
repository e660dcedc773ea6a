// Stand-in for ComponentOne's WPF FlexGrid (C1.WPF.FlexGrid.4): a small working replacement
// written from this program's callers.
using System.Collections.ObjectModel;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// The rows of a grid. For a grid bound to a DataView the grid keeps this list in step with
    /// the view (its sort and RowFilter); Add then appends a new DataRow to the view.
    /// </summary>
    public class RowCollection : Collection<Row>
    {
        private readonly C1FlexGrid _grid;
        private bool _syncing;

        internal RowCollection(C1FlexGrid grid)
        {
            _grid = grid;
        }

        /// <summary>Replaces the contents without going to the data source.</summary>
        internal void Reset(System.Collections.Generic.IEnumerable<Row> rows)
        {
            _syncing = true;
            try
            {
                Clear();
                foreach (Row r in rows)
                {
                    Add(r);
                }
            }
            finally
            {
                _syncing = false;
            }
        }

        protected override void InsertItem(int index, Row item)
        {
            if (!_syncing && _grid != null && _grid.View != null)
            {
                _grid.AddBoundRow(item);
                return;
            }
            item.Grid = _grid;
            base.InsertItem(index, item);
        }
    }

    /// <summary>The columns of a grid; each one is shown by an inner DataGrid column.</summary>
    public class ColumnCollection : Collection<Column>
    {
        private readonly C1FlexGrid _grid;

        internal ColumnCollection(C1FlexGrid grid)
        {
            _grid = grid;
        }

        /// <summary>The column with this ColumnName, or null.</summary>
        public Column this[string name]
        {
            get
            {
                foreach (Column c in this)
                {
                    if (c.ColumnName == name)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        protected override void InsertItem(int index, Column item)
        {
            base.InsertItem(index, item);
            _grid.AttachColumn(index, item);
        }

        protected override void SetItem(int index, Column item)
        {
            _grid.DetachColumn(this[index]);
            base.SetItem(index, item);
            _grid.AttachColumn(index, item);
        }

        protected override void RemoveItem(int index)
        {
            _grid.DetachColumn(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Column c in this)
            {
                _grid.DetachColumn(c);
            }
            base.ClearItems();
        }
    }
}

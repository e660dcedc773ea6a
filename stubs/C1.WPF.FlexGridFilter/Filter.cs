// Stand-in for ComponentOne's WPF FlexGrid filter (C1.WPF.FlexGridFilter.4): a small working
// replacement written from this program's callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows;

namespace C1.WPF.FlexGrid
{
    /// <summary>Attaches a C1FlexGridFilter to a grid (settable in XAML as an attached property).</summary>
    public static class C1FlexGridFilterService
    {
        public static readonly DependencyProperty FlexGridFilterProperty = DependencyProperty.RegisterAttached(
            "FlexGridFilter", typeof(C1FlexGridFilter), typeof(C1FlexGridFilterService),
            new PropertyMetadata(null, OnFlexGridFilterChanged));

        public static C1FlexGridFilter GetFlexGridFilter(C1FlexGrid grid)
        {
            return (C1FlexGridFilter)grid.GetValue(FlexGridFilterProperty);
        }

        public static void SetFlexGridFilter(C1FlexGrid grid, C1FlexGridFilter value)
        {
            grid.SetValue(FlexGridFilterProperty, value);
        }

        private static void OnFlexGridFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1FlexGridFilter old = e.OldValue as C1FlexGridFilter;
            if (old != null)
            {
                old.Owner = null;
            }
            C1FlexGridFilter f = e.NewValue as C1FlexGridFilter;
            if (f != null)
            {
                f.Owner = d as C1FlexGrid;
            }
        }
    }

    /// <summary>
    /// Column filters of a grid. Apply narrows the rows shown by setting the grid's DataView
    /// RowFilter from the active conditions. A right-click on a column header opens a small editor.
    /// </summary>
    public class C1FlexGridFilter
    {
        private readonly List<ColumnFilter> _filters = new List<ColumnFilter>();
        private C1FlexGrid _owner;
        private DataView _baseView;
        private string _baseRowFilter;

        public event EventHandler FilterApplied;

        /// <summary>The grid this filter is attached to.</summary>
        internal C1FlexGrid Owner
        {
            get { return _owner; }
            set
            {
                if (_owner != null)
                {
                    _owner.ColumnHeaderRightClick -= OnHeaderRightClick;
                    _owner.ItemsSourceChanged -= OnItemsSourceChanged;
                }
                _owner = value;
                if (_owner != null)
                {
                    _owner.ColumnHeaderRightClick += OnHeaderRightClick;
                    _owner.ItemsSourceChanged += OnItemsSourceChanged;
                }
            }
        }

        /// <summary>The column filters created so far (by GetColumnFilter or the editor).</summary>
        public IEnumerable<ColumnFilter> ColumnFilters
        {
            get { return _filters; }
        }

        /// <summary>The filter of a column (by its ColumnName), created on first use; null for no column.</summary>
        public ColumnFilter GetColumnFilter(Column col)
        {
            if (col == null)
            {
                return null;
            }
            foreach (ColumnFilter f in _filters)
            {
                if (f.ColumnName == col.ColumnName)
                {
                    return f;
                }
            }
            ColumnFilter nf = new ColumnFilter(this, col);
            _filters.Add(nf);
            return nf;
        }

        /// <summary>Shows only the rows that meet every active column filter, then raises FilterApplied.</summary>
        public void Apply()
        {
            ApplyToView();
            if (FilterApplied != null)
            {
                FilterApplied(this, EventArgs.Empty);
            }
        }

        private void ApplyToView()
        {
            DataView view = _owner == null ? null : _owner.View;
            if (view == null)
            {
                return;
            }
            if (view != _baseView)
            {
                // The view's own RowFilter, from before any filter was applied, is kept.
                _baseView = view;
                _baseRowFilter = view.RowFilter;
            }
            List<string> parts = new List<string>();
            if (!string.IsNullOrEmpty(_baseRowFilter))
            {
                parts.Add("(" + _baseRowFilter + ")");
            }
            foreach (ColumnFilter f in _filters)
            {
                string e = f.GetExpression();
                if (e != null)
                {
                    parts.Add(e);
                }
            }
            _owner.FinishEditing();
            view.RowFilter = string.Join(" AND ", parts);
        }

        private void OnItemsSourceChanged(object sender, EventArgs e)
        {
            // A reloaded grid keeps the filter that was set on it.
            foreach (ColumnFilter f in _filters)
            {
                if (f.IsActive)
                {
                    ApplyToView();
                    return;
                }
            }
        }

        private void OnHeaderRightClick(Column col, FrameworkElement header)
        {
            FilterEditor.Show(this, GetColumnFilter(col), header);
        }
    }

    /// <summary>The filter of one column.</summary>
    public class ColumnFilter
    {
        private readonly C1FlexGridFilter _filter;
        private readonly Column _column;

        internal ColumnFilter(C1FlexGridFilter filter, Column column)
        {
            _filter = filter;
            _column = column;
            ColumnName = column.ColumnName;
            ValueFilter = new ValueFilter();
            ConditionFilter = new ConditionFilter();
        }

        internal string ColumnName { get; private set; }

        /// <summary>The grid's column of this name (the current one after the grid was reloaded).</summary>
        public Column Column
        {
            get
            {
                Column c = _filter.Owner == null ? null : _filter.Owner.Columns[ColumnName];
                return c ?? _column;
            }
        }

        public ValueFilter ValueFilter { get; private set; }

        public ConditionFilter ConditionFilter { get; private set; }

        public bool IsActive
        {
            get { return ConditionFilter.IsActive; }
        }

        /// <summary>The RowFilter expression of the active conditions, or null.</summary>
        internal string GetExpression()
        {
            Column col = Column;
            Type type = col.DataType ?? typeof(string);
            string c1 = ConditionFilter.Condition1.GetExpression(ColumnName, type);
            string c2 = ConditionFilter.Condition2.GetExpression(ColumnName, type);
            if (c1 != null && c2 != null)
            {
                return "(" + c1 + (ConditionFilter.AndConditions ? " AND " : " OR ") + c2 + ")";
            }
            return c1 ?? c2;
        }
    }

    /// <summary>The value list part of a column filter; this stand-in keeps no value list.</summary>
    public class ValueFilter
    {
        public void Clear()
        {
        }
    }

    /// <summary>Two conditions on a column, joined by AND (the default) or OR.</summary>
    public class ConditionFilter
    {
        internal ConditionFilter()
        {
            Condition1 = new Condition();
            Condition2 = new Condition();
            AndConditions = true;
        }

        public Condition Condition1 { get; private set; }
        public Condition Condition2 { get; private set; }
        public bool AndConditions { get; set; }

        internal bool IsActive
        {
            get { return Condition1.IsActive || Condition2.IsActive; }
        }
    }

    public enum ConditionOperator
    {
        Equals,
        NotEquals,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
        Contains
    }

    /// <summary>One comparison of a column with a value.</summary>
    public class Condition
    {
        public ConditionOperator Operator { get; set; }

        public object Parameter { get; set; }

        /// <summary>True when a value is set.</summary>
        public bool IsActive
        {
            get { return Parameter != null && !(Parameter is DBNull) && Parameter.ToString().Length > 0; }
        }

        /// <summary>
        /// The condition as a DataView RowFilter expression, or null when it is not active or its
        /// value does not fit the column's type.
        /// </summary>
        internal string GetExpression(string columnName, Type type)
        {
            if (!IsActive)
            {
                return null;
            }
            string name = "[" + columnName.Replace("\\", "\\\\").Replace("]", "\\]") + "]";
            if (Operator == ConditionOperator.Contains)
            {
                string pattern = "";
                foreach (char ch in Parameter.ToString())
                {
                    pattern += ch == '*' || ch == '%' || ch == '[' || ch == ']' ? "[" + ch + "]" : (ch == '\'' ? "''" : ch.ToString());
                }
                if (type != typeof(string))
                {
                    name = "Convert(" + name + ", 'System.String')";
                }
                return name + " LIKE '%" + pattern + "%'";
            }
            string value = Literal(Parameter, type);
            if (value == null)
            {
                return null;
            }
            string op;
            switch (Operator)
            {
                case ConditionOperator.NotEquals:
                    op = " <> ";
                    break;
                case ConditionOperator.GreaterThan:
                    op = " > ";
                    break;
                case ConditionOperator.GreaterThanOrEqualTo:
                    op = " >= ";
                    break;
                case ConditionOperator.LessThan:
                    op = " < ";
                    break;
                case ConditionOperator.LessThanOrEqualTo:
                    op = " <= ";
                    break;
                default:
                    op = " = ";
                    break;
            }
            if (Type.GetTypeCode(type) == TypeCode.Object)
            {
                name = "Convert(" + name + ", 'System.String')";
            }
            return name + op + value;
        }

        /// <summary>A value written as a RowFilter literal of the column's type (invariant culture).</summary>
        private static string Literal(object p, Type type)
        {
            string text = p as string;
            try
            {
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.String:
                    case TypeCode.Char:
                    case TypeCode.Object:
                        return "'" + Convert.ToString(p, CultureInfo.CurrentCulture).Replace("'", "''") + "'";
                    case TypeCode.DateTime:
                        DateTime d = text != null ? DateTime.Parse(text, CultureInfo.CurrentCulture) : Convert.ToDateTime(p, CultureInfo.InvariantCulture);
                        return "#" + d.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
                    case TypeCode.Boolean:
                        bool b = text != null ? bool.Parse(text.Trim()) : Convert.ToBoolean(p, CultureInfo.InvariantCulture);
                        return b ? "true" : "false";
                    default:
                        object n = Convert.ChangeType(p, type, text != null ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
                        return ((IFormattable)n).ToString(n is double || n is float ? "R" : null, CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }
    }
}

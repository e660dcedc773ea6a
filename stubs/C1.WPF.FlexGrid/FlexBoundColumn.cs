// Stand-in for ComponentOne's WPF FlexGrid (C1.WPF.FlexGrid.4): a small working replacement
// written from this program's callers.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// The inner DataGrid column that shows one grid Column: text (with the column's Format), a
    /// check box for bool fields, or a drop-down when the column has a ColumnValueConverter.
    /// </summary>
    internal sealed class FlexBoundColumn : DataGridBoundColumn
    {
        private const string CommittedTag = "C1FlexGrid.Committed";
        private string _contentKey;
        private HorizontalAlignment _headerAlignment;

        internal FlexBoundColumn(Column owner)
        {
            Owner = owner;
            Refresh();
        }

        internal Column Owner { get; private set; }

        private bool IsBool
        {
            get { return Owner.DataType == typeof(bool) && Owner.ValueConverter == null; }
        }

        /// <summary>Copies the column's settings; cells are rebuilt when their look changed.</summary>
        internal void Refresh()
        {
            Header = Owner.Header;
            Visibility = Owner.Visible ? Visibility.Visible : Visibility.Collapsed;
            IsReadOnly = Owner.IsReadOnly;
            GridLength w = Owner.SetWidth;
            Width = w.IsAbsolute ? new DataGridLength(w.Value)
                : (w.IsStar ? new DataGridLength(w.Value, DataGridLengthUnitType.Star) : DataGridLength.Auto);
            if (HeaderStyle == null || _headerAlignment != Owner.HeaderHorizontalAlignment)
            {
                _headerAlignment = Owner.HeaderHorizontalAlignment;
                Style hs = new Style(typeof(DataGridColumnHeader));
                hs.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, _headerAlignment));
                HeaderStyle = hs;
            }
            // The drop-down list is read when an edit begins, so a new list (set again before each
            // edit by some windows) does not rebuild the cells; only having one or not does.
            string key = Owner.ColumnName + "|" + Owner.Format + "|" + Owner.DataType + "|" + Owner.HorizontalAlignment
                + "|" + Owner.VerticalAlignment + "|" + (Owner.ValueConverter != null);
            if (key != _contentKey)
            {
                _contentKey = key;
                // A new Binding makes the DataGrid rebuild this column's cells.
                Binding = new Binding(Owner.ColumnName ?? "");
            }
        }

        private Binding FieldBinding(bool edit)
        {
            Binding b = new Binding(Owner.ColumnName ?? "");
            if (edit)
            {
                b.Mode = BindingMode.TwoWay;
                b.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;
                // Kept out of the row's BindingGroup: the cell writes its value when its edit ends.
                b.BindingGroupName = CommittedTag;
                b.ValidatesOnExceptions = true;
            }
            else
            {
                b.Mode = BindingMode.OneWay;
            }
            b.Converter = new CellConverter(Owner, edit);
            return b;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (IsBool)
            {
                CheckBox cb = new CheckBox();
                cb.IsHitTestVisible = false;
                cb.Focusable = false;
                cb.HorizontalAlignment = HorizontalAlignment.Center;
                cb.VerticalAlignment = VerticalAlignment.Center;
                cb.SetBinding(ToggleButton.IsCheckedProperty, FieldBinding(false));
                return cb;
            }
            TextBlock tb = new TextBlock();
            tb.Margin = new Thickness(3, 0, 3, 0);
            tb.HorizontalAlignment = Owner.HorizontalAlignment == HorizontalAlignment.Stretch ? HorizontalAlignment.Left : Owner.HorizontalAlignment;
            tb.VerticalAlignment = Owner.VerticalAlignment;
            tb.SetBinding(TextBlock.TextProperty, FieldBinding(false));
            return tb;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (IsBool)
            {
                CheckBox cb = new CheckBox();
                cb.HorizontalAlignment = HorizontalAlignment.Center;
                cb.VerticalAlignment = VerticalAlignment.Center;
                cb.SetBinding(ToggleButton.IsCheckedProperty, FieldBinding(true));
                return cb;
            }
            ColumnValueConverter list = Owner.ValueConverter as ColumnValueConverter;
            if (list != null)
            {
                ComboBox combo = new ComboBox();
                combo.ItemsSource = list.Values;
                combo.IsEditable = true;
                combo.SetBinding(ComboBox.TextProperty, FieldBinding(true));
                return combo;
            }
            TextBox box = new TextBox();
            box.BorderThickness = new Thickness(0);
            box.Padding = new Thickness(1, 0, 1, 0);
            box.VerticalContentAlignment = Owner.VerticalAlignment;
            switch (Owner.HorizontalAlignment)
            {
                case HorizontalAlignment.Right:
                    box.TextAlignment = TextAlignment.Right;
                    break;
                case HorizontalAlignment.Center:
                    box.TextAlignment = TextAlignment.Center;
                    break;
            }
            box.SetBinding(TextBox.TextProperty, FieldBinding(true));
            return box;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            editingElement.Focus();
            TextCompositionEventArgs typed = editingEventArgs as TextCompositionEventArgs;
            TextBox box = editingElement as TextBox;
            if (box != null)
            {
                if (typed != null)
                {
                    // Typing into a cell replaces its text with what was typed.
                    box.Text = typed.Text;
                    box.Select(box.Text.Length, 0);
                }
                else
                {
                    box.SelectAll();
                }
                return null;
            }
            ComboBox combo = editingElement as ComboBox;
            if (combo != null)
            {
                if (typed != null)
                {
                    combo.Text = typed.Text;
                }
                else
                {
                    combo.IsDropDownOpen = true;
                }
                return null;
            }
            CheckBox cb = editingElement as CheckBox;
            if (cb != null && (editingEventArgs is MouseButtonEventArgs || (typed != null && typed.Text == " ")))
            {
                // A click (or space) on a check box cell toggles it.
                cb.IsChecked = cb.IsChecked != true;
            }
            return null;
        }

        private static BindingExpression EditBinding(FrameworkElement el)
        {
            DependencyProperty p = el is TextBox ? TextBox.TextProperty
                : el is ComboBox ? ComboBox.TextProperty
                : ToggleButton.IsCheckedProperty;
            return BindingOperations.GetBindingExpression(el, p);
        }

        /// <summary>Writes the edited value to the field now; false when it cannot be taken.</summary>
        internal bool CommitEditing(FrameworkElement editingElement)
        {
            if (editingElement == null)
            {
                return true;
            }
            BindingExpression be = EditBinding(editingElement);
            if (be != null)
            {
                be.UpdateSource();
            }
            editingElement.Tag = CommittedTag;
            return !Validation.GetHasError(editingElement);
        }

        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            if (editingElement != null && !CommittedTag.Equals(editingElement.Tag))
            {
                return CommitEditing(editingElement);
            }
            return editingElement == null || !Validation.GetHasError(editingElement);
        }

        protected override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
            BindingExpression be = editingElement == null ? null : EditBinding(editingElement);
            if (be != null)
            {
                be.UpdateTarget();
            }
        }

        /// <summary>Field value to cell and back: formatted text, DBNull as empty, typed fields.</summary>
        private sealed class CellConverter : IValueConverter
        {
            private readonly Column _column;
            private readonly bool _edit;

            internal CellConverter(Column column, bool edit)
            {
                _column = column;
                _edit = edit;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (targetType == typeof(bool?) || targetType == typeof(bool))
                {
                    return value is bool ? (bool?)value : false;
                }
                if (_edit)
                {
                    return value == null || value is DBNull ? "" : value.ToString();
                }
                return _column.FormatValue(value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is bool?)
                {
                    return ((bool?)value).HasValue ? (object)((bool?)value).Value : DBNull.Value;
                }
                return Column.ToFieldValue(value, _column.DataType);
            }
        }
    }
}

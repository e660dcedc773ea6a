using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using C1.WPF.Excel;
using C1.WPF.FlexGrid;

namespace WpfMeltalorNew.ExcelExport
{
    /// <summary>
    /// Copies a grid into an Excel sheet: the shown columns' headers, then the shown rows, then
    /// the footer (totals) row when it holds values. Numbers stay numbers; other values are
    /// written as the grid shows them. tbname, where given, is the database table the grid shows
    /// (the windows' tbName, or tbNameDetail for a detail grid); the sheet tab then carries the
    /// table's heading, its shown text (tbShowText) from the table settings.
    /// </summary>
    public static class ExcelFilter
    {
        public static void Save(C1FlexGrid grid, XLSheet sheet)
        {
            WriteGrid(grid, sheet, 0);
        }

        /// <summary>As Save(grid, sheet); the sheet is named after the table's heading.</summary>
        public static void Save(C1FlexGrid grid, XLSheet sheet, string tbname)
        {
            NameSheet(sheet, tbname);
            WriteGrid(grid, sheet, 0);
        }

        /// <summary>
        /// The title in the first line and the master (bill head) text in the second, then the
        /// grid; the sheet is named after the (detail) table's heading.
        /// </summary>
        public static void Save(C1FlexGrid grid, XLSheet sheet, string title, string cfgMain, string tbname)
        {
            NameSheet(sheet, tbname);
            sheet[0, 0].Value = title;
            sheet[1, 0].Value = cfgMain;
            WriteGrid(grid, sheet, 2);
        }

        private static void NameSheet(XLSheet sheet, string tbname)
        {
            if (string.IsNullOrEmpty(tbname))
            {
                return;
            }
            // Excel takes at most 31 characters and none of : \ / ? * [ ] in a sheet name.
            string name = TableHeading(tbname);
            foreach (char c in ":\\/?*[]")
            {
                name = name.Replace(c, '_');
            }
            sheet.Name = name.Length > 31 ? name.Substring(0, 31) : name;
        }

        // The table's shown text: tbShowText of its settings (the plain pair, else the master/detail
        // pair); the table name when neither has one.
        private static string TableHeading(string tbname)
        {
            DataTable dt = new DataEdit().getTable(
                "select tbShowText from sys_tbSigneMain where tbName=@tb union all select tbShowText from sys_tbSigneMain_Relation where tbName=@tb",
                new SqlParameter("@tb", tbname));
            foreach (DataRow r in dt.Rows)
            {
                string text = r[0].ToString().Trim();
                if (text.Length > 0)
                {
                    return text;
                }
            }
            return tbname;
        }

        private static void WriteGrid(C1FlexGrid grid, XLSheet sheet, int firstRow)
        {
            List<int> cols = new List<int>();
            for (int c = 0; c < grid.Columns.Count; c++)
            {
                if (grid.Columns[c].Visible)
                {
                    cols.Add(c);
                }
            }
            int row = firstRow;
            for (int j = 0; j < cols.Count; j++)
            {
                sheet[row, j].Value = grid.Columns[cols[j]].Header;
            }
            row++;
            // With AllowAddNew the last grid row is the empty new-row line.
            int count = grid.AllowAddNew ? grid.Rows.Count - 1 : grid.Rows.Count;
            for (int i = 0; i < count; i++)
            {
                if (!grid.Rows[i].Visible)
                {
                    continue;
                }
                for (int j = 0; j < cols.Count; j++)
                {
                    sheet[row, j].Value = CellValue(grid.Columns[cols[j]], grid[i, cols[j]]);
                }
                row++;
            }
            if (grid.ColumnFooterRows.Count > 0)
            {
                Row footer = grid.ColumnFooterRows[0];
                bool any = false;
                foreach (int c in cols)
                {
                    if (footer[c] != null && footer[c].ToString().Length > 0)
                    {
                        any = true;
                    }
                }
                if (any)
                {
                    for (int j = 0; j < cols.Count; j++)
                    {
                        sheet[row, j].Value = CellValue(grid.Columns[cols[j]], footer[cols[j]]);
                    }
                }
            }
        }

        private static object CellValue(Column col, object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            TypeCode tc = Type.GetTypeCode(value.GetType());
            if ((tc >= TypeCode.SByte && tc <= TypeCode.Decimal) || tc == TypeCode.Boolean)
            {
                return value;
            }
            IFormattable f = value as IFormattable;
            if (!string.IsNullOrEmpty(col.Format) && f != null)
            {
                return f.ToString(col.Format, CultureInfo.CurrentCulture);
            }
            return value.ToString();
        }
    }
}

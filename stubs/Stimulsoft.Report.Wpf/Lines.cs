// Plain stand-in for Stimulsoft Reports (the rendered report as lines of text), written from this
// program's callers: the one function behind both the viewer and Print. Fields, row numbers and the
// aggregates the templates use are filled in from the tables of the last Render; layout and the
// designer are not rebuilt.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Stimulsoft.Report.Components;

namespace Stimulsoft.Report
{
    /// <summary>
    /// Turns a rendered report into lines of text: page by page, the texts of the page and of each
    /// band in order, a data band once per row of its source; a report without a data band lists
    /// its tables instead.
    /// </summary>
    internal static class StiLines
    {
        /// <summary>An expression in braces: {expression} or {Format("{0:...}", expression)}.</summary>
        private static readonly Regex Expression = new Regex(@"\{(?:Format\(""(?<format>[^""]*)"",\s*(?<value>[^{}""]*)\)|(?<value>[^{}""]*))\}");

        /// <summary>Sum, Avg, Max or Min of Source.column.</summary>
        private static readonly Regex Aggregate = new Regex(@"^(Sum|Avg|Max|Min)\((\w+)\.(\w+)\)$");

        /// <summary>Source.column.</summary>
        private static readonly Regex Field = new Regex(@"^(\w+)\.(\w+)$");

        /// <summary>The lines of the report as the viewer shows and Print prints them.</summary>
        internal static List<string> Of(StiReport report)
        {
            List<string> lines = new List<string>();
            bool dataBand = false;
            foreach (StiPage page in report.Pages)
            {
                // The source of the last data band, for Count() in the bands after it.
                DataTable current = null;
                AddTexts(lines, report, page, null, null, 0);
                foreach (StiComponent c in page.Components)
                {
                    StiDataBand data = c as StiDataBand;
                    StiContainer band = c as StiContainer;
                    if (data != null)
                    {
                        dataBand = true;
                        current = report.Table(data.DataSourceName);
                        for (int i = 0; current != null && i < current.Rows.Count; i++)
                        {
                            AddTexts(lines, report, data, current, current.Rows[i], i + 1);
                        }
                    }
                    else if (band != null)
                    {
                        AddTexts(lines, report, band, current, null, 0);
                    }
                }
            }
            if (!dataBand)
            {
                foreach (DataTable table in report.Tables)
                {
                    lines.Add(table.TableName);
                    string[] names = new string[table.Columns.Count];
                    for (int i = 0; i < names.Length; i++)
                    {
                        names[i] = table.Columns[i].ColumnName;
                    }
                    lines.Add(string.Join("\t", names));
                    foreach (DataRow row in table.Rows)
                    {
                        lines.Add(string.Join("\t", Array.ConvertAll(row.ItemArray, Convert.ToString)));
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// The direct texts of a page or band, filled in: texts at the same Top make one line, its
        /// cells ordered by Left; texts at the same place share a cell.
        /// </summary>
        private static void AddTexts(List<string> lines, StiReport report, StiContainer container, DataTable current, DataRow row, int line)
        {
            SortedDictionary<double, SortedDictionary<double, string>> rows = new SortedDictionary<double, SortedDictionary<double, string>>();
            foreach (StiComponent c in container.Components)
            {
                StiSimpleText text = c as StiSimpleText;
                if (text == null)
                {
                    continue;
                }
                SortedDictionary<double, string> cells;
                if (!rows.TryGetValue(text.Top, out cells))
                {
                    cells = new SortedDictionary<double, string>();
                    rows.Add(text.Top, cells);
                }
                string cell;
                cells.TryGetValue(text.Left, out cell);
                cells[text.Left] = (cell + " " + Fill(report, text.Text, current, row, line)).Trim();
            }
            foreach (SortedDictionary<double, string> cells in rows.Values)
            {
                lines.Add(string.Join("\t", cells.Values));
            }
        }

        /// <summary>
        /// The text with each expression the stand-in computes replaced; others stay as written.
        /// </summary>
        private static string Fill(StiReport report, string text, DataTable current, DataRow row, int line)
        {
            return Expression.Replace(text ?? "", m =>
            {
                object value = Value(report, m.Groups["value"].Value.Trim(), current, row, line);
                if (value == null)
                {
                    return m.Value;
                }
                return m.Groups["format"].Success ? string.Format(m.Groups["format"].Value, value) : Convert.ToString(value);
            });
        }

        /// <summary>
        /// {Line} (the row number in a data band), {Count()} (the rows of the last data band's
        /// source), {Sum|Avg|Max|Min(Source.column)} over all rows of the source, and
        /// {Source.column}: the band's row, or outside its band the source's first row. Null for
        /// any other expression.
        /// </summary>
        private static object Value(StiReport report, string expression, DataTable current, DataRow row, int line)
        {
            if (expression == "Line" && line > 0)
            {
                return line;
            }
            if (expression == "Count()" && current != null)
            {
                return current.Rows.Count;
            }
            Match m = Aggregate.Match(expression);
            if (m.Success)
            {
                DataTable table = report.Table(m.Groups[2].Value);
                if (table == null || !table.Columns.Contains(m.Groups[3].Value))
                {
                    return null;
                }
                return table.Compute(m.Groups[1].Value + "([" + m.Groups[3].Value + "])", "");
            }
            m = Field.Match(expression);
            if (m.Success)
            {
                DataTable table = report.Table(m.Groups[1].Value);
                if (table == null || !table.Columns.Contains(m.Groups[2].Value))
                {
                    return null;
                }
                DataRow r = row != null && row.Table == table ? row : table.Rows.Count > 0 ? table.Rows[0] : null;
                return r == null ? "" : r[m.Groups[2].Value];
            }
            return null;
        }
    }
}

// Stand-in for ComponentOne's WPF Excel library (C1.WPF.Excel.4): a small working replacement
// written from this program's callers. It writes a plain .xlsx (cells as text or numbers).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;

namespace C1.WPF.Excel
{
    public enum FileFormat
    {
        Xlsx
    }

    /// <summary>A workbook; it starts with one sheet named "Sheet1".</summary>
    public class C1XLBook
    {
        public C1XLBook()
        {
            Sheets = new XLSheetCollection();
            Sheets.Add("Sheet1");
        }

        public XLSheetCollection Sheets { get; private set; }

        /// <summary>Writes the workbook as an Office Open XML spreadsheet, replacing the file.</summary>
        public void Save(string fileName, FileFormat format)
        {
            // The format argument is ignored and every workbook is written as .xlsx, whereas the
            // library writes the format it is given.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
            {
                const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
                const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
                const string pkgRel = "http://schemas.openxmlformats.org/package/2006/relationships";

                Part(zip, "[Content_Types].xml", w =>
                {
                    w.WriteStartElement("Types", "http://schemas.openxmlformats.org/package/2006/content-types");
                    Default(w, "rels", "application/vnd.openxmlformats-package.relationships+xml");
                    Default(w, "xml", "application/xml");
                    Override(w, "/xl/workbook.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml");
                    for (int i = 1; i <= Sheets.Count; i++)
                    {
                        Override(w, "/xl/worksheets/sheet" + i + ".xml", "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml");
                    }
                    w.WriteEndElement();
                });
                Part(zip, "_rels/.rels", w =>
                {
                    w.WriteStartElement("Relationships", pkgRel);
                    Relationship(w, "rId1", rel + "/officeDocument", "xl/workbook.xml");
                    w.WriteEndElement();
                });
                Part(zip, "xl/workbook.xml", w =>
                {
                    w.WriteStartElement("workbook", main);
                    w.WriteAttributeString("xmlns", "r", null, rel);
                    w.WriteStartElement("sheets", main);
                    for (int i = 1; i <= Sheets.Count; i++)
                    {
                        w.WriteStartElement("sheet", main);
                        w.WriteAttributeString("name", Sheets[i - 1].Name);
                        w.WriteAttributeString("sheetId", i.ToString(CultureInfo.InvariantCulture));
                        w.WriteAttributeString("id", rel, "rId" + i);
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                    w.WriteEndElement();
                });
                Part(zip, "xl/_rels/workbook.xml.rels", w =>
                {
                    w.WriteStartElement("Relationships", pkgRel);
                    for (int i = 1; i <= Sheets.Count; i++)
                    {
                        Relationship(w, "rId" + i, rel + "/worksheet", "worksheets/sheet" + i + ".xml");
                    }
                    w.WriteEndElement();
                });
                for (int i = 1; i <= Sheets.Count; i++)
                {
                    XLSheet sheet = Sheets[i - 1];
                    Part(zip, "xl/worksheets/sheet" + i + ".xml", w => sheet.Write(w, main));
                }
            }
        }

        private static void Part(ZipArchive zip, string name, Action<XmlWriter> body)
        {
            ZipArchiveEntry entry = zip.CreateEntry(name);
            using (Stream s = entry.Open())
            using (XmlWriter w = XmlWriter.Create(s, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartDocument(true);
                body(w);
                w.WriteEndDocument();
            }
        }

        private static void Default(XmlWriter w, string ext, string type)
        {
            w.WriteStartElement("Default", "http://schemas.openxmlformats.org/package/2006/content-types");
            w.WriteAttributeString("Extension", ext);
            w.WriteAttributeString("ContentType", type);
            w.WriteEndElement();
        }

        private static void Override(XmlWriter w, string part, string type)
        {
            w.WriteStartElement("Override", "http://schemas.openxmlformats.org/package/2006/content-types");
            w.WriteAttributeString("PartName", part);
            w.WriteAttributeString("ContentType", type);
            w.WriteEndElement();
        }

        private static void Relationship(XmlWriter w, string id, string type, string target)
        {
            w.WriteStartElement("Relationship", "http://schemas.openxmlformats.org/package/2006/relationships");
            w.WriteAttributeString("Id", id);
            w.WriteAttributeString("Type", type);
            w.WriteAttributeString("Target", target);
            w.WriteEndElement();
        }
    }

    /// <summary>The sheets of a workbook.</summary>
    public class XLSheetCollection
    {
        private readonly List<XLSheet> _sheets = new List<XLSheet>();

        /// <summary>
        /// Count and the indexer are internal here, so callers outside this assembly cannot read
        /// the sheets back; in the library both are public.
        /// </summary>
        internal int Count
        {
            get { return _sheets.Count; }
        }

        internal XLSheet this[int index]
        {
            get { return _sheets[index]; }
        }

        public void Clear()
        {
            _sheets.Clear();
        }

        public XLSheet Add(string name)
        {
            XLSheet sheet = new XLSheet(name);
            _sheets.Add(sheet);
            return sheet;
        }
    }

    /// <summary>A sheet: cells addressed by zero-based row and column.</summary>
    public class XLSheet
    {
        private readonly Dictionary<long, XLCell> _cells = new Dictionary<long, XLCell>();

        internal XLSheet(string name)
        {
            Name = name;
        }

        /// <summary>The sheet's tab name.</summary>
        public string Name { get; set; }

        /// <summary>The cell at (row, col), created on first use.</summary>
        public XLCell this[int row, int col]
        {
            get
            {
                long key = ((long)row << 20) | (uint)col;
                XLCell cell;
                if (!_cells.TryGetValue(key, out cell))
                {
                    cell = new XLCell();
                    _cells[key] = cell;
                }
                return cell;
            }
        }

        internal void Write(XmlWriter w, string ns)
        {
            w.WriteStartElement("worksheet", ns);
            w.WriteStartElement("sheetData", ns);
            int lastRow = -1;
            foreach (KeyValuePair<long, XLCell> kv in _cells.OrderBy(k => k.Key))
            {
                object v = kv.Value.Value;
                if (v == null || v is DBNull)
                {
                    continue;
                }
                int row = (int)(kv.Key >> 20);
                int col = (int)(kv.Key & 0xFFFFF);
                if (row != lastRow)
                {
                    if (lastRow >= 0)
                    {
                        w.WriteEndElement();
                    }
                    w.WriteStartElement("row", ns);
                    w.WriteAttributeString("r", (row + 1).ToString(CultureInfo.InvariantCulture));
                    lastRow = row;
                }
                w.WriteStartElement("c", ns);
                w.WriteAttributeString("r", ColumnLetters(col) + (row + 1).ToString(CultureInfo.InvariantCulture));
                TypeCode tc = Type.GetTypeCode(v.GetType());
                bool number = tc >= TypeCode.SByte && tc <= TypeCode.Decimal
                    && !(v is double && (double.IsNaN((double)v) || double.IsInfinity((double)v)))
                    && !(v is float && (float.IsNaN((float)v) || float.IsInfinity((float)v)));
                if (tc == TypeCode.Boolean)
                {
                    w.WriteAttributeString("t", "b");
                    w.WriteElementString("v", ns, (bool)v ? "1" : "0");
                }
                else if (number)
                {
                    w.WriteElementString("v", ns, ((IFormattable)v).ToString(v is double || v is float ? "R" : null, CultureInfo.InvariantCulture));
                }
                else
                {
                    w.WriteAttributeString("t", "inlineStr");
                    w.WriteStartElement("is", ns);
                    w.WriteStartElement("t", ns);
                    w.WriteAttributeString("xml", "space", null, "preserve");
                    w.WriteString(new string(v.ToString().Where(XmlConvert.IsXmlChar).ToArray()));
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            if (lastRow >= 0)
            {
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.WriteEndElement();
        }

        private static string ColumnLetters(int col)
        {
            string s = "";
            for (int n = col + 1; n > 0; n = (n - 1) / 26)
            {
                s = (char)('A' + (n - 1) % 26) + s;
            }
            return s;
        }
    }

    /// <summary>One cell of a sheet.</summary>
    public class XLCell
    {
        /// <summary>Numbers and bools are written as such, anything else as its text.</summary>
        public object Value { get; set; }
    }
}


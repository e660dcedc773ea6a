// Plain stand-in for Stimulsoft Reports (the report), written from this program's callers: the
// object model and a template file format of its own (an XML written by Save and read by Load).
// Render fills the SQL sources through SqlClient, the viewer shows the rows with fields and
// aggregates filled in (StiLines) and Print prints those plain lines; layout and the designer are
// not rebuilt.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Printing;
using System.IO;
using System.Printing;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Report
{
    public class StiReport
    {
        private readonly System.Collections.Generic.Dictionary<string, object> variables =
            new System.Collections.Generic.Dictionary<string, object>();

        public StiReport()
        {
            Pages = new StiPagesCollection();
            Pages.Add(new StiPage());
            Dictionary = new StiDictionary();
            PrinterSettings = new PrinterSettings();
            Tables = new List<DataTable>();
        }

        public StiPagesCollection Pages { get; private set; }
        public StiDictionary Dictionary { get; private set; }
        public PrinterSettings PrinterSettings { get; private set; }

        /// <summary>The same collection as Dictionary.DataSources.</summary>
        public StiDataSourcesCollection DataSources
        {
            get { return Dictionary.DataSources; }
        }

        /// <summary>Report variables and parameters such as "@xsID"; null when never set.</summary>
        public object this[string name]
        {
            get
            {
                object value;
                return variables.TryGetValue(name, out value) ? value : null;
            }
            set { variables[name] = value; }
        }

        /// <summary>The DataSet given to RegData.</summary>
        internal DataSet Data { get; private set; }

        /// <summary>The tables of the last Render: those given to RegData, then the filled SQL sources.</summary>
        internal List<DataTable> Tables { get; private set; }

        /// <summary>Tables the report shows as they are; their names are the data source names.</summary>
        public void RegData(DataSet dataSet)
        {
            Data = dataSet;
        }

        /// <summary>Nothing to compile: the expressions are filled in when the lines are built.</summary>
        public void Compile()
        {
        }

        /// <summary>
        /// Keeps the RegData tables and fills each SQL source that has a command from its database
        /// (named by NameInSource, else the first one). Report variables named "@..." that appear
        /// in the command go in as parameters, with their values as stored.
        /// </summary>
        public void Render()
        {
            Tables.Clear();
            if (Data != null)
            {
                foreach (DataTable table in Data.Tables)
                {
                    Tables.Add(table);
                }
            }
            foreach (StiDataSource source in Dictionary.DataSources)
            {
                StiSqlSource sql = source as StiSqlSource;
                if (sql == null || string.IsNullOrWhiteSpace(sql.SqlCommand))
                {
                    continue;
                }
                StiSqlDatabase database = (StiSqlDatabase)Dictionary.Databases[0];
                foreach (StiDatabase db in Dictionary.Databases)
                {
                    if (db.Name == sql.NameInSource)
                    {
                        database = (StiSqlDatabase)db;
                    }
                }
                using (SqlConnection conn = new SqlConnection(database.ConnectionString))
                using (SqlDataAdapter adapter = new SqlDataAdapter(sql.SqlCommand, conn))
                {
                    foreach (KeyValuePair<string, object> v in variables)
                    {
                        if (v.Key.StartsWith("@") && Regex.IsMatch(sql.SqlCommand, Regex.Escape(v.Key) + @"(?![\w@#$])", RegexOptions.IgnoreCase))
                        {
                            adapter.SelectCommand.Parameters.AddWithValue(v.Key, v.Value ?? DBNull.Value);
                        }
                    }
                    DataTable table = new DataTable(sql.Name);
                    adapter.Fill(table);
                    Tables.Add(table);
                }
            }
        }

        /// <summary>Same as Render.</summary>
        public void RenderWithWpf()
        {
            Render();
        }

        /// <summary>
        /// Prints the lines the viewer shows through WPF's PrintDialog, shown first when asked for;
        /// the printer is the one named in PrinterSettings when there is one, else the default.
        /// </summary>
        public void Print(bool showPrintDialog)
        {
            PrintDialog dialog = new PrintDialog();
            foreach (PrintQueue queue in new LocalPrintServer().GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }))
            {
                if (queue.FullName == PrinterSettings.PrinterName)
                {
                    dialog.PrintQueue = queue;
                }
            }
            if (showPrintDialog && dialog.ShowDialog() != true)
            {
                return;
            }
            FlowDocument document = new FlowDocument();
            document.PageWidth = dialog.PrintableAreaWidth;
            document.PageHeight = dialog.PrintableAreaHeight;
            document.ColumnWidth = dialog.PrintableAreaWidth;
            foreach (string line in StiLines.Of(this))
            {
                document.Blocks.Add(new Paragraph(new Run(line)) { Margin = new Thickness(0) });
            }
            dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, "Report");
        }

        /// <summary>Prints without the dialog, as Print(false).</summary>
        public void PrintWithWpf()
        {
            Print(false);
        }

        /// <summary>The designer is not rebuilt.</summary>
        public void DesignWithWpf()
        {
        }

        /// <summary>The table of that source name given to RegData or filled by Render, or null.</summary>
        internal DataTable Table(string name)
        {
            foreach (DataTable table in Tables)
            {
                if (string.Equals(table.TableName, name, StringComparison.OrdinalIgnoreCase))
                {
                    return table;
                }
            }
            return null;
        }

        /// <summary>Writes the template: pages with their components, the dictionary and the variables.</summary>
        public void Save(string path)
        {
            XElement pages = new XElement("Pages");
            foreach (StiPage page in Pages)
            {
                pages.Add(SaveComponent(page));
            }

            XElement databases = new XElement("Databases");
            foreach (StiDatabase db in Dictionary.Databases)
            {
                XElement e = new XElement(db.GetType().Name, new XAttribute("Name", db.Name ?? ""));
                StiSqlDatabase sql = db as StiSqlDatabase;
                if (sql != null)
                {
                    e.Add(new XAttribute("ConnectionString", sql.ConnectionString ?? ""));
                }
                databases.Add(e);
            }

            XElement dataSources = new XElement("DataSources");
            foreach (StiDataSource ds in Dictionary.DataSources)
            {
                XElement e = new XElement(ds.GetType().Name, new XAttribute("Name", ds.Name ?? ""));
                StiSqlSource sql = ds as StiSqlSource;
                if (sql != null)
                {
                    e.Add(new XAttribute("NameInSource", sql.NameInSource ?? ""));
                    e.Add(new XAttribute("SqlCommand", sql.SqlCommand ?? ""));
                }
                dataSources.Add(e);
            }

            XElement vars = new XElement("Variables");
            foreach (var v in variables)
            {
                vars.Add(new XElement("Variable", new XAttribute("Name", v.Key), new XAttribute("Value", Convert.ToString(v.Value) ?? "")));
            }

            new XDocument(new XElement("StiReport", pages, new XElement("Dictionary", databases, dataSources), vars)).Save(path);
        }

        /// <summary>Reads a template written by Save; everything set before is replaced.</summary>
        public void Load(string path)
        {
            XElement root = XDocument.Load(path).Root;
            if (root.Name != "StiReport")
            {
                throw new InvalidDataException(path + " is not a report template of this program.");
            }

            Pages.Clear();
            Dictionary.Databases.Clear();
            Dictionary.DataSources.Clear();
            variables.Clear();
            Data = null;
            Tables.Clear();

            foreach (XElement e in root.Element("Pages").Elements())
            {
                Pages.Add((StiPage)LoadComponent(e));
            }

            XElement dict = root.Element("Dictionary");
            foreach (XElement e in dict.Element("Databases").Elements())
            {
                StiDatabase db = (StiDatabase)Create("Stimulsoft.Report.Dictionary", e);
                db.Name = (string)e.Attribute("Name");
                StiSqlDatabase sql = db as StiSqlDatabase;
                if (sql != null)
                {
                    sql.ConnectionString = (string)e.Attribute("ConnectionString");
                }
                Dictionary.Databases.Add(db);
            }
            foreach (XElement e in dict.Element("DataSources").Elements())
            {
                StiDataSource ds = (StiDataSource)Create("Stimulsoft.Report.Dictionary", e);
                ds.Name = (string)e.Attribute("Name");
                StiSqlSource sql = ds as StiSqlSource;
                if (sql != null)
                {
                    sql.NameInSource = (string)e.Attribute("NameInSource");
                    sql.SqlCommand = (string)e.Attribute("SqlCommand");
                }
                Dictionary.DataSources.Add(ds);
            }

            foreach (XElement e in root.Element("Variables").Elements("Variable"))
            {
                variables[(string)e.Attribute("Name")] = (string)e.Attribute("Value");
            }
        }

        private static XElement SaveComponent(StiComponent c)
        {
            XElement e = new XElement(c.GetType().Name,
                new XAttribute("Name", c.Name ?? ""),
                new XAttribute("Left", c.Left),
                new XAttribute("Top", c.Top),
                new XAttribute("Width", c.Width),
                new XAttribute("Height", c.Height));
            StiSimpleText text = c as StiSimpleText;
            if (text != null)
            {
                e.Add(new XAttribute("Text", text.Text ?? ""));
            }
            StiDataBand data = c as StiDataBand;
            if (data != null)
            {
                e.Add(new XAttribute("DataSourceName", data.DataSourceName ?? ""));
            }
            StiContainer container = c as StiContainer;
            if (container != null)
            {
                foreach (StiComponent child in container.Components)
                {
                    e.Add(SaveComponent(child));
                }
            }
            return e;
        }

        private static StiComponent LoadComponent(XElement e)
        {
            StiComponent c = (StiComponent)Create("Stimulsoft.Report.Components", e);
            c.Name = (string)e.Attribute("Name");
            c.Left = (double)e.Attribute("Left");
            c.Top = (double)e.Attribute("Top");
            c.Width = (double)e.Attribute("Width");
            c.Height = (double)e.Attribute("Height");
            StiSimpleText text = c as StiSimpleText;
            if (text != null)
            {
                text.Text = (string)e.Attribute("Text");
            }
            StiDataBand data = c as StiDataBand;
            if (data != null)
            {
                data.DataSourceName = (string)e.Attribute("DataSourceName");
            }
            StiContainer container = c as StiContainer;
            if (container != null)
            {
                foreach (XElement child in e.Elements())
                {
                    container.Components.Add(LoadComponent(child));
                }
            }
            return c;
        }

        // An object of the class the element is named after, from the given namespace.
        private static object Create(string ns, XElement e)
        {
            return Activator.CreateInstance(typeof(StiReport).Assembly.GetType(ns + "." + e.Name.LocalName, true));
        }
    }
}

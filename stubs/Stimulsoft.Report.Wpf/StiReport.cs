// Stand-in for Stimulsoft Reports (the report): a small working replacement written from this
// program's callers. A plain stand-in: the object model and its own template file format (an XML
// written by Save and read by Load); rendering, printing and the designer are not rebuilt.
using System;
using System.Data;
using System.Drawing.Printing;
using System.IO;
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

        // The DataSet given to RegData, shown by the viewer.
        internal DataSet Data { get; private set; }


        public void RegData(DataSet dataSet)
        {
            Data = dataSet;
        }

        // Compiling, rendering, printing and the designer are not rebuilt.
        public void Compile()
        {
        }

        public void Render()
        {
        }

        public void RenderWithWpf()
        {
        }

        public void Print(bool showPrintDialog)
        {
        }

        public void PrintWithWpf()
        {
        }

        public void DesignWithWpf()
        {
        }

        /// <summary>Writes the template: pages with their components, the dictionary and the variables.</summary>
        public void Save(string path)
        {
            XElement pages = new XElement("Pages");
            foreach (StiPage page in Pages)
                pages.Add(SaveComponent(page));

            XElement databases = new XElement("Databases");
            foreach (StiDatabase db in Dictionary.Databases)
            {
                XElement e = new XElement(db.GetType().Name, new XAttribute("Name", db.Name ?? ""));
                StiSqlDatabase sql = db as StiSqlDatabase;
                if (sql != null)
                    e.Add(new XAttribute("ConnectionString", sql.ConnectionString ?? ""));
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
                vars.Add(new XElement("Variable", new XAttribute("Name", v.Key), new XAttribute("Value", Convert.ToString(v.Value) ?? "")));

            new XDocument(new XElement("StiReport", pages, new XElement("Dictionary", databases, dataSources), vars)).Save(path);
        }

        /// <summary>Reads a template written by Save; everything set before is replaced.</summary>
        public void Load(string path)
        {
            XElement root = XDocument.Load(path).Root;
            if (root.Name != "StiReport")
                throw new InvalidDataException(path + " is not a report template of this program.");

            Pages.Clear();
            Dictionary.Databases.Clear();
            Dictionary.DataSources.Clear();
            variables.Clear();
            Data = null;

            foreach (XElement e in root.Element("Pages").Elements())
                Pages.Add((StiPage)LoadComponent(e));

            XElement dict = root.Element("Dictionary");
            foreach (XElement e in dict.Element("Databases").Elements())
            {
                StiDatabase db = (StiDatabase)Create("Stimulsoft.Report.Dictionary", e);
                db.Name = (string)e.Attribute("Name");
                StiSqlDatabase sql = db as StiSqlDatabase;
                if (sql != null)
                    sql.ConnectionString = (string)e.Attribute("ConnectionString");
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
                variables[(string)e.Attribute("Name")] = (string)e.Attribute("Value");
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
                e.Add(new XAttribute("Text", text.Text ?? ""));
            StiDataBand data = c as StiDataBand;
            if (data != null)
                e.Add(new XAttribute("DataSourceName", data.DataSourceName ?? ""));
            StiContainer container = c as StiContainer;
            if (container != null)
            {
                foreach (StiComponent child in container.Components)
                    e.Add(SaveComponent(child));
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
                text.Text = (string)e.Attribute("Text");
            StiDataBand data = c as StiDataBand;
            if (data != null)
                data.DataSourceName = (string)e.Attribute("DataSourceName");
            StiContainer container = c as StiContainer;
            if (container != null)
            {
                foreach (XElement child in e.Elements())
                    container.Components.Add(LoadComponent(child));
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

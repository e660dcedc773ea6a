/*
 * Stores each window's width, height, left and top in FormSize.xml next to the executable, one row
 * per form name. Reading runs when the window loads: it creates the file or the missing row with
 * defaults and then sizes the window. Saving runs when the window closes and updates only a row
 * that already exists, so it relies on the earlier read having created both the file and the row.
 * Every call reads the whole file again through a DataSet.
 */
using System;
using System.Data;
using System.Windows;

namespace WpfMeltalorNew
{
    class XmlFileEdit
    {
        /// <summary>
        /// The form name that identifies this window's row in the XML table.
        /// </summary>
        private string _TableName;

        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; }
        }

        /// <summary>
        /// Collects the four stored values into one "width|height|x|y" string, then splits it to
        /// set the window. On first use for a form it writes a row with 600, 450, 50, 50, but the
        /// window itself is placed using 600, 450, 250, 150.
        /// </summary>
        public void ReadXmlFormSizeforWPF(Window w)
        {
            //读取Xml文件中的窗体大小，并进行设置
            string strwh = "";
            if (xmlFileData_bool())
            {
                // The row lookup reads the file once here and again in the indexer below, so each
                // lookup parses the whole file.
                if (xmlTableData_RowIndex() != -1)
                {
                    DataSet ds = new DataSet("FormSize");
                    // Existing values are strings from the XML, for example "812.5", and are
                    // joined without conversion.
                    ds.ReadXml(System.Windows.Forms.Application.StartupPath + "\\FormSize.xml");
                    DataTable dt = ds.Tables[0];
                    DataRow dr = dt.Rows[xmlTableData_RowIndex()];
                    string FWidth = dr["FWidth"].ToString();
                    string FHeight = dr["FHeight"].ToString();
                    string Fx = dr["Fx"].ToString();
                    string Fy = dr["Fy"].ToString();
                    strwh = FWidth + "|" + FHeight + "|" + Fx + "|" + Fy;
                    ds.Clear();
                }
                else
                {
                    DataSet ds = new DataSet("FormSize");
                    ds.ReadXml(System.Windows.Forms.Application.StartupPath + "\\FormSize.xml");
                    DataTable dt = ds.Tables[0];
                    DataRow dr = dt.NewRow();
                    dr["FormName"] = _TableName;
                    dr["FWidth"] = 600;
                    dr["FHeight"] = 450;
                    dr["Fx"] = 50;
                    dr["Fy"] = 50;
                    dt.Rows.Add(dr);
                    dt.AcceptChanges();
                    ds.WriteXml(System.Windows.Forms.Application.StartupPath + "\\FormSize.xml");
                    ds.Clear();
                    strwh = "600|450|250|150";
                }
            }
            else
            {
                DataSet ds = new DataSet("FormSize");
                // Columns are created without a type, so every value is stored as text.
                DataTable dt = new DataTable("SizeDetail");
                ds.Tables.Add(dt);
                //添加列属性
                DataColumn dc = new DataColumn("FormName");
                DataColumn dc1 = new DataColumn("FWidth");
                DataColumn dc2 = new DataColumn("FHeight");
                DataColumn dc3 = new DataColumn("Fx");
                DataColumn dc4 = new DataColumn("Fy");
                dt.Columns.Add(dc);
                dt.Columns.Add(dc1);
                dt.Columns.Add(dc2);
                dt.Columns.Add(dc3);
                dt.Columns.Add(dc4);
                DataRow dr = dt.NewRow();
                dr["FormName"] = _TableName;
                dr["FWidth"] = 600;
                dr["FHeight"] = 450;
                dr["Fx"] = 50;
                dr["Fy"] = 50;
                dt.Rows.Add(dr);
                dt.AcceptChanges();
                ds.WriteXml(System.Windows.Forms.Application.StartupPath + "\\FormSize.xml");
                ds.Clear();
                strwh = "600|450|250|150";
            }
            // The values are read back as the doubles SaveXmlFormSizeforWPF writes.
            w.Width = Convert.ToDouble(strwh.Split('|')[0].ToString());
            w.Height = Convert.ToDouble(strwh.Split('|')[1].ToString());
            w.Left = Convert.ToDouble(strwh.Split('|')[2].ToString());
            w.Top =Convert.ToDouble(strwh.Split('|')[3].ToString());
        }

        private bool xmlFileData_bool()
        {
            //判断Xml数据文件是否存在
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\FormSize.xml"))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Scans the rows in order and returns the first index whose FormName matches, or -1 when
        /// none of the scanned rows matches.
        /// </summary>
        private int xmlTableData_RowIndex()
        {
            //判断表数据是否存在，若存在则返回当前行Id
            DataSet ds = new DataSet();
            ds.ReadXml(System.Windows.Forms.Application.StartupPath + "\\FormSize.xml");
            DataRow dr = null;
            int rowIndex = 0;
            for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
            {
                dr = ds.Tables[0].Rows[i];
                if (dr["FormName"].ToString() == _TableName)
                {
                    rowIndex = i;
                    return rowIndex;
                }
                else
                    rowIndex = -1;
            }
            ds.Clear();
            return rowIndex;
        }

        /// <summary>
        /// Only an existing row is updated; if the form has no row, nothing is written.
        /// </summary>
        public void SaveXmlFormSizeforWPF(Window w)
        {
            //保存Xml文件中的窗体大小
            DataSet ds = new DataSet("FormSize");
            ds.ReadXml(System.Windows.Forms.Application.StartupPath + "\\FormSize.xml");
            DataTable dt = ds.Tables[0];
            DataRow dr = null;
            if (xmlTableData_RowIndex() != -1)
            {
                dr = ds.Tables[0].Rows[xmlTableData_RowIndex()];
                dr.BeginEdit();
                dr["FormName"] = _TableName;
                // The live size and position overwrite the stored text and are written back as
                // numbers in text form.
                dr["FWidth"] = w.Width;
                dr["FHeight"] = w.Height;
                dr["Fx"] = w.Left;
                dr["Fy"] = w.Top;
                dr.EndEdit();
                dt.AcceptChanges();
                ds.WriteXml(System.Windows.Forms.Application.StartupPath + "\\FormSize.xml");
            }
        }
    }
}

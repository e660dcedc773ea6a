/*
 * A WPF window that shows a Stimulsoft report of sales, filtered by a date range and five optional
 * combo-box choices. On load it restores the saved window size, prepares the report file named
 * after the window, and fills the date boxes and combo boxes. The Find button takes two stored SQL
 * commands for the report's repID, appends one shared filter built from the controls, and sets
 * them on the report's two data sources. It then sets the header texts, compiles, renders and
 * shows the report in the viewer. The Find button depends on loadReportFile having set rep and
 * repID first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using System.Data;


namespace WpfMeltalorNew
{
    /// <summary>
    /// XS_XSYCount.xaml 的交互逻辑
    /// </summary>
    public partial class XS_XSYCount : Window
    {
        /// <summary>
        /// Set from the window's Name on load; it keys the saved window size, the report row in
        /// sys_ReportData and the .mrt file name.
        /// </summary>
        public string tbName;
        /// <summary>
        /// rep is loaded once per window in loadReportFile and reused by every search; repID keys
        /// the stored SQL rows in sys_ReportData1.
        /// </summary>
        StiReport rep = new StiReport(); int repID;
        public XS_XSYCount()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Must be set before the size restore and loadReportFile, which both read tbName.
            tbName = this.Name;          
            // The window stays disabled until every load step below has finished.
            this.IsEnabled = false;
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            XmlFileEdit rx = new XmlFileEdit();
            rx.TableName = tbName;
            rx.ReadXmlFormSizeforWPF(this);
            loadReportFile();
           
            // The default range runs from the first day of the current month to today.
            beginDate.Text = DateTimeManger.GetMonthFirstDay();
            endDate.Text = DateTime.Now.ToShortDateString();
            // Each combo box starts with no selection, so no filter for it is added until the user
            // picks an item.
            loadjxsinfo();  loadxsyinfo(); loadjswayinfo(); loadcpinfo(); loadpqinfo();
            DataEdit de = new DataEdit();
            de.InsertIntoQxlist(tbName, this.Title);
            this.IsEnabled = true;  
        }

        /// <summary>
        /// Pairs with ReadXmlFormSizeforWPF in Window_Loaded, storing the size under the same
        /// tbName key.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit rx = new XmlFileEdit();
            rx.TableName = tbName;
            rx.SaveXmlFormSizeforWPF(this);
        }


        /// <summary>
        /// Column 0 (jxsID) becomes SelectedValue for getfindSql, and getfindText reads jxsName
        /// from the selected row. The same pattern holds for the four loaders below, so the
        /// selected column names must match.
        /// </summary>
        private void loadjxsinfo()
        {
            DataEdit de = new DataEdit();
            DataTable dtjxs = de.getTable("select jxsID,jxsName from base_jxsinfo order by jxsName");
            com_jxsID.ItemsSource = dtjxs.DefaultView; com_jxsID.SelectedValuePath = dtjxs.Columns[0].ColumnName;
            com_jxsID.DisplayMemberPath = dtjxs.Columns[1].ColumnName;
        }
        private void loadxsyinfo()
        {
            DataEdit de = new DataEdit();
            DataTable dtxsy = de.getTable("select xsyID,xsyName from base_xsyinfo order by xsyName");
            com_xsyID.ItemsSource = dtxsy.DefaultView; com_xsyID.SelectedValuePath = dtxsy.Columns[0].ColumnName;
            com_xsyID.DisplayMemberPath = dtxsy.Columns[1].ColumnName;
        }
        private void loadjswayinfo()
        {
            DataEdit de = new DataEdit();
            // Unlike the other lookups, this query has no ORDER BY, so items keep the table's
            // returned order.
            DataTable dtway = de.getTable("select jsID,jsName from base_jsway");
            com_jsway.ItemsSource = dtway.DefaultView; com_jsway.SelectedValuePath = dtway.Columns[0].ColumnName;
            com_jsway.DisplayMemberPath = dtway.Columns[1].ColumnName;
        }
        private void loadcpinfo()
        {
            DataEdit de = new DataEdit();
            DataTable dtcp = de.getTable("select cpID,cpName from base_cpinfo order by cpName");
            com_cpID.ItemsSource = dtcp.DefaultView; com_cpID.SelectedValuePath = dtcp.Columns[0].ColumnName;
            com_cpID.DisplayMemberPath = dtcp.Columns[1].ColumnName;
        }

        private void loadpqinfo()
        {
            DataEdit de = new DataEdit();
            DataTable dtpq = de.getTable("select pqID,pqName from base_pqinfo order by pqName");

            com_pqID.ItemsSource = dtpq.DefaultView; com_pqID.SelectedValuePath = dtpq.Columns[0].ColumnName;
            com_pqID.DisplayMemberPath = dtpq.Columns[1].ColumnName;
      
        }
        //关闭按钮
        private void stiView_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        //加载报表
        private void loadReportFile()
        {
            DataEdit de = new DataEdit();
            string reportName = this.tbName;
            // The file lives under the application directory in data, named after the window:
            // data\XS_XSYCount.mrt for this form.
            string reportfilepath = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\data\\" + reportName + ".mrt";
            //确保报表已经存在于系统报表中
            if (!de.ynReportNamebool(reportName))
            {
                // Runs only when ynReportNamebool returns false, and before the repID lookup.
                de.WriteReportFiel(reportfilepath, true, this.tbName, reportName,this.Title,StartValue.TrueName);
            }
            // The value returned by GetAllInfo is converted to int, so "12" becomes repID 12.
            repID = Convert.ToInt32(de.GetAllInfo("select repID from sys_ReportData where ReportName='" + reportName + "'"));
            if (de.ynFaBubool(reportName))
            {
                if (File.Exists(reportfilepath))
                {
                    string daStr = de.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + reportName + "'"); //数据库表
                    DateTime daTime1 = Convert.ToDateTime(daStr);
                    FileInfo fi = new FileInfo(reportfilepath);
                    DateTime daTime2 = fi.LastWriteTime;
                    // The database copy wins when it is newer. If UpdateTime is 10:00 and the file
                    // was last written at 09:00, the file is deleted and rebuilt. Otherwise the
                    // existing file is loaded as is.
                    if (daTime1 > daTime2)
                    {
                        File.Delete(reportfilepath);
                        de.ReadAndCrearReportFile(reportName);
                    }
                    // Load uses the same BaseDirectory path as the existence and date checks.
                    rep.Load(reportfilepath);
                }
                else
                {  //没有文件，新建文件
                    // With no local file, it is first rebuilt from the database and then loaded
                    // from the same path.
                    de.ReadAndCrearReportFile(reportName);
                    rep.Load(reportfilepath);
                }
            }
            else
            {
                // When the report is unpublished, rep stays empty, and a later search is refused.
                MessageBox.Show("用户自定报表还未发布，请联系管理员！","提示",MessageBoxButton.OK,MessageBoxImage.Asterisk);
            }
        }
        //查找按钮
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            // The code below indexes DataSources[0] and [1], so a loaded report needs at least two
            // data sources.
            if (rep.DataSources.Count == 0)
            {
                MessageBox.Show("用户自定报表还未发布，请联系管理员！","提示",MessageBoxButton.OK,MessageBoxImage.Asterisk);
                return;
            }
            DataEdit de = new DataEdit();
            // Stored command number 0 feeds DataSources[0] through sql1, and number 1 feeds
            // DataSources[1] through sql2, despite the _ds2/_ds1 suffixes.
            string sql_ds2 = de.GetAllInfo("select SqlCommand from sys_ReportData1 where repID=" + this.repID + " and SqlcommandNo=0");
            string sql_ds1 = de.GetAllInfo("select SqlCommand from sys_ReportData1 where repID=" + this.repID + " and SqlcommandNo=1");
            string gb_ds2 = de.GetAllInfo("select GroupByText from sys_ReportData1 where repID=" + this.repID + " and SqlcommandNo=0");
            string gb_ds1 = de.GetAllInfo("select GroupByText from sys_ReportData1 where repID=" + this.repID + " and SqlcommandNo=1");
            string ob_ds2 = de.GetAllInfo("select OrderByText from sys_ReportData1 where repID=" + this.repID + " and SqlcommandNo=0");
            string ob_ds1 = de.GetAllInfo("select OrderByText from sys_ReportData1 where repID=" + this.repID + " and SqlcommandNo=1");

            // The filter begins with " and ", so each stored SqlCommand must end where extra AND
            // conditions on aliases a, b and f are valid. GROUP BY and ORDER BY text follow the
            // filter.
            string endfindsql = getfindSql();
            string sql1 = sql_ds2 + endfindsql +" "+ gb_ds2 + " " + ob_ds2;
            string sql2 = sql_ds1 + endfindsql + " " + gb_ds1 + " " + ob_ds1;
            ((StiSqlSource)rep.DataSources[0]).SqlCommand = sql1; ((StiSqlSource)rep.DataSources[1]).SqlCommand = sql2;
            ((StiSqlDatabase)rep.Dictionary.Databases[0]).ConnectionString = de.myConnString();
            // Detaches the report from the viewer before it is recompiled and rendered again.
            stiView.Report = null;
            ((StiText)((StiPageHeaderBand)((StiPage)rep.Pages["Page1"]).Components["PageHeaderBand1"]).Components["txtFind"]).Text = getfindText();
            ((StiText)((StiPageHeaderBand)((StiPage)rep.Pages["Page1"]).Components["PageHeaderBand1"]).Components["txtTitle"]).Text = de.ReadCompanyInfo("CompanyName") + this.Title;
            // Compiling after the SQL and header texts are set makes this render use them.
            rep.Compile();
            rep.RenderWithWpf();
            stiView.Report = rep;
        
        }


        private string getfindSql()
        {
            string sqlfind = "";          

            // Single quotes in the date text are doubled so the text stays inside its quoted
            // literal. The end date gets 23:59:59 so the whole final day is included.
            sqlfind = sqlfind + " and a.DjDateTime>='" + beginDate.Text.Replace("'", "''") + " 00:00:00' and a.DjDateTime<='" + endDate.Text.Replace("'", "''") + " 23:59:59'";

            int jxsid;
            // SelectedValue comes from column 0 of the lookup row. It is converted to int, so it
            // is appended without quotes.
            if (com_jxsID.SelectedValue != null) { jxsid = Convert.ToInt32(com_jxsID.SelectedValue.ToString()); sqlfind = sqlfind + " and a.jxsID=" + jxsid; }

            int xsyid;
            if (com_xsyID.SelectedValue != null) { xsyid = Convert.ToInt32(com_xsyID.SelectedValue.ToString()); sqlfind = sqlfind + " and a.xsyID=" + xsyid; }

            int jsid;
            if (com_jsway.SelectedValue != null) { jsid = Convert.ToInt32(com_jsway.SelectedValue.ToString()); sqlfind = sqlfind + " and a.jsID=" + jsid; }

            int cpid;
            // The product filter uses alias b and the area filter below uses alias f, so the
            // stored SQL must define both.
            if (com_cpID.SelectedValue != null) { cpid = Convert.ToInt32(com_cpID.SelectedValue.ToString()); sqlfind = sqlfind + " and b.cpID=" + cpid; }

            if (com_pqID.SelectedValue != null) { sqlfind = sqlfind + " and f.pqID=" + Convert.ToInt32(com_pqID.SelectedValue.ToString()); }

            // Only an explicit false excludes rows, so a null IsChecked counts as included. It
            // removes sales whose xsWay is 单据冲红 and the original sales that such rows name in
            // oldxsID.
            if (cb_djch.IsChecked == false) { sqlfind = sqlfind + " and a.xsID not in (select xsID from ProductXS where xsWay='单据冲红' or xsID in (select oldxsID from ProductXS where ProductXS.xsWay='单据冲红'))"; }
            return sqlfind;
        }
        /// <summary>
        /// Builds the header text shown in txtFind, using the same conditions as getfindSql so that
        /// the header describes the applied filter.
        /// </summary>
        private string getfindText()
        {
            string findtext = "";
            findtext = "销售日期:" + beginDate.Text + "至" + endDate.Text;
            string findbm = "";
            System.Data.DataRowView drv = null;
            if (com_jxsID.SelectedValue != null)
            {
                // Takes the display name from the selected DataRowView by column name, which must
                // match the column selected in loadjxsinfo.
                drv = com_jxsID.SelectedItem as System.Data.DataRowView;
                findbm = drv["jxsName"].ToString();
                findtext = findtext + "  经销商:" + findbm;
            }
            if (com_xsyID.SelectedValue != null)
            {
                drv = com_xsyID.SelectedItem as System.Data.DataRowView;
                findbm = drv["xsyName"].ToString();
                findtext = findtext + "  销售员:" + findbm;
            }
            if (com_jsway.SelectedValue != null)
            {
                drv = com_jsway.SelectedItem as System.Data.DataRowView;
                findbm = drv["jsName"].ToString();
                findtext = findtext + "  结算方式:" + findbm;
            }
            if (com_cpID.SelectedValue != null)
            {
                drv = com_cpID.SelectedItem as System.Data.DataRowView;
                findbm = drv["cpName"].ToString();
                findtext = findtext + "  产品名称:" + findbm;
            }
            if (com_pqID.SelectedValue != null)
            {
                drv = com_pqID.SelectedItem as System.Data.DataRowView;
                findbm = drv["pqName"].ToString();
                findtext = findtext + "  片区:" + findbm;
            }
            // Like getfindSql, only an explicit false reads as 否, and null or true reads as 是.
            if (cb_djch.IsChecked == false)
            {
                findtext = findtext + "  包括单据冲红:否";
            }
            else
            {
                findtext = findtext + "  包括单据冲红:是";
            }
            return findtext;
        }
    }
}

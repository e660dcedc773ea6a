/*
 * Shows a database-driven report filtered by a date range and by the jxsID, xlID, jsID, cpID and
 * pqID selections. Window_Loaded restores the saved layout, syncs the .mrt template on disk with
 * its database record, loads it into rep and fills five combo boxes. A search fetches two stored
 * base queries for repID, appends one shared condition string to both, and writes the filter
 * summary and a title into the page header. It then compiles and renders into stiView. tbName,
 * taken from the window name, is the key for the layout, the report record and the template file.
 */
namespace WpfMeltalorNew
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using Stimulsoft.Report;
    using Stimulsoft.Report.Components;
    using Stimulsoft.Report.Dictionary;

    /// <summary>
    /// Interaction logic for XS_Cpxlcount.xaml
    /// </summary>
    public partial class XS_CPXlCount : Window
    {
        /// <summary>
        /// The report is created once. Each search changes its SQL and header text and compiles it
        /// again rather than building a new report.
        /// </summary>
        StiReport rep = new StiReport();
        /// <summary>
        /// Assigned in Window_Loaded from the window's Name before loadReportFile uses it as both
        /// the report name and the file name.
        /// </summary>
        public string tbName;
        /// <summary>
        /// Identifies the sys_ReportData record; the search uses it to pick the two stored query
        /// rows in sys_ReportData1.
        /// </summary>
        int repID;

        public XS_CPXlCount()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tbName = this.Name;
            // Disabling the window until all lists are filled keeps a search from running against
            // empty combos or an unloaded report.
            this.IsEnabled = false;
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            Icon = BitmapFrame.Create(iconUri);
            //读取上次退出时窗口大小和位置
            XmlFileEdit myxml = new XmlFileEdit();
            myxml.TableName = tbName;
            myxml.ReadXmlFormSizeforWPF(this);
            // The report is loaded before the lookup lists; an unpublished report only shows a
            // notice, and loading continues.
            loadReportFile();
            // The begin date comes from GetMonthFirstDay and the end date is today, as short date
            // text that getfindSql parses back.
            beginDate.Text = DateTimeManger.GetMonthFirstDay();
            endDate.Text = DateTime.Now.ToShortDateString();
            loadjxsinfo();
            loadcpTypeinfo();
            loadjswayinfo();
            loadcpinfo();
            loadpqinfo();
            DataEdit myDataEdit = new DataEdit();
            myDataEdit.InsertIntoQxlist(tbName, this.Title);
            this.IsEnabled = true;
        }


        /// <summary>
        /// Saves the layout under tbName, the same key that Window_Loaded restores from.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //保存当前窗口大小和位置
            XmlFileEdit myxml = new XmlFileEdit();
            myxml.TableName = tbName;
            myxml.SaveXmlFormSizeforWPF(this);
        }

        /// <summary>
        /// SelectedValuePath takes the id column and DisplayMemberPath the name column; getfindSql
        /// reads the id and getfindText the name.
        /// </summary>
        void loadjxsinfo()
        {
            DataEdit myDataEdit = new DataEdit();
            DataTable mydt = myDataEdit.getTable("select jxsID,jxsName from base_jxsinfo order by jxsName");
            com_jxsID.ItemsSource = mydt.DefaultView;
            com_jxsID.SelectedValuePath = mydt.Columns[0].ColumnName;
            com_jxsID.DisplayMemberPath = mydt.Columns[1].ColumnName;
        }
        /// <summary>
        /// Fills com_cpxlID from base_cpxl. The xlID value drives the e.xlID filter, and xlName is
        /// read by name in getfindText.
        /// </summary>
        void loadcpTypeinfo()
        {
            DataEdit myDataEdit = new DataEdit();
            DataTable mydt = myDataEdit.getTable("select xlID,xlName from base_cpxl order by xlName");
            com_cpxlID.ItemsSource = mydt.DefaultView;
            com_cpxlID.SelectedValuePath = mydt.Columns[0].ColumnName;
            com_cpxlID.DisplayMemberPath = mydt.Columns[1].ColumnName;
        }
        void loadjswayinfo()
        {
            DataEdit myDataEdit = new DataEdit();
            // Without an ORDER BY, the list follows the database's own row order.
            DataTable mydt = myDataEdit.getTable("select jsID,jsName from base_jsway");
            com_jsway.ItemsSource = mydt.DefaultView;
            com_jsway.SelectedValuePath = mydt.Columns[0].ColumnName;
            com_jsway.DisplayMemberPath = mydt.Columns[1].ColumnName;
        }
        void loadcpinfo()
        {
            DataEdit myDataEdit = new DataEdit();
            DataTable mydt = myDataEdit.getTable("select cpID,cpName from base_cpinfo order by cpName");
            com_cpID.ItemsSource = mydt.DefaultView;
            com_cpID.SelectedValuePath = mydt.Columns[0].ColumnName;
            com_cpID.DisplayMemberPath = mydt.Columns[1].ColumnName;
        }
        void loadpqinfo()
        {
            DataEdit myDataEdit = new DataEdit();
            DataTable mydt = myDataEdit.getTable("select pqID,pqName from base_pqinfo order by pqName");
            com_pqID.ItemsSource = mydt.DefaultView;
            com_pqID.SelectedValuePath = mydt.Columns[0].ColumnName;
            com_pqID.DisplayMemberPath = mydt.Columns[1].ColumnName;
        }

        private void stiView_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Creates the sys_ReportData record on first use and reads repID. For a published report,
        /// it makes the local template current and loads it into rep; the file is regenerated when
        /// missing or when the record's UpdateTime is newer than the file.
        /// </summary>
        void loadReportFile()
        {
            DataEdit myDataEdit = new DataEdit();
            string ReportName = tbName;//窗体名与对应的报表ID名一致
            // The template lives at the application base directory plus data\<window name>.mrt.
            string FaburepPath = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\data\\" + ReportName + ".mrt";
            // WriteReportFiel registers the report when no record exists, which the repID lookup
            // below depends on.
            if (!myDataEdit.ynReportNamebool(ReportName))
            {
                myDataEdit.WriteReportFiel(FaburepPath, true, tbName, ReportName, this.Title, StartValue.TrueName);
            }
            repID = Convert.ToInt32(myDataEdit.GetAllInfo("select repID from sys_ReportData where ReportName='" + ReportName + "'"));

            // Only a published report is loaded; otherwise rep stays empty and a later search only
            // repeats the notice below.
            if (myDataEdit.ynFaBubool(ReportName))
            {
                if (File.Exists(FaburepPath))
                {
                    string lasttime = myDataEdit.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + ReportName + "'");
                    DateTime lastdatetime = Convert.ToDateTime(lasttime);
                    FileInfo myfile = new FileInfo(FaburepPath);
                    DateTime realtime = myfile.LastWriteTime;
                    // A newer database time than the file's LastWriteTime means the file is
                    // outdated: it is removed and rebuilt from the database. Otherwise the
                    // existing file is loaded as it is.
                    if (lastdatetime > realtime)
                    {
                        File.Delete(FaburepPath);
                        myDataEdit.ReadAndCrearReportFile(ReportName);
                    }
                    // Load uses the same BaseDirectory path as the existence and date checks.
                    rep.Load(FaburepPath);
                }
                else
                {
                    myDataEdit.ReadAndCrearReportFile(ReportName);
                    rep.Load(FaburepPath);
                }
            }
            else
            {
                MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }

        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            // An empty data source list means rep was never loaded, which is the case after the
            // unpublished notice in loadReportFile.
            if (rep.DataSources.Count == 0)
            {
                MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            DataEdit myDataEdit = new DataEdit();
            // SqlcommandNo 0 holds the base query, grouping and ordering for data source 0, and
            // SqlcommandNo 1 holds them for data source 1.
            string simpleCom = myDataEdit.GetAllInfo("select SqlCommand from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=0");
            string jobCom = myDataEdit.GetAllInfo("select SqlCommand from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=1");
            string simpleGroup = myDataEdit.GetAllInfo("select GroupByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=0");
            string jobGroup = myDataEdit.GetAllInfo("select GroupByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=1");
            string simpleOrder = myDataEdit.GetAllInfo("select OrderByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=0");
            string jobOrder = myDataEdit.GetAllInfo("select OrderByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=1");
            string findTxt;
            try
            {
                // A date box that cannot be parsed makes getfindSql throw FormatException, so the
                // search ends here without touching the report.
                findTxt = getfindSql();
            }
            catch (FormatException)
            {
                MessageBox.Show("日期格式不正确！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            //合成新的查询语句
            string scomnow = simpleCom + findTxt + " " + simpleGroup + " " + simpleOrder;
            // The shared condition text begins with " and", so each stored SqlCommand must accept
            // a further AND condition and define the aliases a, b, e and f. Grouping and ordering
            // come after it.
            string jcomnow = jobCom + findTxt + " " + jobGroup + " " + jobOrder;
            //修改报表1的查询语句
            ((StiSqlSource)(rep.DataSources[0])).SqlCommand = scomnow;
            //修改报表2的查询语句
            ((StiSqlSource)(rep.DataSources[1])).SqlCommand = jcomnow;

            ((StiSqlDatabase)(rep.Dictionary.Databases[0])).ConnectionString = myDataEdit.myConnString();
            // The viewer is cleared while the report is rebuilt and receives it again after
            // RenderWithWpf.
            stiView.Report = null;

            //修改报表的查询条件显示文本
            ((StiText)((StiPageHeaderBand)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtFind"]).Text = getfindText();
            ((StiText)((StiPageHeaderBand)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtTitle"]).Text = myDataEdit.ReadCompanyInfo("CompanyName") + this.Title;

            // Compilation must follow the SQL and text changes for the rendered output to include
            // them. Page1, PageHeaderBand1, txtFind and txtTitle must exist in the template.
            rep.Compile();
            rep.RenderWithWpf();
            stiView.Report = rep;
        }

        /// <summary>
        /// Returns AND conditions for both queries. The range is inclusive of whole days: the begin
        /// date gets 00:00:00 and the end date 23:59:59. Each combo contributes a condition only
        /// when it has a selection.
        /// </summary>
        string getfindSql()
        {
            // Round-tripping through DateTime normalises the typed text to the short date format;
            // unparsable text throws FormatException to the caller.
            string beginText = Convert.ToDateTime(beginDate.Text).ToShortDateString();
            string endText = Convert.ToDateTime(endDate.Text).ToShortDateString();
            string findsql = " and a.DjDateTime>='" + beginText + " 00:00:00' and a.DjDateTime<='" + endText + " 23:59:59'";
            //进行其他条件查询
            if (com_jxsID.SelectedValue != null)
            {
                int tb = Convert.ToInt32(com_jxsID.SelectedValue.ToString());
                findsql = findsql + " and a.jxsID=" + tb;
            }
            if (com_cpxlID.SelectedValue != null)
            {
                int tb = Convert.ToInt32(com_cpxlID.SelectedValue.ToString());
                findsql = findsql + " and e.xlID=" + tb;
            }
            if (com_jsway.SelectedValue != null)
            {
                int tb = Convert.ToInt32(com_jsway.SelectedValue.ToString());
                findsql = findsql + " and a.jsID=" + tb;
            }
            if (com_cpID.SelectedValue != null)
            {
                int tb = Convert.ToInt32(com_cpID.SelectedValue.ToString());
                findsql = findsql + " and b.cpID=" + tb;
            }
            if (com_pqID.SelectedValue != null)
            {
                findsql = findsql + " and f.pqID=" + Convert.ToInt32(com_pqID.SelectedValue.ToString());
            }
            // Because IsChecked is bool?, only an unchecked box (false) adds the exclusion; null
            // leaves it out, since !null == true evaluates to false.
            if (!cb_djch.IsChecked == true)
            {
                // Excludes rows whose xsID has the xsWay value in the literal, and rows whose xsID
                // such a row names as oldxsID.
                findsql = findsql + " and a.xsID not in (select xsID from ProductXS where xsWay='单据冲红' or xsID in (select oldxsID from ProductXS where ProductXS.xsWay='单据冲红'))";
            }
            return findsql;
        }

        /// <summary>
        /// Mirrors getfindSql's conditions in readable form for txtFind; each selected item is read
        /// as a DataRowView by the name column its load method bound.
        /// </summary>
        string getfindText()
        {
            string findtext = "销售日期:" + beginDate.Text + "至" + endDate.Text;
            string tb = "";
            DataRowView dataRow;
            if (com_jxsID.SelectedValue != null)
            {
                dataRow = com_jxsID.SelectedItem as DataRowView;
                tb = dataRow["jxsName"].ToString();
                findtext = findtext + "  经销商:" + tb;
            }
            if (com_cpxlID.SelectedValue != null)
            {
                dataRow = com_cpxlID.SelectedItem as DataRowView;
                tb = dataRow["xlName"].ToString();
                findtext = findtext + "  产品系列:" + tb;
            }
            if (com_jsway.SelectedValue != null)
            {
                dataRow = com_jsway.SelectedItem as DataRowView;
                tb = dataRow["jsName"].ToString();
                findtext = findtext + "  结算方式:" + tb;
            }
            if (com_cpID.SelectedValue != null)
            {
                dataRow = com_cpID.SelectedItem as DataRowView;
                tb = dataRow["cpName"].ToString();
                findtext = findtext + "  产品名称:" + tb;
            }
            if (com_pqID.SelectedValue != null)
            {
                dataRow = com_pqID.SelectedItem as DataRowView;
                tb = dataRow["pqName"].ToString();
                findtext = findtext + "  片区:" + tb;
            }
            // The same test as getfindSql keeps the wording in step with the SQL: false gets the
            // first text, while true and null get the second.
            if (!cb_djch.IsChecked == true)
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

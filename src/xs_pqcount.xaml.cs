/*
 * Runs a grouped count report in a WPF window over three data sources. Loading follows the same
 * path as `XS_Detail`: saved size, template preparation through `loadReportFile`, then five
 * ID/name filter lists. The Find button reads a stored command, a GROUP BY text and an ORDER BY
 * text for each of `SqlcommandNo` 0 to 2. It assembles each query around the shared filter from
 * `getfindSql` and assigns the three queries to data sources 0 to 2. It then sets the connection,
 * fills the header texts, and compiles and shows the result in `stiView`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    /// <summary>
    /// xs_pqcount.xaml 的交互逻辑
    /// </summary>
    public partial class XS_PQCount : Window
    {
        /// <summary>
        /// Shared between loading and every query. The template is loaded once, and each Find click
        /// overwrites its three SQL commands and two header texts before compiling again.
        /// </summary>
        StiReport rep = new StiReport();
        /// <summary>
        /// The window's XAML Name, used as the key for the saved size, the report registration and
        /// the `InsertIntoQxlist` entry.
        /// </summary>
        public string tbName;
        /// <summary>
        /// Set only by `loadReportFile`. All nine lookups in `btnFind_Click` filter
        /// `sys_ReportData1` by this value.
        /// </summary>
        int repID = 0;
        public XS_PQCount()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            tbName = this.Name;
            // Input is blocked until every load step finishes. An exception in between leaves the
            // window disabled.
            this.IsEnabled = false;
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            XmlFileEdit xfe = new XmlFileEdit();
            xfe.TableName = tbName;
            xfe.ReadXmlFormSizeforWPF(this);
            // Called before the lists are filled. If the template is unpublished, the user only
            // sees a message, and any later Find click stops at the data source check.
            loadReportFile();
            // Dates start as the first day of this month and today. The SQL filter adds the time
            // of day to each.
            beginDate.Text = DateTimeManger.GetMonthFirstDay();
            endDate.Text = DateTime.Now.ToShortDateString();
            loadjxsinfo();
            loadxsyinfo();
            loadjswayinfo();
            loadcpinfo();
            loadpqinfo();
            DataEdit de1 = new DataEdit();
            // Records the window's Name and title through `InsertIntoQxlist` once loading has
            // succeeded.
            de1.InsertIntoQxlist(tbName, this.Title);
            this.IsEnabled = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit xfe = new XmlFileEdit();
            xfe.TableName = tbName;
            // Writes the size back under `tbName`, the key that `Window_Loaded` reads on the next
            // opening.
            xfe.SaveXmlFormSizeforWPF(this);
        }

        /// <summary>
        /// Binds the query result to the combo. The ID column becomes the selected value used in
        /// SQL, and the name column becomes the display text that `getfindText` reads back.
        /// </summary>
        private void loadjxsinfo()
        {
            DataEdit de = new DataEdit();
            DataTable dt = de.getTable("select jxsID,jxsName from base_jxsinfo order by jxsName");
            com_jxsID.ItemsSource = dt.DefaultView;
            com_jxsID.SelectedValuePath = dt.Columns[0].ColumnName;
            com_jxsID.DisplayMemberPath = dt.Columns[1].ColumnName;
        }
        private void loadxsyinfo()
        {
            DataEdit de = new DataEdit();
            DataTable dt = de.getTable("select xsyID,xsyName from base_xsyinfo order by xsyName");
            com_xsyID.ItemsSource = dt.DefaultView;
            com_xsyID.SelectedValuePath = dt.Columns[0].ColumnName;
            com_xsyID.DisplayMemberPath = dt.Columns[1].ColumnName;
        }

        private void loadjswayinfo()
        {
            DataEdit de = new DataEdit();
            // This list has no ORDER BY, so its order depends on the database rather than on the
            // name.
            DataTable dt = de.getTable("select jsID,jsName from base_jsway");
            com_jsway.ItemsSource = dt.DefaultView;
            com_jsway.SelectedValuePath = dt.Columns[0].ColumnName;
            com_jsway.DisplayMemberPath = dt.Columns[1].ColumnName;
        }

        private void loadcpinfo()
        {
            DataEdit de = new DataEdit();
            DataTable dt = de.getTable("select cpID,cpName from base_cpinfo order by cpName");
            com_cpID.ItemsSource = dt.DefaultView;
            com_cpID.SelectedValuePath = dt.Columns[0].ColumnName;
            com_cpID.DisplayMemberPath = dt.Columns[1].ColumnName;
        }

        private void loadpqinfo()
        {
            DataEdit de = new DataEdit();
            DataTable dt = de.getTable("select pqID,pqName from base_pqinfo order by pqName");
            com_pqID.ItemsSource = dt.DefaultView;
            com_pqID.SelectedValuePath = dt.Columns[0].ColumnName;
            com_pqID.DisplayMemberPath = dt.Columns[1].ColumnName;
        }

        private void stiView_Close(object sender, RoutedEventArgs e)
        {
            // Closing here also triggers `Window_Closing`, which saves the size.
            this.Close();
        }

        /// <summary>
        /// Registers the report if needed, sets `repID`, and, when the report is published,
        /// refreshes the local .mrt from the database if it is absent or older than `UpdateTime`
        /// before loading it into `rep`.
        /// </summary>
        private void loadReportFile()
        {
            DataEdit de = new DataEdit();
            string ReportName = "XS_PQCount";
            string sloadfile = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\data\" + ReportName + ".mrt";
            if (de.ynReportNamebool(ReportName) == false)
            {
                de.WriteReportFiel(sloadfile, true, tbName, ReportName, this.Title, StartValue.TrueName);
            }
            // `Convert.ToInt32` throws if the returned text is not numeric.
            repID = Convert.ToInt32(de.GetAllInfo("select repID from sys_ReportData where ReportName='" + ReportName + "'"));
            if (de.ynFaBubool(ReportName) == true)
            {
                if (System.IO.File.Exists(sloadfile) == true)
                {

                    // The local string named `DateTime` is passed to `Convert.ToDateTime` on the
                    // next line, while `DateTime dt1` still names the type.
                    string DateTime = de.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + ReportName + "'");
                    DateTime dt1 = Convert.ToDateTime(DateTime);
                    System.IO.FileInfo fi = new System.IO.FileInfo(sloadfile);
                    DateTime dt2 = fi.LastWriteTime;
                    // Only a strictly newer database time replaces the file. For example,
                    // `UpdateTime` 15:30 against a file written at 15:00 deletes it and writes it
                    // again, while equal times keep it.
                    if (dt1 > dt2)
                    {
                        System.IO.File.Delete(sloadfile); de.ReadAndCrearReportFile(ReportName);
                    }
                    // Load uses the same BaseDirectory path as the existence and date checks.
                    rep.Load(sloadfile);
                }
                else
                {
                    // No file on disk, so it is written from the database before loading.
                    de.ReadAndCrearReportFile(ReportName);
                    rep.Load(sloadfile);
                }
            }
            else
            {
                MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            string sqlcommond0 = de.GetAllInfo("select SqlCommand from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=0");
            string sqlcommond1 = de.GetAllInfo("select SqlCommand from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=1");
            // The third command feeds data source 2.
            string sqlcommond2 = de.GetAllInfo("select SqlCommand from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=2");
            // Each command number has its own grouping text. It must follow the filter conditions
            // in the final SQL.
            string groupby0 = de.GetAllInfo("select GroupByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=0");
            string groupby1 = de.GetAllInfo("select GroupByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=1");
            string groupby2 = de.GetAllInfo("select GroupByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=2");
            string sqlorderby0 = de.GetAllInfo("select OrderByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=0");
            string sqlorderby1 = de.GetAllInfo("select OrderByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=1");
            string sqlorderby2 = de.GetAllInfo("select OrderByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=2");
            string findsql = getfindSql();
            // Order of assembly: command, filter, a space, GROUP BY, a space, ORDER BY. The filter
            // must come before the GROUP BY because its " and" conditions extend the stored WHERE
            // clause. Empty group or order texts leave only extra spaces.
            string wheresql0 = sqlcommond0 + findsql + " " + groupby0 + " " + sqlorderby0;
            string wheresql1 = sqlcommond1 + findsql + " " + groupby1 + " " + sqlorderby1;
            string wheresql2 = sqlcommond2 + findsql + " " + groupby2 + " " + sqlorderby2;
            // Guards the unpublished case. It runs after all nine reads and the assembly, which
            // therefore still happen.
            if (rep.DataSources.Count == 0)
            {
                MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // The three casts expect at least three SQL data sources in the template, in the same
            // order as `SqlcommandNo` 0 to 2.
            StiSqlSource ds = (StiSqlSource)rep.DataSources[0];
            ds.SqlCommand = wheresql0;
            StiSqlSource ds1 = (StiSqlSource)rep.DataSources[1];
            ds1.SqlCommand = wheresql1;
            StiSqlSource ds2 = (StiSqlSource)rep.DataSources[2];
            ds2.SqlCommand = wheresql2;
            StiSqlDatabase dbs = (StiSqlDatabase)rep.Dictionary.Databases[0];
            // Overrides the template's stored connection with the application's connection string.
            dbs.ConnectionString = de.myConnString();
            // Detached before the report is modified and reattached once rendering is done.
            stiView.Report = null;
            // Expects `Page1` to contain `PageHeaderBand1` with the text components `txtFind` and
            // `txtTitle`.
            Stimulsoft.Report.Components.StiPageHeaderBand ph = (Stimulsoft.Report.Components.StiPageHeaderBand)((Stimulsoft.Report.Components.StiPage)rep.Pages["Page1"]).Components["PageHeaderBand1"];
            Stimulsoft.Report.Components.StiText cs = (Stimulsoft.Report.Components.StiText)ph.Components["txtFind"];
            cs.Text = getfindText();
            Stimulsoft.Report.Components.StiText cs1 = (Stimulsoft.Report.Components.StiText)ph.Components["txtTitle"];
            // Header title = company name + window title.
            cs1.Text = de.ReadCompanyInfo("CompanyName") + Title;
            // Recompiled after each change so the new SQL and texts appear in the render.
            rep.Compile();
            rep.RenderWithWpf();
            stiView.Report = rep;

        }

        /// <summary>
        /// Produces the condition fragment shared by all three commands. The pqID condition uses
        /// alias f instead of c, and there is no document-number condition.
        /// </summary>
        private string getfindSql()
        {
            string findsql = string.Empty;
            int jxsid = 0; int xsyid = 0;
            int cpid = 0; int jswayid = 0;
            // The begin text gets 00:00:00 and the end text gets 23:59:59, so the full end day
            // counts. Embedded single quotes are doubled.
            findsql = " and a.DjDateTime>='" + beginDate.Text.Replace("'", "''") + " 00:00:00' and a.DjDateTime<='" + endDate.Text.Replace("'", "''") + " 23:59:59'";
            // A null `SelectedValue` means nothing is picked and no condition is added. A picked
            // ID is converted to an integer before use.
            if (com_jxsID.SelectedValue != null)
            {
                jxsid = Convert.ToInt32(com_jxsID.SelectedValue.ToString());
                findsql = findsql + " and a.jxsID=" + jxsid;
            }
            if (com_xsyID.SelectedValue != null)
            {
                xsyid = Convert.ToInt32(com_xsyID.SelectedValue.ToString());
                findsql = findsql + " and a.xsyID=" + xsyid;
            }
            if (com_jsway.SelectedValue != null)
            {
                jswayid = Convert.ToInt32(com_jsway.SelectedValue.ToString());
                findsql = findsql + " and a.jsID=" + jswayid;
            }
            if (com_cpID.SelectedValue != null)
            {
                cpid = Convert.ToInt32(com_cpID.SelectedValue.ToString());
                findsql = findsql + " and b.cpID=" + cpid;
            }
            if (com_pqID.SelectedValue != null)
            {
                findsql = findsql + " and f.pqID=" + Convert.ToInt32(com_pqID.SelectedValue.ToString());
            }
            // Adds the exclusion only when the box is explicitly unchecked. It removes the marked
            // rows and those referenced by them through `oldxsID`.
            if (cb_djch.IsChecked == false)
            {
                findsql = findsql + " and a.xsID not in (select xsID from ProductXS where xsWay='单据冲红' or xsID in (select oldxsID from ProductXS where ProductXS.xsWay='单据冲红'))";
            }
            return findsql;
        }

        /// <summary>
        /// Mirrors `getfindSql` condition by condition, so the header summary stays in step with
        /// the filter actually applied.
        /// </summary>
        private string getfindText()
        {
            string findsql = "销售日期:" + beginDate.Text + "至" + endDate.Text;
            string findname = string.Empty;
            if (com_jxsID.SelectedValue != null)
            {
                // The column read here by name must match the name column in `loadjxsinfo`.
                System.Data.DataRowView jxsrow = com_jxsID.SelectedItem as System.Data.DataRowView;
                findname = jxsrow["jxsName"].ToString();

                findsql = findsql + "  经销商:" + findname;
            }
            if (com_xsyID.SelectedValue != null)
            {
                System.Data.DataRowView xsyrow = com_xsyID.SelectedItem as System.Data.DataRowView;
                findname = xsyrow["xsyName"].ToString();

                findsql = findsql + "  销售员:" + findname;
            }
            if (com_jsway.SelectedValue != null)
            {
                System.Data.DataRowView jsrow = com_jsway.SelectedItem as System.Data.DataRowView;
                findname = jsrow["jsName"].ToString();
                findsql = findsql + "  结算方式:" + findname;
            }
            if (com_cpID.SelectedValue != null)
            {
                System.Data.DataRowView cprow = com_cpID.SelectedItem as System.Data.DataRowView;
                findname = cprow["cpName"].ToString();
                findsql = findsql + "  产品名称:" + findname;
            }
            if (com_pqID.SelectedValue != null)
            {
                System.Data.DataRowView pqrow = com_pqID.SelectedItem as System.Data.DataRowView;
                findname = pqrow["pqName"].ToString();
                findsql = findsql + "  片区:" + findname;
            }
            // A null `IsChecked` is shown as included, consistent with `getfindSql`, which then
            // adds no exclusion.
            if (cb_djch.IsChecked == false)
            {
                findsql = findsql + "  包括单据冲红:否";
            }
            else
            {
                findsql = findsql + "  包括单据冲红:是";
            }
            return findsql;
        }
    }
}

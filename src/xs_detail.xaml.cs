/*
 * Runs a filtered detail report in a WPF window. On load it restores the saved window size,
 * prepares the shared report `rep` from the local .mrt file or the database copy, sets `repID`,
 * and fills five ID/name combo boxes. The Find button reads two stored SQL commands and their
 * ORDER BY texts for `repID`, and inserts the WHERE fragment from `getfindSql` into each. It then
 * sets the live connection string, writes the `getfindText` summary into the page header, and
 * compiles and shows the report in `stiView`. `loadReportFile` must run before any query, since
 * `repID` and the template come from it.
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
    /// xs_detail.xaml 的交互逻辑
    /// </summary>
    public partial class XS_Detail : Window
    {
        /// <summary>
        /// One report object serves every query: `loadReportFile` loads the template into it once,
        /// and each Find click rewrites its SQL and header text in place before compiling it again.
        /// </summary>
        StiReport rep = new StiReport();
        /// <summary>
        /// Holds the window's XAML Name. It is the key for the saved window size and is passed to
        /// the report registration and to `InsertIntoQxlist`.
        /// </summary>
        public string tbName;
        /// <summary>
        /// Key of this report's `sys_ReportData` row. It stays 0 until `loadReportFile` reads it,
        /// and `btnFind_Click` uses it to select the matching `sys_ReportData1` rows.
        /// </summary>
        int repID = 0;
        public XS_Detail()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            tbName = this.Name;
            // The window stays disabled while the database reads run. If any step below throws,
            // the line that enables it again is never reached.
            this.IsEnabled = false;
            // `siteoforigin` resolves the icon relative to the application's launch location
            // rather than from an embedded resource.
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            XmlFileEdit xfe = new XmlFileEdit();
            xfe.TableName = tbName;
            // Reads back the size that `Window_Closing` saved under the same `tbName` key.
            xfe.ReadXmlFormSizeforWPF(this);
            // Runs before the combo boxes are filled. If the template is not published, only a
            // message box is shown and rep stays empty, so a later query is refused.
            loadReportFile();
            // The default range runs from the first day of the current month through today, both
            // held as date text. `getfindSql` adds the start and end times of day to these values.
            beginDate.Text = DateTimeManger.GetMonthFirstDay();
            endDate.Text = DateTime.Now.ToShortDateString();
            loadjxsinfo();
            loadxsyinfo();
            loadjswayinfo();
            loadcpinfo();
            loadpqinfo();
            DataEdit de1 = new DataEdit();
            // Registers this window under its Name and title with `InsertIntoQxlist` after all the
            // lists are filled.
            de1.InsertIntoQxlist(tbName, this.Title);
            this.IsEnabled = true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit xfe = new XmlFileEdit();
            xfe.TableName = tbName;
            // Saves the current size under `tbName` so that the next `Window_Loaded` can restore
            // it.
            xfe.SaveXmlFormSizeforWPF(this);
        }

        /// <summary>
        /// Column 0 of the query becomes `SelectedValue`, which `getfindSql` filters on, and column
        /// 1 becomes the display text. `getfindText` later reads that name column by its literal
        /// name from the selected `DataRowView`.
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
            // Unlike the other lists, this query has no ORDER BY, so the entries appear in
            // whatever order the database returns them.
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
            // Closing here raises `Window_Closing`, so the window size is saved on this path too.
            this.Close();
        }

        /// <summary>
        /// Makes sure `rep` holds the current template. When the report is published, the local
        /// .mrt is rewritten from the database if it is missing or older than the stored
        /// `UpdateTime`, and is then loaded.
        /// </summary>
        private void loadReportFile()
        {
            DataEdit de = new DataEdit();
            string ReportName = "XS_Detail";
            // The template file sits in the `data` folder under the application base directory and
            // is named after the report.
            string sloadfile = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\data\" + ReportName + ".mrt";
            // If no sys_ReportData row exists, a new one is registered from the local .mrt file.
            if (de.ynReportNamebool(ReportName) == false)
            {
                de.WriteReportFiel(sloadfile, true, tbName, ReportName, this.Title, StartValue.TrueName);
            }
            // This runs after the registration step so the row can be found. `Convert.ToInt32`
            // throws on text that is not a number.
            repID = Convert.ToInt32(de.GetAllInfo("select repID from sys_ReportData where ReportName='" + ReportName + "'"));
            // Only a published report is loaded. Otherwise `rep` keeps no data sources, and
            // `btnFind_Click` tests for exactly that.
            if (de.ynFaBubool(ReportName) == true)
            {
                if (System.IO.File.Exists(sloadfile) == true)
                {

                    // The string local is named `DateTime`. C# still resolves `DateTime dt1` on
                    // the next line as the type, while the argument refers to this string.
                    string DateTime = de.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + ReportName + "'");
                    DateTime dt1 = Convert.ToDateTime(DateTime);
                    System.IO.FileInfo fi = new System.IO.FileInfo(sloadfile);
                    DateTime dt2 = fi.LastWriteTime;
                    // When the database copy is newer, the stale file is deleted and written again
                    // from the database. For example, `UpdateTime` 10:00 against a file written at
                    // 09:00 causes a refresh. Equal times keep the local file.
                    if (dt1 > dt2)
                    {
                        System.IO.File.Delete(sloadfile); de.ReadAndCrearReportFile(ReportName);
                    }
                    // Load uses the same BaseDirectory path as the existence and date checks.
                    rep.Load(sloadfile);
                }
                else
                {
                    // With no local file, one is written from the database first so that
                    // `rep.Load` can find it.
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
            // Each stored piece is read with its own query. `SqlcommandNo` 0 and 1 pair with data
            // sources 0 and 1 of the template, in that order.
            string sqlcommond0 = de.GetAllInfo("select SqlCommand from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=0");
            string sqlcommond1 = de.GetAllInfo("select SqlCommand from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=1");
            string sqlorderby0 = de.GetAllInfo("select OrderByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=0");
            string sqlorderby1 = de.GetAllInfo("select OrderByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=1");
            string findsql = getfindSql();
            // Covers the unpublished case, where no template was loaded. The four reads above
            // still run before this check.
            if (rep.DataSources.Count == 0)
            {
                MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            StiSqlSource ds = (StiSqlSource)rep.DataSources[0];
            // `findsql` begins with " and", so the stored command must already end inside a WHERE
            // clause. For example, "…where 1=1" + " and a.DjDateTime>=…" + " " + the ORDER BY
            // text.
            ds.SqlCommand = sqlcommond0 + findsql + " " + sqlorderby0;
            StiSqlSource ds1 = (StiSqlSource)rep.DataSources[1];
            ds1.SqlCommand = sqlcommond1 + findsql + " " + sqlorderby1;
            // Replaces the connection stored in the template's first database with the
            // application's connection string.
            StiSqlDatabase dbs = (StiSqlDatabase)rep.Dictionary.Databases[0];
            dbs.ConnectionString = de.myConnString();
            // Detaches the report from the viewer while it is changed and rebuilt. It is attached
            // again only after rendering.
            stiView.Report = null;
            // These casts expect the template to have a page named `Page1` whose `PageHeaderBand1`
            // holds the text components `txtFind` and `txtTitle`.
            Stimulsoft.Report.Components.StiPageHeaderBand ph = (Stimulsoft.Report.Components.StiPageHeaderBand)((Stimulsoft.Report.Components.StiPage)rep.Pages["Page1"]).Components["PageHeaderBand1"];
            Stimulsoft.Report.Components.StiText cs = (Stimulsoft.Report.Components.StiText)ph.Components["txtFind"];
            cs.Text = getfindText();
            Stimulsoft.Report.Components.StiText cs1 = (Stimulsoft.Report.Components.StiText)ph.Components["txtTitle"];
            // `Title` is this window's title, prefixed with the stored company name.
            cs1.Text = de.ReadCompanyInfo("CompanyName") + Title;
            // Compiling after every SQL and text change makes the render below reflect them.
            rep.Compile();
            rep.RenderWithWpf();
            stiView.Report = rep;

        }

        /// <summary>
        /// Builds the condition fragment appended to both stored commands. Every part starts with "
        /// and", and the aliases a, b and c must exist in the stored SQL.
        /// </summary>
        private string getfindSql()
        {
            string findsql = string.Empty;
            int jxsid = 0; int xsyid = 0;
            int cpid = 0; int jswayid = 0;
            // Given begin text B and end text E, this yields DjDateTime between 'B 00:00:00' and
            // 'E 23:59:59', so the whole end day is included. Single quotes in the text are
            // doubled.
            findsql = " and a.DjDateTime>='" + beginDate.Text.Replace("'", "''") + " 00:00:00' and a.DjDateTime<='" + endDate.Text.Replace("'", "''") + " 23:59:59'";
            // A combo with no selection has a null `SelectedValue` and adds no condition. A
            // selected ID is parsed as an integer before being appended.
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
            // The trimmed ID text is compared as a quoted string, with single quotes doubled.
            // Blank or whitespace-only input adds nothing.
            if (txtxsID.Text.Trim().Length > 0)
            {
                findsql = findsql + " and a.xsID='" + txtxsID.Text.Trim().Replace("'", "''") + "'";
            }
            if (com_pqID.SelectedValue != null)
            {
                findsql = findsql + " and c.pqID=" + Convert.ToInt32(com_pqID.SelectedValue.ToString());
            }
            // `IsChecked` is `bool?`, and only an explicit false adds this exclusion. The subquery
            // drops rows whose `xsWay` is the marked value, plus rows whose `xsID` appears as
            // `oldxsID` on such rows.
            if (cb_djch.IsChecked == false)
            {
                findsql = findsql + " and a.xsID not in (select xsID from ProductXS where xsWay='单据冲红' or xsID in (select oldxsID from ProductXS where ProductXS.xsWay='单据冲红'))";
            }
            return findsql;
        }

        /// <summary>
        /// Builds the readable filter summary shown in `txtFind`. It follows the same conditions in
        /// the same order as `getfindSql`, so a new filter needs adding in both places.
        /// </summary>
        private string getfindText()
        {
            string findsql = "销售日期:" + beginDate.Text + "至" + endDate.Text;
            string findname = string.Empty;
            if (com_jxsID.SelectedValue != null)
            {
                // The name column is read by name, so it must match the column name in
                // `loadjxsinfo`'s query.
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
            if (txtxsID.Text.Trim().Length > 0)
            {
                findsql = findsql + "  单据编号:" + txtxsID.Text.Trim();
            }
            if (com_pqID.SelectedValue != null)
            {
                System.Data.DataRowView pqrow = com_pqID.SelectedItem as System.Data.DataRowView;
                findname = pqrow["pqName"].ToString();
                findsql = findsql + "  片区:" + findname;
            }
            // A null `IsChecked` falls to the else branch and is shown as included. This matches
            // `getfindSql`, which adds no exclusion in that case.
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

/*
 * Lists the rows of the sys_ReportData table in the cfg FlexGrid and lets the user open a report
 * in the Stimulsoft designer, publish or unpublish it, edit its display text, export the grid to
 * Excel and print it. On load the window restores its saved size, sets the toolbar images, creates
 * the table if it is missing and fills and formats the grid through DataEdit helpers. On closing
 * it saves the size. Handlers address grid columns by index: 0 is the report ID, 2 the table ID, 4
 * the report name, 5 the display text and 6 the publish flag. A grid click stores curtbID and
 * repid, which FindField_Click later reads.
 */
using C1.WPF.Excel;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    public partial class wpfsysReportData : Window
    {
        public wpfsysReportData()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Serves as the key for the saved window size, page setup, system setup and printing, and
        /// as the table that is checked, created and loaded.
        /// </summary>
        public  string tbName = "sys_ReportData";
        /// <summary>
        /// Holds the report most recently opened in the designer and is replaced on each tsSinge
        /// click.
        /// </summary>
        StiReport rep;
        /// <summary>
        /// Set by cfg_Click from column 2. A value of 999 enables the field search button.
        /// </summary>
        int curtbID = 0;
        /// <summary>
        /// Set by cfg_Click from column 0 and passed to the field search dialog. It stays 0 until a
        /// row is clicked.
        /// </summary>
        int repid = 0;
        private void wpfsysReportData_Loaded(object sender, RoutedEventArgs e)
        {

            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);

            XmlFileEdit x = new XmlFileEdit();
            x.TableName = this.tbName;
            x.ReadXmlFormSizeforWPF(this);

            this.isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            this.idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            this.iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            this.ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            this.iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            this.iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            this.isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            this.iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            this.iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            // With no new-row placeholder, UpdateStatusBar counts every visible row and the empty
            // check in tDelete_Click is Rows.Count == 0.
            this.cfg.AllowAddNew = false;

            //当前用户日常系统管理下,按钮菜单屏蔽.
            if (StartValue.ManageType < 9)
            {
                // Users below management level 9 lose the report design button and its separator.
                this.toobar1.Items.Remove(this.tsSinge);
                this.toobar1.Items.Remove(this.toolStripSeparator5);
            }
            //加载表格数据
            DataEdit o = new DataEdit();
            if (!o.CheckExistsTable(this.tbName))
            {
                // The table keys on the identity column repID. UpdateTime is compared with the
                // local .mrt file's write time in tsSinge_Click.
                o.EditData("CREATE TABLE [dbo].[sys_ReportData]([repID] [int] IDENTITY(1,1) NOT NULL,[ynRelationTablebool] [bit] NULL,[tbID] [int] NULL,[TbName] [varchar](50) NULL,[ReportName] [varchar](50) NULL,[RepShowText] [varchar](100) NULL,[ynFabubool] [bit] NULL,[RepFile] [image] NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](50) NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_sys_ReportData] PRIMARY KEY CLUSTERED([repID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]", true);
            }

            // These preparation steps run before loadData. The alignment, caption, width and
            // total-row calls after it need the grid's columns to exist, so they must follow the
            // load.
            o.InsertDetail(this.tbName, false);
            o.sysStupValue(this.tbName);
            o.loadData(this.cfg, this.tbName, false);
            this.cfg.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            o.TextAlignforWPF(this.cfg, this.tbName, false);
            o.getShowChinesAndAutoColWith(this.tbName, this.cfg, false);
            o.LoadTotalRow(this.cfg, this.tbName, false);
            this.UpdateStatusBar();
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
           
            this.Close();
        }

        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }

        private void UpdateStatusBar()
        {
            if (this.cfg != null && this._txtStatus != null)
            {
                // Only visible rows are counted, so rows hidden by the filter drop out of the
                // status text.
                int visibleRowCount = this.cfg.Rows.Count(r => r.Visible);
                if (this.cfg.AllowAddNew)
                {
                    // The placeholder row is subtracted. For example, 11 visible rows with
                    // AllowAddNew shows "共有10行". The {1} argument is an empty string in both
                    // branches.
                    this._txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", visibleRowCount - 1, visibleRowCount == 1 ? string.Empty : "");
                }
                else
                {
                    this._txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", visibleRowCount, visibleRowCount == 1 ? string.Empty : "");
                }
            }
        }

        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            if (this.cfg.Rows.Count > 0)
            {
                // Assumes the selection points at a real row. Column 4 supplies the file name, so
                // report "Sales" maps to <BaseDirectory>\data\Sales.mrt.
                string rFile = this.cfg[this.cfg.Selection.Row, 4].ToString();  //获得报表名称
                //报表变量声明
                this.rep = new StiReport();
                DataEdit d = new DataEdit();
                //判断报表文件是否存在
                String rPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\data\\" + rFile + ".mrt";
                if (File.Exists(rPath))
                {
                    //判断本地文件的修改时间是否小于服务器文件的修改时间，如果是先删除本地文件，再读取而文件到目录
                    String strRepUpTime;
                    DateTime repuDate;
                    FileInfo f;
                    DateTime dd2;
                    strRepUpTime = d.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + rFile.Replace("'", "''") + "'");
                    // The query result must parse as a date or Convert throws.
                    repuDate = Convert.ToDateTime(strRepUpTime);
                    f = new FileInfo(rPath);
                    dd2 = f.LastWriteTime;
                    // If the server copy was updated after the local file was last written, for
                    // example server 10:00 against local 09:00, the local file is deleted and
                    // fetched again. Otherwise the stale copy would be opened.
                    if (repuDate > dd2)
                    {
                        File.Delete(rPath);  //删除本地文件
                        d.ReadAndCrearReportFile(rFile);    //读取文件名到本机
                    }
                    this.rep.Load(rPath);
                    //修改报表的连接字符串
                    ((StiSqlDatabase)this.rep.Dictionary.Databases[0]).ConnectionString = d.myConnString();

                    this.rep.DesignWithWpf();
                }
                else
                {
                    // Without a local copy the file is fetched first and then loaded from the same
                    // path.
                    d.ReadAndCrearReportFile(rFile);    //读取报表文件
                    //加载报表
                    this.rep.Load(rPath);
                    //修改报表的连接字符串
                    ((StiSqlDatabase)this.rep.Dictionary.Databases[0]).ConnectionString = d.myConnString();

                    this.rep.DesignWithWpf();
                }
            }
        }


        private void wpfsysReportData_Closing(object sender, CancelEventArgs e)
        {
            //保存当前窗体尺寸
            XmlFileEdit x = new XmlFileEdit();
            x.TableName = this.tbName;
            x.SaveXmlFormSizeforWPF(this);
        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup w = new wpfPageSetup();
            // The wait cursor stays on while the modal dialog is open and is reset only after it
            // closes.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            w.TableName = this.tbName;
            w.ShowDialog();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            //进行权限认证：
            DataEdit d = new DataEdit();
            // Each protected action checks a permission key with diagsult and silently returns
            // when it is refused.
            if (!d.diagsult("FileSetup"))
            {
                return;
            }

            wpfSysSetup0 w = new wpfSysSetup0();
            w.TableName = this.tbName;
            w.ShowDialog();
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            //进行权限认证：
            DataEdit d = new DataEdit();
            if (!d.diagsult("OutExcel"))
            {
                return;
            }
            if (this.cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            ExcelOut x = new ExcelOut();
            // The window title is passed as the export's title.
            x.ExcelOut_C1FlexGridforwpf(this.cfg, false, this.Title.ToString());
        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            //进行权限认证：
            DataEdit d = new DataEdit();
            if (!d.diagsult("Print"))
            {
                return;
            }
            //打印数据
            ReportPrint rp = new ReportPrint();
            rp.TableName = this.tbName;
            string strt=rp.GetPageData("打印机名称").Trim();
            // When no printer name is saved, page setup is shown first. The preview still goes
            // ahead afterwards whatever the user chose.
            if (strt.Length == 0)
            {
                this.tPageSetup_Click(null, null);
            }
            d = new DataEdit();
            DataSet ds = new DataSet();
            ds = d.dstbName(this.tbName, false);
            // Prints the grid together with the table's DataSet, using the window title as the
            // heading and the operator's name as the footer text.
            rp.PrintPreview(this.Title.ToString(), this.cfg, ds, this.Title, "操作员:" + StartValue.TrueName, false);
        }

        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            //进行权限认证：
            DataEdit d = new DataEdit();
            if (!d.diagsult("Print"))
            {
                return;
            }
            //打印数据
            ReportPrint rp = new ReportPrint();
            rp.TableName = this.tbName;
            // Behaves like preview: page setup runs when no printer is stored, then printing
            // proceeds.
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                this.tPageSetup_Click(null, null); ;
            }
            d = new DataEdit();
            DataSet ds = new DataSet();
            ds = d.dstbName(this.tbName, false);
            rp.Print(this.Title.ToString(), this.cfg, ds, this.Title, "操作员:" + StartValue.TrueName, false);
        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            if (this.cfg.AllowAddNew)
            {
                // With AllowAddNew a single row is only the placeholder, so there is nothing to
                // act on.
                if (this.cfg.Rows.Count == 1)
                {
                    return;
                }
            }
            else
            {
                if (this.cfg.Rows.Count == 0)
                {
                    return;
                }
            }
            // A null report ID, as on an unbound row, aborts before the permission check.
            if (this.cfg[this.cfg.Selection.Row, 0] == null)
            {
                return;
            }
            DataEdit d = new DataEdit();
            //进行权限认证：
            if (!d.diagsult("Delete"))
            {
                return;
            }
            string strrepName = this.cfg[this.cfg.Selection.Row, 4].ToString();
            //在数据库表中将ynFabu改为0
            d.EditData("update sys_ReportData set ynFabubool=0 where ReportName='" + strrepName.Replace("'", "''") + "'");
            // Mirrors the database change in the grid's publish column so no reload is needed.
            this.cfg[this.cfg.Selection.Row, 6] = false;
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            //进行权限认证：
            DataEdit d = new DataEdit();
            if (!d.diagsult("Save"))
            {
                return;
            }

            if (this.cfg.Rows.Count > 0)
            {
                string strrepName = this.cfg[this.cfg.Selection.Row, 4].ToString();
                // Stores the report under its name, then marks the row as published in column 6.
                d.updateReportFile(strrepName);
                this.cfg[this.cfg.Selection.Row, 6] = true;
            }

        }

        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            // Menu items forward to the toolbar handlers with null arguments, which those handlers
            // never read.
            this.tSave_Click(null, null);
        }

        private void mDelete_Click(object sender, RoutedEventArgs e)
        {
            this.tDelete_Click(null, null);
        }

        private void mpageSetup_Click(object sender, RoutedEventArgs e)
        {
            this.tPageSetup_Click(null, null);
        }

        private void mPrint_Click(object sender, RoutedEventArgs e)
        {
            this.tPrint_Click(null, null);
        }

        private void mPrintPriew_Click(object sender, RoutedEventArgs e)
        {
            this.tPrintPerive_Click(null, null);
        }

        private void msysSetup_Click(object sender, RoutedEventArgs e)
        {
            this.tsetup_Click(null, null);
        }

        private void mupdate_Click(object sender, RoutedEventArgs e)
        {
            DataEdit d = new DataEdit();
            // Delegates entirely to DataEdit.BeginDefaultReportData and does not refresh the grid.
            d.BeginDefaultReportData();
        }

        private void cfg_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            if (this.cfg.Rows.Count > 0)
            {

                //报表描述修改后保存
                if (this.cfg.Selection.Column == 5)
                {
                    DataRowView dd = this.cfg.SelectedItem as DataRowView;
                    string strpos = this.cfg[this.cfg.Selection.Row, 5].ToString();
                    DataEdit z = new DataEdit();
                    // Column names come from the grid, and the key from the row view's first
                    // field. For example, editing the text to "Monthly" runs: Update
                    // sys_ReportData set <col5>='Monthly' where <col0>=<id>.
                    string strn = "Update sys_ReportData set " + this.cfg.Columns[5].ColumnName + "='" + strpos.Replace("'", "''") + "' where " + this.cfg.Columns[0].ColumnName + "=" + dd[0];
                    z.EditData(strn, true);
                }
            }
        }

        private void ReportDataTest_Click(object sender, RoutedEventArgs e)
        {
            if (this.cfg.Rows.Count > 0)
            {
                DataRowView a = this.cfg.SelectedItem as DataRowView;
                string str = this.cfg[this.cfg.Selection.Row, 0].ToString();
                // Column 0 must parse as an integer. The ID is handed to the detail window, which
                // opens modally.
                int repID = Convert.ToInt32(str);
                wpfsysReportData1 w = new wpfsysReportData1();
                w.repID = repID;
                w.ShowDialog();
            }
        }

        private void cfg_Click(object sender, MouseButtonEventArgs e)
        {
            if (this.cfg.Rows.Count > 0)
            {
                // Column 2 is the table ID and column 0 the report ID; an empty table ID counts as 0,
                // and the report ID must parse as an integer or Convert throws. The report ID is
                // kept for the field search dialog.
                string strtbID = Convert.ToString(this.cfg[this.cfg.Selection.Row, 2]);
                curtbID = strtbID.Length == 0 ? 0 : Convert.ToInt32(strtbID);
                repid = Convert.ToInt32(this.cfg[this.cfg.Selection.Row, 0].ToString());
                // Only table ID 999 enables the field search. Every other value, including an
                // empty one read as 0, disables it.
                if (curtbID == 999)
                {
                    FindField.IsEnabled=true;
                }
                else
                {
                    FindField.IsEnabled = false;
                }
            }
        }

        private void FindField_Click(object sender, RoutedEventArgs e)
        {
            wpfMyReportFindField a = new wpfMyReportFindField();
            // Uses the report ID from the last grid click, which is 0 if no row has been clicked
            // yet.
            a.RepID = this.repid;
            a.ShowDialog();
        }
    }
}

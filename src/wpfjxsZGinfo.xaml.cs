/*
 * A window for editing the rows of a database table that is named after the window and keyed by
 * the jxsID chosen in jxslist, which is filled from base_jxsinfo. On load it restores the saved
 * window size and creates the table if it is missing. It then runs the DataEdit setup helpers and
 * fills the cfg grid with the rows of the first list entry. Double-clicking the list switches
 * entries, and when the new entry has no rows it first adds one row per base_cpinfo product. The
 * fields curjxsid and jxsname hold the current selection, and the print, edit and duplicate-check
 * code all read them. Each menu item calls the matching toolbar handler with null arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using C1.WPF;
using C1.WPF.FlexGrid;


namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfjxsZGinfo.xaml 的交互逻辑
    /// </summary>
    public partial class wpfjxsZGinfo : Window
    {
        /// <summary>
        /// The window's Name, reused as the database table name and as the key for the saved window
        /// size, print settings and setup dialogs.
        /// </summary>
        public string tbName;
        /// <summary>
        /// jxsID of the selected list entry, held as text and pasted directly into SQL filters; it
        /// stays null until an entry is selected.
        /// </summary>
        private string curjxsid;
        private string jxsname;
        public wpfjxsZGinfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Also called by mupdate_Click with null arguments to reload everything, which resets the
        /// selection to the first list entry; the window stays disabled until the grid is fully
        /// prepared.
        /// </summary>
        void wpfjxsZGinfo_Loaded(object sender, RoutedEventArgs e)
        {
            tbName = this.Name;
            IsEnabled = false;
            Uri uri = new Uri(@"pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            Icon = BitmapFrame.Create(uri);
            // The saved size is restored under the same tbName key that wpfjxsZGinfo_Closing
            // writes.
            XmlFileEdit m = new XmlFileEdit();
            m.TableName = tbName;
            m.ReadXmlFormSizeforWPF(this);
            // The list must be filled before the jxslist.Items.Count check further down.
            loadjxsinfo();
            //SetImage
            isave.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            // With AllowAddNew on, the grid keeps a blank new row at the end, which
            // UpdateStatusBar, tDelete_Click and cfg_CellEditEnded allow for in their row
            // arithmetic.
            cfg.AllowAddNew = true;
            // Below ManageType 9 the tsSinge button and its separator are taken off the toolbar.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }

            DataEdit m1 = new DataEdit();

            m1.InsertIntoDataClear(tbName, Title, false);
            // The created column order matters, because later code refers to columns by position:
            // Columns[1] is jxsID, [2] is cpID and [3] is cpName.
            if (!m1.CheckExistsTable(tbName))
            {
                m1.EditData("CREATE TABLE [dbo].[" + tbName + "]([zgID] [int] IDENTITY(1,1) NOT NULL,[jxsID] [int] NULL,[cpID] [int] NULL,[cpName] [varchar](50) NULL,CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED([zgID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);
            }
            m1.InsertDetail(tbName, false);
            m1.sysStupValue(tbName);
            // An identity column starting at 1 does not produce zgID 0, so this gives the grid its
            // columns, which the next query needs for Columns[1], without loading rows from the
            // table.
            m1.loadData(cfg, tbName, " where zgid=0", false);
            if (jxslist.Items.Count > 0)
            {
                jxslist.SelectedIndex = 0;
                curjxsid = jxslist.SelectedValue.ToString();
                // With curjxsid "5" and the created layout, the filter becomes " where jxsID=5".
                m1.loadData(cfg, tbName, " where " + cfg.Columns[1].ColumnName + "=" + curjxsid, false);
                DataRowView dr = jxslist.SelectedItem as DataRowView;
                jxsname = dr["jxsName"].ToString();
                tbdetail.Text = "当前经销商折扣详情【" + jxsname + "】";
            }
            else
            {
                // With no list entries, the whole table is loaded unfiltered.
                m1.loadData(cfg, tbName, false);
            }
            m1.ShowSelectInputText(cfg, tbName);
            cfg.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            m1.TextAlignforWPF(cfg, tbName, false);
            m1.getShowChinesAndAutoColWith(tbName, cfg, false);
            m1.LoadTotalRow(cfg, tbName, false);
            m1.InsertIntoQxlist(tbName, Title);
            UpdateStatusBar();
            IsEnabled = true;
        }
        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// SelectedValue yields jxsID and the list shows jxsName; because of the sort, the entry
        /// selected at load is the first one by name.
        /// </summary>
        private void loadjxsinfo()
        {
            DataEdit m1 = new DataEdit();
            DataTable table = m1.getTable("select jxsID,jxsName from base_jxsinfo order by jxsName");
            jxslist.ItemsSource = table.DefaultView;
            jxslist.SelectedValuePath = table.Columns[0].ColumnName;//值真实内容
            jxslist.DisplayMemberPath = table.Columns[1].ColumnName;//值显示内容
        }
        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }
        /// <summary>
        /// The null checks cover a call that comes before the grid or the status text exists. With
        /// AllowAddNew on, the new row is counted as visible, so 4 visible rows are reported as 3.
        /// </summary>
        private void UpdateStatusBar()
        {
            if (cfg != null && _txtStatus != null)
            {
                int count = cfg.Rows.Count(r => r.Visible);
                if (cfg.AllowAddNew == true)
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", count - 1, count == 1 ? string.Empty : "");
                }
                else
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", count, count == 1 ? string.Empty : "");
                }
            }
        }

        /// <summary>
        /// Opens wpfTableSinge for this table; the button is only present for ManageType 9 and
        /// above.
        /// </summary>
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge m1 = new wpfTableSinge();
            m1.tbName = tbName;
            m1.ShowDialog();
        }
        /// <summary>
        /// Saves the window size under tbName so the next load can restore it.
        /// </summary>
        private void wpfjxsZGinfo_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit m = new XmlFileEdit();
            m.TableName = tbName;
            m.SaveXmlFormSizeforWPF(this);
        }
        /// <summary>
        /// The wait cursor stays up while the modal dialog is open; the print handlers also call
        /// this with null arguments.
        /// </summary>
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup m1 = new wpfPageSetup();
            this.Cursor = System.Windows.Input.Cursors.Wait;
            m1.TableName = tbName;
            m1.ShowDialog();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        private void tsetup_Click(object sender, RoutedEventArgs e)
        {

            DataEdit m1 = new DataEdit();
            // diagsult is given an action key, and a false result ends the handler before the
            // dialog opens; the other handlers use the same gate with their own keys.
            if (!m1.diagsult("FileSetup"))
            {
                return;
            }
            wpfSysSetup0 m = new wpfSysSetup0();
            m.TableName = tbName;
            m.ShowDialog();
        }
        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit m1 = new DataEdit();
            if (!m1.diagsult("OutExcel"))
            {
                return;
            }
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            ExcelOut toexcel = new ExcelOut();
            toexcel.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title, tbName);
        }
        /// <summary>
        /// If no printer name (打印机名称) is stored for this table, page setup is shown first. The
        /// printed data set is always limited to the current entry. The filter SQL must already
        /// carry its own where clause, because only " and jxsID=..." is added to it.
        /// </summary>
        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {

            DataEdit m1 = new DataEdit();
            if (!m1.diagsult("Print"))
            {
                return;
            }

            ReportPrint m = new ReportPrint();
            m.TableName = tbName;
            if (m.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }

            m1 = new DataEdit();
            DataSet dst = new DataSet();
            string s = m1.GetFilterSQLText(cfg);
            string s1 = m1.GetFilterFindText(cfg);
            if (s.Trim().Length > 0)
            {
                dst = m1.ds(tbName, s + " and " + cfg.Columns[1].ColumnName + "=" + curjxsid, false);
                // The query text collected from the grid filter is passed as the report subtitle,
                // and the operator's TrueName is passed as the footer.
                m.PrintPreview(Title + "【" + jxsname + "】", cfg, dst, "查询内容>>>" + s1, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                dst = m1.ds(tbName, " where " + cfg.Columns[1].ColumnName + "=" + curjxsid, false);
                m.PrintPreview(Title + "【" + jxsname + "】", cfg, dst, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        /// <summary>
        /// Does the same as tPrintPerive_Click, including the page-setup prompt and the per-entry
        /// filter, but sends the report straight to Print.
        /// </summary>
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit m1 = new DataEdit();
            if (!m1.diagsult("Print"))
            {
                return;
            }

            ReportPrint m = new ReportPrint();
            m.TableName = tbName;
            if (m.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }

            m1 = new DataEdit();
            DataSet dst = new DataSet();
            string s = m1.GetFilterSQLText(cfg);
            string s1 = m1.GetFilterFindText(cfg);
            if (s.Trim().Length > 0)
            {
                dst = m1.ds(tbName, s + " and " + cfg.Columns[1].ColumnName + "=" + curjxsid, false);
                m.Print(Title + "【" + jxsname + "】", cfg, dst, "查询内容>>>" + s1, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                dst = m1.ds(tbName, " where " + cfg.Columns[1].ColumnName + "=" + curjxsid, false);
                m.Print(Title + "【" + jxsname + "】", cfg, dst, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        /// <summary>
        /// Nothing is deleted when only the new row (or no row) exists, or when column 0 (zgID) of
        /// the selected row is null, as it is on the unsaved new row.
        /// </summary>
        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1)
                {
                    return;
                }
            }
            else
            {
                if (cfg.Rows.Count == 0)
                {
                    return;
                }
            }
            if (cfg[cfg.Selection.Row, 0] == null)
            {
                return;
            }
            else
            {
                DataEdit m1 = new DataEdit();
                if (!m1.diagsult("Delete"))
                {
                    return;
                }
                m1 = new DataEdit();
                m1.DeleteDate(cfg, tbName, "", "");
            }
        }
        /// <summary>
        /// The boolean flags are passed to SaveData unchanged.
        /// </summary>
        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit m1 = new DataEdit();
            if (!m1.diagsult("Save"))
            {
                return;
            }
            m1 = new DataEdit();
            m1.SaveData(cfg, tbName, true, false, false);

        }

        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            tSave_Click(null, null);
        }

        private void mDelete_Click(object sender, RoutedEventArgs e)
        {
            tDelete_Click(null, null);
        }

        private void mpageSetup_Click(object sender, RoutedEventArgs e)
        {
            tPageSetup_Click(null, null);
        }

        private void mPrint_Click(object sender, RoutedEventArgs e)
        {
            tPrint_Click(null, null);
        }

        private void mPrintPriew_Click(object sender, RoutedEventArgs e)
        {
            tPrintPerive_Click(null, null);
        }

        private void msysSetup_Click(object sender, RoutedEventArgs e)
        {
            tsetup_Click(null, null);
        }

        /// <summary>
        /// A refresh reruns the whole load, including the table-existence check and the reselection
        /// of the first entry.
        /// </summary>
        private void mupdate_Click(object sender, RoutedEventArgs e)
        {
            wpfjxsZGinfo_Loaded(null, null);
        }

        /// <summary>
        /// Writes curjxsid into column 1 before the edit starts, so a row typed into the new row
        /// belongs to the current entry. It then refreshes the column captions, widths and totals.
        /// </summary>
        private void cfg_BeginningEdit(object sender, CellEditEventArgs e)
        {
            cfg[cfg.Selection.Row, 1] = curjxsid;
            DataEdit m = new DataEdit();
            m.getShowChinesAndAutoColWith(tbName, cfg, false);
            m.LoadTotalRow(cfg, tbName, false);
        }

        /// <summary>
        /// Every column whose name contains UserName gets the operator name, and every column whose
        /// name contains UpdateTime gets the current time. Because this is a substring test, a name
        /// such as CreateUserName also matches.
        /// </summary>
        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {

            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                string s = cfg.Columns[i].ColumnName;
                string s1 = "UserName";
                if (s.Contains(s1))
                {
                    cfg[cfg.Selection.Row, i] = StartValue.TrueName;
                }
                s1 = "UpdateTime";
                if (s.Contains(s1))
                {
                    cfg[cfg.Selection.Row, i] = DateTime.Now.ToString();
                }

            }
            // With the new row last, Rows.Count - 2 is the last data row, so 6 rows gives row 4.
            // Only there is an empty DjDateTime cell filled with the current time.
            if (cfg.Selection.Row == cfg.Rows.Count - 2)
            {//输入日期，若日期为空，则为当前时间
                for (int i = 0; i < cfg.Columns.Count; i++)
                {
                    string s = cfg.Columns[i].ColumnName;
                    string s1 = "DjDateTime";
                    if (s.Contains(s1))
                    {
                        try
                        {
                            if (cfg[cfg.Selection.Row, i].ToString().Trim().Length == 0)
                            {
                                cfg[cfg.Selection.Row, i] = DateTime.Now.ToString();
                            }
                        }
                        catch
                        {
                            // A null cell makes ToString throw, and that case is treated the same
                            // as a blank one.
                            cfg[cfg.Selection.Row, i] = DateTime.Now.ToString();
                        }

                    }
                }

            }

            DataEdit m = new DataEdit();
            m.SetupChinesPy(cfg, tbName);
            // The formula step and the total reload run only when ynDetailTb_jsgs returns true for
            // this table.
            if (m.ynDetailTb_jsgs(tbName, false))
            {
                m.Begin_jsgs(tbName, cfg, false);
                m.LoadTotalRow(cfg, tbName, false);
            }
        }

        /// <summary>
        /// Switching entries sets curjxsid and jxsname first, because the queries and the header
        /// text depend on them.
        /// </summary>
        private void jxslist_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (jxslist.Items.Count > 0)
            {
                curjxsid = jxslist.SelectedValue.ToString();
                DataRowView dr = jxslist.SelectedItem as DataRowView;
                jxsname = dr["jxsName"].ToString();

                DataEdit m = new DataEdit();
                DataTable table = m.getTable("select * from " + tbName + " where " + cfg.Columns[1].ColumnName + "=" + curjxsid);
                if (table.Rows.Count == 0)
                {//若为空，则将所有的产品都加载到此经销商下为全部
                    table = new DataTable();
                    table = m.getTable("select cpID,cpName from base_cpinfo");
                    if (table.Rows.Count > 0)
                    {
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            // Quotes in cpName are doubled for the SQL literal, while cpID is
                            // inserted unquoted.
                            m.EditData("Insert into " + tbName + "(" + cfg.Columns[1].ColumnName + "," + cfg.Columns[2].ColumnName + "," + cfg.Columns[3].ColumnName + ") values (" + curjxsid + "," + table.Rows[i][0] + ",'" + table.Rows[i][1].ToString().Replace("'", "''") + "')", true);
                        }
                        table = new DataTable();
                        // The table is re-read after the inserts so the grid gets the newly
                        // generated zgID values.
                        table = m.getTable("select * from " + tbName + " where " + cfg.Columns[1].ColumnName + "=" + curjxsid);
                        cfg.ItemsSource = table.DefaultView;//加载数据源
                    }
                }
                else
                {
                    table = new DataTable();
                    table = m.getTable("select * from " + tbName + " where " + cfg.Columns[1].ColumnName + "=" + curjxsid);
                    cfg.ItemsSource = table.DefaultView;//加载数据源
                }
                tbdetail.Text = "当前经销商折扣详情【" + jxsname + "】";
                m.TextAlignforWPF(cfg, tbName, false);
                m.getShowChinesAndAutoColWith(tbName, cfg, false);
                UpdateStatusBar();
            }
        }

        /// <summary>
        /// Offers the pick list whose query is stored in sys_SelectItems for this table. The first
        /// returned value is taken as a cpID and checked against rows already present for the
        /// current entry. The values are then written from column 2 onward in the row that was
        /// selected when the dialog opened: [7, "X"] sets column 2 to 7 and column 3 to "X".
        /// </summary>
        private void cfg_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            wpfSelectsAll m = new wpfSelectsAll();
            int curid = cfg.Selection.Row;
            DataEdit m1 = new DataEdit();
            string s = m1.GetAllInfo("select SelectSQL from sys_SelectItems where tbName='" + tbName + "'");
            m.SQLText = s;
            m.ShowDialog();
            ArrayList list = new ArrayList();
            list = m.GetInputList;
            if (list.Count > 0)
            {
                // Convert.ToInt32 throws if the first returned value is not an integer.
                if (yncpinfobool(Convert.ToInt32(list[0].ToString())))
                {
                    MessageBox.Show("此产品折扣信息已经录入，请选择未录入的产品", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        cfg[curid, i + 2] = list[i].ToString();
                    }
                    list.Clear();
                }
            }
        }

        /// <summary>
        /// Returns true when the query finds a row for the current curjxsid with this cpID, meaning
        /// the product is already listed for that entry. Unlike the other queries, it names the
        /// jxsID and cpID columns literally rather than by position.
        /// </summary>
        private bool yncpinfobool(int cpid)
        {
            DataEdit m = new DataEdit();
            string s = m.GetAllInfo("select cpID from " + tbName + " where jxsID=" + curjxsid + " and cpID=" + cpid);
            if (s.Trim().Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}

/*
 * Shows a database table in the C1 FlexGrid `cfg` for editing and lets the user save, delete,
 * print, preview, export to Excel and open setup dialogs. The table is named after the window's
 * own Name, stored in `tbName` by the Loaded handler, and every handler passes that name to
 * DataEdit, ReportPrint and the dialogs, so they rely on Loaded having run first. Loading restores
 * the window size, creates the table if it is missing, fills in rows, loads and formats the grid,
 * and shows a row count. Menu items forward to the toolbar handlers. Grid edit events fill IDs, a
 * default password hash and true booleans into a new row, then recalculate and refresh the totals
 * row.
 */
using C1.WPF.FlexGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfUserInfo.xaml 的交互逻辑
    /// </summary>
    public partial class wpfUserInfo : Window
    {
        /// <summary>
        /// Empty until Loaded runs; it then holds the window's Name and serves as both the table
        /// name and the key for the saved window size.
        /// </summary>
        public string tbName = "";
        public wpfUserInfo()
        {
            InitializeComponent();
        }

        private void wuserinfo_Loaded(object sender, RoutedEventArgs e)
        {
            // Because the table name comes from the window Name, renaming the window in XAML
            // changes which table is opened and where its size is stored.
            tbName = this.Name;
            //设置窗体 ICON
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = System.Windows.Media.Imaging.BitmapFrame.Create(iconUri);
            //设置窗体 ICON

            XmlFileEdit xmlfile = new XmlFileEdit();
            xmlfile.TableName = tbName;
            // Restores the size stored under TableName, which must be set first; Closing saves it
            // under the same key.
            xmlfile.ReadXmlFormSizeforWPF(this);

            //加载工具栏图片
            isave.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));

            iSigne.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));

            ipagesetup.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));

            // With AllowAddNew the grid keeps an extra trailing new row, and UpdateStatusBar,
            // tDelete_Click and cfg_BeginningEdit all allow for it in their row counts.
            cfg.AllowAddNew = true;//设置允许增加行

            // When StartValue.ManageType is below 9, the signing button and the separator next to
            // it are taken off the toolbar.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }

            DataEdit dataedit = new DataEdit();
            // The table is created only when CheckExistsTable reports it missing, and the new
            // table has just the testID key and testName columns.
            if (!dataedit.CheckExistsTable(tbName))
            {
                dataedit.EditData("CREATE TABLE [dbo].[" + tbName + "]([testID] [int] NOT NULL,[testName] [varchar](50) NULL,CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED([testID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);
            }
            // InsertDetail and sysStupValue run before loadData, so the grid reads the table after
            // these changes.
            dataedit.InsertDetail(tbName, false);//插入数据库表中没有的行，防止因数据行不齐而出错
            dataedit.sysStupValue(tbName);
            dataedit.loadData(cfg, tbName, false);

            //设置 testID列居中
            cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;

            //设置格式化列，顺序不能更换，否则会有些记录不能进行格式化
            dataedit.TextAlignforWPF(cfg, tbName, false);
            dataedit.getShowChinesAndAutoColWith(tbName, cfg, false);

            // The totals row is built after alignment and column setup, so it uses the final
            // column layout.
            dataedit.LoadTotalRow(cfg, tbName, false);

            UpdateStatusBar();//最后显示总行数
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            // Re-counts rows whenever the grid filter changes, because filtering hides rows.
            UpdateStatusBar();
        }

        private void UpdateStatusBar()
        {
            if (cfg != null && _txtStatus != null)
            {
                // Only visible rows are counted. With AllowAddNew one of them is the new row, so 5
                // visible rows show "共有4行数据！". The second format argument is empty in both cases.
                var count = cfg.Rows.Count(r => r.Visible);
                if (cfg.AllowAddNew)
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", count - 1, count == 1 ? string.Empty : "");
                }
                else
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", count, count == 1 ? string.Empty : "");
                }
            }
        }

        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            // Opens the signing dialog modally for the same table.
            wpfTableSinge sysd = new wpfTableSinge();
            sysd.tbName = tbName;
            sysd.ShowDialog();
        }

        private void wuserinfo_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit xmlfile = new XmlFileEdit();
            xmlfile.TableName = tbName;
            // Saves the window size under tbName, matching the restore in Loaded.
            xmlfile.SaveXmlFormSizeforWPF(this);
        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup ps = new wpfPageSetup();
            // The wait cursor stays on until the modal page-setup dialog closes, and then it is
            // reset to the arrow.
            this.Cursor = Cursors.Wait;
            ps.TableName = tbName;
            ps.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dataedit = new DataEdit();
            // Like the other guarded actions, this one returns without doing anything when
            // dataedit.diagsult returns false for its key.
            if (!dataedit.diagsult("FileSetup")) return;
            wpfSysSetup0 fs = new wpfSysSetup0();
            fs.TableName = tbName;
            fs.ShowDialog();
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dataedit = new DataEdit();
            if (!dataedit.diagsult("OutExcel")) return;
            // This checks the total row count, not the visible rows, before starting the export.
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            ExcelOut excel = new ExcelOut();
            excel.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title);//true 显示隐藏列；false 只打印导出显示数据列
        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dataedit = new DataEdit();
            if (!dataedit.diagsult("Print")) return;
            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;
            // If no printer name is saved in the page data, the page-setup dialog opens first. It
            // is called with null sender and args, which that handler does not use.
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            dataedit = new DataEdit();
            System.Data.DataSet ds = new System.Data.DataSet();
            // When the grid filter yields criteria, only the matching rows are queried and the
            // header shows the filter text; otherwise the whole table is loaded.
            string filCriteria = dataedit.GetFilterSQLText(cfg);//获得查询条件
            string filterrow = dataedit.GetFilterFindText(cfg);
            if (filCriteria.Trim().Length > 0)
            {
                ds = dataedit.ds(tbName, filCriteria, false);
                rp.PrintPreview(this.Title, cfg, ds, "查询内容>>>" + filterrow, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                ds = dataedit.ds(tbName, "", false);
                rp.PrintPreview(this.Title, cfg, ds, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dataedit = new DataEdit();
            if (!dataedit.diagsult("Print")) return;
            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            dataedit = new DataEdit();
            System.Data.DataSet ds = new System.Data.DataSet();
            string filCriteria = dataedit.GetFilterSQLText(cfg);//获得查询条件
            string filterrow = dataedit.GetFilterFindText(cfg);
            if (filCriteria.Trim().Length > 0)
            {
                ds = dataedit.ds(tbName, filCriteria, false);
                rp.Print(this.Title, cfg, ds, "查询内容>>>" + filterrow, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                // Unlike the preview path, an unfiltered print loads the table through dstbName
                // instead of ds with empty criteria.
                ds = dataedit.dstbName(tbName, false);
                rp.Print(this.Title, cfg, ds, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            // With AllowAddNew a single row is just the new row, so one row means there is no data
            // to delete.
            if (cfg.AllowAddNew)//可增加行情况下
            {
                if (cfg.Rows.Count == 1) return;
            }
            else
            {
                if (cfg.Rows.Count == 0) return;
            }
            // Continues only when column 0 of the selected row has a value, so the empty new row
            // is skipped.
            if (cfg[cfg.Selection.Row, 0] != null)
            {
                DataEdit dataedit = new DataEdit();
                if (!dataedit.diagsult("Delete"))
                {
                    return;
                }
                dataedit = new DataEdit();
                // Column 1 of the selected row is taken as the user ID; that user's rows in
                // sys_User_qxSetup are deleted before DeleteDate removes the grid row.
                int UserID = Convert.ToInt32(cfg[cfg.Selection.Row, 1]);
                dataedit.EditData("delete from sys_User_qxSetup where UserID=" + UserID, true);
                dataedit.DeleteDate(cfg, tbName, "", "");
            }
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dataedit = new DataEdit();
            if (!dataedit.diagsult("Save")) return;
            dataedit = new DataEdit();
            // Writes the grid contents back to the table named tbName.
            dataedit.SaveData(cfg, tbName, false, false, false);
        }

        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            // Each menu handler reuses its toolbar handler and passes null arguments, which those
            // handlers ignore.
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

        private void mupdate_Click(object sender, RoutedEventArgs e)
        {
            // A refresh runs the whole Loaded routine again: it restores the size, checks the
            // table, and reloads and reformats the grid.
            wuserinfo_Loaded(null, null);
        }

        private void cfg_BeginningEdit(object sender, CellEditEventArgs e)
        {
            //下面为设置增加行的 ID序号编号
            if (cfg.Selection.Row == this.cfg.Rows.Count - 2)//倒数第二行
            {
                // Row 0 has no earlier row to count from, so both ID columns start at 1.
                if (cfg.Selection.Row == 0)//当表中数据无记录时
                {
                    // Filling is triggered only by starting an edit in column 2 or 3.
                    if (e.Column == 2 || e.Column == 3)//工号列 第2、3列
                    {
                        cfg[cfg.Selection.Row, 0] = 1;//确保 ID 及序号列值一致，否则，删除和更新容易错误；
                        cfg[cfg.Selection.Row, 1] = 1;

                        DataEdit dataedit = new DataEdit();
                        int jj = 0;
                        // Finds the UserPwd column by name; jj stays 0 when no column has that
                        // name.
                        for (int i = 0; i < cfg.Columns.Count; i++)
                        {
                            if (cfg.Columns[i].ColumnName == "UserPwd")
                            {
                                jj = i;
                                break;
                            }
                        }
                        if (cfg[cfg.Selection.Row, jj] == null || cfg[cfg.Selection.Row, jj].ToString().Trim().Length == 0)
                        {
                            // An empty password gets DataEdit's MD5Pwd of "123", while a password
                            // already entered is kept.
                            cfg[cfg.Selection.Row, jj] = dataedit.MD5Pwd("123");
                        }

                        //自动把增加行的 是否列全置为true ,true 检查符号显示为 ☑，否则为 ☐，有益于工程师系统权限设置默认；
                        for (int i = 0; i < cfg.Columns.Count; i++)
                        {
                            // Boolean columns are found by the full type name of their DataType,
                            // and each one is set to true in the new row.
                            if (cfg.Columns[i].DataType.ToString() == "System.Boolean")
                            {
                                cfg[cfg.Selection.Row, i] = true;
                            }
                        }

                    }
                }
                else//当表中数据大于记录时
                {
                    if (e.Column == 2 || e.Column == 3)//工号列为必须录入列，故可以在此列激发自动行为；用户编号 第2、3列
                    {
                        // Each ID continues from the row above. If the previous row holds 7 in
                        // columns 0 and 1, the new row gets 8 and 8.
                        cfg[cfg.Selection.Row, 0] = Convert.ToInt32((cfg[cfg.Selection.Row - 1, 0]).ToString()) + 1;
                        cfg[cfg.Selection.Row, 1] = Convert.ToInt32((cfg[cfg.Selection.Row - 1, 1]).ToString()) + 1;

                        DataEdit dataedit = new DataEdit();
                        int jj = 0;
                        for (int i = 0; i < cfg.Columns.Count; i++)
                        {
                            if (cfg.Columns[i].ColumnName == "UserPwd")
                            {
                                jj = i;
                                break;
                            }
                        }
                        if (cfg[cfg.Selection.Row, jj] == null || cfg[cfg.Selection.Row, jj].ToString().Trim().Length == 0)
                        {
                            cfg[cfg.Selection.Row, jj] = dataedit.MD5Pwd("123");
                        }

                        //自动把增加行的 是否列全置为true ,true 检查符号显示为 ☑，否则为 ☐，有益于工程师系统权限设置默认；
                        for (int i = 0; i < cfg.Columns.Count; i++)
                        {
                            if (cfg.Columns[i].DataType.ToString() == "System.Boolean")
                            {
                                cfg[cfg.Selection.Row, i] = true;
                            }
                        }
                    }
                }
            }

            //获得所有需要拼音转中文的列进行处理
            DataEdit de = new DataEdit();

            // This runs at the start of every edit, not only for new rows, so the column display
            // and totals row are refreshed each time.
            de.getShowChinesAndAutoColWith(tbName, cfg, false);
            de.LoadTotalRow(cfg, tbName, false);

        }

        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {
            DataEdit dataedit = new DataEdit();
            // Runs after every completed cell edit, so converted values show straight away.
            dataedit.SetupChinesPy(cfg, tbName);//用于拼音转换中文实时化
            // Other rows are recalculated and the totals row refreshed only when ynDetailTb_jsgs
            // returns true for this table.
            if (dataedit.ynDetailTb_jsgs(tbName, false))
            {
                dataedit.Begin_jsgs(tbName, cfg, false);//用于计算cfg其它行的数据
                dataedit.LoadTotalRow(cfg, tbName, false);
            }
        }
    }
}

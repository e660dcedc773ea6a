/*
 * Shows a month-by-month summary grid whose table is named after the window, and lets the user
 * close or reopen a month. On load it restores window settings, creates the table if it is
 * missing, and rebuilds or re-totals the month data before loading the grid. Toolbar and menu
 * handlers share one pattern: a DataEdit.diagsult check under an action key, then a dialog, export
 * or print. Closing a month and editing the MothSay column write straight to MonthCount, keyed by
 * the year and month in the selected row's first two columns. Window size is read on load and
 * saved on close under tbName.
 */
using C1.WPF.FlexGrid;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    public partial class wpfMonthCount : Window
    {
        /// <summary>
        /// Copied from the window's Name in Loaded and null until then. It serves as the table name
        /// for DataEdit calls and as the key for saved size, page setup and system setup.
        /// </summary>
        public string tbName;
        public wpfMonthCount()
        {
            InitializeComponent();
        }
        private void wpfMonthCount_Loaded(object sender, RoutedEventArgs e)
        {
            //获取当前窗体名称
            tbName = this.Name;
            // The window is re-enabled only as the last step of this method, so an exception
            // partway through leaves it disabled.
            this.IsEnabled = false;
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = System.Windows.Media.Imaging.BitmapFrame.Create(iconUri);
            // Reads the size saved by wpfMonthCount_Closing under the same tbName key.
            XmlFileEdit x = new XmlFileEdit();
            x.TableName = tbName;
            x.ReadXmlFormSizeforWPF(this);
            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            
            
            cfg.AllowAddNew = false;
            // Below ManageType 9 the signing button and its separator are taken out of the
            // toolbar, so tsSinge_Click cannot be reached.
            if (StartValue.ManageType < 9)
            {
                
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            DataEdit myClass = new DataEdit();
            myClass.InsertIntoDataClear(tbName, this.Title, false);
            //检查是否已经存在数据表,不存在重新建立
            if (!myClass.CheckExistsTable(tbName))
            {
                // Creates a two-column table (testID as clustered primary key, testName) only when
                // CheckExistsTable reports that no table named tbName exists.
                myClass.EditData("CREATE TABLE [dbo].[" + tbName + "](" +
          "[testID] [int] NOT NULL," +
         "[testName] [varchar](50) NULL," +
        "CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED(" +
        "[testID] ASC" +
        ")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]" +
        ") ON [PRIMARY]", true);
            }
            myClass.InsertDetail(tbName, false);
            myClass.sysStupValue(tbName);
            //检查是否存在数据，如果不存在，建立月结数据
            YearMothCount ymc = new YearMothCount();
            // GetAllInfo returns the count as a string, so both results go through Convert.ToInt32
            // before the comparison.
            string ss = myClass.GetAllInfo("select count(*) as 条数 from MonthMain");
            string sst = myClass.GetAllInfo("select count(*) as 条数 from MonthMainDetail");
            // Only when MonthMain and MonthMainDetail are both empty is the month data built from
            // scratch; if either has rows, the existing data is re-summed. AutoOKMonthZGData runs
            // after either branch.
            if (Convert.ToInt32(ss) == 0 && Convert.ToInt32(sst)==0)
            {
                ymc.BeginCountMonthData();
            }
            else
            {
                ymc.SumMonthData();//统计数据
            }
            ymc.AutoOKMonthZGData();
            
            //数据装载
            myClass.loadData(cfg, tbName, false);
            //自动设置年度栏目格式
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                // The "#000" custom format pads to at least three digits, so 5 shows as "005" and
                // 2024 stays "2024".
                if (cfg.Columns[i].ColumnName == "Year") { cfg.Columns[i].Format = "#000"; }
            }
            //自动设置输入
            myClass.ShowSelectInputText(cfg, tbName);
            //设置相应栏目靠左或者靠右对齐方式
            cfg.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            // Alignment, captions, column widths and the total row are applied after loadData,
            // because they act on the columns it creates.
            myClass.TextAlignforWPF(cfg, tbName, false);
            myClass.getShowChinesAndAutoColWith(tbName, cfg, false);
            myClass.LoadTotalRow(cfg, tbName, false);
            myClass.InsertIntoQxlist(tbName, this.Title);
            // Runs after loading so the status bar shows the first row count before the user
            // applies any filter.
            UpdateStatusBar();
            this.IsEnabled = true;
        }
        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            // Refreshes the count so the status bar reflects only the rows the filter left
            // visible.
            UpdateStatusBar();
        }
        private void UpdateStatusBar()
        {
            // Does nothing while either the grid or the status text element is null.
            if (cfg != null && _txtStatus != null)
            {
                // Counts only visible rows, so rows hidden by a filter are left out.
                int number = cfg.Rows.Count(r => r.Visible);
                // When adding rows is allowed, one visible row is subtracted from the total.
                // Loaded sets AllowAddNew to false, so the else branch normally runs, and 12
                // visible rows show as "共有12行数据！".
                if (cfg.AllowAddNew) _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", number - 1, number == 1 ? string.Empty : "");
                else _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", number, number == 1 ? string.Empty : "");
            }
        }
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            // Passes this window's table key to the signing dialog before showing it modally.
            new wpfTableSinge() { tbName = tbName }.ShowDialog();
        }
        private void wpfMonthCount_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit x = new XmlFileEdit();
            x.TableName = tbName;
            // Saves the current window size under tbName so the next Loaded restores it.
            x.SaveXmlFormSizeforWPF(this);
        }
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup page = new wpfPageSetup();
            // The wait cursor stays on while the modal page setup dialog is open and returns to
            // the arrow once it closes.
            this.Cursor = Cursors.Wait;
            page.TableName = tbName;
            page.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dataClass = new DataEdit();
            // When diagsult returns false for the "FileSetup" key, the handler returns without
            // opening the setup dialog.
            if (!dataClass.diagsult("FileSetup"))
            {
                return;
            }
            wpfSysSetup0 sS = new wpfSysSetup0();
            sS.TableName = tbName;
            sS.ShowDialog();
        }
        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dataClass = new DataEdit();
            if (!dataClass.diagsult("OutExcel"))
            {
                return;
            }
            // Stops with a message when the grid has no rows, so the exporter is never called with
            // an empty grid.
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
           
            ExcelOut eo = new ExcelOut();
            eo.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title, tbName);
        }
        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dataClass = new DataEdit();
            if (!dataClass.diagsult("Print"))
            {
                return;
            }

            ReportPrint re = new ReportPrint();
            re.TableName = tbName;
            //检查是否有页面设置,如果没有则调用预先设置
            if (re.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            dataClass = new DataEdit();
            DataSet myds = new DataSet();

            String c1FilterText = dataClass.GetFilterSQLText(cfg);
            String c1FilterfindText = dataClass.GetFilterFindText(cfg);
            // With an active grid filter, the report data is queried with the filter's SQL text
            // and the header shows the filter's readable text. Otherwise the whole table is read
            // and the header line is empty.
            if (c1FilterText.Trim().Length > 0)
            {
                myds = dataClass.ds(tbName, c1FilterText,false);
                re.PrintPreview(this.Title, cfg, myds,
                   "查询内容>>>" + c1FilterfindText, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                myds = dataClass.ds(tbName, "",false);
                re.PrintPreview(this.Title, cfg, myds, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dataClass = new DataEdit();
            if (!dataClass.diagsult("Print"))
            {
                return;
            }
            ReportPrint re = new ReportPrint();
            re.TableName = tbName;
            //检查是否有页面设置,如果没有则调用预先设置
            if (re.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            dataClass = new DataEdit();
            DataSet myds = new DataSet();

            String c1FilterText = dataClass.GetFilterSQLText(cfg);
            String c1FilterfindText = dataClass.GetFilterFindText(cfg);

            if (c1FilterText.Trim().Length > 0)
            {
                myds = dataClass.ds(tbName, c1FilterText,false);
                re.Print(this.Title, cfg, myds,
                    "查询内容>>>" + c1FilterfindText, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                // With no filter, printing reads its data through dstbName, while preview calls ds
                // with an empty filter string.
                myds = dataClass.dstbName(tbName,false);
                re.Print(this.Title, cfg, myds, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        private void mpageSetup_Click(object sender, RoutedEventArgs e)
        {
            // The menu handlers pass null for sender and args, and the toolbar handlers they call
            // never read either one.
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
            // Name and Title are set in the object initializer before ShowDialog, so both are in
            // place when the dialog loads.
            new wpfYearMoth() { Name ="MonthMain", Title = "月结折扣明细" }.ShowDialog();
        }

        private void cfg_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            
            DataEdit myClass = new DataEdit();
            // Input lists, captions, widths and the total row are set up again each time a cell
            // edit begins.
            myClass.ShowSelectInputText(cfg, tbName);
            myClass.getShowChinesAndAutoColWith(tbName, cfg, false);
            myClass.LoadTotalRow(cfg, tbName, false);
        }

        private void beginjc_Click(object sender, RoutedEventArgs e)
        {
            if (cfg.Rows.Count > 0)
            {
                // The selected row's first column holds the year and its second the month; both go
                // through Convert.ToInt32.
                int year = Convert.ToInt32(cfg[cfg.Selection.Row, 0]);
                int year1 = System.DateTime.Now.Year;
                int m = System.DateTime.Now.Month;
                int Month = Convert.ToInt32(cfg[cfg.Selection.Row, 1]);
                // A row whose year and month match today's cannot be closed, because that month
                // has not ended yet.
                if (year == year1 && Month == m)
                {
                    MessageBox.Show("当前["+year+"年"+Month+"月]没有结束，不能进行月度结存！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    for (int iii = 0; iii < cfg.Columns.Count; iii++)
                    {
                        // Columns are matched by name to find ynOK. If the selected row is already
                        // marked, the handler stops; if no ynOK column exists, the update goes
                        // ahead unchecked.
                        if (cfg.Columns[iii].ColumnName == "ynOK")
                        {
                            if (Convert.ToBoolean(cfg[cfg.Selection.Row, iii]))
                            {
                                MessageBox.Show("当前[" + year + "年" + Month + "月]已经结存！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                return;
                            }
                        }
                    }

                    DataEdit dEdit = new DataEdit();
                    // Sets ynOK to 1 and records the time and user for every MonthCount row with
                    // this year and month. Year and month are integers and go in unquoted, the
                    // user name has its single quotes doubled, and the timestamp uses
                    // DateTime.ToString in the current culture.
                    dEdit.EditData("update MonthCount set ynOK=1,UpdateTime='" + System.DateTime.Now.ToString() + "',UserName='" + (StartValue.TrueName ?? "").Replace("'", "''") + "' where Year=" + year + " and Month=" + Month + "");
                    for (int iii = 0; iii < cfg.Columns.Count; iii++)
                    {
                        if (cfg.Columns[iii].ColumnName == "ynOK")
                        {
                            // Sets the grid cell as well, so the row shows as closed without
                            // reloading from the database.
                            cfg[cfg.Selection.Row, iii] = true;
                            break;
                        }
                    }
                }
            }
        }

        private void Canceljc_Click(object sender, RoutedEventArgs e)
        {
            // Unlike closing, reopening has no current-month check; only a row whose ynOK is
            // already false is refused.
            if (cfg.Rows.Count > 0)
            {
                int year = Convert.ToInt32(cfg[cfg.Selection.Row, 0]);
                int Month = Convert.ToInt32(cfg[cfg.Selection.Row, 1]);
                for (int iii = 0; iii < cfg.Columns.Count; iii++)
                {
                    if (cfg.Columns[iii].ColumnName == "ynOK")
                    {
                        if (!Convert.ToBoolean(cfg[cfg.Selection.Row, iii]))
                        {
                            MessageBox.Show("当前[" + year + "年" + Month + "月]没有进行过月度结存！不需取消。", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return;
                        }
                    }
                }
                DataEdit dEdit = new DataEdit();
                // Mirrors the close update with ynOK set to 0, again stamping the time and user
                // for the same year and month.
                dEdit.EditData("update MonthCount set ynOK=0,UpdateTime='" + System.DateTime.Now.ToString() + "',UserName='" + (StartValue.TrueName ?? "").Replace("'", "''") + "' where Year=" + year + " and Month=" + Month + "");
                for (int iii = 0; iii < cfg.Columns.Count; iii++)
                {
                    if (cfg.Columns[iii].ColumnName == "ynOK")
                    {
                        cfg[cfg.Selection.Row, iii] = false;
                        break;
                    }
                }
            }
        }

        private void cfg_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            if (cfg.Rows.Count > 0)
            {
                int myColnameforMothSay = 0;
                for (int i = 0; i < cfg.Columns.Count; i++)
                {

                    // If no column is named MothSay the index stays 0, so edits in the first
                    // column take this path instead.
                    if (cfg.Columns[i].ColumnName == "MothSay")
                    {
                        myColnameforMothSay = i;
                    }
                }

                if (cfg.Selection.Column == myColnameforMothSay)
                {

                    DataRowView drv = cfg.SelectedItem as DataRowView;
                    // Single quotes in the edited text are doubled before the value is placed
                    // inside a quoted SQL literal.
                    string cellvalue = cfg[cfg.Selection.Row, myColnameforMothSay].ToString().Replace("'", "''");
                    DataEdit dEdit = new DataEdit();
                    // The WHERE clause uses the names of the first two grid columns, with values
                    // from the bound DataRowView inserted unquoted, so both key columns are
                    // treated as numbers.
                    var sql = "Update MonthCount set " + cfg.Columns[myColnameforMothSay].ColumnName + "='" + cellvalue + "' where " + cfg.Columns[0].ColumnName + "=" + drv[0] + " and " + cfg.Columns[1].ColumnName + "=" + drv[1];
                    dEdit.EditData(sql, true);
                }
            }
    }

       
    }
}

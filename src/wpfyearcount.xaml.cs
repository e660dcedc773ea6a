/*
 * Shows yearly totals in the FlexGrid `cfg` and lets the user close or reopen a year. On load it
 * restores the saved window size, sets the toolbar icons and creates a table named after the
 * window if it is missing. It then either builds year data from scratch or re-sums it, depending
 * on whether YearMainDetail and YearMain are both empty, and marks which years are closed before
 * loading the grid. The `tbName` field is copied from the window's Name at load and keys every
 * later layout, permission, print and setup call. The year close and cancel handlers write `ynOK`
 * straight to YearCount and mirror the change into the selected grid row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using C1.WPF.FlexGrid;
using System.Data;
using Stimulsoft.Report;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfYearCount.xaml 的交互逻辑
    /// </summary>
    public partial class wpfYearCount : Window
    {
        public wpfYearCount()
        {
            InitializeComponent();
        }
             
        /// <summary>
        /// Holds this window's Name, set in Loaded. It is the table name for the layout file,
        /// database table, print settings and permissions, and is unset until Loaded runs.
        /// </summary>
        public string tbName;
        private void wpfYearCount_Loaded(object sender, RoutedEventArgs e)
        {
            tbName = this.Name;            
            this.IsEnabled = false;

            Uri resourceLocater = new Uri("pack://siteoforigin:,,,/images/lm.ico", System.UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(resourceLocater);            
            XmlFileEdit xd = new XmlFileEdit();
            xd.TableName = tbName;
            // Restores the size stored under tbName. Closing saves it back with
            // SaveXmlFormSizeforWPF under the same key.
            xd.ReadXmlFormSizeforWPF(this);

            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));

            ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));

            // Without the add-new placeholder row, UpdateStatusBar counts every visible row as
            // data.
            cfg.AllowAddNew = false;

            // The signature button and its separator are kept only for ManageType 9 or higher.
            if (StartValue.ManageType < 9)
            {                
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);                                 
            }

            DataEdit de = new DataEdit();
            de.InsertIntoDataClear(tbName, Title, false);

            // Creates a minimal table keyed on testID, named after the window, only when it does
            // not yet exist. The calls that follow take this name.
            if (!de.CheckExistsTable(tbName))
            {
                de.EditData("CREATE TABLE [dbo].[" + tbName + "](" +
                " [testID] [int] NOT NULL," +
                " [testName] [varchar](50) NULL," +
                 " CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED" +
                        "( " +
                            "[testID] ASC" +
                        ")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]" +
                      ") ON [PRIMARY]", true);
            }
            de.InsertDetail(tbName, false);
            de.sysStupValue(tbName);
            YearMothCount ym = new YearMothCount();

           // GetAllInfo returns the count as a string, parsed by Convert.ToInt32. When both tables
           // are empty, BeginCountYearData builds year data from nothing; otherwise SumYearData
           // re-sums what is already there.
           string rscout= de.GetAllInfo("select count(*) as 条数 from YearMainDetail");
           string rscout1 = de.GetAllInfo("select count(*) as 条数 from YearMain");
            if(Convert.ToInt32(rscout)==0 && Convert.ToInt32(rscout1)==0)
            {
                ym.BeginCountYearData();
            }
            else
            {
                ym.SumYearData();//进行年统计
            }
            
            // Runs after either branch, so the closed-year flags reflect fresh totals before
            // loadData reads them into the grid.
            ym.AutoOKYearZGData();//自动标记是否进行年结
            de.loadData(cfg, tbName, false);

            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (cfg.Columns[i].ColumnName == "Year")
                {
                    // The custom format "#000" pads to at least three digits with no group
                    // separator, so 2023 shows as "2023" rather than "2,023".
                    cfg.Columns[i].Format = "#000";
                }
            }

            de.ShowSelectInputText(cfg, tbName);
            // Column 0 holds the year; yearjs_Click and Canceljs_Click read it from there.
            cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            de.TextAlignforWPF(cfg, tbName, false);
            de.getShowChinesAndAutoColWith(tbName, cfg, false);
            de.LoadTotalRow(cfg, tbName, false);

            de.InsertIntoQxlist(tbName, Title);
            UpdateStatusBar();

            this.IsEnabled = true;
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }
        /// <summary>
        /// Counts visible rows, so rows hidden by the filter are excluded. For example, 12 rows
        /// with 3 filtered out show "共有9行数据！". When AllowAddNew is on, the visible placeholder row
        /// is counted, so one is subtracted. The null check lets the filter event call this before
        /// the grid or status text exists.
        /// </summary>
        private void UpdateStatusBar()
        {
        
            // Fill up the status bar with information about the number
            if (cfg != null && _txtStatus != null)
            {
                int count = cfg.Rows.Count((r) => r.Visible);

                if (cfg.AllowAddNew)
                    _txtStatus.Text = string.Format(("共有{0:n0}行{1}数据！"), count-1, count == 1 ? string.Empty : "");
                else
                    _txtStatus.Text = string.Format(("共有{0:n0}行{1}数据！"), count, count == 1 ? string.Empty : "");
            }

    

        }

        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge ws = new wpfTableSinge();
            ws.tbName = tbName;
            ws.ShowDialog();
        }

        /// <summary>
        /// Saves the window size under tbName so the next Loaded restores it.
        /// </summary>
        private void wpfYearCount_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit xd = new XmlFileEdit();
            xd.TableName = tbName;
            xd.SaveXmlFormSizeforWPF(this);  

        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup ws = new wpfPageSetup();
            // ShowDialog blocks until the page setup dialog closes, so the wait cursor lasts
            // exactly as long as the dialog.
            this.Cursor = Cursors.Wait;
            ws.TableName = tbName;
            ws.ShowDialog();
            this.Cursor = Cursors.Arrow;

        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();

            // diagsult checks the permission named by its key; a false result aborts the handler
            // before the dialog opens.
            if (!de.diagsult("FileSetup")) return;

            wpfSysSetup0 ss = new wpfSysSetup0();
            ss.TableName = tbName;
            ss.ShowDialog();
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();

            if (!de.diagsult("OutExcel")) return;

            // Export is refused when the grid has no rows at all.
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            ExcelOut what = new ExcelOut();
            what.ExcelOut_C1FlexGridforwpf(cfg, false, Title, tbName);
        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();

            if (!de.diagsult("Print")) return;

            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;

            // With no printer name saved for this table, page setup opens first so one can be
            // chosen. The null arguments are fine because that handler does not read sender or e.
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }

            de = new DataEdit();
            DataSet DST = new DataSet();
            // GetFilterSQLText builds SQL from the grid's active filter. When it is non-empty, the
            // dataset is limited by that SQL and the header shows the filter text from
            // GetFilterFindText; otherwise the full table is used.
            string sql = de.GetFilterSQLText(cfg);
            string sArgument = de.GetFilterFindText(cfg);
            if (sql.Trim().Length > 0)
            {
                DST = de.ds(tbName, sql, false);
                rp.PrintPreview(Title, cfg, DST, "查询内容>>>" + sArgument, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                DST = de.ds(tbName, "", false);
                rp.PrintPreview(Title, cfg, DST, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();

            if (!de.diagsult("Print")) return;

            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;

            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }

            de = new DataEdit();
            DataSet DST = new DataSet();
            string sql = de.GetFilterSQLText(cfg);
            string sArgument = de.GetFilterFindText(cfg);
            if (sql.Trim().Length > 0)
            {
                DST = de.ds(tbName, sql, false);
                rp.Print(Title, cfg, DST, "查询内容>>>" + sArgument, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                // The unfiltered print path loads data through dstbName, while preview calls ds
                // with empty SQL.
                DST = de.dstbName(tbName, false);
                rp.Print(Title, cfg, DST, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        /// <summary>
        /// These menu handlers forward to the toolbar handlers with null arguments, which the
        /// targets ignore.
        /// </summary>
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
            //打开年结窗口
            wpfYearMoth wy = new wpfYearMoth();
            // Opens the year-close discount detail window modally, with the window Name set to
            // "YearMain".
            wy.Name = "YearMain";
            wy.Title = "年结折扣明细";
            wy.ShowDialog();

        }

        /// <summary>
        /// Reapplies input lists, header text, column widths and the total row each time a cell
        /// edit starts.
        /// </summary>
        private void cfg_BeginningEdit(object sender, CellEditEventArgs e)
        {
            DataEdit de = new DataEdit();
            de.ShowSelectInputText(cfg, tbName);
            de.getShowChinesAndAutoColWith(tbName, cfg, false);
            de.LoadTotalRow(cfg, tbName, false);
        }

        /// <summary>
        /// Closes the year in the selected row. The current calendar year is refused: in 2024,
        /// selecting 2024 shows a message, while 2023 proceeds. A row already flagged in ynOK stops
        /// here too. Otherwise, month detail is recomputed, then the year summary, and YearCount is
        /// flagged with the time and user.
        /// </summary>
        private void yearjs_Click(object sender, RoutedEventArgs e)
        {
            if (cfg.Rows.Count > 0)
            {
                int year = Convert.ToInt32(cfg[cfg.Selection.Row, 0]);//获取当前年份
                int nowyear = DateTime.Now.Year;//获得现在的年份
                if (year == nowyear)
                {
                    MessageBox.Show("当前[" + year.ToString() + "]年度没有结束，不能进行年度结存！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;//现在年份下,不允许了进行年结
                }
                // The ynOK column is found by name. If no column has that name, the already-closed
                // check is skipped.
                for (int i = 0; i < cfg.Columns.Count; i++)
                {
                    if (cfg.Columns[i].ColumnName == "ynOK")
                    {
                        if (Convert.ToBoolean(cfg[cfg.Selection.Row, i]))
                        {
                            MessageBox.Show(cfg[cfg.Selection.Row, 0].ToString() + "年度已经结存！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return;
                            
                        }                       
                    }
                }
                this.Cursor = Cursors.Wait;
                YearMothCount ym = new YearMothCount();
                // Month detail is counted before the year summary.
                ym.BeginCountMonthData();//查询年度明细
                ym.BeginCountYearData();//查询年度汇总
                DataEdit ded = new DataEdit();
                // Doubling single quotes keeps the user name inside the SQL literal; for example,
                // a'b becomes a''b.
                ded.EditData("update YearCount set ynOK=1,UpdateTime='" + System.DateTime.Now.ToString() + "',UserName='" + (StartValue.TrueName ?? "").Replace("'", "''") + "' where Year=" + year);
                // Sets the grid cell to match the database, so the row shows as closed without
                // reloading the grid.
                for (int i = 0; i < cfg.Columns.Count; i++)
                {
                    if (cfg.Columns[i].ColumnName == "ynOK")
                    {
                        cfg[cfg.Selection.Row, i] = true;
                        break;
                    }
                }
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Reopens the selected year, but only if its ynOK cell is true. There is no current-year
        /// check, and no totals are recomputed.
        /// </summary>
        private void Canceljs_Click(object sender, RoutedEventArgs e)
        {
            if (cfg.Rows.Count > 0)
            {
                int year = Convert.ToInt32(cfg[cfg.Selection.Row, 0]);//获取当前年份

                for (int i = 0; i < cfg.Columns.Count; i++)
                {
                    if (cfg.Columns[i].ColumnName == "ynOK")
                    {
                        if (Convert.ToBoolean(cfg[cfg.Selection.Row, i])==false)
                        {
                            MessageBox.Show("[" + year.ToString() + "]年度没有进行过年度结存！不需取消。", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return;

                        }
                    }
                }
                DataEdit ded = new DataEdit();
                // Clears the flag and records the time and user, with quotes doubled as in
                // yearjs_Click.
                ded.EditData("update YearCount set ynOK=0,UpdateTime='" + System.DateTime.Now.ToString() + "',UserName='" + (StartValue.TrueName ?? "").Replace("'", "''") + "' where Year=" + year);
                for (int i = 0; i < cfg.Columns.Count; i++)
                {
                    if (cfg.Columns[i].ColumnName == "ynOK")
                    {
                        cfg[cfg.Selection.Row, i] = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Saves only edits made in the YearSay column. The column is found by name, and yearsay
        /// stays 0 when no column has that name.
        /// </summary>
        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {
            if (cfg.Rows.Count > 0)
            {
                int yearsay = 0;
                for (int i = 0; i < cfg.Columns.Count; i++)
                {
                    if (cfg.Columns[i].ColumnName == "YearSay")
                    {
                        yearsay = i;                        
                    }
                }
                if (cfg.Selection.Column == yearsay)
                {
                    DataRowView drv = cfg.SelectedItem as DataRowView;
                    string intro = cfg[cfg.Selection.Row, yearsay].ToString().Replace("'", "''");
                    DataEdit de = new DataEdit();
                    // The row's first bound field is matched against column 0's name. For example,
                    // if column 0 is Year, writing "note" for 2023 produces: Update YearCount set
                    // YearSay='note' where Year=2023.
                    string sqlr = "Update YearCount set " + cfg.Columns[yearsay].ColumnName + "='" + intro + "' where " + cfg.Columns[0].ColumnName + "=" + drv[0];
                    de.EditData(sqlr, true);
                }
            }
        }
    }
}

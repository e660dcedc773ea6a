/*
 * Drives a window that shows a yearly, monthly or price-change summary grid (cfg) and a detail
 * grid (cfgDetail) beneath it, with the mode picked by the window's Name, copied into tbName at
 * load. Window_Loaded sets icons, restores the window size and applies permissions, then loadData
 * fills and formats cfg through DataEdit helpers. Double-clicking a row stores its keys in fields
 * (PjxsID, Pyear, PMonth or djID and detailFindText) and loads the matching detail rows. The
 * detail print, preview and export menus read those stored keys, so they only have data after a
 * double-click. Filtering cfg refreshes the status bar, which appends subtotals of the visible
 * rows in the yearly and monthly modes.
 */
using C1.WPF.FlexGrid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfYearMoth.xaml 的交互逻辑
    /// </summary>
    public partial class wpfYearMoth : Window
    {
        /// <summary>
        /// Mode key copied from the window's Name in Window_Loaded. Every branch in this class
        /// compares it against "YearMain", "MonthMain", "zgModify" or "priceModify", and it also
        /// names the summary table for printing, setup and export.
        /// </summary>
        public string tbName;
        /// <summary>
        /// Name used for the detail grid's table, print settings and setup, formed as tbName +
        /// "Detail" (for example "YearMain" gives "YearMainDetail").
        /// </summary>
        string tbNameDetail;
        /// <summary>
        /// Row keys saved by cfg_DoubleClick in the YearMain and MonthMain modes. menuopen_Click
        /// and menuPrint_Click rebuild the same where clause from them, so the detail print matches
        /// the rows on screen.
        /// </summary>
        int PjxsID;
        int Pyear;
        int PMonth;
        /// <summary>
        /// Document key from column 0 of the double-clicked row in the zgModify and priceModify
        /// modes, reused by the detail print and preview filters.
        /// </summary>
        string djID;
        /// <summary>
        /// Header and value pairs of the double-clicked row, built in cfg_DoubleClick and passed as
        /// the query caption when printing the zgModify or priceModify detail.
        /// </summary>
        string detailFindText;
        public wpfYearMoth()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 窗口加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // tbName and tbNameDetail must be set before any other step, because the size file,
            // the DataEdit calls and loadData all key on them.
            tbName = this.Name;
            tbNameDetail = tbName + "Detail";
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/" + "lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            XmlFileEdit XmlEdit = new XmlFileEdit();
            XmlEdit.TableName = tbName;
            XmlEdit.ReadXmlFormSizeforWPF(this);//从文件中读取窗本大小
            //按钮的图标设置
            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/" + "tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/" + "tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/" + "tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/" + "PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/" + "tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/" + "PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/" + "PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/" + "excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/" + "tsExit.Image.png", UriKind.Absolute));
            //权限设置
            if (StartValue.ManageType < 9)
            {
                // Operators with ManageType below 9 lose the sign button and its separator, so
                // tsSinge_Click can't be reached by them.
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            //网格1
            DataEdit edt = new DataEdit();
            // Prepares DataEdit for the summary table before loadData runs. loadData reads the
            // grid setup keyed on tbName, so this order is kept.
            edt.InsertIntoDataClear(tbName + "_" + tbNameDetail, this.Title, true);
            edt.InsertDetail(tbName,false);
            edt.sysStupValue(tbName);
            loadData();
        }
        /// <summary>
        /// Fills and formats cfg. It is called at load and again after mupdate_Click recomputes the
        /// data. It ends by re-enabling the window, which mupdate_Click disables, and by making
        /// both grids read-only.
        /// </summary>
        private void loadData()
        {
            //判断是否为物价表
            DataEdit edt = new DataEdit();
            // The two price-change modes have no recompute step, so the update menu is hidden.
            // Their query list is registered under tbName + "Find" instead of tbName.
            if (tbName == "zgModify" || tbName == "priceModify")
            {//隐藏更新按钮
                mupdate.Visibility = System.Windows.Visibility.Hidden;
                //设置查询表名称为销售和物价表
                edt.InsertIntoQxlist(tbName + "Find", this.Title);
            }
            else
            {
                edt.InsertIntoQxlist(tbName, this.Title);
            }
            // Column lookups by name below only work after this call has built cfg's columns.
            edt.loadData(cfg,tbName, false);
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (cfg.Columns[i].ColumnName == "Year")
                {
                    // The custom format "#000" has no group separator, so a year shows as "2024"
                    // rather than "2,024". Values under 100 are zero-padded to three digits.
                    cfg.Columns[i].Format = "#000";
                }
            }
            edt.ShowSelectInputText(cfg, tbName);
            (cfg.Columns[0]).HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            edt.TextAlignforWPF(cfg, tbName,false);
            edt.getShowChinesAndAutoColWith(tbName, cfg,false);
            // This is the last formatting step on cfg. The date filter in defaultFind is applied
            // after it.
            edt.LoadTotalRow(cfg, tbName,false);
            //开始运行定义的查询
            //如果是物价单查询，按更新时间如果是查询物价单，下面直接按确认开始当月日期才查询
            if (tbName == "zgModify" || tbName == "priceModify")
            {
                // The price-change modes open already filtered to rows updated this month, rather
                // than showing the whole table.
                defaultFind();
            }
            //刷新状态栏
            UpdateStatusBar();
            // Undoes the IsEnabled = false set by mupdate_Click. At first load the window is
            // simply left enabled.
            this.IsEnabled = true;
            cfg.IsReadOnly = true;
            cfgDetail.IsReadOnly = true;
        }
        //刷新状态栏
        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            // Runs whenever the user applies a column filter on cfg, so the row count and
            // subtotals follow the filter.
            UpdateStatusBar();
        }
        /// <summary>
        /// 刷新状态栏
        /// </summary>
        private void UpdateStatusBar()
        {
            // Writes the count of visible rows to the status text. When a filter is active,
            // getFindData then appends subtotals to the same text. The {1} slot gets an empty
            // string in both cases, so it never adds text.
            if (cfg != null && _txtStatus != null)
            {
                // 获取查询结果数目
                int count = cfg.Rows.Count(r => r.Visible);
                // 显示查询结果
                if (cfg.AllowAddNew == true)
                {//如果允许编辑，就减一行
                    // When AllowAddNew is on, the grid's visible count includes one extra row, so
                    // one is subtracted. For example, 11 visible rows show as "共有10行数据！". The n0
                    // format adds group separators for counts such as 1,234.
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", count - 1, count == 1 ? string.Empty : "");
                }
                else
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", count, count == 1 ? string.Empty : "");
                }

                //过虑的内容
                DataEdit edt = new DataEdit();//save from file edit
                string filter = edt.GetFilterSQLText(cfg);
                
                // Subtotals are added only when a filter is active. An unfiltered grid shows just
                // the count.
                if (filter.Trim().Length > 0)
                {
                    getFindData(cfg);
                }
            }
        }
        /// <summary>
        /// Sets a date range on the UpdateTime column filter, from the first day of the current
        /// month at 00:00:00 up to the current moment. For month M of year Y, Condition1 is "&gt;=
        /// Y-M-1 00:00:00" and Condition2 is "&lt;= today's date and the current time". Both are
        /// built as strings and parsed with Convert.ToDateTime.
        /// </summary>
        private void defaultFind()
        {
            C1FlexGridFilter filterer = C1FlexGridFilterService.GetFlexGridFilter(cfg);
            Column col = cfg.Columns["UpdateTime"];
            ColumnFilter cf = filterer.GetColumnFilter(col);
            if (cf != null)
            {
                // Clears any value-list selection so only the two date conditions limit the rows.
                cf.ValueFilter.Clear();
                // convert Condition1 & 2 to date type at initialization:
                C1.WPF.FlexGrid.Condition c = cf.ConditionFilter.Condition1;
                c.Operator = ConditionOperator.GreaterThanOrEqualTo;
                c.Parameter = Convert.ToDateTime(DateTime.Now.Year.ToString()+"-"+DateTime.Now.Month.ToString()+"-1 00:00:00");
               
                C1.WPF.FlexGrid.Condition c2 = cf.ConditionFilter.Condition2;
                c2.Operator = ConditionOperator.LessThanOrEqualTo;
                c2.Parameter = Convert.ToDateTime(DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + " " + DateTime.Now.ToLongTimeString());
            }
            // Apply runs even when no column filter was found, which leaves cfg with whatever
            // filter state it already had.
            filterer.Apply();
        }
        //过虑后的运行
        private void getFindData(C1FlexGrid cfg)
        {
            if (tbName == "YearMain")
            {
                double PartTotal = 0;
                double ClassTotal = 0;
                double CompanyTotal = 0;
                for (int i = 0; i < cfg.Rows.Count; i++)
                {
                    if (cfg.Rows[i].Visible == true)
                    {
                        PartTotal = PartTotal + Convert.ToDouble(cfg[i, 2].ToString());
                        ClassTotal = ClassTotal + Convert.ToDouble(cfg[i, 3].ToString());
                        CompanyTotal = CompanyTotal + Convert.ToDouble(cfg[i, 4].ToString());
                    }
                }
                // Appends to the count text that UpdateStatusBar just wrote, labelling each sum
                // with its column header.
                _txtStatus.Text = _txtStatus.Text + "  【查询小计】 " + cfg.Columns[2].Header + ":" + PartTotal.ToString() + "   "
                    + cfg.Columns[3].Header + ":" + ClassTotal.ToString() + "   "
                    + cfg.Columns[4].Header + ":" + CompanyTotal.ToString();
            }
            else if (tbName == "MonthMain")
            {
                double PartTotal = 0;
                double ClassTotal = 0;
                double CompanyTotal = 0;
                for (int i = 0; i < cfg.Rows.Count; i++)
                {
                    if (cfg.Rows[i].Visible == true)
                    {
                        PartTotal = PartTotal + Convert.ToDouble(cfg[i, 3].ToString());
                        ClassTotal = ClassTotal + Convert.ToDouble(cfg[i, 4].ToString());
                        CompanyTotal = CompanyTotal + Convert.ToDouble(cfg[i, 5].ToString());
                    }
                }
                _txtStatus.Text = _txtStatus.Text + "  【查询小计】 " + cfg.Columns[3].Header + ":" + PartTotal.ToString() + "   "
                    + cfg.Columns[4].Header + ":" + ClassTotal.ToString() + "   "
                    + cfg.Columns[5].Header + ":" + CompanyTotal.ToString();
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted literal in the where
        /// clauses built below. For example, A'B becomes A''B. A null value becomes an empty
        /// string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge childWin = new wpfTableSinge();
            childWin.tbName = this.tbName;
            childWin.ShowDialog();
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
           setup(this.tbName);
        }
        /// <summary>
        /// Shared by the summary and detail setup menus. The argument chooses which table's
        /// settings open, after DataEdit.diagsult("FileSetup") allows it.
        /// </summary>
        private void setup(string tbname)
        {
            DataEdit edtd = new DataEdit();
            if (edtd.diagsult("FileSetup") == false)
            {
                return;
            }
            wpfSysSetup0 setup = new wpfSysSetup0();
            setup.TableName = tbname;
            setup.ShowDialog();
        }

        /// <summary>
        /// Previews cfg for printing. If no printer name is stored for tbName, page setup opens
        /// first. With an active filter, the dataset is loaded with the filter's SQL text and the
        /// caption shows the readable filter text after "查询内容&gt;&gt;&gt;". Without one, the whole
        /// table is loaded with no caption.
        /// </summary>
        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit edt = new DataEdit();
            if (edt.diagsult("Print") == false)
            {
                return;
            }
            ReportPrint rp = new ReportPrint();
            rp.TableName = this.tbName;
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            edt = new DataEdit();
            DataSet ds = new DataSet();
            string f = edt.GetFilterSQLText(cfg);
            string fq = edt.GetFilterFindText(cfg);
            if (f.Trim().Length > 0)
            {
                ds = edt.ds(this.tbName, f,false);
                rp.PrintPreview(this.Title, cfg, ds, "查询内容>>>" + fq, "操作员:" + StartValue.TrueName,false);
            }
            else
            {
                ds = edt.ds(this.tbName, "", false);
                rp.PrintPreview(this.Title, cfg, ds, "", "操作员:" + StartValue.TrueName, false);
            }

        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
           PageSetup(tbName);
        }
        /// <summary>
        /// Shows the wait cursor while the modal page setup dialog is open, and restores the arrow
        /// when it closes.
        /// </summary>
        private  void PageSetup(string tbname)
        {
            wpfPageSetup ps = new wpfPageSetup();
            this.Cursor = Cursors.Wait;//指针变等待状态
            ps.TableName = tbname;
            ps.ShowDialog();
            this.Cursor = Cursors.Arrow;//指针变正常状态;
        }

        /// <summary>
        /// Works like tPrintPerive_Click but prints directly. The unfiltered branch loads its data
        /// through edt.dstbName rather than edt.ds with an empty filter.
        /// </summary>
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit edt = new DataEdit();
            if (edt.diagsult("Print") == false)
            {
                return;
            }
            ReportPrint rp = new ReportPrint();
            rp.TableName = this.tbName;
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            edt = new DataEdit();
            DataSet ds = new DataSet();
            string f = edt.GetFilterSQLText(cfg);
            string fq = edt.GetFilterFindText(cfg);
            if (f.Trim().Length > 0)
            {
                ds = edt.ds(this.tbName, f,false);
                rp.Print(this.Title, cfg, ds,  "查询内容>>>" + fq, "操作员:" + StartValue.TrueName,false);
            }
            else
            {
                ds = edt.dstbName(this.tbName,false);
                rp.Print(this.Title, cfg, ds, "", "操作员:" + StartValue.TrueName,false);
            }
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close() ;
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            OutExcel(this.cfg, this.tbName);
        }

        /// <summary>
        /// Used for both grids. It stops when DataEdit.diagsult("OutExcel") returns false, and
        /// shows a message instead of exporting when the grid has no rows.
        /// </summary>
        private void OutExcel(C1FlexGrid cfg,string tbname)
        {
            DataEdit edtd = new DataEdit();
            if (edtd.diagsult("OutExcel") == false)
            {
                return;
            }
            if (cfg.Rows.Count == 0)
            {
                System.Windows.MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            ExcelOut ex = new ExcelOut();
            ex.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title, tbname);
        }

        /// <summary>
        /// Recomputes the summary data for the YearMain and MonthMain modes only, then reloads cfg.
        /// The window stays disabled with the wait cursor until loadData re-enables it.
        /// </summary>
        private void mupdate_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;//指针变等待状态
            this.IsEnabled = false;
            YearMothCount ym = new YearMothCount();
            if (tbName == "YearMain")
            {
                //开始计算
                ym.BeginCountYearData();
            }
            else if (tbName == "MonthMain")
            {
                ym.BeginCountMonthData();
            }
            loadData();
            this.Cursor = Cursors.Arrow;//指针变正常状态;
        }

        private void msysSetup_Click(object sender, RoutedEventArgs e)
        {
            tsetup_Click(null,null);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit XmlEdit = new XmlFileEdit();
            XmlEdit.TableName = tbName;
            // Saves the size under tbName, the same key Window_Loaded reads it back from.
            XmlEdit.SaveXmlFormSizeforWPF(this);//将窗本大小写到文件中
        }

        /// <summary>
        /// tbDetail only gets text once a double-click has loaded detail rows and set the stored
        /// keys. Until then, the detail preview and print items stay disabled so they can't run
        /// with unset keys.
        /// </summary>
        private void cfgDetail_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (tbDetail.Text.Trim().Length == 0)
            {
                menuopen.IsEnabled = false;
                menuPrint.IsEnabled = false;
            }
            else
            {
                menuopen.IsEnabled = true;
                menuPrint.IsEnabled = true;
            }
        }

        /// <summary>
        /// Previews the detail grid. It rebuilds the detail query from the keys stored by the last
        /// double-click, so the printed rows match cfgDetail. The price-change modes also pass
        /// detailFindText as the caption and use true for the last DataEdit and ReportPrint
        /// arguments, as their detail loading does.
        /// </summary>
        private void menuopen_Click(object sender, RoutedEventArgs e)
        {
            DataEdit edt = new DataEdit();
            if (edt.diagsult("Print") == false)
            {
                return;
            }
            ReportPrint rp = new ReportPrint();
            rp.TableName = this.tbNameDetail;
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                PageSetup(tbNameDetail);
            }
            edt = new DataEdit();
            DataSet ds = new DataSet();
            if (tbName == "YearMain")
            {
                ds = edt.ds(tbNameDetail, " where jxsID=" + PjxsID + " and Year=" + Pyear,false);
                rp.PrintPreview(tbDetail.Text, cfgDetail, ds, "", "操作员:" + StartValue.TrueName,false);
            }
            else if (tbName == "MonthMain")
            {
                // The monthly detail adds the stored PMonth as the Moth condition. For example,
                // PjxsID 5, Pyear 2023 and PMonth 4 give " where jxsID=5 and Year=2023 and
                // Moth=4".
                ds = edt.ds(tbNameDetail, " where jxsID=" + PjxsID + " and Year=" + Pyear + " and Moth=" + PMonth,false);
                rp.PrintPreview(tbDetail.Text, cfgDetail, ds, "", "操作员:" + StartValue.TrueName,false);
            }
            else if (tbName == "zgModify")
            {
                ds = edt.ds(tbNameDetail, " where zgID='" + SqlText(djID) + "'", true);//返回的是不含进货数据
                rp.PrintPreview(tbDetail.Text, cfgDetail, ds, detailFindText, "操作员:" + StartValue.TrueName,true);
            }
            else if (tbName == "priceModify")
            {
                ds = edt.ds(tbNameDetail, " where priceID='" + SqlText(djID) + "'", true);//返回的是不含进货数据
                rp.PrintPreview(tbDetail.Text, cfgDetail, ds, detailFindText, "操作员:" + StartValue.TrueName,true);
            }
        }

        private void menupage_Click(object sender, RoutedEventArgs e)
        {
            PageSetup(tbNameDetail);
        }

        private void menusetup_Click(object sender, RoutedEventArgs e)
        {
            setup(tbNameDetail);
        }

        /// <summary>
        /// Same key handling as menuopen_Click, but it sends the detail directly to the printer
        /// instead of previewing it.
        /// </summary>
        private void menuPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit edt = new DataEdit();
            if (edt.diagsult("Print") == false)
            {
                return;
            }
            ReportPrint rp = new ReportPrint();
            rp.TableName = this.tbNameDetail;
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                PageSetup(tbNameDetail);
            }
            edt = new DataEdit();
            DataSet ds = new DataSet();
            if (tbName == "YearMain")
            {
                ds = edt.ds(tbNameDetail, " where jxsID=" + PjxsID + " and Year=" + Pyear,false);
                rp.Print(tbDetail.Text, cfgDetail, ds, "", "操作员:" + StartValue.TrueName,false);
            }
            else if (tbName == "MonthMain")
            {
                ds = edt.ds(tbNameDetail, " where jxsID=" + PjxsID + " and Year=" + Pyear + " and Moth=" + PMonth,false);
                rp.Print(tbDetail.Text, cfgDetail, ds, "", "操作员:" + StartValue.TrueName,false);
            }
            else if (tbName == "zgModify")
            {
                ds = edt.ds(tbNameDetail, " where zgID='" + SqlText(djID) + "'", true);
                rp.Print(tbDetail.Text, cfgDetail, ds,detailFindText, "操作员:" + StartValue.TrueName,true);
            }
            else if (tbName == "priceModify")
            {
                ds = edt.ds(tbNameDetail, " where priceID='" + SqlText(djID) + "'", true);
                rp.Print(tbDetail.Text, cfgDetail, ds,detailFindText, "操作员:" + StartValue.TrueName,true);
            }
        }

        private void menusexcel_Click(object sender, RoutedEventArgs e)
        {
            OutExcel(cfgDetail, tbNameDetail);
        }

        /// <summary>
        /// Loads the detail for the selected summary row and saves its keys for the detail menus.
        /// Each mode reads its keys from fixed column positions, builds a where clause, loads
        /// cfgDetail, sets the detail title and applies the same formatting steps as loadData, in
        /// the same order. When cfg has no rows, nothing happens and the detail pane stays as it
        /// was.
        /// </summary>
        private void cfg_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            
            if (cfg.Rows.Count > 0)
            {
                if (tbName == "YearMain")
                {////年度销售主表//年度折扣格式：jxsID(0),Year(1),Count_Parts(2),Count_class(3),Count_Company(4)，
                    this.Cursor = Cursors.Wait;
                    // In this mode, column 1 is read as the jxsID key and column 0 as the year.
                    int _jxsID = Convert.ToInt32(cfg[cfg.Selection.Row, 1].ToString());
                    PjxsID = _jxsID;
                    Pyear = Convert.ToInt32(cfg[cfg.Selection.Row, 0].ToString());
                    DataEdit edt = new DataEdit();//save from file edit
                    edt.InsertDetail(tbNameDetail,false);
                    edt.sysStupValue(tbNameDetail);
                    edt.loadData(cfgDetail, tbNameDetail, " where jxsID=" + _jxsID + " and Year=" + Pyear,false);
                    for (int i = 0; i < cfgDetail.Columns.Count; i++)
                    {
                        if (cfgDetail.Columns[i].ColumnName == "Year")
                        {
                            cfgDetail.Columns[i].Format = "#000";
                        }
                    }
                    //求经销商名称
                    string _jxsName = edt.GetAllInfo("select jxsName from base_jxsinfo where jxsID=" + _jxsID);
                    tbDetail.Text = Pyear.ToString() + "年度【" + _jxsName + "】年结折扣明细表";
                    edt.ShowSelectInputText(cfgDetail, tbNameDetail);
                    (cfgDetail.Columns[0]).HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    edt.TextAlignforWPF(cfgDetail, tbNameDetail,false);
                    edt.getShowChinesAndAutoColWith(tbNameDetail, cfgDetail,false);
                    edt.LoadTotalRow(cfgDetail, tbNameDetail,false);
                    this.Cursor = Cursors.Arrow;
                }
                else if (tbName == "MonthMain")
                {////月度销售主表////月度折扣格式：jxsID(0),Year(1),Moth(2), Count_Parts(3),Count_class(4),Count_Company(5)
                    this.Cursor = Cursors.Wait;
                    // In this mode, column 1 is read as the month, column 2 as the jxsID key and
                    // column 0 as the year.
                    int _month = Convert.ToInt32(cfg[cfg.Selection.Row, 1].ToString());
                    PMonth = _month;
                    int _jxsID = Convert.ToInt32(cfg[cfg.Selection.Row, 2].ToString());
                    PjxsID = _jxsID;
                    Pyear = Convert.ToInt32(cfg[cfg.Selection.Row, 0].ToString());
                    DataEdit edt = new DataEdit();//save from file edit
                    edt.InsertDetail(tbNameDetail,false);
                    edt.sysStupValue(tbNameDetail);
                    edt.loadData(cfgDetail, tbNameDetail, " where jxsID=" + _jxsID + " and Year=" + Pyear + " and Moth=" + _month,false);
                    for (int i = 0; i < cfgDetail.Columns.Count; i++)
                    {
                        if (cfgDetail.Columns[i].ColumnName == "Year")
                        {
                            cfgDetail.Columns[i].Format = "#000";
                        }
                    }
                    //求经销商名称
                    string _jxsName = edt.GetAllInfo("select jxsName from base_jxsinfo where jxsID=" + _jxsID);
                    tbDetail.Text = Pyear.ToString() + "年" + _month.ToString() + "月【" + _jxsName + "】月结折扣明细表";
                    edt.ShowSelectInputText(cfgDetail, tbNameDetail);
                    (cfgDetail.Columns[0]).HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    edt.TextAlignforWPF(cfgDetail, tbNameDetail,false);
                    edt.getShowChinesAndAutoColWith(tbNameDetail, cfgDetail,false);
                    edt.LoadTotalRow(cfgDetail, tbNameDetail,false);                    
                    this.Cursor = Cursors.Arrow;
                }
                else if (tbName == "zgModify")
                {
                    this.Cursor = Cursors.Wait;
                    string _djid = cfg[cfg.Selection.Row, 0].ToString();
                    djID = _djid;
                    detailFindText = "";
                    // Joins every column except the first (the document key) and the last, with
                    // two spaces between pairs and none after the final one. For example, with
                    // five columns, i runs 1 to 3 and gives "H1：v1  H2：v2  H3：v3".
                    for (int i = 1; i < cfg.Columns.Count - 1; i++)
                    {
                        if (i == cfg.Columns.Count - 2)
                        {
                            detailFindText = detailFindText + cfg.Columns[i].Header + "：" + cfg[cfg.Selection.Row, i].ToString();
                        }
                        else
                        {
                            detailFindText = detailFindText + cfg.Columns[i].Header + "：" + cfg[cfg.Selection.Row, i].ToString() + "  ";
                        }

                    }
                    DataEdit edt = new DataEdit();//save from file edit
                    // The price-change details pass true for the last argument of each DataEdit
                    // setup and formatting call, where the yearly and monthly details pass false.
                    edt.InsertDetail(tbNameDetail, true);
                    edt.sysStupValue(tbNameDetail);
                    edt.loadData(cfgDetail, tbNameDetail, " where zgID='" + SqlText(_djid) + "'", true);//增加zg过虑
                    tbDetail.Text = "单据编号【" + _djid + "】明细数据";
                    edt.ShowSelectInputText(cfgDetail, tbNameDetail);
                    (cfgDetail.Columns[0]).HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    edt.TextAlignforWPF(cfgDetail, tbNameDetail, true);//红色行
                    edt.getShowChinesAndAutoColWith(tbNameDetail, cfgDetail, true);
                    edt.LoadTotalRow(cfgDetail, tbNameDetail, true);
                    this.Cursor = Cursors.Arrow;
                }
                else if (tbName == "priceModify")
                {
                    this.Cursor = Cursors.Wait;
                    string _djid = cfg[cfg.Selection.Row, 0].ToString();
                    djID = _djid;
                    detailFindText = "";
                    for (int i = 1; i < cfg.Columns.Count - 1; i++)
                    {
                        if (i == cfg.Columns.Count - 2)
                        {
                            detailFindText = detailFindText + cfg.Columns[i].Header + "：" + cfg[cfg.Selection.Row, i].ToString();
                        }
                        else
                        {
                            detailFindText = detailFindText + cfg.Columns[i].Header + "：" + cfg[cfg.Selection.Row, i].ToString() + "  ";
                        }

                    }
                    DataEdit edt = new DataEdit();//save from file edit
                    edt.InsertDetail(tbNameDetail, true);
                    edt.sysStupValue(tbNameDetail);
                    edt.loadData(cfgDetail, tbNameDetail, " where priceID='" + SqlText(_djid) + "'", true);//增加price过虑
                    tbDetail.Text = "单据编号【" + _djid + "】明细数据";
                    edt.ShowSelectInputText(cfgDetail, tbNameDetail);
                    (cfgDetail.Columns[0]).HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    edt.TextAlignforWPF(cfgDetail, tbNameDetail, true);//红色行
                    edt.getShowChinesAndAutoColWith(tbNameDetail, cfgDetail, true);
                    edt.LoadTotalRow(cfgDetail, tbNameDetail, true);
                    this.Cursor = Cursors.Arrow;
                }
                // Shows the detail pane and sizes it: the title row gets a fixed 26 pixels and the
                // detail grid takes the remaining star-sized space.
                cfgDetail.Visibility = System.Windows.Visibility.Visible;
                tbhight.Height = new GridLength(26, GridUnitType.Pixel);
                Detailhight.Height = new GridLength(1, GridUnitType.Star);
            }
        }
    }
}

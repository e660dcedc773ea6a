/*
 * Shows a read-only grid of document header rows and, on double-click, loads the chosen document's
 * detail rows into a second grid below it. Window_Loaded must run first: it derives both table
 * names from the window's Name, restores the saved size, and fills the header grid with a default
 * date filter. cfg_DoubleClick stores the chosen row's id in xsID, which the detail print, preview
 * and export handlers then use. Every print, setup and export action first passes a
 * DataEdit.diagsult check with an action key and returns silently if it fails. Printing reads the
 * active grid filter, so the printout follows what the grid shows.
 */
using C1.WPF.FlexGrid;
using System.Windows.Media.Imaging;
using C1.WPF.Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq.Expressions;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfProductXS_Find.xaml 的交互逻辑
    /// </summary>
    public partial class wpfProductXS_Find : Window
    {
        /// <summary>
        /// Both names stay null until Window_Loaded sets them, and every handler below depends on
        /// them; tbNameDetail is always tbName plus "Detail".
        /// </summary>
        public string tbName; string tbNameDetail;//单据母表名，单据子表名
        /// <summary>
        /// Set only by cfg_DoubleClick; before any double-click, detail print and preview query
        /// with an empty id.
        /// </summary>
        string xsID = "";//发票编号
        public wpfProductXS_Find()
        {
            InitializeComponent();
            
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Takes the part of the window Name before the first underscore, e.g. a Name
            // "ProductXS_Find" gives "ProductXS" and "ProductXSDetail"; a Name without an
            // underscore is used whole.
            tbName = this.Name.Split('_')[0].ToString();//从窗体名得到表名
            tbNameDetail = tbName + "Detail";//从窗体名得到表名
                                             //设置窗体图标
            var uri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(uri);
            //读取窗体大小
            new XmlFileEdit() { TableName = tbName }.ReadXmlFormSizeforWPF(this);
            //加载图片
            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source= new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source= new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source= new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            // Below level 9 the batch barcode button and its trailing separator are taken off the
            // toolbar, so tsSinge_Click cannot be reached from there.
            if (StartValue.ManageType<9){
                toobar1.Items.Remove(tsSinge);//内部条码转换
                toobar1.Items.Remove(toolStripSeparator5);//最后分割斜线
            }
           
            // These DataEdit calls run on the header table before loadData, and the window is
            // registered under its Name and Title.
            DataEdit m=new DataEdit ();
            m.InsertDetail(tbName,false);
            m.sysStupValue(tbName);
            m.InsertIntoQxlist(this.Name,Title);
            loadData();//加载显示数据
        }
        private void loadData()
        {
            DataEdit m = new DataEdit();
            // Columns must exist after this call, because the next lines index Columns[0] and the
            // "DjDateTime" column.
            m.loadData(cfg, tbName, false);//加载显示数据
            m.ShowSelectInputText(cfg, tbName);//加载下拉列表
            cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            m.TextAlignforWPF(cfg, tbName, false);//设置显示列对齐方式
            m.getShowChinesAndAutoColWith(tbName, cfg, false);//设置列头和自动调整宽度
            m.LoadTotalRow(cfg, tbName, false);//增加汇总行和首行条件求和入口
            // The filter is applied before the status bar is updated, so the first count already
            // excludes rows hidden by the date range.
            defaultFind();
            UpdateStatusBar();
            this.IsEnabled = true;
            // Both grids are view-only here; this window never edits rows.
            cfg.IsReadOnly = true;
            cfgDetail.IsReadOnly = true;
        }

        

        #region 状态栏及时调整显示行数

        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }

        private void UpdateStatusBar()
        {
            if (cfg != null && _txtStatus != null)
            {
                // Counts only visible rows, so rows hidden by a filter are left out. With
                // AllowAddNew the new-row placeholder is also visible and is subtracted, e.g. 11
                // visible rows show "共有10行数据！".
                int records = cfg.Rows.Count(r => r.Visible);
                if (cfg.AllowAddNew)
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行" + (records == 1 ? string.Empty : "") + "数据！", records - 1);
                }
                else
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行" + (records == 1 ? string.Empty : "") + "数据！", records);
                }
                
            }
        }
        #endregion
        #region 默认设置过滤时间
        void defaultFind()
        {
            // Works on the filter bound to the "DjDateTime" column; if that column has no filter,
            // only Apply runs.
            var cff = C1FlexGridFilterService.GetFlexGridFilter(cfg);
            var colDjTime = cfg.Columns["DjDateTime"];
            var filter = cff.GetColumnFilter(colDjTime);
            if (filter != null)
            {
                // Value selections are cleared, so the two date conditions below are the only
                // restriction on the column.
                filter.ValueFilter.Clear();
                var cd1 = filter.ConditionFilter.Condition1;
                cd1.Operator = ConditionOperator.GreaterThanOrEqualTo;
                // Builds midnight on the first day of the current month as text and parses it with
                // the current culture; with the second condition, the grid opens showing this
                // month up to now.
                cd1.Parameter = Convert.ToDateTime(DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString()  + "-1 00:00:00");
                var cd2 = filter.ConditionFilter.Condition2;
                cd2.Operator = ConditionOperator.LessThanOrEqualTo;
                cd2.Parameter = Convert.ToDateTime(DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + "-" + DateTime.Now.Day.ToString() + " " + DateTime.Now.ToLongTimeString());//查询条件改成到当天
            }
            // Runs whether or not the column filter was found, so the grid view matches the filter
            // state.
            cff.Apply();
        }
        #endregion
        #region 公用工具条及菜单按键
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {//批量条码转换
            // The dialog receives the header table name and blocks this window until it closes.
            wpfTableSinge sawindow = new wpfTableSinge { tbName = tbName };
            sawindow.ShowDialog();
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {//设置表格
            setup(tbName);
        }

        private void setup(string tbname)
        {//设置表格
            DataEdit dtall = new DataEdit();
            // Each action passes its own key ("FileSetup", "Print", "OutExcel"); a false result
            // ends the action with no message here.
            if (!dtall.diagsult("FileSetup"))
            {
                return;
            }
            wpfSysSetup0 sawindow = new wpfSysSetup0 { TableName = tbname };
            sawindow.ShowDialog();
        }
        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {//打印预览主单及分单界面  
            DataEdit dtall = new DataEdit();
            if (!dtall.diagsult("Print"))
            {
                return;
            }
            ReportPrint rpt1 = new ReportPrint();
            rpt1.TableName = tbName;
            //判断是否设置了打印机
            if (rpt1.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }

            dtall = new DataEdit();
            DataSet ds1 = new DataSet();
            // Both strings come from the grid's active filter: one is a where clause for the
            // query, the other readable text for the report header.
            string strWhere = dtall.GetFilterSQLText(cfg);
            string strFilterText = dtall.GetFilterFindText(cfg);

            // With a filter, the report lists only matching rows and shows the filter text;
            // without one, it lists all rows with an empty caption.
            if (strWhere.Trim().Length > 0)
            {
                //按过滤条件查询显示
                ds1 = dtall.ds(tbName, strWhere, false);
                rpt1.PrintPreview(this.Title, cfg, ds1, "查询内容>>>" + strFilterText, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                //显示全部记录
                ds1 = dtall.ds(tbName, "", false); //显示全部记录
                rpt1.PrintPreview(this.Title, cfg, ds1, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            PageSetup(tbName);
        }
        private void PageSetup(string tbname)
        {
            // The wait cursor stays on while the modal dialog is open and is reset only after
            // ShowDialog returns.
            wpfPageSetup gd = new wpfPageSetup();//描述方法ShowDialog,shows a window as a modal dialog
            this.Cursor = Cursors.Wait;
            gd.TableName = tbname;
            gd.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {//直接打印商品信息表

            DataEdit dtall = new DataEdit();
            if (!dtall.diagsult("Print"))
            {
                return;
            }
            ReportPrint rpt1 = new ReportPrint();
            rpt1.TableName = tbName;
            //判断是否设置了打印机
            if (rpt1.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null,null);
            }

            dtall = new DataEdit();
            DataSet ds1 = new DataSet();
            string strWhere = dtall.GetFilterSQLText(cfg);
            string strFilterText = dtall.GetFilterFindText(cfg);

            if (strWhere.Trim().Length > 0)
            {
                //按过滤条件查询显示
                ds1 = dtall.ds(tbName, strWhere, false);                
                rpt1.Print(this.Title, cfg, ds1, "查询内容>>>" + strFilterText, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                //显示全部记录
                ds1 = dtall.dstbName(tbName, false); //显示全部记录
                rpt1.Print(this.Title, cfg, ds1, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {//退出
            this.Close();
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {//导出Excel
            OutExcel(cfg,tbName);
        }
        private void OutExcel(C1.WPF.FlexGrid.C1FlexGrid cfg,string tbname)
        {//导出数据到Excel
            DataEdit dtall = new DataEdit();
            if (!dtall.diagsult("OutExcel"))
            {
                return;
            }
            // Stops with a message when the grid has no rows at all.
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            ExcelOut eout = new ExcelOut();
            // Exports the grid that was passed in, so the same method serves both the header grid
            // and the detail grid.
            eout.ExcelOut_C1FlexGridforwpf(cfg, false,Title, tbname);
        }

        private void msysSetup_Click(object sender, RoutedEventArgs e)
        {//表格设置
            tsetup_Click(null,null);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {//关闭窗口时保存表格大小，保存值会影响下次打开本表界面时的大小
            // Pairs with the read in Window_Loaded; both use tbName as the key.
            new XmlFileEdit() { TableName = tbName }.SaveXmlFormSizeforWPF(this);
        }

        private void menuopen_Click(object sender, RoutedEventArgs e)
        {//打印预览明细数据
            DataEdit dtall = new DataEdit();
            if (!dtall.diagsult("Print"))
            {
                return;
            }
            ReportPrint rpt1 = new ReportPrint();
            rpt1.TableName = tbNameDetail;
            //判断是否设置了打印机
            if (rpt1.GetPageData("打印机名称").Trim().Length == 0)
            {
                // The printer check and page setup use the detail table's own settings, not the
                // header table's.
                PageSetup(tbNameDetail);
            }

            dtall = new DataEdit();
            DataSet ds1 = new DataSet();
            // Single quotes in xsID are doubled before the id is placed in the where clause, e.g.
            // A'1 becomes 'A''1'.
            ds1 = dtall.ds(tbNameDetail, " where xsID='" + xsID.Replace("'", "''") + "'", false);
            // The report title is the caption that cfg_DoubleClick wrote into tbDetail.
            rpt1.PrintPreview(tbDetail.Text, cfgDetail, ds1, "", "操作员:" + StartValue.TrueName, false);
        }

        private void menupage_Click(object sender, RoutedEventArgs e)
        {
            PageSetup(tbNameDetail);
        }

        private void menusetup_Click(object sender, RoutedEventArgs e)
        {
            setup(tbNameDetail);
        }

        private void menuPrint_Click(object sender, RoutedEventArgs e)
        {//打印输出明细数据
            DataEdit dtall = new DataEdit();
            if (!dtall.diagsult("Print"))
            {
                return;
            }
            ReportPrint rpt1 = new ReportPrint();
            rpt1.TableName = tbNameDetail;
            //判断是否设置了打印机
            if (rpt1.GetPageData("打印机名称").Trim().Length == 0)
            {
                PageSetup(tbNameDetail);
            }

            dtall = new DataEdit();
            DataSet ds1 = new DataSet();
            // Same query as the detail preview, so print and preview list the same rows for the
            // selected document.
            ds1 = dtall.ds(tbNameDetail, " where xsID='" + xsID.Replace("'", "''") + "'", false);
            rpt1.Print(tbDetail.Text, cfgDetail, ds1, "", "操作员:" + StartValue.TrueName, false);
        }

        private void menusexcel_Click(object sender, RoutedEventArgs e)
        {
            OutExcel(cfgDetail,tbNameDetail);
        }
        #endregion

        private void cfg_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (cfg.Rows.Count > 0)
            {
                
                this.Cursor = Cursors.Wait;
                // The value in column 0 of the selected row is taken as the document id and kept
                // in xsID for the detail menu actions.
                string ls1 = cfg[cfg.Selection.Row, 0].ToString();
                xsID = ls1;
                DataEdit uid = new DataEdit();
                // The detail grid is rebuilt on each double-click; its DataEdit calls pass true
                // where the header grid's pass false.
                uid.InsertDetail(tbNameDetail, true);
                uid.sysStupValue(tbNameDetail);

                // Loads only the detail rows whose xsID matches, quoting the id the same way as
                // the print queries.
                uid.loadData(cfgDetail, tbNameDetail, " where xsID='" + xsID.Replace("'", "''") + "'", true);
                uid.ShowSelectInputText(cfgDetail, tbNameDetail);
                cfgDetail.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
                uid.TextAlignforWPF(cfgDetail, tbNameDetail, true);//设置显示列对齐方式
                uid.getShowChinesAndAutoColWith(tbNameDetail, cfgDetail, true);//设置列头和自动调整宽度
                uid.LoadTotalRow(cfgDetail, tbNameDetail, true);//增加汇总行和首行条件求和入口
                this.Cursor = Cursors.Arrow;
                cfgDetail.Visibility = Visibility.Visible;
                string ss = "";
                // Finds the "xsWay" column by name; if none exists, ss stays empty and the caption
                // just leaves that part out.
                for (int i = 0; i < cfg.Columns.Count; i++) {
                    if (cfg.Columns[i].ColumnName=="xsWay")
                    {
                        ss = cfg[cfg.Selection.Row,i].ToString();
                        break;
                    }
                }
                // For example, id "X01" with xsWay text "T" gives "单据编号【X01】T明细数据".
                tbDetail.Text = "单据编号【" + ls1+"】"+ ss + "明细数据";
                // Opens the detail area: a 26-pixel caption row, with the detail grid's row taking
                // a star share of the remaining height.
                tbhight.Height= new GridLength(26, GridUnitType.Pixel);
                Detailhight.Height = new GridLength(1, GridUnitType.Star);
            }
        }
    }
}

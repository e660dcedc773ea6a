/*
 * Shows the rows of the table in tbName whose RepID matches one report in the C1 FlexGrid cfg, and
 * lets the user edit, save, delete, export and print them. On load the window restores its saved
 * size and sets the toolbar icons, then has DataEdit load the filtered rows and format the grid,
 * its total row and column 4. Each toolbar action except page setup and exit first asks
 * DataEdit.diagsult for a permission key and stops if it returns false. Menu handlers forward to
 * the toolbar handlers. Printing queries the table again, using the grid's active filter plus the
 * RepID condition. Callers set RepID, and optionally tbName, before the window loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using System.Collections.Generic;
using C1.WPF.FlexGrid;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfMyReportFindField.xaml 的交互逻辑
    /// </summary>
    public partial class wpfMyReportFindField : Window
    {
        /// <summary>
        /// The report key. It filters the rows loaded and printed, and it is written into column 1
        /// of each row being edited. With the default 0, only rows with RepID=0 are loaded.
        /// </summary>
        public int RepID = 0;
        /// <summary>
        /// The table name passed to every DataEdit, XmlFileEdit, page-setup and print call, so
        /// changing it before showing the window retargets the whole form.
        /// </summary>
        public string tbName = "sys_MyReport";
        public wpfMyReportFindField()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Also runs from mupdate_Click with null arguments as a full reload, so each step here is
        /// repeated on an already loaded grid.
        /// </summary>
        private void wpfMyReportFindField_Loaded(object sender, RoutedEventArgs e)
        {
            #region 图标与数据获取
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
         
            //图标改变
            new XmlFileEdit() { TableName = tbName }.ReadXmlFormSizeforWPF(this);
            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            // Turning on the blank add-new row here matters elsewhere: UpdateStatusBar and
            // tDelete_Click read this flag to leave that placeholder row out of their counts.
            cfg.AllowAddNew = true;

            // Users with ManageType below 9 lose the signature button and its separator from the
            // toolbar.
            if (StartValue.ManageType < 9)
            {//不是系统管理员，管理类型小于9
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            #region 加载数据
            DataEdit de = new DataEdit();
            de.InsertDetail(tbName, false);//增加明细项
            de.sysStupValue(tbName);
            // RepID is concatenated into the where clause, so only the current report's rows reach
            // the grid.
            de.loadData(cfg, tbName, @" where RepID=" + RepID, false);//加载网格数据

            //设置列格式
            cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            //文本居中
            de.TextAlignforWPF(cfg, tbName, false);
            //文本对齐及中文
            de.getShowChinesAndAutoColWith(tbName, cfg, false);
            de.LoadTotalRow(cfg, tbName, false);//读取合计行

            //编辑状态时列类型显示
            string s = "System.String|System.Int32|System.DateTime|System.Boolean";
            string[] ss = s.Split('|');
            // Column 4's converter gets the four .NET type names split from s.
            cfg.Columns[4].ValueConverter = new ColumnValueConverter(ss, false);//类型转换，设置在加载之后

            //更新状态栏合计条目
               UpdateStatusBar();
            #endregion
            #endregion
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// //状态栏显示合计
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {

            UpdateStatusBar();
        }
        /// <summary>
        /// Counts visible rows, which excludes rows hidden by the filter, and subtracts one for the
        /// add-new row when it is enabled. For example, 6 visible rows with AllowAddNew shows 5
        /// rows. Both results of the second placeholder are empty strings.
        /// </summary>
        private void UpdateStatusBar()
        {
            if (cfg != null && _txtStatus != null)
            {
                //可见行
                var coun = cfg.Rows.Count(r => r.Visible);
                if (cfg.AllowAddNew == true)
                {

                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", coun - 1, coun == 1 ? string.Empty : "");//新添加
                }
                else
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", coun, coun == 1 ? string.Empty : "");
                }
            }

        }

        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            new wpfTableSinge() { tbName = tbName }.ShowDialog();
        }

        /// <summary>
        /// Stores the window size under tbName, which the next load reads back through
        /// ReadXmlFormSizeforWPF.
        /// </summary>
        private void wpfMyReportFindField_Closing(object sender, CancelEventArgs e)
        {
            new XmlFileEdit() { TableName = tbName }.SaveXmlFormSizeforWPF(this);
        }
        /// <summary>
        /// Also called with null arguments by the print handlers when no printer name is stored,
        /// and by the menu. The wait cursor covers only the modal dialog.
        /// </summary>
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup wps = new wpfPageSetup();
            this.Cursor = Cursors.Wait;
            wps.TableName = tbName;
            wps.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            // diagsult checks the menu permission named by the key and returns false to abandon
            // the action. The export, print, delete and save handlers use the same pattern with
            // their own keys.
            if (!de.diagsult("FileSetup"))//菜单权限判断
            {
                return;
            }

            wpfSysSetup0 ss = new wpfSysSetup0();
            ss.TableName = tbName;
            ss.ShowDialog();
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (!de.diagsult("OutExcel"))//菜单权限判断
            {
                return;
            }

            if (cfg.Rows.Count == 0)//没有数据
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            ExcelOut p = new ExcelOut();
            p.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title);
        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (!de.diagsult("Print"))//菜单权限判断
            {
                return;
            }
            //判断页面设置是否为空`
            ReportPrint vm = new ReportPrint();
            vm.TableName = tbName;
            // A blank stored printer name opens page setup first. The preview then continues
            // whatever the user did in that dialog.
            if (vm.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            #region 重载数据

            // A count of 1 here is taken as the add-new row alone, so there is nothing to preview.
            if (cfg.Rows.Count == 1)
            {//无数据
                return;
            }
            de = new DataEdit();
            DataSet DS = new DataSet();
            // strWhere is the SQL form of the grid's active filter, and sfind is its readable
            // text, used as a header line. With a filter, the RepID test is appended with "and";
            // without one, a new where clause is built. In both cases column 1's name serves as
            // the report key column.
            string strWhere = de.GetFilterSQLText(cfg);
            string sfind = de.GetFilterFindText(cfg);
            if (strWhere.Trim().Length > 0)
            {//有筛选过滤
                DS = de.ds(tbName, strWhere + " and " + cfg.Columns[1].ColumnName + "=" + RepID, false);
                vm.PrintPreview(this.Title, cfg, DS, "查询内容>>>" + sfind, "操作员:" + StartValue.TrueName, false);
            }
            else
            {//无筛选过滤
                DS = de.ds(tbName, " where " + cfg.Columns[1].ColumnName + "=" + RepID, false);
                vm.PrintPreview(this.Title, cfg, DS, "", "操作员:" + StartValue.TrueName, false);
            }

            #endregion
        }

        /// <summary>
        /// Follows the same steps as tPrintPerive_Click but calls Print instead of PrintPreview.
        /// </summary>
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (!de.diagsult("Print"))//菜单权限判断
            {
                return;
            }
            //判断页面设置是否为空
            ReportPrint vm = new ReportPrint();
            vm.TableName = tbName;
            if (vm.GetPageData("打印机名称").Trim().Length == 0)
            {//未定义打印机名称
                tPageSetup_Click(null, null);
            }
            #region 重载数据

            de = new DataEdit();
            DataSet DS = new DataSet();
            string strWhere = de.GetFilterSQLText(cfg);
            string sfind = de.GetFilterFindText(cfg);
            if (strWhere.Trim().Length > 0)
            {//有筛选过滤
                DS = de.ds(tbName, strWhere + " and " + cfg.Columns[1].ColumnName + "=" + RepID, false);
                vm.Print(this.Title, cfg, DS, "查询内容>>>" + sfind, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                DS = de.ds(tbName, " where " + cfg.Columns[1].ColumnName + "=" + RepID, false);
                vm.Print(this.Title, cfg, DS, "", "操作员:" + StartValue.TrueName, false);
            }
            #endregion
        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {

            // Counts as empty at one row when the add-new placeholder is shown, and at zero rows
            // otherwise.
            if (cfg.AllowAddNew == true)
            {
                if (cfg.Rows.Count == 1)
                {//无数据
                    return;

                }
            }
            else
            {
                if (cfg.Rows.Count == 0)
                {//无数据
                    return;

                }
            }


            // A null in column 0 of the selected row marks the blank new row. That row is skipped
            // before the delete permission is even asked.
            if (cfg[cfg.Selection.Row, 0] == null)//空白行
                return;
            DataEdit de = new DataEdit();
            if (!de.diagsult("Delete"))
                return;

            de = new DataEdit();
            de.DeleteDate(cfg, tbName, "", "");
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (!de.diagsult("Save"))
            {
                return;
            }
            de = new DataEdit();
            // Writes the grid's changes back to tbName.
            de.SaveData(cfg, tbName, false, false, false);
        }

        /// <summary>
        /// The menu handlers pass null arguments to the toolbar handlers, so permission checks and
        /// dialogs live in one place.
        /// </summary>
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

        private void mupdate_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes by running the whole load sequence again, including icon setup and the
            // window size restore.
            wpfMyReportFindField_Loaded(null, null);
        }

        private void cfg_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {//绑定数据
            DataEdit de = new DataEdit();
            // Stamps the current RepID into column 1 before each edit, so new rows belong to this
            // report when saved and load with it next time.
            cfg[cfg.Selection.Row, 1] = RepID;
            de.getShowChinesAndAutoColWith(tbName, cfg, false);
            // Column 0 (myRep) is left as it is: an existing row keeps its key, and SaveData
            // gives a new row the next free key.
            de.LoadTotalRow(cfg, tbName, false);//读取合计行
        }

        private void cfg_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            DataEdit de = new DataEdit();
            // SetupChinesPy runs after every edit. Formula recalculation and the total row refresh
            // happen only when ynDetailTb_jsgs reports formulas for tbName.
            de.SetupChinesPy(cfg, tbName);

            if (de.ynDetailTb_jsgs(tbName, false))
            {//有计算公式
                de.Begin_jsgs(tbName, cfg, false);
                de.LoadTotalRow(cfg, tbName, false);//读取合计行
            }
        }




    }
}

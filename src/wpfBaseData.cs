/*
 * Hosts a generic base-data grid whose database table is named after the window's own Name, kept
 * in tbName. Loading disables the window, restores its saved size and creates the table with a
 * default two-column layout when it is missing. DataEdit then loads data, formatting, totals and
 * column metadata into the cfg grid before the window is re-enabled. Toolbar buttons and their
 * menu twins save, delete, print, preview, export and configure, most of them first passing a
 * check through DataEdit.diagsult. For the table base_xsPrice, saving or deleting a row also adds
 * or drops a matching decimal column on base_cpinfo and priceModifyDetail and keeps their column
 * metadata rows in step.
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

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfBaseData.xaml 的交互逻辑
    /// </summary>
    public partial class wpfBaseData : Window
    {
        /// <summary>
        /// Name of the database table this window edits. It is copied from the window's Name on
        /// load and passed to every DataEdit, XmlFileEdit, ReportPrint and dialog call, so renaming
        /// the window in XAML changes which table is used.
        /// </summary>
        public string tbName;
        public wpfBaseData()
        {
            InitializeComponent();
        }

        private void wpfBaseData_Loaded(object sender, RoutedEventArgs e)
        {
            tbName = this.Name;
            // The window stays disabled for the whole load sequence and is re-enabled only after
            // the status bar has been filled at the end.
            this.IsEnabled = false;
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            XmlFileEdit tx = new XmlFileEdit();
            tx.TableName = tbName;
            // Restores the size that the Closing handler saved under this table name.
            tx.ReadXmlFormSizeforWPF(this);
            //保存按钮
            this.isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            this.idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            this.iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            this.ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            this.iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            this.iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            this.isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            this.iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            this.iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));

           
          
            //1、允许增行
            cfg.AllowAddNew = true;
            //2、如果启动权限小于9时，屏蔽标记和解除标记按钮。
            if (StartValue.ManageType < 9)
            {
                // Users whose StartValue.ManageType is below 9 lose the tsSinge button and its
                // separator, so tsSinge_Click cannot be reached from the toolbar for them.
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            // The numbered steps below run in order against one DataEdit. The table must exist
            // before its field details and settings are inserted, and data must be in cfg before
            // alignment, column widths and totals are applied. A missing table is created with an
            // int primary key testID and a varchar(50) testName.
            DataEdit de = new DataEdit();
            //3、在客户端等级里插入窗体信息
            de.InsertIntoDataClear(tbName, this.Title,false);
            //4、检查表是否存在并创建数据表
            if (de.CheckExistsTable(tbName) == false)
            {
                //testID,testName默认两列表头基本信息
                de.EditData("CREATE TABLE [dbo].[" + tbName + "]([testID] [int] NOT NULL,[testName] [varchar](50) NULL,CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED([testID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]",true);
            }
            //5、检查表明细中是否有字段信息
            de.InsertDetail(tbName,false);
            //6、对该账套加载系统设置参数
            de.sysStupValue(tbName);
            //7、加载数据
            de.loadData(cfg, tbName,false);
            //8、列选中高亮
            de.ShowSelectInputText(cfg, tbName);
            //8.1 第一列居中
            ((RowCol)cfg.Columns[0]).HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            //9、对齐字段信息
           de.TextAlignforWPF(cfg, tbName,false);
            //10、检查字段信息是否有中文意思及列宽度自动根据内容变化
            de.getShowChinesAndAutoColWith(tbName, cfg,false);
            //11、显示合计行
            de.LoadTotalRow(cfg, tbName,false);
            //12、插入调整改列表信息
            de.InsertIntoQxlist(tbName, this.Title);
            //显示记录数
            UpdateStatusBar();
            this.IsEnabled = true;     
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void C1FlexGridFilter_FilterApplied(object sender, System.EventArgs e)
        {
            // UpdateStatusBar counts only visible rows, so recounting after a filter makes the
            // status text match the rows the filter leaves shown.
            this.UpdateStatusBar();
        }
        /// <summary>
        /// 显示记录数
        /// </summary>
        private void UpdateStatusBar()
        {
            // Does nothing until both the grid and the status text block exist. When AllowAddNew
            // is on, the trailing new-row line is also visible, so one is subtracted: 6 visible
            // rows show as 5. The second format argument is empty in both outcomes, so the text
            // carries only the count, with thousands separators from {0:n0}.
            if (this.cfg != null && this._txtStatus != null)
            {
                int cnt = cfg.Rows.Count(r => r.Visible);
                if (cfg.AllowAddNew)
                {
                    this._txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", cnt-1, cnt == 1 ? string.Empty : "");
                }
                else
                {
                    this._txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", cnt, cnt == 1 ? string.Empty : "");
                }
            }
        }

        /// <summary>
        /// SQL字符串常量转义
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal; for example,
            // it's becomes it''s.
            return value.Replace("'", "''");
        }

        /// <summary>
        /// SQL字段名转义
        /// </summary>
        private static string SqlName(string value)
        {
            // Wraps a value as a bracketed SQL identifier and doubles any closing bracket so it
            // stays inside: a]b becomes [a]]b].
            return "[" + value.Replace("]", "]]") + "]";
        }

        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge tss = new wpfTableSinge();
            // The dialog receives the same table name and is shown modally.
            tss.tbName = tbName;
            tss.ShowDialog();
        }

        private void wpfBaseData_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit tx = new XmlFileEdit();
            tx.TableName = tbName;
            // Saves the window size under the table name; ReadXmlFormSizeforWPF reads it back on
            // the next load.
            tx.SaveXmlFormSizeforWPF(this);
        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup wfm = new wpfPageSetup();
            // The wait cursor stays on while the modal page-setup dialog is open and is reset to
            // the arrow once the dialog closes.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            wfm.TableName = tbName;
            wfm.ShowDialog();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            // Here and in the other toolbar handlers, a false result from diagsult for the action
            // key ends the handler without doing anything; the action runs only when it returns
            // true.
            if (de.diagsult("FileSetup") == false)
            { }
            else
            { 
            wpfSysSetup0 wf = new wpfSysSetup0();
            wf.TableName = tbName;
            wf.ShowDialog();
            }
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (de.diagsult("OutExcel") == false)
            { }
            else
            {
             //检查是否有数据
                if (cfg.Rows.Count == 0)
                {
                    MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    // Export goes ahead only when the grid has at least one row. The grid, window
                    // title and table name are passed to the exporter.
                    ExcelOut eo = new ExcelOut();
                    eo.ExcelOut_C1FlexGridforwpf(cfg,false, this.Title, tbName);
                }
            }
        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (de.diagsult("Print") == false)
            { }
            else
            {
                ReportPrint rp = new ReportPrint();
                rp.TableName = tbName;
                //检查打印指令有无设置，没有设置，就打开打印设置页面
                if (rp.GetPageData("打印机名称").Trim().Length == 0)
                {
                    // When no printer is stored in the page settings, page setup opens modally
                    // first. Printing then continues whether or not a printer was chosen.
                    this.tPageSetup_Click(null, null);
                }
                de = new DataEdit();
                DataSet ds1 = new DataSet();
                //先检查是否过滤
                string Fs = de.GetFilterSQLText(cfg);
                // Fs drives the query, while Fs1 is only printed in the header after a fixed
                // prefix. A blank Fs loads the whole table instead.
                string Fs1 = de.GetFilterFindText(cfg);
                if (Fs.Trim().Length > 0)
                {
                    //通过SQL过滤搜索文本
                    ds1 = de.ds(tbName, Fs,false);
                    rp.PrintPreview(this.Title, cfg, ds1, "查询内容>>>" + Fs1, "操作员:" + StartValue.TrueName,false);
                }
                else
                {
                    // An unfiltered preview loads through ds with an empty filter, while
                    // tPrint_Click uses dstbName for the same case.
                    ds1 = de.ds(tbName, "", false);
                    rp.PrintPreview(this.Title, cfg, ds1, "", "操作员:" + StartValue.TrueName,false);
                }
            }
        }

        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (de.diagsult("Print") == false)
            { }
            else
            {
                ReportPrint rp = new ReportPrint();
                rp.TableName = tbName;
                //检查打印指令有无设置，没有设置，就打开打印设置页面
                if (rp.GetPageData("打印机名称").Trim().Length == 0)
                {
                    this.tPageSetup_Click(null, null);
                }
                // Same flow as tPrintPerive_Click, but it ends in Print rather than PrintPreview.
                de = new DataEdit();
                DataSet ds1 = new DataSet();
                //先检查是否过滤
                string Fs = de.GetFilterSQLText(cfg);
                string Fs1 = de.GetFilterFindText(cfg);
                if (Fs.Trim().Length > 0)
                {
                    //通过SQL过滤搜索文本
                    ds1 = de.ds(tbName, Fs,false);
                    rp.Print(this.Title, cfg, ds1, "查询内容>>>" + Fs1, "操作员:" + StartValue.TrueName,false);
                }
                else
                {
                    ds1 = de.dstbName(tbName,false);
                    rp.Print(this.Title, cfg, ds1, "", "操作员:" + StartValue.TrueName,false);
                }
            }
        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {

            //首行判断
            if (cfg.AllowAddNew)
            {
                // With AllowAddNew the grid always holds the new-row line, so a count of 1 means
                // there are no data rows and nothing to delete. Without AllowAddNew, a count of 0
                // means the same thing.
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
            // A selected row whose column 0 is null is left alone.
            if (cfg[cfg.Selection.Row, 0] == null)
            { }
            else
            {
                DataEdit de = new DataEdit();
                //1、 询问意见
                if (de.diagsult("Delete") == false)
                {
                    return;
                }
                de = new DataEdit();
                //2、看是否为价格表，如果是先删除自定义列在表头的折扣率信息
                if (this.Name == "base_xsPrice")
                {
                    // For the price table, column 1 of the selected row names a custom price
                    // column. Its metadata rows are deleted from sys_tbSigneDetail (under
                    // base_cpinfo's tbID) and from sys_tbSigneDetail_Relation (under
                    // priceModifyDetail's tbID), and the column is dropped from both tables. All
                    // of this happens before the row itself is deleted.
                    int tbid = de.gettbSigne_MainID("base_cpinfo", false);
                    de.EditData("delete from sys_tbSigneDetail where tbID=" + tbid + " and fName='" + SqlText(cfg[cfg.Selection.Row, 1].ToString()) + "'",true);
                    de.EditData("ALTER TABLE base_cpinfo DROP COLUMN " + SqlName(cfg[cfg.Selection.Row, 1].ToString()),true);
                    //删除价格调整表
                    tbid = de.gettbSigne_MainID("priceModifyDetail", true);
                    //sys_tbSigneDetail_Relation
                    de.EditData("delete from sys_tbSigneDetail_Relation where tbID=" + tbid + " and fName='" + SqlText(cfg[cfg.Selection.Row, 1].ToString()) + "'",true);
                    de.EditData("ALTER TABLE priceModifyDetail DROP COLUMN " + SqlName(cfg[cfg.Selection.Row, 1].ToString()),true);
                }
                //开始删除
                de.DeleteDate(cfg, tbName, "", "");
            }
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (de.diagsult("Save") == false)
            { }
            else
            {
                //价格表特别处理
                de = new DataEdit();
                // Only the price table needs schema work on save; every other table goes straight
                // to SaveData.
                if (this.Name == "base_xsPrice")
                {
                    //1、首行判断
                    if (cfg.AllowAddNew)
                    {
                        // Same empty-grid check as in tDelete_Click: with AllowAddNew, a single
                        // row is just the new-row line.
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
                    //2、首行
                    de.getFirtRowUpdate(cfg);
                    //3、插入语句代码
                    int index1 =cfg.Selection.Row;
                    DataRowView drv = null;
                    cfg.SelectedIndex = 0;
                    // Commits any cell still being edited, so its value is in the underlying row
                    // before RowState and the row values are read.
                    cfg.FinishEditing();
                    for (int i = 0; i < cfg.Rows.Count; i++)
                    {
                        cfg.SelectedIndex = i;
                        drv = cfg.SelectedItem as DataRowView;
                        // Only rows in the Added state, which are new to the DataTable and not yet
                        // accepted, define new columns. drv is null for grid rows that have no
                        // DataRowView item.
                        if (drv != null && drv.Row.RowState.ToString() == "Added")
                        {
                            //2.1增加自定义列【base_cpinfo】
                            de.EditData("ALTER TABLE base_cpinfo add " + SqlName(drv.Row[1].ToString()) + " [decimal](18, 2) NULL",true);
                            //增加价格修改处理表priceModifyDetail
                            de.EditData("ALTER TABLE priceModifyDetail add " + SqlName(drv.Row[1].ToString()) + " [decimal](18, 2) NULL",true);
                            // Column 1 of the new row becomes the name of the column added as
                            // decimal(18,2) to both base_cpinfo and priceModifyDetail, and column
                            // 2 becomes its display name. The base_cpinfo metadata row with the
                            // highest showXH is fetched as a template.
                            int n = de.gettbSigne_MainID("base_cpinfo",false);
                            DataTable tbale = de.getTable("select tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay from sys_tbSigneDetail where tbID=" + n + " and showXH=(select max(showXH) from sys_tbSigneDetail where tbID=" + n + ")");
                            string st = "";
                            // Builds the VALUES list by position over the 13 selected columns.
                            // tbID, fWS, fJSType, fAlign and TotalWay are copied from the
                            // template; showXH is set one higher; fName and fShowName come from
                            // the new row; fDataType is System.Decimal; fShowBool, fAllowNull and
                            // fAllowEdit are 1 and fUnique is 0. Text columns go in single quotes
                            // and the rest go in bare. Example: a template at showXH 7 yields a
                            // new row at 8.
                            for (int j = 0; j < tbale.Columns.Count; j++)
                            {
                                if (j == 0)
                                {
                                    st = tbale.Rows[0][j].ToString() + ",";
                                }
                                else if(j==1)
                                {
                                    // showXH is parsed from text and incremented, so the new
                                    // column takes the next display position.
                                    st = st+ (Convert.ToInt32(tbale.Rows[0][j].ToString()) + 1).ToString() + ",'";
                                }
                                else if (j == 2)
                                {
                                    st = st + SqlText(drv.Row[1].ToString()) + "','";
                                }
                                else if (j == 3)
                                {
                                    st = st + SqlText(drv.Row[2].ToString()) + "','";
                                } 
                                else if (j == 4)
                                {
                                    st = st +"System.Decimal',";
                                } 
                                else if (j == 5)
                                {
                                    st = st + tbale.Rows[0][j].ToString() + ",'";
                                }
                                else if (j == 6)
                                {
                                    st = st + tbale.Rows[0][j].ToString() + "',";
                                } 
                                else if (j == 7)
                                {
                                    st = st +"1,'";
                                } else if (j == 8)
                                {
                                    st = st + tbale.Rows[0][j].ToString() + "',";
                                } 
                                else if (j == 9)
                                {
                                    st = st +"1,";
                                } 
                                else if (j == 10)
                                {
                                    st = st +"0,";
                                } 
                                else if (j == 11)
                                {
                                    st = st +"1,'";
                                }
                                else if (j == tbale.Columns.Count-1)
                                {
                                    // Index 12, the last of the 13 selected columns, is TotalWay;
                                    // it closes the quote opened after fAllowEdit.
                                    st = st + tbale.Rows[0][j].ToString() + "'";
                                }
                            }

                            // Stores the metadata for the new base_cpinfo column.
                            de.EditData("insert into sys_tbSigneDetail(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) values (" + st + ")",true);
                            
                            st = "";
                            // The same template build repeats for priceModifyDetail, this time
                            // taking tbID and the highest-showXH row from
                            // sys_tbSigneDetail_Relation.
                            n = de.gettbSigne_MainID("priceModifyDetail",true);
                             tbale = de.getTable("select tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay from sys_tbSigneDetail_Relation where tbID=" + n + " and showXH=(select max(showXH) from sys_tbSigneDetail_Relation where tbID=" + n + ")");
                            for (int j = 0; j < tbale.Columns.Count; j++)
                            {
                                if (j == 0)
                                {
                                    st = tbale.Rows[0][j].ToString() + ",";
                                }
                                else if (j == 1)
                                {
                                    st = st + (Convert.ToInt32(tbale.Rows[0][j].ToString()) + 1).ToString() + ",'";
                                }
                                else if (j == 2)
                                {
                                    st = st + SqlText(drv.Row[1].ToString()) + "','";
                                }
                                else if (j == 3)
                                {
                                    st = st + SqlText(drv.Row[2].ToString()) + "','";
                                }
                                else if (j == 4)
                                {
                                    st = st + "System.Decimal',";
                                }
                                else if (j == 5)
                                {
                                    st = st + tbale.Rows[0][j].ToString() + ",'";
                                }
                                else if (j == 6)
                                {
                                    st = st + tbale.Rows[0][j].ToString() + "',";
                                }
                                else if (j == 7)
                                {
                                    st = st + "1,'";
                                }
                                else if (j == 8)
                                {
                                    st = st + tbale.Rows[0][j].ToString() + "',";
                                }
                                else if (j == 9)
                                {
                                    st = st + "1,";
                                }
                                else if (j == 10)
                                {
                                    st = st + "0,";
                                }
                                else if (j == 11)
                                {
                                    st = st + "1,'";
                                }
                                else if (j == tbale.Columns.Count - 1)
                                {
                                    st = st + tbale.Rows[0][j].ToString() + "'";
                                }
                            }
                            de.EditData("insert into sys_tbSigneDetail_Relation(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) values (" + st + ")",true);
                            st = "";
                        }

                    }
                    cfg.SelectedIndex = index1;
                }
                //2、开始保存
                de.SaveData(cfg, tbName,false, false,false);
            }
        }

        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            // Each menu handler forwards to its toolbar handler with null arguments. The toolbar
            // handlers never read sender or e, so this behaves like a click.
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
            // Refresh reruns the entire load sequence, which reloads the grid from the table and
            // restores the saved window size.
            this.wpfBaseData_Loaded(null, null);
        }

        private void cfg_BeginningEdit(object sender, CellEditEventArgs e)
        {
                   //开始编辑
            //1、高亮显示当前选择行
            DataEdit de = new DataEdit();
            // On each edit start, the highlight, column widths and total row are recomputed from
            // the grid's current contents.
            de.ShowSelectInputText(cfg,tbName);
            //2、【根据内容自动调整】根据选中行的内容，将该列列宽设置最大
            de.getShowChinesAndAutoColWith(tbName, cfg,false);
            //3、如果内容有变，则需要重新totalrow合计
            de.LoadTotalRow(cfg, tbName,false);

        }

        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {
        //自动输入经手人
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                // After an edit in any column, the row being edited is stamped: every column whose
                // name contains UserName gets StartValue.TrueName, and every column containing
                // UpdateTime gets the current local time as text.
                string str = cfg.Columns[i].ColumnName;
                if (str.Contains("UserName"))
                {
                    cfg[cfg.Selection.Row, i] = StartValue.TrueName;
                }
                //自动输入制单时间
                if (str.Contains("UpdateTime"))
                {
                    cfg[cfg.Selection.Row, i] = DateTime.Now.ToString();
                }
            }
            //如果是最下面插入行，如果这里是日期为空则自动插入日期
            if (cfg.Selection.Row == cfg.Rows.Count - 2)
            {
                // Rows.Count - 2 is the last data row when the new-row line sits at the bottom.
                // With 6 rows, editing row 4 fills any blank DjDateTime column with the current
                // time.
                for (int i = 0; i < cfg.Columns.Count; i++)
                {
                    string str = cfg.Columns[i].ColumnName;
                    if (str.Contains("DjDateTime"))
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
                            // Reached when the cell holds null and ToString throws, so an unset
                            // date is filled the same way as a blank one.
                            cfg[cfg.Selection.Row, i] = DateTime.Now.ToString();
                        }
                    }
                }
            }
            //1、判断是否业务表，如果业务表，就置零
            DataEdit de = new DataEdit();
            // SetupChinesPy runs after every edit. The formula pass and the total-row reload run
            // only when ynDetailTb_jsgs returns true for this table.
            de.SetupChinesPy(cfg, tbName);
            //begin初始全零
            if (de.ynDetailTb_jsgs(tbName,false))
            {
                de.Begin_jsgs(tbName, cfg, false);
                //2、计算合计行信息,耗时间
                de.LoadTotalRow(cfg, tbName,false);
            }
        }


    }
}

/*
 * Edits the sys_ComboxInput table in grid cfg, where each row links a combo-box field to the table
 * and columns it takes its values from. On load it restores the window size, fills cfgLeftTop from
 * sys_tbSigneMain and cfgLeftBottom from sys_tbSigneMain_Relation, creates sys_ComboxInput if it
 * does not exist, and loads it into cfg. Clicking a row in either left grid lists that table's
 * fields as "name|display" in tbFieldList and sets ynRelationBool to record which grid is the
 * source. The context-menu buttons and cfg_BeginningEdit then copy the chosen table name and field
 * names into cfg by column position. Save, delete, print, export and setup each pass a
 * DataEdit.diagsult permission check before doing any work.
 */
using System;
using System.Collections.Generic;
using C1.WPF.FlexGrid;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfComboxInput.xaml 的交互逻辑
    /// </summary>
    public partial class wpfComboxInput : Window
    {
        /// <summary>
        /// Records which left grid supplies the source table name: false means cfgLeftTop and true
        /// means cfgLeftBottom. cfg_BeginningEdit, curbpym_Click and curbpymshow_Click read it, so
        /// it must match the grid whose fields are shown in tbFieldList.
        /// </summary>
        bool ynRelationBool = false;

        public wpfComboxInput()
        {
            InitializeComponent();
        }
         /// <summary>
        /// 作用表名
        /// </summary>
        public string tbName = "sys_ComboxInput";

        /// <summary>
        /// Also called by mupdate_Click with null arguments, so every step here must be safe to
        /// rerun: it reloads all three grids and re-reads the window size.
        /// </summary>
        private void wpfComboxInput_Loaded(object sender, RoutedEventArgs e)
        {
            this.Icon = BitmapFrame.Create(new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute));

            // The size and position are stored under tbName, the same key that
            // wpfComboxInput_Closing saves under, so the two must use the same name.
            XmlFileEdit xf = new XmlFileEdit();//读取窗体大小和位置
            xf.TableName = this.tbName;
            xf.ReadXmlFormSizeforWPF(this);

            //设置按钮图
            isave.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            
            //增加新行
            cfg.AllowAddNew = true;
             
            // The signing button and its separator are removed unless ManageType is 9 or higher,
            // so only those users can reach tsSinge_Click.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            
            // The two left grids are lookup sources only; a click on one of their rows fills
            // tbFieldList with that table's fields.
            DataEdit data = new DataEdit();
            //sys_tbSigneMain上面
            data.loadData(cfgLeftTop, "sys_tbSigneMain", false);//装载数据
            // Every column from index 3 onward is hidden after auto-width, so only the first three
            // columns show. For example, a grid with 5 columns hides indices 3 and 4.
            data.getShowChinesAndAutoColWith("sys_tbSigneMain", cfgLeftTop, false);//取得显示列替代后再自动列宽
            
            //隐藏某列
            for (int RowCount = 3; RowCount <cfgLeftTop.Columns.Count; RowCount++)
            {
                 cfgLeftTop.Columns[RowCount].Visible = false;
            }

            //sys_tbSigneMain_Relation下面
            data.loadData(cfgLeftBottom, "sys_tbSigneMain_Relation", false);//装载数据
            data.getShowChinesAndAutoColWith("sys_tbSigneMain_Relation", cfgLeftBottom, false);//取得显示列替代后再自动列宽
            //隐藏某列
            for (int RowCount = 3; RowCount <cfgLeftBottom.Columns.Count; RowCount++)
            {
                 cfgLeftBottom.Columns[RowCount].Visible = false;
            }
            

            //如果没有数据表，那么就创建
            if (!data.CheckExistsTable(tbName))
            {
                // comID is a plain int primary key with no IDENTITY, so each saved row needs its
                // own unique comID.
                data.EditData("CREATE TABLE [dbo].[sys_ComboxInput]([comID] [int] NOT NULL,[tbName] [varchar](50) NULL,[ComboxFieldName] [varchar](50) NULL,[SelectedValuePath] [varchar](50) NULL,[DisplayMemberPath] [varchar](50) NULL,[SelectedTableName] [varchar](50) NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](10) NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_sys_ComboxInput] PRIMARY KEY CLUSTERED ([comID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);
            }
            
            
            // The settings record for tbName has to exist before sysStupValue reads it, and both
            // run before loadData and the alignment and total-row calls that follow.
            data.InsertDetail(tbName, false); //判断初始设置里tbname是否存在，如果不存在就增加此表记录
            data.sysStupValue(tbName);//把初始设置里的值赋值给处理类中的备用设置属性
            data.loadData(cfg, tbName, false);//装载数据
            
             //设置列属性
            ((RowCol)cfg.Columns[0]).HorizontalAlignment = System.Windows.HorizontalAlignment.Center;//对齐
            
            data.TextAlignforWPF(cfg, tbName, false);//自动设置对齐
            
            data.getShowChinesAndAutoColWith(tbName, cfg, false);//取得显示列替代后再自动列宽
            data.LoadTotalRow(cfg, tbName, false); //第一行和最后行初始化，以便有些列统计总数

            // Runs after loading so the row count matches the freshly loaded grid.
            UpdateStatusBar();//状态栏处理
        }
        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region 状态栏处理
        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }
        /// <summary>
        /// 状态栏处理
        /// </summary>
        private void UpdateStatusBar()
        {
            // Guards against the status bar being refreshed before the grid or text block exists.
            if (cfg != null && _txtStatus != null)
            {
                int n = cfg.Rows.Count(r => r.Visible);//计算显示行数

                //是否允许增加新行
                if (cfg.AllowAddNew)
                {
                    // With AllowAddNew the blank new-row line counts as a visible row, so one is
                    // subtracted. For example, 6 visible rows gives "共有5行数据！". Argument {1} is an
                    // empty string in both branches, so it adds nothing to the text.
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", n - 1, n == 1 ? string.Empty : "");
                }
                else
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", n, n == 1 ? string.Empty : "");
                }
            }
        }
        #endregion

        /// <summary>
        /// Opens the signing setup dialog for this window's table. Its button only remains when
        /// ManageType is at least 9.
        /// </summary>
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge ws = new wpfTableSinge();
            ws.tbName = tbName;
            ws.ShowDialog();             
        }
        /// <summary>
        /// 关闭窗体前执行
        /// </summary>        
        private void wpfComboxInput_Closing(object sender, CancelEventArgs e)
        {
            //记忆窗体大小和位置
            XmlFileEdit xf = new XmlFileEdit();
            xf.TableName = this.tbName;
            // Saves under tbName so that the next wpfComboxInput_Loaded restores this same size
            // and position.
            xf.SaveXmlFormSizeforWPF(this);
        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            
            wpfPageSetup wp = new wpfPageSetup();
            // The wait cursor stays set while the modal dialog is open and is restored only after
            // ShowDialog returns.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            wp.TableName = tbName;
            wp.ShowDialog();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit data = new DataEdit();
            // diagsult is given an action key ("FileSetup", "OutExcel", "Print", "Delete",
            // "Save"); a false result ends the handler with no further work.
            if (!data.diagsult("FileSetup"))
            {
                return;
            }
            var wp = new wpfSysSetup0();//初始设置
            wp.TableName = tbName;
            wp.ShowDialog();            
        }        

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit data = new DataEdit();
            if (!data.diagsult("OutExcel"))
            {
                return;
            }
            
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return;
            }
            ExcelOut excel = new ExcelOut();
            excel.ExcelOut_C1FlexGridforwpf(cfg, false , this.Title);
        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit data = new DataEdit();
            if (!data.diagsult("Print"))
            {
                return;
            }

            ReportPrint rp = new ReportPrint();

            rp.TableName = tbName;
            // When no printer name is stored, page setup opens first. Printing then continues
            // whatever the user does in that dialog.
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }

            data = new DataEdit();
            DataSet ds = new DataSet();
            // The DataSet created just above is replaced by the one that dstbName returns for
            // tbName.
            ds = data.dstbName(tbName, false);
            rp.PrintPreview(this.Title,cfg, ds , this.Title, "操作员:" + StartValue.TrueName, false);
        }

        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit data = new DataEdit();
            if (!data.diagsult("Print"))
            {
                return;
            }

            ReportPrint rp = new ReportPrint();

            
            rp.TableName = tbName;
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }

            data = new DataEdit();
            DataSet ds = new DataSet();
            ds = data.dstbName(tbName, false);
            rp.Print(this.Title, cfg, ds, this.Title, "操作员:" + StartValue.TrueName, false);

        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            //是否允许增加新行时
            if (cfg.AllowAddNew)
            {
                // With AllowAddNew, a single row can only be the blank new-row line, so there is
                // nothing to delete. Without it, the check is for an empty grid.
                if (cfg.Rows.Count == 1)
                {
                    return;//退出
                }
            }
            else
            {
                if (cfg.Rows.Count == 0)
                {
                    return;//退出
                }
            }
            // A selected row whose first cell is null, such as the blank new-row line, ends the
            // delete before the permission prompt appears.
            if (cfg[cfg.Selection.Row, 0] == null)
            {
                return;
            }
            DataEdit data = new DataEdit();
            if (!data.diagsult("Delete"))
            {
                return;
            }
            data = new DataEdit();
            data.DeleteDate(cfg, tbName, "", "");          
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit data = new DataEdit();
            if (!data.diagsult("Save"))
            {
                return;
            }
            data = new DataEdit();
            data.SaveData(cfg, tbName, false, false, false);////参数false, false, false表示不能缺 不能重复 不显示保存后信息
        }

        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            // The menu handlers forward with null arguments; the toolbar handlers never read
            // sender or e.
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
            // Reruns the whole load, which refreshes all three grids from the database.
            wpfComboxInput_Loaded(null, null);
        }


        #region 编辑处理
        /// <summary>
        /// 开始编辑单元格时发生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cfg_BeginningEdit(object sender, CellEditEventArgs e)
        {
           
           //判断是否有数据源
            if (tbFieldList.Items.Count <= 0)
            {
                // tbFieldList is empty until a row in one of the left grids has been clicked, and
                // in that case the edit starts without any automatic fill.
                return;
            }
            // ynRelationBool is set by the last click on cfgLeftTop (false) or a filled
            // cfgLeftBottom (true), and the source grid read here depends on it.
            if (ynRelationBool)
            {
             // Each time a cell edit starts, cfg column 1 of the edited row is overwritten with
             // column 1 of the selected row in the source grid. That is the same value
             // curbpym_Click writes into column 5.
             cfg[cfg.Selection.Row, 1] = cfgLeftBottom[cfgLeftBottom.Selection.Row, 1].ToString();
              
            }
            else
            {
                cfg[cfg.Selection.Row, 1] = cfgLeftTop[cfgLeftTop.Selection.Row, 1].ToString();
            }
            //处理自动数据

            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (cfg.Columns[i].ColumnName == "UserName")
                {
                    // UserName and UpdateTime are found by column name rather than by index, so
                    // they are stamped wherever those columns sit.
                    cfg[cfg.Selection.Row, i] = StartValue.TrueName;//录入人员
                }
                //更新日期
                else if (cfg.Columns[i].ColumnName == "UpdateTime")
                {
                    cfg[cfg.Selection.Row, i] = DateTime.Now.ToString();//更新日期
                }

            }

            //是倒数第二行时
            if (cfg.Selection.Row == cfg.Rows.Count - 2)
            {
                // Only the second-to-last row also gets DjDateTime, meaning the last row above the
                // new-row line. For example, with Rows.Count 7 the edited row must be index 5.
                for (int i = 0; i < cfg.Columns.Count; i++)
                {
                    //操作日期
                    if (cfg.Columns[i].ColumnName == "DjDateTime")
                    {
                        cfg[cfg.Selection.Row, i] = DateTime.Now.ToString();//操作日期
                    }

                }
            }

            //取得显示列替代后再自动列宽
            DataEdit data2 = new DataEdit();
            // Runs again on every edit start so that column captions, widths and total rows stay
            // current after the values written above.
            data2.getShowChinesAndAutoColWith(tbName, cfg, false);
            data2.LoadTotalRow(cfg, tbName, false); //第一行和最后行初始化，以便有些列统计总数

        }

        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {
            DataEdit data = new DataEdit();
            // A recalculation through Begin_jsgs and a total-row refresh happen only when
            // ynDetailTb_jsgs reports that the table has them configured.
            if (data.ynDetailTb_jsgs(tbName, false))
            {
                data.Begin_jsgs(tbName, cfg, false);
                data.LoadTotalRow(cfg, tbName, false); //第一行和最后行初始化，以便有些列统计总数
            }

        }
        #endregion

        #region sys_tbSigne的左边cfg鼠标 数据处理
        private void cfgLeftTop_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The flag is set before the try block, so even if loading fails the top grid counts
            // as the source.
            ynRelationBool = false;
            try
            {
                DataEdit data = new DataEdit();
                // Column 1 of the selected row gives the table whose ID is looked up; the false
                // argument selects the main tables, and cfgLeftBottom_Click passes true for the
                // relation tables.
                int mID = data.gettbSigne_MainID(cfgLeftTop[cfgLeftTop.Selection.Row, 1].ToString(),false );
                DataTable ds = new DataTable();
                // The fields come back in showXH order, and each is added as "fName|fShowName";
                // the button handlers keep only the part before '|'.
                ds = data.getTable("select fName,fShowName from sys_tbSigneDetail where tbID=" + mID + " order by showXH");

                if (tbFieldList.Items.Count > 0)
                {
                    // The list is cleared first so that fields from a previously clicked table do
                    // not mix with the new ones.
                    tbFieldList.Items.Clear();
                }
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    tbFieldList.Items.Add(ds.Rows[i][0].ToString()+"|"+ds.Rows[i][1].ToString());
                }
            }
            catch (Exception x)
            {
                // Any failure in the lookup shows the full exception text instead of closing the
                // window.
                MessageBox.Show(x.ToString());
            }
        }

        
        /// <summary>
        /// The three context-menu buttons are enabled only while tbFieldList has items to choose
        /// from.
        /// </summary>
        private void tbFieldList_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {

            if (tbFieldList.Items.Count <= 0)
            {
                setupbuttonEnabled(false);
            }
            else
            {
                setupbuttonEnabled(true);
            }

        }

        private void setupbuttonEnabled(bool bl)
        {
            curbpym.IsEnabled = bl;//内部名称
            curbpcomfield.IsEnabled = bl;//字段名称
            curbpymshow.IsEnabled = bl;//显示名称
           
        }

        private void cfgLeftBottom_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Nothing is loaded when the relation grid has no rows, and ynRelationBool is then
            // left as it was.
            if (cfgLeftBottom.Rows.Count > 0)
            {
                ynRelationBool = true;
                DataEdit data = new DataEdit();
                int mID = data.gettbSigne_MainID(cfgLeftBottom[cfgLeftBottom.Selection.Row, 1].ToString(), true);
                DataTable ds = new DataTable();
                // Same as cfgLeftTop_Click, but it reads the relation detail table, so field lists
                // from the two sources never mix.
                ds = data.getTable("select fName,fShowName from sys_tbSigneDetail_Relation where tbID=" + mID + " order by showXH");

                if (tbFieldList.Items.Count > 0)
                {
                    tbFieldList.Items.Clear();
                }
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    tbFieldList.Items.Add(ds.Rows[i][0].ToString() + "|" + ds.Rows[i][1].ToString());
                }
            }
        }
        #endregion

        /// <summary>
        /// Puts the source table name in cfg column 5 and the chosen field in column 3, the
        /// positions that line up with SelectedTableName and SelectedValuePath in the CREATE TABLE
        /// column order. For example, an item "ID|编号" writes "ID".
        /// </summary>
        private void curbpym_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                string fName = tbFieldList.SelectedItem.ToString().Split('|')[0].ToString();
                if (ynRelationBool)
                {
                    cfg[cfg.Selection.Row,5] = cfgLeftBottom[cfgLeftBottom.Selection.Row, 1].ToString();
                }
                else
                {
                    cfg[cfg.Selection.Row,5] = cfgLeftTop[cfgLeftTop.Selection.Row, 1].ToString();
                }
                cfg[cfg.Selection.Row, 3] = fName;
            }
            catch
            {
                // With no item selected, SelectedItem is null and the call throws; the catch turns
                // that into this prompt. Any other failure inside the try, such as an out-of-range
                // column, also ends here.
                MessageBox.Show("还没有选择项目，请选择后继续！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Same as curbpym_Click, except that the field name goes into column 4, the
        /// DisplayMemberPath position in the CREATE TABLE column order.
        /// </summary>
        private void curbpymshow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fName = tbFieldList.SelectedItem.ToString().Split('|')[0].ToString();
                if (ynRelationBool)
                {
                    cfg[cfg.Selection.Row,5] = cfgLeftBottom[cfgLeftBottom.Selection.Row, 1].ToString();
                }
                else
                {
                    cfg[cfg.Selection.Row, 5] = cfgLeftTop[cfgLeftTop.Selection.Row, 1].ToString();
                }
                cfg[cfg.Selection.Row, 4] = fName;
            }
            catch
            {
                MessageBox.Show("还没有选择项目，请选择后继续！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Writes only the field name into column 2, the ComboxFieldName position; unlike the other
        /// two buttons it leaves column 5 unchanged.
        /// </summary>
        private void curbpcomfield_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                cfg[cfg.Selection.Row, 2] = tbFieldList.SelectedItem.ToString().Split('|')[0].ToString();
            }
            catch
            {
                MessageBox.Show("还没有选择项目，请选择后继续！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
        }

        
        
    }
}

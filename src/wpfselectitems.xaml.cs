/*
 * Lets a user build SELECT statements from stored field lists and keep them in grid rows backed by
 * a database table. On load it restores the window's saved size, fills two left-hand grids with
 * main and relation table lists, creates the backing table if it is missing, and fills the main
 * grid cfg. Clicking a left grid fills tbFieldList with one check box per field and records in
 * ynRelationBool which grid was clicked. The curbpym command then turns the checked fields into
 * SQL text, which can be written into the selected cfg row or previewed. Toolbar and menu actions
 * pass a DataEdit.diagsult permission check before doing their work.
 */
using C1.WPF.FlexGrid;
using ColorFont;
using Microsoft.Win32;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfSelectItems.xaml 的互動邏輯
    /// </summary>
    public partial class wpfSelectItems : Window
    {
        /// <summary>
        /// Shared key for this window: it names the backing table and the saved window-size entry,
        /// and it is passed to the signing, page setup, print and setup dialogs.
        /// </summary>
        public string tbName = "sys_SelectItems";

        /// <summary>
        /// Set to false by cfgLeftTop_Click and to true by cfgLeftBottom_Click; curbpym_Click reads
        /// it to choose which left grid's selected row supplies the table name. Before any click it
        /// stays false, so the top grid is used.
        /// </summary>
        private bool ynRelationBool = false;



        public wpfSelectItems()
        {
            InitializeComponent();
        }
        #region 窗口加载时初始化
        /// <summary>
        /// Also run by mupdate_Click with null arguments to reload everything; it never reads
        /// sender or e, so that call works.
        /// </summary>
        private void wpfSelectItems_Loaded(object sender, RoutedEventArgs e)
        {
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);


            //加载上回关闭时的大小 位置
            XmlFileEdit iXmlsys = new XmlFileEdit() { TableName = tbName };
            // Reads back the size and position that wpfSelectItems_Closing saves under the same
            // tbName.
            iXmlsys.ReadXmlFormSizeforWPF(this);

            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));


            // Turning on the add-new row puts a blank placeholder row in cfg, which
            // UpdateStatusBar and tDelete_Click account for when counting data rows.
            cfg.AllowAddNew = true;
            // Only users whose ManageType is 9 or higher keep the signing button and its
            // separator.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            DataEdit ide = new DataEdit();
            ide.loadData(cfgLeftTop, "sys_tbSigneMain", false);
            ide.getShowChinesAndAutoColWith("sys_tbSigneMain", cfgLeftTop, false);
            int i2;
            // Only columns 0 to 2 stay visible; with 6 columns, indexes 3, 4 and 5 are hidden.
            // Column 1 of these grids is later read as the table name.
            for (i2 = 3; i2 < cfgLeftTop.Columns.Count; i2++)
            {
                cfgLeftTop.Columns[i2].Visible = false;//隐藏 排序码 ID 编码
            }
            ide.loadData(cfgLeftBottom, "sys_tbSigneMain_Relation", false);
            ide.getShowChinesAndAutoColWith("sys_tbSigneMain_Relation", cfgLeftBottom, false);
            for (i2 = 3; i2 < cfgLeftBottom.Columns.Count; i2++)
            {
                cfgLeftBottom.Columns[i2].Visible = false;//隐藏 排序码 ID 编码
            }
            //判断表是否存在，不存在用这个参数新建表 
            if (!ide.CheckExistsTable(tbName))
            {
                // The table is keyed on SelectID and stores the SQL text in SelectSQL (500
                // characters at most). WriteSQLText_Click writes into grid column index 2, so keep
                // that in mind before reordering these columns.
                string strsql = "CREATE TABLE [dbo].[" + tbName + "](";
                strsql = strsql + "[SelectID] [int] NOT NULL,";
                strsql = strsql + "[tbName] [varchar](50) NULL,";
                strsql = strsql + "[SelectSQL] [varchar](500) NULL,";

                strsql = strsql + "[UpdateTime] [datetime] NULL,";
                strsql = strsql + "[UserName] [varchar](10) NULL,";
                strsql = strsql + "[DjDateTime] [datetime] NULL,";


                strsql = strsql + "CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED";
                strsql = strsql + "([SelectID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]";
                strsql = strsql + ") ON [PRIMARY]";
                // Runs only when the table does not exist yet, so editing this definition has no
                // effect on a table that is already there.
                ide.EditData(strsql, true);
            }
            ide.InsertDetail(tbName, false);
            ide.sysStupValue(tbName);
            ide.loadData(cfg, tbName, false);
            cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;//排序码列居中对齐
            ide.TextAlignforWPF(cfg, tbName, false);//设置列对齐方式

           ide.getShowChinesAndAutoColWith(tbName, cfg, false);
           ide.LoadTotalRow(cfg, tbName, false);

             // Called last, after cfg is filled, so the count reflects the loaded rows.
             UpdateStatusBar();
        }
        #endregion

        #region 退出窗口，关闭程序
        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion


        #region 状态栏数值填入
        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }

        /// <summary>
        /// Counts the visible rows, so filtered-out rows are left out. When the add-new placeholder
        /// is on, one is subtracted: 5 visible rows, including the placeholder, show as 4. The null
        /// check covers events that fire before the controls exist.
        /// </summary>
        private void UpdateStatusBar()
        {
            if (cfg != null && _txtStatus != null)
                {
                    int itemCount = cfg.Rows.Count(r => r.Visible);
                    if (cfg.AllowAddNew)
                    {
                        _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", itemCount - 1, itemCount == 1 ? string.Empty : "");
                    }
                    else
                    {
                        _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", itemCount, itemCount == 1 ? string.Empty : "");
                    }
                }
        }
        #endregion

        #region 打开单据设置窗口
        /// <summary>
        /// Opens the signing settings for tbName as a modal dialog. The button is removed on load
        /// for users below ManageType 9.
        /// </summary>
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge ifrm = new wpfTableSinge { tbName = tbName };
            ifrm.ShowDialog();
        }
        #endregion

        #region 窗口关闭时，保存上回关闭时的大小 位置
        /// <summary>
        /// Saves the current size and position under tbName, so the next Loaded call can restore
        /// them.
        /// </summary>
        private void wpfSelectItems_Closing(object sender, CancelEventArgs e)
        {
            XmlFileEdit iXmlsys = new XmlFileEdit() { TableName = tbName };
            iXmlsys.SaveXmlFormSizeforWPF(this);
        }
        #endregion

        #region 打开页面设置窗口
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup frm = new wpfPageSetup();
            // The wait cursor stays until the modal dialog returns and is then set back to the
            // arrow.
            this.Cursor = Cursors.Wait;
            frm.TableName = tbName;
            frm.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }
        #endregion

        #region 预览打印
        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {//预览打印
            DataEdit iDiagsu = new DataEdit();
            // diagsult takes an action key such as "Print"; a false result ends the handler
            // without doing anything.
            if (!iDiagsu.diagsult("Print"))
            {
                return;
            }

            //打印数据加载
            ReportPrint print = new ReportPrint();
            print.TableName = tbName;//页面设置的表名
            // If no printer name is stored, the page setup dialog opens first. The preview then
            // goes ahead whatever the user did in that dialog.
            if (print.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            DataEdit iDataEdit = new DataEdit();
            DataSet ds = new DataSet();
            // The empty DataSet made on the line above is replaced by the data loaded for tbName.
            ds = iDataEdit.dstbName(tbName, false);
            print.PrintPreview(Title, cfg, ds, this.Title, "操作员:" + StartValue.TrueName, false);
        }
        #endregion

        #region 窗体设置内容
        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit iDiagsu = new DataEdit();
            if (!iDiagsu.diagsult("FileSetup"))
            {
                return;
            }
            wpfSysSetup0 ifrmSysSetup = new wpfSysSetup0 { TableName = tbName };
            ifrmSysSetup.ShowDialog();
        }
        #endregion

        #region 打印
        /// <summary>
        /// Works the same way as tPrintPerive_Click, with the same permission key and printer
        /// check, but sends the output to the printer.
        /// </summary>
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit iDiagsu = new DataEdit();
            if (!iDiagsu.diagsult("Print"))
            {
                return;
            }

            ReportPrint print = new ReportPrint();
            print.TableName = tbName;//页面设置的表名
            if (print.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            DataEdit iDataEdit = new DataEdit();
            DataSet ds = new DataSet();
            ds = iDataEdit.dstbName(tbName, false);
            print.Print(Title, cfg, ds, this.Title, "操作员:" + StartValue.TrueName, false);
        }
        #endregion

        #region 打印 删除 保存的消息框
        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            // With the add-new row on, a grid with a single row holds only the placeholder, so
            // there is nothing to delete; without it, zero rows means the same.
            if (cfg.AllowAddNew)//包含我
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

            // Stops when column 0 of the selected row is empty, for example when the placeholder
            // row is selected.
            if (cfg[cfg.Selection.Row, 0] == null) { return; }//如果是空，返回

            DataEdit iDiagsu = new DataEdit();
            if (!iDiagsu.diagsult("Delete"))
            {
                return;
            }
            DataEdit iDataEdit = new DataEdit();
            // The delete runs against the grid's selection and tbName, and only after the
            // permission check above has passed.
            iDataEdit.DeleteDate(cfg, tbName, "", "");
        }


        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit iDiagsu = new DataEdit();
            if (!iDiagsu.diagsult("Save"))
            {
                return;
            }


            DataEdit iDataEdit = new DataEdit();
            // Writes cfg's contents back to tbName. It is the only place where SQL text placed by
            // WriteSQLText_Click gets stored.
            iDataEdit.SaveData(cfg, tbName, false, false,false);
        }
        #endregion

        #region 导出EXCEL
        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit iDiagsu = new DataEdit();

            if (!iDiagsu.diagsult("OutExcel"))
            {
                return;
            }

            // Only a grid with no rows at all stops the export at this point.
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            ExcelOut iExcel = new ExcelOut();

            iExcel.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title);
        }
        #endregion

        #region Menu菜单内容
        /// <summary>
        /// The menu handlers call the toolbar handlers with null arguments, which works because
        /// those handlers never read sender or e.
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

        /// <summary>
        /// Reruns the whole load sequence: it restores the size again, checks the table again and
        /// reloads all three grids.
        /// </summary>
        private void mupdate_Click(object sender, RoutedEventArgs e)
        {
            wpfSelectItems_Loaded(null, null);
        }


        #endregion

        /// <summary>
        /// Acts only after a left grid click has filled tbFieldList. It stamps the selected row
        /// with the current user in UserName and the time in UpdateTime. On the row at Rows.Count -
        /// 2, just above the last row (row 4 when there are 6 rows), it also sets DjDateTime.
        /// Captions and the totals row are then reapplied.
        /// </summary>
        private void cfg_BeginningEdit(object sender, CellEditEventArgs e)
        {
            if (tbFieldList.Items.Count > 0)
            {
                //修改日期 及是否修改  
                int i;
                for (i = 0; i < cfg.Columns.Count; i++)
                {
                    if (cfg.Columns[i].ColumnName == "UserName")
                    {
                        cfg[cfg.Selection.Row, i] = StartValue.TrueName;
                    }
                    else if (cfg.Columns[i].ColumnName == "UpdateTime")
                    {
                        cfg[cfg.Selection.Row, i] = System.DateTime.Now.ToString();//修改日期
                    }
                }

                if (cfg.Selection.Row == cfg.Rows.Count - 2)//当前选择是新增行  
                {
                    for (i = 0; i < cfg.Columns.Count; i++)
                    {
                        if (cfg.Columns[i].ColumnName == "DjDateTime")
                        {
                            cfg[cfg.Selection.Row, i] = System.DateTime.Now.ToString();//修改日期
                        }
                    }
                }

                DataEdit iedit = new DataEdit();
                iedit.getShowChinesAndAutoColWith(tbName, cfg, false);
                iedit.LoadTotalRow(cfg, tbName, false);
            }
        }

        /// <summary>
        /// Recalculates cfg and its totals row only when ynDetailTb_jsgs reports that tbName needs
        /// it.
        /// </summary>
        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {
            DataEdit iedit = new DataEdit();
            if (iedit.ynDetailTb_jsgs(tbName, false))
            {
                iedit.Begin_jsgs(tbName, cfg, false);
                iedit.LoadTotalRow(cfg, tbName, false);
            }
        }

        /// <summary>
        /// Resets the flag before anything else, so a later curbpym_Click uses this grid. It looks
        /// up the main ID from the table name in column 1, reads that table's fields ordered by
        /// showXH, and replaces every check box. Any failure is shown in a message box.
        /// </summary>
        private void cfgLeftTop_Click(object sender, MouseButtonEventArgs e)
        {
            ynRelationBool = false;
            try
            {
                DataEdit ide = new DataEdit();
                int MainID = ide.gettbSigne_MainID(cfgLeftTop[cfgLeftTop.Selection.Row, 1].ToString(), false);
                DataTable dtSigne = new DataTable();
                dtSigne = ide.getTable("select fName,fShowName from sys_tbSigneDetail where tbID=" + MainID + " order by showXH");
                if (tbFieldList.Items.Count > 0)
                { tbFieldList.Items.Clear(); }
                CheckBox tbField = null;
                for (int i = 0; i < dtSigne.Rows.Count; i++)
                {
                    tbField = new CheckBox();
                    tbField.Name = dtSigne.Rows[i][0].ToString();
                    // The "fName|fShowName" format matters: curbpym_Click splits on '|' and uses
                    // part 0 as the column and part 1 as its alias.
                    tbField.Content = dtSigne.Rows[i][0].ToString() + "|" + dtSigne.Rows[i][1].ToString();
                    tbFieldList.Items.Add(tbField);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// The build command is enabled only when field check boxes exist.
        /// </summary>
        private void tbFieldList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (!(tbFieldList.Items.Count > 0))
            {
                curbpym.IsEnabled = false;
            }
            else
            {
                curbpym.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same as cfgLeftTop_Click, but it reads the relation tables, passes true to
        /// gettbSigne_MainID, and skips the work when the grid has no rows. There is no try/catch
        /// here.
        /// </summary>
        private void cfgLeftBottom_Click(object sender, MouseButtonEventArgs e)
        {
            ynRelationBool = true;
            if (cfgLeftBottom.Rows.Count>0)
            {
                DataEdit ide = new DataEdit();
                int MainID = ide.gettbSigne_MainID(cfgLeftBottom[cfgLeftBottom.Selection.Row, 1].ToString(), true);
                DataTable dtSigne = new DataTable();
                dtSigne = ide.getTable("select fName,fShowName from sys_tbSigneDetail_Relation where tbID=" + MainID + " order by showXH");
                if (tbFieldList.Items.Count > 0)
                { tbFieldList.Items.Clear(); }
                CheckBox tbField = null;
                for (int i = 0; i < dtSigne.Rows.Count; i++)
                {
                    tbField = new CheckBox();
                    tbField.Name = dtSigne.Rows[i][0].ToString();
                    tbField.Content = dtSigne.Rows[i][0].ToString() + "|" + dtSigne.Rows[i][1].ToString();
                    tbFieldList.Items.Add(tbField);
                }
            }
        }

        /// <summary>
        /// Builds "fName as fShowName," for each checked box and then cuts the last comma: checking
        /// A|Alpha and B|Beta for table T gives "select A as Alpha,B as Beta from T". When nothing
        /// is checked, valueField is empty, so Substring throws and the catch shows the "no item
        /// selected" message.
        /// </summary>
        private void curbpym_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string tbname = "";
                if (ynRelationBool)
                {
                    tbname = cfgLeftBottom[cfgLeftBottom.Selection.Row, 1].ToString();
                }
                else
                {
                    tbname = cfgLeftTop[cfgLeftTop.Selection.Row, 1].ToString();
                }

                string valuefName = "";
                string valueShowName = "";
                CheckBox tbField = null;
                string valueField = "";
                for (int i = 0; i < tbFieldList.Items.Count; i++)
                {
                    tbField = new CheckBox();
                    tbField = (CheckBox)tbFieldList.Items[i];
                    if (tbField.IsChecked == true)
                    {
                        valuefName = tbField.Content.ToString().Split('|')[0].ToString();
                        valueShowName = tbField.Content.ToString().Split('|')[1].ToString();
                        valueField = valueField + valuefName + " as " + valueShowName + ",";
                    }
                }
                // Removes the trailing comma left by the loop.
                valueField = valueField.Substring(0, valueField.Length - 1);
                SQLText.Text = "select " + valueField + " from " + tbname;
            }
            catch
            {
                MessageBox.Show("还没有选择项目，请选择后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk); return;
            }
        }

        /// <summary>
        /// Writing and previewing are offered only when the SQL text box holds more than
        /// whitespace.
        /// </summary>
        private void SQLText_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (SQLText.Text.Trim().Length == 0)
            {
                WriteSQLText.IsEnabled = false;
                PrivwSQLText.IsEnabled = false;
            }
            else
            {
                WriteSQLText.IsEnabled = true;
                PrivwSQLText.IsEnabled = true;
            }
        }

        private void WriteSQLText_Click(object sender, RoutedEventArgs e)
        {
            // Puts the trimmed SQL into column 2 of the selected cfg row. It reaches the database
            // only when the user saves.
            cfg[cfg.Selection.Row, 2] = SQLText.Text.Trim();
        }

        private void PrivwSQLText_Click(object sender, RoutedEventArgs e)
        {
            // Passes the trimmed SQL to wpfSelectsAll and waits for that dialog to close.
            wpfSelectsAll frm = new wpfSelectsAll { SQLText = SQLText.Text.Trim() };
            frm.ShowDialog();
        }


    }
}

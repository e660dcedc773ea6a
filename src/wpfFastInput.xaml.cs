/*
 * Edits the sys_FastInput table, whose rows pair a table name with two of that table's field
 * names, in a WPF window with two grids. On load the window does several things in turn: it
 * restores its saved size, binds the left grid cfgLeft to sys_tbSigneMain and creates
 * sys_FastInput if it does not exist, then binds the right grid cfg. Clicking a left row fills
 * tbFieldList with that table's fields from sys_tbSigneDetail, as "fName|fShowName" entries.
 * Editing a cfg row then stamps it with the selected table and the current user and time, and the
 * context menu copies a chosen field name into column 2 or 3. Toolbar actions run only when
 * DataEdit.diagsult returns true for the action's key, and menu items call the matching toolbar
 * handlers with null arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.IO;
using C1.WPF.FlexGrid;
using System.Data;
using Stimulsoft.Report;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfFastInput.xaml 的交互逻辑
    /// </summary>
    public partial class wpfFastInput : Window
    {
        public wpfFastInput()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Used as the database table name, as the key for the saved window size and as the table
        /// passed to the setup, page setup and report dialogs, so it must be set before the window
        /// loads.
        /// </summary>
        public string tbName = "sys_FastInput";

        private void wpfFastInput_Loaded(object sender, RoutedEventArgs e)
        {
            //设置窗体图标
            var iconUri = new Uri(@"pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);

            //读取窗体位置及大小
            XmlFileEdit fEdit1 = new XmlFileEdit();
            fEdit1.TableName = tbName;
            // Restores the position and size that the Closing handler saved under the same tbName.
            fEdit1.ReadXmlFormSizeforWPF(this);

            //下面是加载工具栏上的菜单图标
            isave.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));

            // With AllowAddNew the grid keeps a trailing new-row placeholder, which
            // UpdateStatusBar and tDelete_Click both account for.
            cfg.AllowAddNew = true;
            // Users with ManageType below 9 lose the toolbar button that opens wpfTableSinge,
            // together with its separator.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
                
            }
            //绑定左侧列表数据
            DataEdit dEdit1 = new DataEdit();
            dEdit1.loadData(cfgLeft, "sys_tbSigneMain");
            dEdit1.getShowChinesAndAutoColWith("sys_tbSigneMain", cfgLeft);
            // Only the first three columns of the left grid stay visible, but column 1 is still
            // read by cfgLeft_Click and cfg_BeginningEdit.
            for (int i = 3; i < cfgLeft.Columns.Count; i++)
            {
                cfgLeft.Columns[i].Visible = false;
            }

            // fastID is the int primary key and cannot be null; the other columns are nullable.
            if (!dEdit1.CheckExistsTable(tbName))
            {
                dEdit1.EditData("CREATE TABLE [dbo].[" + tbName + "]([fastID] [int] NOT NULL,[tbName] [varchar](50) NULL,[getPymColName] [varchar](50) NULL,[PymColName] [varchar](50) NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](10) NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED([fastID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);
            }
            // Order matters: fields are inserted before the default user and date values are set,
            // and both happen before binding, so the grid sees the final schema. Any failure is
            // shown as the full exception text.
            try
            {
                //插入字段--注意先添加字段后，后执行此操作
                dEdit1.InsertDetail(tbName);
                //用户名及新增日期赋初始值
                dEdit1.sysStupValue(tbName);
                //绑定数据
                dEdit1.loadData(cfg, tbName);
                this.cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
                //设置对其方式
                dEdit1.TextAlignforWPF(cfg, tbName);
                //设置显示中文和根据内容调整列宽
                dEdit1.getShowChinesAndAutoColWith(tbName, cfg);
                //添加合计行
                dEdit1.LoadTotalRow(cfg, tbName);
                //添加数据后状态栏显示数据行数
                UpdateStatusBar();
            }
            catch (Exception EX)
            {
                MessageBox.Show(EX.ToString());
            }
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            this.UpdateStatusBar();
        }
        //添加数据后状态栏显示数据行数
        private void UpdateStatusBar()
        {
            if (this.cfg != null && this._txtStatus != null)
            {
                // Counts only rows that are visible, so rows hidden by the grid filter are left
                // out.
                var count = this.cfg.Rows.Count(r => r.Visible);
                // The new-row placeholder counts as a visible row, so it is subtracted: 5 visible
                // rows give "共有4行数据！". The {1} argument is an empty string in either case.
                if (this.cfg.AllowAddNew)
                {
                    this._txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", count - 1, count == 1 ? string.Empty : "");
                }
                else
                {
                    this._txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", count, count == 1 ? string.Empty : "");
                }
            }
        }

        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            
            wpfTableSinge singeSet = new wpfTableSinge();
            singeSet.tbName = tbName;
            singeSet.ShowDialog();
        }

        private void wpfFastInput_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit fEdit1 = new XmlFileEdit();
            fEdit1.TableName = tbName;
            fEdit1.SaveXmlFormSizeforWPF(this);
        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup pageset = new wpfPageSetup();
            // The wait cursor stays set while the modal dialog is open and is reset to the arrow
            // only after the dialog closes.
            this.Cursor = Cursors.Wait;
            pageset.TableName = tbName;
            pageset.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dEdit1 = new DataEdit();
            // If diagsult returns false, nothing happens; the setup dialog opens only when it
            // returns true.
            if (!dEdit1.diagsult("FileSetup")) { }
            else
            {
                wpfSysSetup0 svSetup0 = new wpfSysSetup0();
                svSetup0.TableName = tbName;
                svSetup0.ShowDialog();
            }
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dEdit = new DataEdit();
            if (!dEdit.diagsult("OutExcel")) { }
            else
            {
                if (cfg.Rows.Count == 0)
                {
                    MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    ExcelOut sExcel = new ExcelOut();
                    sExcel.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title);   
                }
            }

        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dEdit1 = new DataEdit();
            if (!dEdit1.diagsult("Print")) { }
            else
            {
                ReportPrint sPrint = new ReportPrint();
                sPrint.TableName = tbName;
                // If no printer name is stored, the page setup dialog opens first. Printing then
                // goes ahead whatever the user chose there.
                if (sPrint.GetPageData("打印机名称").Trim().Length == 0)
                {
                    this.tPageSetup_Click(null, null);
                }
                DataEdit dEdit = new DataEdit();
                System.Data.DataSet ds = new DataSet();
                // The report data comes from dstbName for this table, and the current grid is
                // passed along as well.
                ds = dEdit.dstbName(tbName);
              

                // Title is used both as the report name and as its heading, and the operator's
                // real name is added as a footer line.
                sPrint.PrintPreview(this.Title, cfg, ds, this.Title, "操作员:" + StartValue.TrueName);
            }
        }

        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dEdit = new DataEdit();
            if (!dEdit.diagsult("Print")) { }
            else
            {

                ReportPrint sPrint = new ReportPrint();
                sPrint.TableName = tbName;
                if (sPrint.GetPageData("打印机名称").Trim().Length == 0)
                {
                    this.tPageSetup_Click(null, null);
                }
                dEdit = new DataEdit();

                System.Data.DataSet ds = new DataSet();
                ds = dEdit.dstbName(tbName);

                // Same steps as tPrintPerive_Click, except that the report goes straight to the
                // printer.
                sPrint.Print(this.Title, cfg, ds, this.Title, "操作员:" + StartValue.TrueName);
            }
        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            // With AllowAddNew, a single row is only the placeholder, so there is nothing to
            // delete. Without it, an empty grid returns.
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1) { return; }
            }
            else
            {
                if (cfg.Rows.Count == 0) { return; }
            }
            // A selected row whose column 0 (fastID) is empty has not been saved yet, so the
            // delete is skipped before the diagsult check runs.
            if (cfg[cfg.Selection.Row, 0] == null) { return; }
            DataEdit dEdit1 = new DataEdit();
            if (!dEdit1.diagsult("Delete")) { return; }
            //根据选择的编号删除 
            dEdit1.DeleteDate(cfg, tbName);
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            
            DataEdit dEdit1 = new DataEdit();
            //在保存时如没有相应权限进行权限提示。
            if (!dEdit1.diagsult("Save")) { }
            else
            {
                DataEdit dEdit = new DataEdit();
                // SaveData writes the grid's contents back to tbName.
                dEdit.SaveData(cfg, tbName);
            }
        }

        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            // The toolbar handlers ignore their arguments, so passing nulls is enough.
            this.tSave_Click(null, null);
        }

        private void mDelete_Click(object sender, RoutedEventArgs e)
        {
            this.tDelete_Click(null, null);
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
            // Refresh runs the whole Loaded handler again. This reloads the icons, re-reads the
            // saved size and rebinds both grids from the database.
            this.wpfFastInput_Loaded(null, null);
        }

        private void cfg_BeginningEdit(object sender, CellEditEventArgs e)
        {
            // Stamping happens only after a left row has been clicked and tbFieldList has been
            // filled. Before that, editing leaves the row unchanged.
            if (tbFieldList.Items.Count > 0)
            {
                // Copies column 1 of the selected left row into column 1 of the row being edited.
                cfg[cfg.Selection.Row, 1] = cfgLeft[cfgLeft.Selection.Row, 1].ToString();

                int i = 0;
                // Columns are found by name, so the stamps work whatever the column order.
                // UserName and UpdateTime are refreshed each time an edit begins.
                for (i = 0; i < cfg.Columns.Count; i++)
                {
                    if (cfg.Columns[i].ColumnName == "UserName")
                    {
                        cfg[cfg.Selection.Row, i] = StartValue.TrueName;
                    }
                    else if (cfg.Columns[i].ColumnName == "UpdateTime")
                    {
                        cfg[cfg.Selection.Row, i] = DateTime.Now.ToString();
                    }
                }
                // DjDateTime is set only when the selected row index equals Rows.Count - 2. For
                // example, with 6 rows only row 4 gets it.
                if (cfg.Selection.Row == cfg.Rows.Count - 2)
                {
                    for (i = 0; i < cfg.Columns.Count; i++)
                    {
                        if (cfg.Columns[i].ColumnName == "DjDateTime")
                        { cfg[cfg.Selection.Row, i] = DateTime.Now.ToString(); }
                    }

                }


                // After the stamping, captions and column widths are applied again and the total
                // row is rebuilt.
                DataEdit dEdit3 = new DataEdit();
                dEdit3.getShowChinesAndAutoColWith(tbName, cfg);
                dEdit3.LoadTotalRow(cfg, tbName);
            }




        }

        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {
            DataEdit dEdit1 = new DataEdit();
            // When ynDetailTb_jsgs returns true for this table, Begin_jsgs runs over the grid and
            // the totals are refreshed to match the new values.
            if (dEdit1.ynDetailTb_jsgs(tbName, false))
            {
                dEdit1.Begin_jsgs(tbName, cfg, false);
                dEdit1.LoadTotalRow(cfg, tbName);
            }
        }

        private void cfgLeft_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DataEdit dEdit2 = new DataEdit();
                // Looks up the id of the table named in column 1 of the selected left row, then
                // lists that table's fields in showXH order.
                int tbId = dEdit2.gettbSigne_MainID(cfgLeft[cfgLeft.Selection.Row, 1].ToString());

                DataTable dt2 = new DataTable();
                dt2 = dEdit2.getTable("select fName,fShowName from sys_tbSigneDetail where tbID=" + tbId + " order by showXH");
                // The list is cleared first, so clicking a second table replaces the entries
                // rather than adding to them.
                if (tbFieldList.Items.Count > 0)
                {
                    tbFieldList.Items.Clear();
                }

                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    // Each entry is "fName|fShowName". The context-menu handlers split on '|' and
                    // keep only the fName part.
                    tbFieldList.Items.Add(dt2.Rows[i][0].ToString() + "|" + dt2.Rows[i][1].ToString());
                }
              
            }
            catch(Exception EX)
            {
                MessageBox.Show(EX.ToString());
            }

            
        }

        private void tbFieldList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Both copy commands are enabled only when there are fields to choose from.
            if (tbFieldList.Items.Count > 0)
            {
                curbpym.IsEnabled = true;
                curpym.IsEnabled = true;

            }
            else
            {
               curbpym.IsEnabled = false;
               curpym.IsEnabled = false;
            }
        }

        private void curbpym_Click(object sender, RoutedEventArgs e)
        {
           try 
	        {	        
		        // Writes the selected field's fName into column 2 of the current cfg row. If no
		        // item is selected, SelectedItem is null and the exception is caught; any
		        // exception here shows the same prompt.
		        cfg[cfg.Selection.Row, 2] = tbFieldList.SelectedItem.ToString().Split('|')[0].ToString();
	        }
	        catch 
	        {
		        MessageBox.Show("还没有选择项目，请选择后继续！","提示",MessageBoxButton.OK,MessageBoxImage.Information);
	        }
        }

        private void curpym_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same as curbpym_Click, but writes to column 3.
                cfg[cfg.Selection.Row, 3] = tbFieldList.SelectedItem.ToString().Split('|')[0].ToString();
            }
            catch
            {
                MessageBox.Show("还没有选择项目，请选择后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

    }
}

/*
 * Maintains the sys_cpUnitSetup table in a WPF window. On load it creates the table when it is
 * missing, fills the main grid cfg with its rows, and fills two side grids from sys_tbSigneMain
 * and sys_tbSigneMain_Relation. Clicking a row in either side grid loads that entry's fields into
 * tbFieldList and records which grid was used in ynRelationBool. Context-menu buttons then copy a
 * picked field name into columns 2, 3 or 4 of the selected cfg row, and starting an edit stamps
 * column 1, the user and the times. Toolbar buttons and their menu twins run save, delete, print,
 * export and setup through DataEdit, most of them behind a de.diagsult check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Input;
using System.ComponentModel;
using C1.WPF.FlexGrid;
using System.Data;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfcpUnitSetup.xaml 的交互逻辑
    /// </summary>
    public partial class wpfcpUnitSetup : Window
    {
         public wpfcpUnitSetup()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Key shared by the helpers here: window size, page setup, dialogs, loading, saving and
        /// deleting all receive it, but the CREATE TABLE text in the load handler names the table
        /// literally, so that statement does not follow this value.
        /// </summary>
        public string tbName = "sys_cpUnitSetup";
        private void wpfcpUnitSetup_Loaded(object sender, RoutedEventArgs e)
        {
            this.Icon = BitmapFrame.Create(new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute));
            XmlFileEdit xe = new XmlFileEdit();
            xe.TableName = tbName;
            // Restores the size that the Closing handler saves under the same TableName.
            xe.ReadXmlFormSizeforWPF(this);
            this.isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            this.idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            this.iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            this.ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            this.iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            this.iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            this.isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            this.iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            this.iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            // With add-new on, cfg carries one extra row for new entries, which UpdateStatusBar
            // and tDelete_Click allow for in their counts.
            this.cfg.AllowAddNew = true;
            // The document-setup toolbar button and its separator are removed from the toolbar
            // when ManageType is below 9.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }

            DataEdit de = new DataEdit();
            de.loadData(cfgLeftTop, "sys_tbSigneMain"); 
            de.getShowChinesAndAutoColWith("sys_tbSigneMain", cfgLeftTop);  
            // Only columns 0 to 2 stay visible; column 1 is the value later read by
            // cfg_BeginningEdit and by the side-grid click handlers.
            for (int r = 3; r < cfgLeftTop.Columns.Count; r++)
            {
                cfgLeftTop.Columns[r].Visible = false;
            }

            de.loadData(cfgLeftBottom, "sys_tbSigneMain_Relation");
            de.getShowChinesAndAutoColWith("sys_tbSigneMain_Relation", cfgLeftBottom);
            for (int r = 3; r < cfgLeftBottom.Columns.Count; r++)
            {
                cfgLeftBottom.Columns[r].Visible = false;
            }

            // The table is created before anything reads it, with cpunitID as its clustered
            // primary key.
            if(! de.CheckExistsTable(tbName))
            {
                string sql =
                    "CREATE TABLE [dbo].[sys_cpUnitSetup]([cpunitID] [int] NOT NULL,[tbName] [varchar](50) NULL,[bigUnitColName] [varchar](50) NULL,[smallUnitColName] [varchar](50) NULL,[hsxsColName] [varchar](50) NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](10) NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_sys_cpUnitSetup] PRIMARY KEY CLUSTERED([cpunitID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]";
                de.EditData(sql, true);
            }

            // These calls follow the table check, so the table exists before InsertDetail,
            // sysStupValue and loadData use it.
            de.InsertDetail(tbName);
            de.sysStupValue(tbName);
            de.loadData(cfg, tbName);
            cfg.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            de.TextAlignforWPF(cfg, tbName);
            de.getShowChinesAndAutoColWith(tbName, cfg);
            de.LoadTotalRow(cfg, tbName);
            // Runs last so the count covers the rows just loaded.
            UpdateStatusBar();
        }
        #region 菜单、按钮功能

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }
        /// <summary>
        /// Counts only visible rows, so rows hidden by the grid filter are left out, and subtracts
        /// one when add-new is on. Example: 6 visible rows with AllowAddNew give 共有5行数据！. The {1}
        /// argument is empty in both branches.
        /// </summary>
        private void UpdateStatusBar()
        {
            if (cfg != null && _txtStatus != null)
            {
                    int i = cfg.Rows.Count(r => r.Visible);
                    if (cfg.AllowAddNew)
                    {
                        _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！",i-1, i == 1 ? string.Empty : "" );
                    }
                    else
                    {
                        _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", i, i == 1 ? string.Empty : "");
                    }
            }
        }
        //单据设置
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {            
            // The dialog gets tbName and is shown modally, so this window waits until it closes.
            wpfTableSinge yh = new wpfTableSinge();
            yh.tbName = tbName;
            yh.ShowDialog();
        }
         private void wpfcpUnitSetup_Closing(object sender, CancelEventArgs e)
        {
            // Pairs with ReadXmlFormSizeforWPF in the load handler, and both use tbName as the
            // key.
            XmlFileEdit xe = new XmlFileEdit();
            xe.TableName = tbName;
            xe.SaveXmlFormSizeforWPF(this);
        }
        //页面设置
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup ps = new wpfPageSetup();
            // The wait cursor is set before the modal dialog opens and is reset after it returns.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            ps.TableName = tbName;
            ps.ShowDialog();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
         }
        //系统设置
        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            // Each guarded action passes its own key (FileSetup, OutExcel, Print, Delete, Save) to
            // de.diagsult and stops when it returns false.
            if (!de.diagsult("FileSetup"))
                return;

            wpfSysSetup0 yh = new wpfSysSetup0();
            yh.TableName = tbName;
            yh.ShowDialog();            
        }
        //excel导出
        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (!de.diagsult("OutExcel"))
                return;
            // Only a Rows.Count of zero is caught here; with AllowAddNew the lone add-new row
            // keeps the count at 1, so export goes on.
            if (this.cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            ExcelOut Eo = new ExcelOut();
            Eo.ExcelOut_C1FlexGridforwpf(this.cfg, false, this.Title);
        }
        //打印预览
        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (!de.diagsult("Print"))
                return;
            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;
            // When no printer name is stored for tbName, the page setup dialog opens first, and
            // preview then continues whatever was chosen there.
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            de = new DataEdit();
            DataSet ds = new DataSet();
            // The DataSet made by new DataSet() is replaced by the one dstbName returns.
            ds = de.dstbName(tbName);
            rp.PrintPreview(this.Title, this.cfg, ds, this.Title, "操作员:" + StartValue.TrueName);
        }
        //打印
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (!de.diagsult("Print"))
                return;
            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            de = new DataEdit();
            DataSet ds = new DataSet();
            ds = de.dstbName(tbName);
            // Same steps as tPrintPerive_Click, ending in Print instead of PrintPreview.
            rp.Print(this.Title, this.cfg, ds, this.Title, "操作员:" + StartValue.TrueName);
        }
        //删除
        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            // Returns when cfg has no data rows: one row when add-new is on (the add-new row
            // alone), and zero rows otherwise.
            if (cfg.AllowAddNew)
            {
                if(cfg.Rows.Count==1)
                {
                return;
                }
            }
            else
            {
                 if(cfg .Rows .Count==0)
                 {
                     return;
                 }
            }
            // A selected row whose column 0 is null is not deleted, and no delete check is asked
            // for it.
            if (cfg[cfg.Selection.Row, 0] == null)
            {
                return;
            }
            DataEdit de = new DataEdit();

            if (!de.diagsult("Delete"))
                return;
             de = new DataEdit();
            de.DeleteDate(this.cfg, tbName, "","");
        }
        //保存
        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (!de.diagsult("Save"))
                return;
            de = new DataEdit();
            de.SaveData(this.cfg, tbName);        
         }
         #endregion 菜单、按钮功能 

         #region 菜单关联

         private void mSave_Click(object sender, RoutedEventArgs e)
         {
             // Each menu item calls its toolbar handler with null arguments; none of those
             // handlers read sender or e.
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
            // Reload reruns the whole load handler: icon and images, window size, toolbar, both
            // side grids, the table check and cfg.
            wpfcpUnitSetup_Loaded(null, null);
        }


        #endregion 菜单关联     
         #region 单元格变动处理
        private void cfg_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            // Nothing happens until tbFieldList has items, which requires a click on a row in one
            // of the side grids first.
            if (this.tbFieldList.Items.Count > 0)
            {
                // ynRelationBool chooses which side grid's selected column 1 value is written into
                // column 1 of the selected cfg row.
                if (ynRelationBool)
                {
                    cfg[cfg.Selection.Row, 1] = cfgLeftBottom[cfgLeftBottom.Selection.Row, 1].ToString();
                }
                else
                {

                    cfg[cfg.Selection.Row, 1] = cfgLeftTop[cfgLeftTop.Selection.Row, 1].ToString();
                }

                // Columns are found by name, so UserName and UpdateTime are stamped wherever those
                // columns sit.
                for (int i = 0; i < cfg.Columns.Count; i++)
                {
                    if (cfg.Columns[i].ColumnName == "UserName")
                    {
                        cfg[cfg.Selection.Row, i] = StartValue.TrueName;  //制单人
                    }
                    else if (cfg.Columns[i].ColumnName == "UpdateTime")
                    {
                        cfg[cfg.Selection.Row, i] = DateTime.Now.ToString();  //更新时间
                    }
                }
                // DjDateTime is stamped only on the second-to-last row, which with add-new on is
                // the last data row; with 5 rows that is row 3.
                if (cfg.Selection.Row == cfg.Rows.Count - 2)
                {
                    for (int i = 0; i < cfg.Columns.Count; i++)
                    {
                        if (cfg.Columns[i].ColumnName == "DjDateTime")
                        {
                            cfg[cfg.Selection.Row, i] = DateTime.Now.ToString();  //登记日期
                        }
                    }
                }
                // Column setup and the total row are applied again after the values are written.
                DataEdit de = new DataEdit();
                de.getShowChinesAndAutoColWith(this.tbName, this.cfg);
                de.LoadTotalRow(cfg, tbName);
            }
        }
        private void cfg_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            DataEdit de = new DataEdit();
            // The calculation and the total reload run only when ynDetailTb_jsgs returns true for
            // tbName.
            if (de.ynDetailTb_jsgs(tbName))
            {
                 de.Begin_jsgs(tbName, cfg);
                 de.LoadTotalRow(cfg, tbName);
            }
        }

        /// <summary>
        /// Shared by both side-grid click handlers and cfg_BeginningEdit: false means the current
        /// field list came from cfgLeftTop, and true means it came from cfgLeftBottom.
        /// </summary>
        bool ynRelationBool = false;
        private void cfgLeftTop_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Set before the try, so the flag switches to the top grid even when loading the
            // fields fails.
            ynRelationBool = false;
            try
            {
            DataEdit de = new DataEdit();
            // The id comes back as an int, so it goes into the SQL text as a number.
            int ttag = de.gettbSigne_MainID(cfgLeftTop[cfgLeftTop.Selection.Row, 1].ToString());
            DataTable dt = new DataTable();
          dt= de.getTable("select fName,fShowName from sys_tbSigneDetail where tbID=" + ttag + " order by showXH");
          if (this.tbFieldList.Items.Count > 0)
          {
              tbFieldList.Items.Clear();
          }
          // Each item is stored as fName|fShowName; the copy buttons split on | and keep only the
          // fName part.
          for (int r = 0; r < dt.Rows.Count; r++)
          {
              tbFieldList .Items .Add(dt .Rows [r][0].ToString() +"|"+dt.Rows[r][1].ToString());
          }
            }
            catch (Exception ee)
            {
                // Any failure, such as a null column 1 cell, shows the full exception text.
                MessageBox.Show(ee.ToString());
            }
        }

        private void tbFieldList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The three copy items are enabled only when the list has items and are disabled when
            // it is empty.
            if (!(this.tbFieldList.Items.Count > 0))
            {
                setupbuttonEnabled(false);
            }
            else
            {
                setupbuttonEnabled(true);
            }
        }
        private void setupbuttonEnabled(Boolean bl)
        {
            curbpym.IsEnabled = bl;
            curbpcomfield.IsEnabled = bl;
            curbpymshow.IsEnabled = bl;
        }
        private void cfgLeftBottom_Click(object sender, MouseButtonEventArgs e)
        {
            // Nothing is loaded, and ynRelationBool is left as it was, when no relation row is
            // picked; unlike cfgLeftTop_Click this path has no try/catch.
            if (this.cfgLeftBottom.Rows.Count > 0 && cfgLeftBottom.Selection.Row >= 0 && cfgLeftBottom[cfgLeftBottom.Selection.Row, 1] != null)
            {
                ynRelationBool = true;
                DataEdit de = new DataEdit();
                // On this path the lookup gets an extra true argument, and the fields come from
                // sys_tbSigneDetail_Relation instead of sys_tbSigneDetail.
                int ttag = de.gettbSigne_MainID(cfgLeftBottom[cfgLeftBottom.Selection.Row, 1].ToString(), true);
                DataTable dt = new DataTable();
                dt = de.getTable("select fName,fShowName from sys_tbSigneDetail_Relation where tbID=" + ttag + " order by showXH");
                if (this.tbFieldList.Items.Count > 0)
                {
                    tbFieldList.Items.Clear();
                }
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    tbFieldList.Items.Add(dt.Rows[r][0].ToString() + "|" + dt.Rows[r][1].ToString());
                }
            }            
        }

        private void curbpym_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Writes the fName part of the picked item into column 3 of the selected row; an
                // item Qty|Quantity writes Qty. Any exception, such as no item being picked, ends
                // in the prompt.
                cfg[cfg.Selection.Row, 3] = this.tbFieldList.SelectedItem.ToString().Split('|')[0];
            }
            catch
            {
                MessageBox.Show("还没有选择项目，请选择后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void curbpymshow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same as curbpym_Click, but writes to column 4.
                cfg[cfg.Selection.Row, 4] = this.tbFieldList.SelectedItem.ToString().Split('|')[0];
            }
            catch
            {
                MessageBox.Show("还没有选择项目，请选择后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        private void curbpcomfield_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same pattern, writing to column 2.
                cfg[cfg.Selection.Row, 2] = this.tbFieldList.SelectedItem.ToString().Split('|')[0];
            }
            catch
            {
                MessageBox.Show("还没有选择项目，请选择后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        #endregion 单元格变动处理


    
   }
}

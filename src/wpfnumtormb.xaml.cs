/*
 * Maintains the sys_NumToRMB table, whose rows pair a table name with one of its field names and
 * record who changed the row and when. On load the window restores its size and creates the table
 * if the database lacks it. It then fills three grids: two left grids listing source tables from
 * sys_tbSigneMain and sys_tbSigneMain_Relation, and the main grid cfg loaded from tbName. Clicking
 * a left grid sets ynRelationBool and fills tbFieldList with that table's fields as
 * "fName|fShowName". The list's context menu or a cell edit then writes the chosen table and field
 * into the selected cfg row. Toolbar and menu handlers share tbName for saving, deleting,
 * printing, export and layout settings, and each menu handler just calls its toolbar counterpart
 * with null arguments.
 */
namespace WpfMeltalorNew
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Data.SqlClient;

    /// <summary>
    /// wpfNumToRMB.xaml 的交互逻辑
    /// </summary>
    public partial class wpfNumToRMB : Window
    {
        /// <summary>
        /// Key shared by the form-size XML, page setup, printing, the setup dialogs and the
        /// database table, so changing it moves all of these settings and data to another name.
        /// </summary>
        public string tbName = "sys_NumToRMB";//此表名务须与xaml.cs文件名中的数据相同，不含类型符

        public wpfNumToRMB()
        {
            InitializeComponent();
        }

        #region 窗体装载及关闭
        private void wpfNumToRMB_Loaded(object sender, RoutedEventArgs e)
        {
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);

            #region 读取窗体大小设置
            // Restores the window size saved under the tbName key; the Closing handler writes it
            // back under the same key.
            XmlFileEdit xf = new XmlFileEdit();
            xf.TableName=tbName;
            xf.ReadXmlFormSizeforWPF(this);
                
            #endregion

            #region 窗体初始化

            #region 菜单图片
            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));

            ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            #endregion
            // With AllowAddNew the grid keeps an extra blank row for new entries, which
            // UpdateStatusBar and tDelete_Click allow for by discounting one row.
            cfg.AllowAddNew = true;
            #region 取消菜单项
            Boolean ynShow = true;
            // Users whose ManageType is below 9 lose the toolbar button that opens wpfTableSinge,
            // along with its separator.
            if (StartValue.ManageType < 9) ynShow = false;
            if (ynShow == false)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            #endregion

			#region 取数据赋值
            DataEdit de=new DataEdit();
            de.loadData(cfgLeftTop, "sys_tbSigneMain", false);
            de.getShowChinesAndAutoColWith("sys_tbSigneMain", cfgLeftTop, false);
            // Only the first three columns of each left grid stay visible; column 1 holds the
            // table name that the click handlers read.
            for (int i = 3; i < cfgLeftTop.Columns.Count; i++)
            {
                cfgLeftTop.Columns[i].Visible = false;
            }
            de.loadData(cfgLeftBottom, "sys_tbSigneMain_Relation", false);
            de.getShowChinesAndAutoColWith("sys_tbSigneMain_Relation", cfgLeftBottom, false);
            for (int i = 3; i < cfgLeftBottom.Columns.Count; i++)
            {
                cfgLeftBottom.Columns[i].Visible = false;
            }
            

            #region 检查是否存在此表，不存在则创建
            // The table is created on first use with RMBID as its clustered primary key, so the
            // loads below have a table to read.
            if (de.CheckExistsTable(tbName) == false)
            {
                de.EditData("CREATE TABLE [dbo].[" + tbName + "]([RMBID] [int] NOT NULL,[tbName] [varchar](50) NULL,[RMBFieldName] [varchar](50) NULL,[UpdateTime] [datetime] NULL,[UserName] [varchar](50) NULL,[DjDateTime] [datetime] NULL,CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED([RMBID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);
            }
            // InsertDetail and sysStupValue run on every load, after the table is known to exist.
            de.InsertDetail(tbName, false);
            de.sysStupValue(tbName);

            #endregion
            de.loadData(cfg, tbName, false);
            cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center; ;//首列居中

            #region  汇总
            de.TextAlignforWPF(cfg, tbName, false);
            de.getShowChinesAndAutoColWith(tbName, cfg, false);
            // The total row is rebuilt here and again after edits in cfg_BeginningEdit and
            // cfg_CellEditEnded.
            de.LoadTotalRow(cfg, tbName, false);
            #endregion 
			#endregion
            #endregion
            UpdateStatusBar();
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            UpdateStatusBar();
        }

        private void UpdateStatusBar()
        {
            // Does nothing until both cfg and _txtStatus exist. Counts the visible rows; when
            // AllowAddNew is on, the blank new row is among them and is subtracted, so 6 visible
            // rows show as 5.
            if (cfg != null && _txtStatus != null)
            {
                int nRows = cfg.Rows.Where(r => r.Visible == true).Count();
                if (cfg.AllowAddNew == true)
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", nRows-1, nRows == 1 ? string.Empty : "");
                }
                else
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", nRows, nRows == 1 ? string.Empty : "");
                }
            }
        }
        #endregion

        #region 工具栏菜单事件
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            // Opens wpfTableSinge modally for this window's table.
            wpfTableSinge T = new wpfTableSinge();
            T.tbName=tbName;
            T.ShowDialog();
        }

        private void wpfNumToRMB_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit xf = new XmlFileEdit();
            xf.TableName = tbName;
            xf.SaveXmlFormSizeforWPF(this);
        }

        //页面设置
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup f = new wpfPageSetup();
            // The wait cursor covers the modal dialog and is reset once ShowDialog returns.
            this.Cursor = Cursors.Wait;
            f.TableName = tbName;
            f.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }

        #region 设置
        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            // A false result from diagsult for the action's key stops the action before any dialog
            // opens or data changes.
            if (de.diagsult("FileSetup") == false) return;
            wpfSysSetup0 f = new wpfSysSetup0();
            f.TableName = tbName;
            f.ShowDialog();
        }
        #endregion

        #region Excel
        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (de.diagsult("OutExcel") == false) return; 
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            ExcelOut eos = new ExcelOut();
            eos.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title);
        }
        #endregion

        #region 打印报表
        //预览打印表
        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (de.diagsult("Print") == false) return; 
            ReportPrint rp = new ReportPrint();
            rp.TableName=tbName;
            // When no printer name is stored for tbName, page setup is shown first. Printing then
            // goes ahead whether or not a printer was chosen.
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }


            #region 取得打印数据
            de = new DataEdit();
            DataSet dsP = new DataSet();
            // The report gets both the grid and the DataSet read for tbName, with the window title
            // and the operator's name as text arguments.
            dsP = de.dstbName(tbName, false);
            rp.PrintPreview(this.Title, cfg, dsP, this.Title, "操作员:" + StartValue.TrueName, false);
            #endregion

        }

        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (de.diagsult("Print") == false) return; 
            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            #region 取得打印数据
            de = new DataEdit();
            DataSet dsP = new DataSet();

            dsP = de.dstbName(tbName  , false);

            rp.Print(this.Title, cfg, dsP, this.Title, "操作员:" + StartValue.TrueName, false);

            #endregion
        }
        #endregion

        #region 增加、保存、删除
        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is deleted when the only row is the AllowAddNew blank row, or when the grid
            // is empty without it. A selected row with an empty first cell is also skipped.
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1) return;
            }
            else
            {
                if (cfg.Rows.Count == 0) return;
            }
            if (cfg[cfg.Selection.Row, 0] == null) return;

            DataEdit de = new DataEdit();
            if (de.diagsult("Delete") == false)
            {
                return;
            }
            #region 删除行数据库
            de = new DataEdit();
            de.DeleteDate(cfg, tbName, "", "");
            #endregion
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit de = new DataEdit();
            if (de.diagsult("Save") == false) return; 
            de = new DataEdit();
           
            de.SaveData(cfg, tbName, false,false, false);
        }
        #endregion
        #endregion

        #region 菜单事件
        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            // Menu items reuse the toolbar handlers and pass a null sender and null args, which
            // those handlers never read.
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
      
        #endregion

        private void mupdate_Click(object sender, RoutedEventArgs e)
        {
            // Refresh reruns the whole Loaded handler: it reloads all three grids and reapplies
            // the form size, images and the table check.
            wpfNumToRMB_Loaded(null, null);
        }

        private void cfg_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            // Runs only after a left grid click has filled tbFieldList. ynRelationBool decides
            // which left grid's selected table name goes into column 1 of the edited row, and
            // UserName and UpdateTime are stamped with the operator and the current time.
            if(tbFieldList.Items.Count>0)
            {
                if (ynRelationBool)
                {
                    cfg[cfg.Selection.Row, 1] = cfgLeftBottom[cfgLeftBottom.Selection.Row, 1].ToString();
                }
                else
                {
                    cfg[cfg.Selection.Row, 1] = cfgLeftTop[cfgLeftTop.Selection.Row, 1].ToString();
                }
                for (int i = 0; i < cfg.Columns.Count; i++)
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
                // DjDateTime is set only when the edited row is second from the end, Rows.Count -
                // 2; with 10 rows that is row index 8.
                if (cfg.Selection.Row == cfg.Rows.Count - 2)
                {
                    for (int i = 0; i < cfg.Columns.Count; i++)
                    {
                        if (cfg.Columns[i].ColumnName == "DjDateTime")
                        {
                            cfg[cfg.Selection.Row, i] = DateTime.Now.ToString();
                        }
                    }
                }

                DataEdit de = new DataEdit();
                // Headers and the total row are rebuilt after the stamps are written.
                de.getShowChinesAndAutoColWith(tbName, cfg, false);
                de.LoadTotalRow(cfg, tbName, false);
            }
        }
        private void cfg_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            DataEdit de = new DataEdit();
            // Begin_jsgs and a total-row reload run only when ynDetailTb_jsgs reports true for
            // tbName.
            if (de.ynDetailTb_jsgs(tbName, false) == true)
            {
                de.Begin_jsgs(tbName, cfg, false);
                de.LoadTotalRow(cfg, tbName, false);
            }
        }

        private void cfgLeftTop_Click(object sender, MouseButtonEventArgs e)
        {
            // Marks the top grid as the source first, so later copies into cfg read from
            // cfgLeftTop.
            ynRelationBool = false;
            try
            {
                DataEdit de = new DataEdit();
                // The table name in column 1 is turned into its id with the flag false, where
                // cfgLeftBottom_Click passes true. The id then selects that table's fields from
                // sys_tbSigneDetail in showXH order.
                int tbID = de.gettbSigne_MainID(cfgLeftTop[cfgLeftTop.Selection.Row, 1].ToString(),false);
                DataTable dtm = new DataTable();
                dtm = de.getTable("select fName,fShowName from sys_tbSigneDetail where tbID=" + tbID+" order by showXH");
                if(tbFieldList.Items.Count>0)
                {
                    tbFieldList.Items.Clear();
                }
                for (int i = 0; i < dtm.Rows.Count; i++)
                {
                    // Each entry is fName|fShowName; curbpym_Click splits on '|' and keeps only
                    // fName.
                    tbFieldList.Items.Add(dtm.Rows[i][0].ToString() + "|" + dtm.Rows[i][1].ToString());
                }
                
            }
            catch (Exception ex)
            {
                // Any failure while loading the field list is shown as the full exception text.
                MessageBox.Show(ex.ToString());
            }
        }

        private void tbFieldList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The copy command is enabled only while the list has fields to pick from.
            if (tbFieldList.Items.Count > 0)
                curbpym.IsEnabled = true;
            else
                curbpym.IsEnabled = false;
        }

        private void cfgLeftBottom_Click(object sender, MouseButtonEventArgs e)
        {
            ynRelationBool = true;
            // Unlike the top grid handler, this one checks for rows instead of catching
            // exceptions, and it reads fields from sys_tbSigneDetail_Relation.
            if (cfgLeftBottom.Rows.Count > 0)
            {
                DataEdit de = new DataEdit();
                int tbID = de.gettbSigne_MainID(cfgLeftBottom[cfgLeftBottom.Selection.Row, 1].ToString(), true);
                DataTable dtm = new DataTable();
                dtm = de.getTable("select fName,fShowName from sys_tbSigneDetail_Relation where tbID=" + tbID+" order by showXH");
                if (tbFieldList.Items.Count > 0)
                {
                    tbFieldList.Items.Clear();
                }
                for (int i = 0; i < dtm.Rows.Count; i++)
                {
                    tbFieldList.Items.Add(dtm.Rows[i][0].ToString() + "|" + dtm.Rows[i][1].ToString());
                }
            }
        }
        /// <summary>
        /// False when the field list came from cfgLeftTop and true when it came from cfgLeftBottom;
        /// cfg_BeginningEdit and curbpym_Click read it to pick the source table name.
        /// </summary>
        Boolean ynRelationBool = false;
        private void curbpym_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ynRelationBool)
                {
                    cfg[cfg.Selection.Row, 1] = cfgLeftBottom[cfgLeftBottom.Selection.Row, 1].ToString();
                }
                else
                {
                    cfg[cfg.Selection.Row, 1] = cfgLeftTop[cfgLeftTop.Selection.Row, 1].ToString();
                }
                // Column 2 takes only the fName part of the picked entry, so "a|b" gives "a".
                cfg[cfg.Selection.Row, 2] = tbFieldList.SelectedItem.ToString().Split('|')[0].ToString();
            }
            catch{
                // With nothing selected in tbFieldList, SelectedItem is null and the failure lands
                // here; any other failure shows the same message.
                MessageBox.Show("还没有选择项目，请选择后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
    }
}

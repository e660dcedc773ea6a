/*
 * Shows and edits the sys_ReportData1 rows of one report, chosen by repID, in the FlexGrid cfg,
 * with toolbar and menu handlers to save, delete, print, preview, export to Excel and open the
 * setup dialogs. Loaded restores the saved window size, sets the toolbar images, loads the
 * filtered rows and sizes the columns, and Closing stores the window size under the same tbName
 * key. Most actions first call DataEdit.diagsult with an action key and return when it gives
 * false. Menu handlers pass null arguments on to the matching toolbar handler. repID must be set
 * before the window loads, because loading, printing and cell editing all use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using C1.WPF.FlexGrid;
using C1.WPF.Excel;
using System.Windows.Ink;
using System.Data.OleDb;
using System.Windows.Interop;
using System.Windows.Markup;
namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfsysReportData1.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class wpfsysReportData1 : Window
    {
        /// <summary>
        /// Report id from the caller. It is joined into the load and print WHERE clauses, written
        /// into column 1 when an edit begins, and used as the prefix of the column 0 key.
        /// </summary>
        public int repID;
        /// <summary>
        /// Table key shared by data loading, the saved window size, page setup, signing and
        /// settings dialogs, so each dialog reads the settings for this table.
        /// </summary>
        public string tbName = "sys_ReportData1";
        #region 初始化
        ///<summary>
        ///初始化实例
        ///</summary>
        public wpfsysReportData1()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// Ignores sender and e, which lets mupdate_Click call it with nulls to reload the images,
        /// data and column widths.
        /// </summary>
        private void wpfsysReportData1_Loaded(object sender, RoutedEventArgs e)
        {
            Uri uri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);

            this.Icon = BitmapFrame.Create(uri);
            XmlFileEdit xe = new XmlFileEdit();
            xe.TableName = tbName;
            // Reads the size saved by the Closing handler under the same TableName.
            xe.ReadXmlFormSizeforWPF(this);
            Uri uri1 = new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute);
            this.isave.Source = new BitmapImage(uri1);
            uri1 = new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute);
            this.idelete.Source = new BitmapImage(uri1);
            uri1 = new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute);
            this.iSigne.Source = new BitmapImage(uri1);
            uri1 = new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute);
            this.ipagesetup.Source = new BitmapImage(uri1);
            uri1 = new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute);
            this.iprint.Source = new BitmapImage(uri1);
            uri1 = new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute);
            this.iprintperive.Source = new BitmapImage(uri1);
            uri1 = new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute);
            this.isetup.Source = new BitmapImage(uri1);
            uri1 = new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute);
            this.iexcel.Source = new BitmapImage(uri1);
            uri1 = new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute);
            this.iexit.Source = new BitmapImage(uri1);
        


            // Delete treats a grid with a single row as empty while this flag is on.
            cfg.AllowAddNew = true;
            // Users whose ManageType is below 9 lose the signing button and the separator before
            // it.
            if (StartValue.ManageType<9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
         
            DataEdit dataEdit = new DataEdit();
            dataEdit.InsertDetail(tbName, false);
            dataEdit.sysStupValue(tbName);
            // Only this report's rows are loaded, for example " where repID=7" when repID is 7.
            dataEdit.loadData(cfg, tbName, " where repID=" + this.repID, false);
            cfg.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            dataEdit.TextAlignforWPF(cfg, tbName, false);
            dataEdit.ShowSelectInputText(cfg, tbName);
            dataEdit.getShowChinesAndAutoColWith(tbName, cfg, false);
            dataEdit.LoadTotalRow(cfg, tbName, false);
            // These fixed widths are set after the auto-width call, so they are the widths left in
            // place.
            cfg.Columns[3].Width = new System.Windows.GridLength(400);
            cfg.Columns[4].Width = new System.Windows.GridLength(100);
            cfg.Columns[5].Width = new System.Windows.GridLength(100);
        }
        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Opens the signing dialog for this table.
        /// </summary>
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge dw = new wpfTableSinge();
            dw.tbName = tbName;
            dw.ShowDialog();
        }
        /// <summary>
        /// Saves the window size so the next Loaded can restore it.
        /// </summary>
        private void wpfsysReportData1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit xe = new XmlFileEdit();
            xe.TableName = tbName;
            xe.SaveXmlFormSizeforWPF(this);
        }
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup dw = new wpfPageSetup();
            // Shows the wait cursor while the modal page setup dialog is open and sets the arrow
            // back after it closes.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            dw.TableName = tbName;
            dw.ShowDialog();
            this.Cursor = System.Windows.Input.Cursors.Arrow;

        }
        private void tsetup_Click(object sender, RoutedEventArgs e)  //系统环境参数设置
        {
            DataEdit jdy1 = new DataEdit();
            // A false result from diagsult with the "FileSetup" key stops the handler before the
            // dialog opens.
            if (jdy1.diagsult("FileSetup") == false)
            { return; }
            wpfSysSetup0 dw = new wpfSysSetup0();
            dw.TableName = tbName;
            dw.ShowDialog();
        }
        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit jdy1 = new DataEdit();
            if (jdy1.diagsult("OutExcel") == false)
            { return; }
            // Export stops with a message when the grid has no rows. The window title is passed to
            // the export.
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            ExcelOut ExOut = new ExcelOut();
            ExOut.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title);
        }
        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit jdy1 = new DataEdit();
            if (jdy1.diagsult("Print") == false)
            { return; }

            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;
            // When no printer name is saved for this table, page setup opens first. The preview
            // then goes on whatever the dialog result.
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            // Preview stops when the grid holds only one row.
            if (cfg.Rows.Count == 1) { return; }

            jdy1 = new DataEdit();
            DataSet ds = new DataSet();
            // s is the SQL of the grid's current filter, and s2 is its readable text, shown after
            // "查询内容>>>". When s is not empty it gets " and <column 1 name>=repID" appended, so s
            // must already hold its own where. For example, " where a=1" with repID 5 becomes "
            // where a=1 and repID=5" if column 1 is named repID.
            string s = jdy1.GetFilterSQLText(cfg);//获取数据
            string s2 = jdy1.GetFilterFindText(cfg);//获得筛选条件
            if (s.Trim().Length > 0)
            {
                ds = jdy1.ds(tbName, s + " and " + cfg.Columns[1].ColumnName + "=" + repID, false);
                rp.PrintPreview(this.Title, cfg, ds, "查询内容>>>" + s2, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                // With no filter, only the report's own rows are queried.
                ds = jdy1.ds(tbName, " where " + cfg.Columns[1].ColumnName + "=" + repID, false);
                rp.PrintPreview(this.Title, cfg, ds, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        /// <summary>
        /// Same steps as the preview, but it prints directly and has no single-row check.
        /// </summary>
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit jdy1 = new DataEdit();
            if (jdy1.diagsult("Print") == false)
            { return; }
            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            jdy1 = new DataEdit();
            DataSet ds = new DataSet();
            string s = jdy1.GetFilterSQLText(cfg);//获取数据
            string s2 = jdy1.GetFilterFindText(cfg);//获得筛选条件
            if (s.Trim().Length > 0)
            {
                ds = jdy1.ds(tbName, s + " and " + cfg.Columns[1].ColumnName + "=" + repID, false);
                rp.Print(this.Title, cfg, ds, "查询内容>>>" + s2, "操作员:" + StartValue.TrueName, false);
            }
            else
            {
                ds = jdy1.ds(tbName, " where " + cfg.Columns[1].ColumnName + "=" + repID, false);
                rp.Print(this.Title, cfg, ds, "", "操作员:" + StartValue.TrueName, false);
            }
        }

        /// <summary>
        /// Deletes the selected row. When column 4 names a table known to the signing tables, it
        /// first removes that table's signing rows and permission rows and then drops the table
        /// itself.
        /// </summary>
        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            if (cfg.AllowAddNew)
            {
                // With AllowAddNew on, one row counts as an empty grid.
                if (cfg.Rows.Count == 1) { return; }
            }
            else
            {
                if (cfg.Rows.Count == 0) { return; }
            }
            // Column 0 holds the key built in CellEditEnded, and a row without it is not deleted.
            if (cfg[cfg.Selection.Row, 0] == null) { return; }
            DataEdit jdy1 = new DataEdit();
            if (jdy1.diagsult("Delete") == false)
            { return; }
            jdy1 = new DataEdit();
            string mytbname = (cfg[cfg.Selection.Row, 4]).ToString();
            // A result above zero means the table has signing records, and only then are the
            // related rows and the table removed.
            int mytbid = jdy1.gettbSigne_MainID(mytbname, false);
            if (mytbid > 0)
            {
                // Single quotes are doubled so the name stays one SQL string literal. The drop
                // doubles ']' so the name stays one bracketed identifier.
                string safeName = mytbname.Replace("'", "''");
                jdy1.EditData("delete from sys_tbSigneMain where tbID=" + mytbid, true);
                jdy1.EditData("delete from sys_tbSigneDetail where tbID=" + mytbid, true);
                jdy1.EditData("delete from sys_User_qxList where xmName='" + safeName + "'", true);
                jdy1.EditData("delete from sys_User_qxSetup where xmName='" + safeName + "'", true);
                // The drop cannot be undone, and it runs before the grid row itself is deleted.
                jdy1.EditData("drop table [" + mytbname.Replace("]", "]]") + "]", true);

            }
            // The grid row is deleted even when no signing id was found.
            jdy1.DeleteDate(cfg, tbName, "", "");

        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit jdy1 = new DataEdit();
            if (jdy1.diagsult("Save") == false)
            { return; }
            jdy1 = new DataEdit();
            // Writes the grid's changes back to tbName after the "Save" check passes.
            jdy1.SaveData(cfg, tbName, false, false, false);
        }

        /// <summary>
        /// The menu handlers from here on forward to the toolbar handlers, so the permission checks
        /// happen only once.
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
        /// Reload runs the whole Loaded handler again.
        /// </summary>
        private void mupdate_Click(object sender, RoutedEventArgs e)
        {
            wpfsysReportData1_Loaded(null, null);
        }

        /// <summary>
        /// Writes repID into column 1 of the row being edited, so new rows belong to this report.
        /// It then sets the input lists, total row and fixed widths again.
        /// </summary>
        private void cfg_BeginningEdit(object sender, CellEditEventArgs e)
        {
            DataEdit jdy = new DataEdit();
            cfg[cfg.Selection.Row, 1] = this.repID;
            jdy.ShowSelectInputText(cfg, tbName);
            jdy.getShowChinesAndAutoColWith(tbName, cfg, false);
            jdy.LoadTotalRow(cfg, tbName, false);
            cfg.Columns[3].Width = new System.Windows.GridLength(400);
            cfg.Columns[4].Width = new System.Windows.GridLength(100);
            cfg.Columns[5].Width = new System.Windows.GridLength(100);
        }
        /// <summary>
        /// Any column whose name contains "UserName" or "UpdateTime" (a substring match) gets the
        /// current user or the current time on the edited row.
        /// </summary>
        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {
            for (int mycol = 0; mycol < cfg.Columns.Count; mycol++)
            {
                string s = cfg.Columns[mycol].ColumnName;
                string s1 = "UserName";
                if (s.Contains(s1))
                {
                    cfg[cfg.Selection.Row, mycol] = StartValue.TrueName;
                }
                s1 = "UpdateTime";
                if (s.Contains(s1))
                {
                    cfg[cfg.Selection.Row, mycol] = (System.DateTime.Now).ToString();
                }

            }
            // Only for the row at Rows.Count - 2, a blank column whose name contains "DjDateTime"
            // gets the current time. When reading the cell throws, for example on a null value,
            // the catch fills it in as well.
            if (cfg.Selection.Row == cfg.Rows.Count - 2)
            {
                for (int mycol = 0; mycol < cfg.Columns.Count; mycol++)
                {
                    string s = cfg.Columns[mycol].ColumnName;
                    string s1 = "DjDateTime";
                    if (s.Contains(s1))
                    {
                        try
                        {
                            if (cfg[cfg.Selection.Row, mycol].ToString().Trim().Length == 0)
                            {
                                cfg[cfg.Selection.Row, mycol] = System.DateTime.Now.ToString();
                            }
                        }
                        catch
                        {
                            cfg[cfg.Selection.Row, mycol] = (System.DateTime.Now).ToString();
                        }
                    }

                }
            }



            if (e.Column == 2)
            {
                // Editing column 2 rebuilds the key in column 0 as repID text plus column 2 text.
                // For example, repID 12 and "3" give "123".
                cfg[cfg.Selection.Row, 0] = repID.ToString() + Convert.ToString(cfg[cfg.Selection.Row, 2]);
            }
            DataEdit jdy = new DataEdit();
            jdy.SetupChinesPy(cfg, tbName);
            // Formulas run again, with the totals reloaded, only when ynDetailTb_jsgs reports that
            // the table has them.
            if (jdy.ynDetailTb_jsgs(tbName, false))
            {
                jdy.Begin_jsgs(tbName, cfg, false);
                jdy.LoadTotalRow(cfg, tbName, false);
            }

          

        }

        private void muptempst_Click(object sender, RoutedEventArgs e)
        {
            // Needs a selected data row. Columns 3, 4 and 5 are joined with spaces and trimmed
            // only at the ends, so "A", "" and "B" become "A  B", which is passed as SQLText to
            // the selection dialog.
            if (cfg.Rows.Count > 0 && cfg.SelectedItem is DataRowView)
            {
                wpfSelectsAll GetBcData1 = new wpfSelectsAll();
                DataRowView dr = cfg.SelectedItem as DataRowView;
                string xmfl = dr[3].ToString();
                string xmbh = dr[4].ToString();
                string xmname = dr[5].ToString();
                string s = xmfl + " " + xmbh + " " + xmname;
                GetBcData1.SQLText = s.Trim();
                GetBcData1.ShowDialog();
            }
        }
    }

}

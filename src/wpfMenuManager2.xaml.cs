/*
 * Edits the rows of the table named by tbName that belong to one parent menu, given by MenuID, in
 * the FlexGrid cfg. The window's size is restored on load and saved on close, both keyed by
 * tbName. Loading reads only the rows whose MenuID1 equals MenuID, and each edit writes MenuID
 * into column 1, so the caller must set MenuID before the window loads. Toolbar buttons run save,
 * delete, print, preview, export and setup, most of them only after a DataEdit.diagsult check.
 * Menu items call the same handlers with null arguments. Deleting a row whose column 4 names a
 * table with a positive gettbSigne_MainID also clears that table's entries in four sys tables and
 * drops the table.
 */
using C1.WPF.FlexGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Data;
using System.ComponentModel;

namespace WpfMeltalorNew
{
    /// <summary>
    /// Interaction logic for wpfMenuManager2.xaml
    /// </summary>
    public partial class wpfMenuManager2 : Window
    {
        /// <summary>
        /// Parent menu key that scopes this window. It filters the load query, is written into
        /// column 1 whenever an edit begins, and is matched against column 1 in the print queries.
        /// Left unset it stays 0, so only rows with MenuID1=0 are shown.
        /// </summary>
        public int MenuID;
        /// <summary>
        /// Table name passed to every helper here: size persistence, DataEdit, ReportPrint and the
        /// setup dialogs.
        /// </summary>
        public string tbName = "sys_Menu2";
        public wpfMenuManager2()
        {            
            InitializeComponent();
        }

        /// <summary>
        /// Also called by mupdate_Click with null arguments to reload. The steps are ordered so
        /// that AllowAddNew is set before the data loads and the status bar is filled last, after
        /// the grid has its rows.
        /// </summary>
        private void wpfMenuManager2_Loaded(object sender, RoutedEventArgs e)
        {
            Uri folder = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            Icon = BitmapFrame.Create(folder);

            XmlFileEdit edit = new XmlFileEdit();
            edit.TableName = tbName;
            edit.ReadXmlFormSizeforWPF(this);

            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));


            // With AllowAddNew on, the grid keeps a blank new-row at the end. That is why the
            // status bar, delete and preview treat one row as "no data".
            cfg.AllowAddNew = true;
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            DataEdit data = new DataEdit();
            data.InsertDetail(tbName);
            data.sysStupValue(tbName);
            // For example, with MenuID 5 the filter is " where MenuID1=5".
            data.loadData(cfg, tbName, " where MenuID1=" + MenuID);
            cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center; 
            data.TextAlignforWPF(cfg, tbName);
            data.getShowChinesAndAutoColWith(tbName, cfg);
            data.LoadTotalRow(cfg, tbName);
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
            if (cfg != null && _txtStatus != null)
            {
                // Counts only visible rows, so rows hidden by the grid filter are excluded. With
                // AllowAddNew, the blank new-row is counted and then subtracted: 4 visible rows
                // show as 3.
                int rowCount = cfg.Rows.Count(r => r.Visible);
                if (cfg.AllowAddNew == true)
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", rowCount - 1, rowCount == 1 ? string.Empty : "");
                }
                else
                {
                    _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", rowCount, rowCount == 1 ? string.Empty : "");
                }
            }
        }

        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge ts = new wpfTableSinge();
            ts.tbName = this.tbName;
            ts.ShowDialog();
        }

        /// <summary>
        /// Counterpart of ReadXmlFormSizeforWPF in the Loaded handler. Both use tbName, so the size
        /// saved here is the one restored next time.
        /// </summary>
        private void wpfMenuManager2_Closing(object sender, CancelEventArgs e)
        {
            XmlFileEdit edit = new XmlFileEdit();
            edit.TableName = tbName;
            edit.SaveXmlFormSizeforWPF(this);
        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup pageSetup = new wpfPageSetup();
            // The wait cursor covers the modal dialog and is restored only after ShowDialog
            // returns.
            this.Cursor = Cursors.Wait;
            pageSetup.TableName = tbName;
            pageSetup.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit data = new DataEdit();
            // The setup dialog opens only when diagsult("FileSetup") returns true.
            if (data.diagsult("FileSetup") == false)
            {
                return;
            }
            wpfSysSetup0 sys = new wpfSysSetup0();
            sys.TableName = this.tbName;
            sys.ShowDialog();
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit data = new DataEdit();
            if(data.diagsult("OutExcel")==false)
            {
                return;
            }
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            ExcelOut excelOut = new ExcelOut();
            excelOut.ExcelOut_C1FlexGridforwpf(cfg,false,this.Title);
        }

        /// <summary>
        /// Opens page setup first when no printer name is stored for tbName. With a single row,
        /// which is the blank new-row, it stops before querying.
        /// </summary>
        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit data = new DataEdit();
            if (data.diagsult("Print") == false)
            {
                return;
            }
            ReportPrint reportPrint = new ReportPrint();
            reportPrint.TableName = tbName;
            if (reportPrint.GetPageData("打印机名称").Trim().Length==0)
            {
                mpageSetup_Click(null,null);
            }
            if (cfg.Rows.Count == 1)
            {
                return;
            }
            data = new DataEdit();
            DataSet ds = new DataSet();
            string FilterSQlTxt;
            string FilterTxt;
            FilterSQlTxt = data.GetFilterSQLText(cfg);
            FilterTxt = data.GetFilterFindText(cfg);
            // When the grid filter produces SQL text, the menu condition is added with " and ".
            // Otherwise a plain where clause is built, e.g. " where MenuID1=5" when column 1 is
            // MenuID1 and MenuID is 5.
            if (FilterSQlTxt.Trim().Length > 0)
            {
                ds = data.ds(tbName, FilterSQlTxt + " and " + cfg.Columns[1].ColumnName + "=" + this.MenuID);
                reportPrint.PrintPreview(this.Title, cfg, ds, "查询内容>>>" + FilterTxt, "操作员:" + StartValue.TrueName);
                return;
            }
            ds = data.ds(tbName, " where " + cfg.Columns[1].ColumnName + "=" + this.MenuID);
            reportPrint.PrintPreview(this.Title, cfg, ds, "", "操作员:" + StartValue.TrueName);
        }

        /// <summary>
        /// Same query building as tPrintPerive_Click, but it prints directly and has no single-row
        /// check.
        /// </summary>
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit data = new DataEdit();
            if (data.diagsult("Print") == false)
            {
                return;
            }
            ReportPrint reportPrint = new ReportPrint();
            reportPrint.TableName = tbName;
            if (reportPrint.GetPageData("打印机名称").Trim().Length==0)
            {
                mpageSetup_Click(null,null);
            }
            data = new DataEdit();
            DataSet ds = new DataSet();
            string FilterSQlTxt;
            string FilterTxt;
            FilterSQlTxt = data.GetFilterSQLText(cfg);
            FilterTxt = data.GetFilterFindText(cfg);

            if (FilterSQlTxt.Trim().Length > 0)
            {
                ds = data.ds(tbName, FilterSQlTxt + " and " + cfg.Columns[1].ColumnName + "=" + this.MenuID);
                reportPrint.Print(this.Title, cfg, ds, "查询内容>>>" + FilterTxt, "操作员:" + StartValue.TrueName);
                    return;
            }
            ds = data.ds(tbName, " where " + cfg.Columns[1].ColumnName + "=" + this.MenuID);
            reportPrint.Print(this.Title, cfg, ds, "", "操作员:" + StartValue.TrueName);
        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            // Empty is one row when the blank new-row exists, and zero rows otherwise.
            if (cfg.AllowAddNew)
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
            // A selected row with no value in column 0, such as the blank new-row, is ignored.
            if (cfg[cfg.Selection.Row, 0] == null)
            {
                return;
            }
            DataEdit data = new DataEdit();
            if (data.diagsult("Delete") == false)
            {
                return;
            }
            // Column 6 holds the system flag as text that must parse as a boolean, and an empty
            // cell counts as false. Rows flagged true are refused before anything is deleted.
            string issText = Convert.ToString(cfg[cfg.Selection.Row, 6]);
            bool iss = issText.Trim().Length > 0 && Convert.ToBoolean(issText);
            if (iss)
            {
                MessageBox.Show("系统数据不能删除！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            data = new DataEdit();
            // Column 4 holds a table name. A positive id from gettbSigne_MainID means the table
            // has related records that must go with the row.
            string MainTableName = cfg[cfg.Selection.Row, 4].ToString();
            int tbID = data.gettbSigne_MainID(MainTableName);
            if (tbID > 0)
            {
                // Single quotes are doubled for the string literals in the next deletes, and ']'
                // is doubled so the name stays inside the brackets of the drop statement.
                string quotedName = MainTableName.Replace("'", "''");
                // The related records are removed and the table is dropped before the grid row
                // itself. DeleteDate still runs when tbID is not positive.
                data.EditData("delete from sys_tbSigneMain where tbID=" + tbID,true);
                data.EditData("delete from sys_tbSigneDetail where tbID=" + tbID, true);
                data.EditData("delete from sys_User_qxList where xmName='" + quotedName + "'", true);
                data.EditData("delete from sys_User_qxSetup where xmName='" + quotedName + "'", true);
                data.EditData("drop table [" + MainTableName.Replace("]", "]]") + "]", true);
            }
            data.DeleteDate(cfg, this.tbName, "", "");
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit data = new DataEdit();
            if (data.diagsult("Save") == false)
            {
                return;
            }
            data = new DataEdit();
            // Writes the grid back to tbName, but only when diagsult("Save") returned true.
            data.SaveData(cfg, this.tbName);
        }

        /// <summary>
        /// The menu handlers below forward to the toolbar handlers, which never read sender or e,
        /// so null arguments are enough.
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
        /// Reruns the whole Loaded handler: window size, images, toolbar and data are all reloaded.
        /// </summary>
        private void mupdate_Click(object sender, RoutedEventArgs e)
        {
            wpfMenuManager2_Loaded(null, null);
        }

        /// <summary>
        /// Stamps MenuID into column 1 of the selected row before any edit, so a row typed into the
        /// new-row belongs to the current menu. Column captions, widths and the total row are then
        /// refreshed.
        /// </summary>
        private void cfg_BeginningEdit(object sender, CellEditEventArgs e)
        {
            DataEdit data = new DataEdit();

            cfg[cfg.Selection.Row, 1] = this.MenuID;
            data.getShowChinesAndAutoColWith(tbName, cfg);
            data.LoadTotalRow(cfg, tbName);

        }

        /// <summary>
        /// After each edit SetupChinesPy runs on the grid. When ynDetailTb_jsgs(tbName) is true,
        /// Begin_jsgs also runs and the total row is reloaded to reflect it.
        /// </summary>
        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {
            DataEdit data = new DataEdit();
            data.SetupChinesPy(cfg, tbName);
            if (data.ynDetailTb_jsgs(tbName))
            {
                data.Begin_jsgs(tbName, cfg);
                data.LoadTotalRow(cfg, tbName);
            }
        }
        private void getwpfwin()
        {            
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Window window = assembly.CreateInstance("WpfMeltalorNew.wpfReg") as Window;
            window.Show();
        }
    }
}

/*
 * Window that shows and edits the rows of one database table, named by tbName, in the cfg grid. On
 * load it restores the window size, sets the toolbar images, creates the table if it is missing
 * and fills the grid. The toolbar and menu handlers then act on that table and grid. Save, delete,
 * print, Excel export and settings each pass a named check in DataEdit.diagsult first, and each
 * menu item reuses its toolbar handler by calling it with null arguments. The saved window size,
 * page setup and settings dialogs are all keyed by the same table name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using Window = System.Windows.Window;
using ColorFont;

namespace WpfMeltalorNew
{
    /// <summary>
    /// Interaction logic for wpfPublicSetup.xaml
    /// </summary>
    public partial class wpfPublicSetup : Window
    {
        /// <summary>
        /// Table name shared by every handler: the grid load, the window size file, the page setup,
        /// the settings dialogs and the CREATE TABLE statement all use it.
        /// </summary>
        public string tbName = "sys_SetupPublic";
        public wpfPublicSetup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Also used as the refresh action by mupdate_Click, which passes nulls. It is safe to call
        /// that way because sender and e are never read.
        /// </summary>
        private void wuserinfo_Loaded(object sender, RoutedEventArgs e)
        {

            this.Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute));
            XmlFileEdit x = new XmlFileEdit();
            x.TableName = tbName;
            x.ReadXmlFormSizeforWPF(this);

            isave.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));

            ipagesetup.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            
            // With AllowAddNew on, the grid keeps one extra row for new entries. The row-count
            // code below and the empty check in tDelete_Click both allow for that row.
            cfg.AllowAddNew = true;
            // Users whose StartValue.ManageType is below 9 lose the tsSinge button and the
            // separator beside it.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }

            DataEdit d = new DataEdit();
            // When the table is missing, a minimal table is created before any data calls: an int
            // primary key testID and a varchar(50) testName.
            if (!d.CheckExistsTable(tbName))
            {
                d.EditData("CREATE TABLE [dbo].[" + tbName + "]([testID] [int] NOT NULL,[testName] [varchar](50) NULL," +
                    "CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED([testID] ASC)WITH " +
                    "(PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);

            }
            // These calls run in this order: rows are inserted, setup values are applied, and only
            // then is the grid loaded, so the grid shows the prepared table.
            d.InsertDetail(tbName, false);
            d.sysStupValue(tbName);
            d.loadData(cfg, tbName, false);
            cfg.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            d.TextAlignforWPF(cfg, tbName, false);
            // Each column is sized to fit its content, and its header takes the same alignment as
            // its cells. Column 0 was centred just above, so its header is centred as well.
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                cfg.AutoSizeColumn(i, 1);
                cfg.Columns[i].HeaderHorizontalAlignment = cfg.Columns[i].HorizontalAlignment;
            }
            d.LoadTotalRow(cfg, tbName, false);

            // One row is taken off the count for the new-entry row. For example, 6 grid rows are
            // shown as 5 records.
            tsInfo.Text = "共有" + Convert.ToString(cfg.Rows.Count - 1) + "条数据！";
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge wtab = new wpfTableSinge();
            wtab.tbName = tbName;
            wtab.ShowDialog();
        }

        /// <summary>
        /// Saves the window size under the same table name that wuserinfo_Loaded reads it from, so
        /// the next opening restores it.
        /// </summary>
        private void wuserinfo_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit x = new XmlFileEdit();
            x.TableName = tbName;
            x.SaveXmlFormSizeforWPF(this);
        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup pg = new wpfPageSetup();
            // The wait cursor stays on while the modal page setup dialog is open. It goes back to
            // the arrow once ShowDialog returns.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            pg.TableName = tbName;
            pg.ShowDialog();
            this.Cursor = System.Windows.Input.Cursors.Arrow; 
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit d = new DataEdit();
            // If diagsult returns false for the "FileSetup" key, the settings dialog is not
            // opened.
            if (!d.diagsult("FileSetup"))
                return;
            wpfSysSetup0 sf = new wpfSysSetup0();
            sf.TableName = tbName;
            sf.ShowDialog();
        }

        private void tExcel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataEdit d = new DataEdit();
            if (!d.diagsult("OutExcel"))
                return;
            // The export stops with a message only when the grid has no rows at all.
            if (cfg.Rows.Count == 0)
            {
                System.Windows.MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            ExcelOut eo = new ExcelOut();
            eo.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title);
        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit d = new DataEdit();
            if (!d.diagsult("Print"))
                return;
            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;
            // If no printer name is stored for this table, the page setup dialog opens first.
            // Preview goes ahead after that dialog closes, whether or not a printer was chosen.
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            d = new DataEdit();
            DataSet dt = new DataSet();
            dt = d.dstbName(tbName, false);
            rp.PrintPreview(Title, cfg, dt, Title, "操作员:" + StartValue.TrueName, false);
        }

        /// <summary>
        /// Works the same way as tPrintPerive_Click, but sends the report straight to the printer
        /// instead of opening a preview.
        /// </summary>
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit d = new DataEdit();
            if (!d.diagsult("Print"))
                return;
            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            d = new DataEdit();
            DataSet dt = new DataSet();
            dt = d.dstbName(tbName, false);
            rp.Print(Title, cfg, dt, Title, "操作员:" + StartValue.TrueName, false);
        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            // With AllowAddNew on, a grid holding only one row has only the new-entry row, so
            // there is nothing to delete. With AllowAddNew off, only an empty grid stops the
            // delete.
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1)
                    return;
            }
            else
            {
                if (cfg.Rows.Count == 0)
                    return;
            }
            // Nothing is deleted if the first cell of the selected row is empty, which is the case
            // for the new-entry row.
            if (cfg[cfg.Selection.Row, 0] == null)
                return;
            DataEdit d = new DataEdit();
            if (!d.diagsult("Delete"))
                return;
            d = new DataEdit();
            d.DeleteDate(cfg, tbName, "", "");
            // This count uses cfg.Rows.Count as it is, with no row subtracted, so it can read one
            // higher than the count shown on load.
            tsInfo.Text = "共有" + Convert.ToString(cfg.Rows.Count) + "条数据！";
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit d = new DataEdit();
            if (!d.diagsult("Save"))
                return;
            d = new DataEdit();
            // Before this save runs, diagsult must return true for the "Save" key.
            d.SaveData(cfg, tbName, false, false, false);
            tsInfo.Text = "共有" + Convert.ToString(cfg.Rows.Count) + "条数据！";
        }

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
        /// Refreshes the window by running the whole load routine again: window size, images, table
        /// check, grid data and row count.
        /// </summary>
        private void mupdate_Click(object sender, RoutedEventArgs e)
        {
            wuserinfo_Loaded(null, null);
        }

        private void cfg_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {

        }
    }
}

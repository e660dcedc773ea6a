/*
 * Edits in the grid cfg the table named after the window, with toolbar actions for save, delete,
 * print, page setup, settings, Excel export and tsSinge. Loaded restores the size, loads the
 * toolbar icons, removes tsSinge for ManageType below 9 and creates the table if it is missing. It
 * then runs a fixed chain of DataEdit calls that fills and formats cfg and shows the row count.
 * Each data action first calls diagsult with its own keyword and stops when that returns false.
 * Menu items forward to the toolbar handlers, and refresh re-runs all of Loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfdataclearmanager.xaml 的交互逻辑
    /// </summary>
    public partial class wpfDataClearManager : Window
    {
//*******************************************************
        public wpfDataClearManager()
        {
            InitializeComponent();
        }
//*******************************************************
//*******************************************************
        public string tbName;
        private void wpfDataClearManager_Loaded(object sender, RoutedEventArgs e)
        {
            tbName = this.Name;

            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);

            XmlFileEdit x = new XmlFileEdit();
            // The "Manager" suffix keeps this window's size record apart from one stored under the
            // bare table name.
            x.TableName = tbName + "Manager";
            x.ReadXmlFormSizeforWPF(this);
//*******************************************************
            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
                        
            // With AllowAddNew on, the grid's row count includes an extra line for new entries.
            // This is why the count shown below subtracts one and why tDelete_Click treats a
            // single row as empty.
            cfg.AllowAddNew = true;
//*******************************************************
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }

            DataEdit dt = new DataEdit();
            // Same creation script as the data clear window builds, keyed by this window's Name.
            string s = "CREATE TABLE [dbo].[" + tbName + "]([DataClearID] [int] NOT NULL,";
            s = s + "[tbName] [varchar](50) NULL,[ShowText] [varchar](50) NULL,[ynGlTable] [bit] NULL,";
            s = s + "CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED(";
            s = s + "[DataClearID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, ";
            s = s + "IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]";
            s = s + ") ON [PRIMARY]";
            if (!dt.CheckExistsTable(tbName))
            {
                dt.EditData(s, true);
            }

            // These calls run in order. loadData must fill cfg before the column alignment, sizing
            // and total row below touch its columns.
            dt.InsertDetail(tbName, false);
            dt.sysStupValue(tbName);
            dt.loadData(cfg, tbName, false);
            cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            dt.TextAlignforWPF(cfg, tbName, false);
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                cfg.AutoSizeColumn(i, 1);
                // Each header copies its column's alignment after TextAlignforWPF has set it, so
                // headers line up with their data.
                cfg.Columns[i].HeaderHorizontalAlignment = cfg.Columns[i].HorizontalAlignment;
            }
            dt.LoadTotalRow(cfg, tbName, false);

            // The new-entry line is excluded from the count: a grid with 5 rows reports 4.
            tsInfo.Text = "共有" + (cfg.Rows.Count - 1).ToString() + "条数据！";
        }
//*******************************************************
        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        //*******************************************************
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge w = new wpfTableSinge();
            w.tbName = tbName;
            w.ShowDialog();
        }
//*******************************************************
        private void wpfDataClearManager_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit x = new XmlFileEdit();
            x.TableName = tbName + "Manager";
            x.SaveXmlFormSizeforWPF(this);
        }
//*******************************************************
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup p = new wpfPageSetup();
            // The wait cursor covers only the modal dialog and is reset once ShowDialog returns.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            p.TableName = tbName;
            p.ShowDialog();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
//*******************************************************
        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit x = new DataEdit();
            // diagsult gates the action with the keyword "FileSetup", and a false result ends the
            // handler without a message.
            if (!x.diagsult("FileSetup"))
            {
                return;
            }
//*******************************************
            wpfSysSetup0 s = new wpfSysSetup0();
            s.TableName = tbName;
            s.ShowDialog();
        }
//*******************************************************
        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit x = new DataEdit();
            if (!x.diagsult("OutExcel"))
            {
                return;
            }
//*******************************************
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            ExcelOut ex = new ExcelOut();
            ex.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title);
        }
//*******************************************************
        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit x = new DataEdit();
            if (!x.diagsult("Print"))
            {
                return;
            }
//*******************************************
            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;
            // A blank printer name in the page data opens page setup first. The report then prints
            // from the data set that dstbName returns for the table.
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                // Called with null arguments, which tPageSetup_Click does not read.
                tPageSetup_Click(null, null);
            }
            x = new DataEdit();
            DataSet ds = new DataSet();
            ds = x.dstbName(tbName, false);
            rp.PrintPreview(this.Title, cfg, ds, this.Title, "操作员:" + StartValue.TrueName,false);
        }
//*******************************************************
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit x = new DataEdit();
            if (!x.diagsult("Print"))
            {
                return;
            }
//*******************************************
            ReportPrint rp = new ReportPrint();
            rp.TableName = tbName;
            if (rp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            x = new DataEdit();
            DataSet ds = new DataSet();
            ds = x.dstbName(tbName,false);
            rp.Print(this.Title, cfg, ds, this.Title, "操作员:" + StartValue.TrueName,false);
        }
//*******************************************************
        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            // With AllowAddNew on, one row is only the new-entry line and nothing can be deleted.
            // Without it, zero rows means the same.
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1) { return; }
            }
            else { if (cfg.Rows.Count == 0) { return; } }

            // A null first cell in the selected row, as on the new-entry line, stops the delete
            // before the permission check.
            if (cfg[cfg.Selection.Row, 0] == null) { return; }

            DataEdit x = new DataEdit();
            if (!x.diagsult("Delete"))
            {
                return;
            }
//*******************************************
            x = new DataEdit();
            // DeleteDate receives the grid, the table name and two empty strings.
            x.DeleteDate(cfg, tbName, "", "");
            tsInfo.Text = "共有" + cfg.Rows.Count.ToString() + "条数据！";
        }
//*******************************************************
        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit x = new DataEdit();
            if (!x.diagsult("Save"))
            {
                return;
            }
//*******************************************
            x = new DataEdit();
            // SaveData is called with three false flags, matching the false flags passed to
            // loadData and related calls in Loaded.
            x.SaveData(cfg, tbName, false, false,false);
            tsInfo.Text = "共有" + cfg.Rows.Count.ToString() + "条数据！";
        }
//*******************************************************
        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            // Menu handlers pass null arguments, and the toolbar handlers they call do not use
            // them.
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
            // Refresh re-runs all of Loaded: size restore, icons, toolbar check, table check, grid
            // reload and count.
            wpfDataClearManager_Loaded(null, null);
        }
    }
}

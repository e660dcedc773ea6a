/*
 * A WPF window for maintaining the rows of the SQL table named by tbName, shown and edited in the
 * C1 FlexGrid cfg. On load it restores the saved window size, sets the toolbar images, creates the
 * table if it does not exist, and then fills and formats the grid through a chain of DataEdit
 * calls. On closing it saves the window size under the same name. The save, delete, print,
 * preview, setup and Excel toolbar actions each stop early when DataEdit.diagsult returns false,
 * and the menu-item handlers simply forward to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Data;
using C1.WPF.FlexGrid;
using System.Data.SqlClient;

namespace WpfMeltalorNew
{
    /// <summary>
    /// Interaction logic for WpfMenuManager.xaml
    /// </summary>
    public partial class wpfMenuManager : Window
    {
        public wpfMenuManager()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Shared by every handler. It is the SQL table name, the key for the stored window size,
        /// and the value handed to the sign, page-setup, setup and print objects, so changing it
        /// redirects all of them together.
        /// </summary>
        public string tbName = "sys_Menu1";

        private void wpfMenuManager_Loaded(object sender, RoutedEventArgs e)
        {
            string myIcoRsourceName = "pack://siteoforigin:,,,/images/lm.ico";
            Uri myUri = new Uri(myIcoRsourceName, UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(myUri);
            // Reads the size stored under tbName; wpfMenuManager_Closing writes it back with the
            // same key.
            XmlFileEdit s1 = new XmlFileEdit();
            s1.TableName = tbName;
            s1.ReadXmlFormSizeforWPF(this);

            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            // With AllowAddNew on, the grid keeps an extra new-row entry, which is why
            // UpdateStatusBar subtracts one and tDelete_Click treats a single row as empty.
            cfg.AllowAddNew = true;
            // The toolbar keeps the tsSinge button and its separator only when
            // StartValue.ManageType is 9 or higher.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            DataEdit dt = new DataEdit();
            // When the table is missing, it is created with an int MenuID primary key and two
            // nullable varchar(50) columns, MenuName and HeaderText.
            if (!dt.CheckExistsTable(tbName))
            {
                string jsIndex = "CREATE TABLE [dbo].[" + tbName + "](" +
              "[MenuID] [int] NOT NULL," +
              "[MenuName] [varchar](50) NULL," +
              "[HeaderText] [varchar](50) NULL," +
               "CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED" +
              "(" +
              "[MenuID] ASC" +
              ")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]" +
              ") ON [PRIMARY]";
                dt.EditData(jsIndex, true);
            }
            // The order matters: the setup calls run before loadData fills the grid, and the
            // formatting calls after it need the loaded columns. Indexing Columns[0] assumes
            // loadData produced at least one column.
            dt.InsertDetail(tbName, false);
            dt.sysStupValue(tbName);
            dt.loadData(cfg, tbName, false);
            cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            dt.TextAlignforWPF(cfg, tbName, false);
            dt.getShowChinesAndAutoColWith(tbName, cfg, false);
            dt.LoadTotalRow(cfg, tbName, false);

            // Sets the row count once after loading; later it is refreshed only when a filter is
            // applied.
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
        /// <summary>
        /// Counts only rows whose Visible flag is set, so rows hidden by a filter are left out.
        /// With AllowAddNew on, 6 visible rows, including the new-row entry, display as 5.
        /// </summary>
        private void UpdateStatusBar()
        {
            // if no grid or no status bar exit
            if (cfg == null || _txtStatus == null)
                return;

            // count visible rows and columns
            int rows = cfg.Rows.Count(r => r.Visible);

            // display info
            if (cfg.AllowAddNew)
            {
                _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！",
                    rows - 1, rows == 1 ? string.Empty : "");
            }
            else
            {
                _txtStatus.Text = string.Format("共有{0:n0}行{1}数据！",
                    rows, rows == 1 ? string.Empty : "");
            }
        }

        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            // Opens modally with this window's table name.
            wpfTableSinge s = new wpfTableSinge();
            s.tbName = tbName;
            s.ShowDialog();
        }

        private void wpfMenuManager_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit s = new XmlFileEdit();
            s.TableName = tbName;
            s.SaveXmlFormSizeforWPF(this);
        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {

            wpfPageSetup s = new wpfPageSetup();
            // ShowDialog blocks, so the wait cursor stays until the page-setup dialog closes.
            this.Cursor = Cursors.Wait;
            s.TableName = tbName;
            s.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dt = new DataEdit();
            // Each toolbar action passes its own key ("FileSetup", "OutExcel", "Print", "Delete",
            // "Save"), and a false result ends the handler before anything opens or changes.
            if (!dt.diagsult("FileSetup"))
            {
                return;
            }
            wpfSysSetup0 s = new wpfSysSetup0();
            s.TableName = tbName;
            s.ShowDialog();
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dt = new DataEdit();
            if (!dt.diagsult("OutExcel"))
            {
                return;
            }
            // Shows a message and stops before ExcelOut when the grid has no rows. The window
            // title is used for the export.
            if (cfg.Rows.Count == 0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            ExcelOut ex = new ExcelOut();
            ex.ExcelOut_C1FlexGridforwpf(cfg, false, this.Title);
        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dt = new DataEdit();
            if (!dt.diagsult("Print"))
            {
                return;
            }

            ReportPrint sp = new ReportPrint();
            sp.TableName = tbName;
            // If the stored "打印机名称" page value is blank, the modal page-setup dialog opens first.
            // The preview runs after it closes, whether or not a value was entered.
            if (sp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            dt = new DataEdit();
            DataSet Ds = new DataSet();
            // Loads a DataSet for tbName with a fresh DataEdit. It is passed with the grid, the
            // title and the operator name from StartValue.TrueName.
            Ds = dt.dstbName(tbName, false);
            sp.PrintPreview(Title, cfg, Ds, Title, "操作员:" + StartValue.TrueName, false);
        }

        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dt = new DataEdit();
            if (!dt.diagsult("Print"))
            {
                return;
            }
            // Follows the same steps as tPrintPerive_Click, but ends in Print instead of
            // PrintPreview.
            ReportPrint sp = new ReportPrint();
            sp.TableName = tbName;
            if (sp.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            dt = new DataEdit();
            DataSet Ds = new DataSet();
            Ds = dt.dstbName(tbName, false);
            sp.Print(Title, cfg, Ds, Title, "操作员:" + StartValue.TrueName, false);
        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            // With AllowAddNew on, a grid holding one row has only the new-row entry, so there is
            // nothing to delete. With it off, an empty grid returns.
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

            // A selected row whose first column is empty, such as the new-row entry, is not
            // deleted.
            if (cfg[cfg.Selection.Row, 0] == null)
            {
                return;
            }
            DataEdit dt = new DataEdit();
            if (!dt.diagsult("Delete"))
            {
                return;
            }
            dt = new DataEdit();
            // DeleteDate receives the grid, the table name and two empty strings.
            dt.DeleteDate(cfg, tbName, "", "");
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit dt = new DataEdit();
            if (!dt.diagsult("Save"))
            {
                return;
            }
            dt = new DataEdit();
            // Writes the grid contents back to tbName, with all three flags off.
            dt.SaveData(cfg, tbName, false, false, false);
        }

        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            // These menu handlers pass null sender and event arguments. The toolbar handlers they
            // call read neither.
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
            // More than one row is required before the child window opens. MenuID is taken from
            // column 0 of the selected row, and Convert.ToInt32 turns a null cell into 0.
            if (cfg.Rows.Count > 1)
            {
                wpfMenuManager2 s = new wpfMenuManager2();
                s.MenuID = Convert.ToInt32(cfg[cfg.Selection.Row, 0]);
                s.ShowDialog();
            }
        }

        private void cfg_BeginningEdit(object sender, CellEditEventArgs e)
        {
            // Reapplies the column headers, widths and total row each time a cell edit begins.
            DataEdit dt = new DataEdit();
            dt.getShowChinesAndAutoColWith(tbName, cfg, false);
            dt.LoadTotalRow(cfg, tbName, false);
        }

        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {
            DataEdit dt = new DataEdit();
            // Runs SetupChinesPy after every edit. Begin_jsgs and the total-row reload happen only
            // when ynDetailTb_jsgs returns true for this table.
            dt.SetupChinesPy(cfg, tbName);
            if (dt.ynDetailTb_jsgs(tbName, false))
            {
                dt.Begin_jsgs(tbName, cfg, false);
                dt.LoadTotalRow(cfg, tbName, false);
            }
        }
    }
}

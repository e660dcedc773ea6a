/*
 * Runs a master–detail price-entry window. The master grid holds one header row keyed by a
 * generated order number, and the detail grid holds product lines filtered by that same number.
 * Loading, which the add-new button also reruns, creates both database tables if they are missing,
 * builds a fresh header row and loads the report template. Saving inserts the header the first
 * time and updates it afterwards, with a flag choosing between the two paths. Detail edits look up
 * products, fill price defaults and refresh footer totals, and getMainText() copies those totals
 * into mapped header columns before each save or delete. Printing uses either the built-in
 * ReportPrint path or a user-defined Stimulsoft report filtered by the header key, chosen by two
 * menu checks that are kept opposite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Stimulsoft.Report.Components;
using Stimulsoft.Report;
using System.Data;
using System.IO;
using Stimulsoft.Report.Dictionary;
using System.Windows.Input;
using C1.WPF.FlexGrid;
using System.Windows.Forms;

namespace WpfMeltalorNew
{
    /// <summary>
    /// Interaction logic for wpfpriceModify.xaml
    /// </summary>
    public partial class wpfpriceModify : System.Windows.Window
    {
        /// <summary>
        /// Master table name, taken from the window's Name at load, so the XAML name decides which
        /// database table the form works on.
        /// </summary>
        public string tbNameMain;
        /// <summary>
        /// Detail table name, always the master name plus "Detail"; it is also the key for the
        /// saved window size, page setup and column setup.
        /// </summary>
        public string tbName;
        /// <summary>
        /// Order number of the header being edited. It is regenerated on every load and used as the
        /// filter for both grids and as the link value written into new detail rows.
        /// </summary>
        string djId;
        /// <summary>
        /// Report loaded from the local .mrt file by loadReportFile() and reused by both
        /// user-report print paths.
        /// </summary>
        StiReport rep = new StiReport();
        /// <summary>
        /// Stays false until the first save inserts the header row; tSave_Click uses it to choose
        /// insert or update, and each load resets it.
        /// </summary>
        bool ynSaveBool;
        /// <summary>
        /// Read from sys_ReportData for this report name each time loadReportFile() runs.
        /// </summary>
        int repID;
        public wpfpriceModify()
        {
            InitializeComponent();
        }
        private void wpfMainDetail_Loaded(object sender, RoutedEventArgs e)
        {
            // The table names are set before anything else because every later step keys on them.
            tbNameMain = this.Name;
            tbName = tbNameMain + "Detail";
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            XmlFileEdit xmledit = new XmlFileEdit();
            xmledit.TableName = tbName;
            // Restores the window size stored under tbName; the Closing handler saves under the
            // same key.
            xmledit.ReadXmlFormSizeforWPF(this);
            // Loaded before the grids are built; if the user report is not published, a message
            // box appears during load.
            loadReportFile();
            iAddNew.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/BNAdd.png", UriKind.Absolute));
            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            cfg.AllowAddNew = true;
            // The sign toolbar button and its separator are removed for ManageType values below 9.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            DataEdit Edit = new DataEdit();
            txtTital.Text = Edit.ReadCompanyInfo("CompanyName") + this.Title;
            // The title box becomes editable only when YNModifyTitle in sys_SetupPublic row 1
            // converts to true.
            bool itepNo = Convert.ToBoolean(Edit.GetAllInfo("select YNModifyTitle from sys_SetupPublic where sysStupID=1"));
            txtTital.IsReadOnly = !itepNo;
            Edit.InsertIntoDataClear(tbNameMain + "_" + tbName, this.Title, true);
            ArrayList _list = Edit.getGlList(tbNameMain, tbName);
            if (!Edit.CheckExistsTable(tbNameMain))
            {
                // Creates a minimal master table with a varchar(21) testID primary key when none
                // exists.
                Edit.EditData("CREATE TABLE [dbo].[" + tbNameMain + "]([testID] [varchar](21) NOT NULL,[testName] [varchar](50) NULL,CONSTRAINT [PK_" + tbNameMain + "] PRIMARY KEY CLUSTERED([testID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);
            }
            Edit.InsertDetail(tbNameMain, true);
            string keyField = Edit.getTableFieldName(tbNameMain);
            // A new order number is generated on every load, including each add-new.
            djId = DataEdit.GenerateOrderNumber();
            string strWhere = " where " + keyField + "='" + djId + "'";
            // The master grid is loaded with rows whose key equals the new number, and a fresh row
            // for that number is then appended.
            Edit.loadData(cfgmain, tbNameMain, strWhere, true);
            Row r = new Row();
            this.cfgmain.Rows.Add(r);
            r[0] = djId;
            // Column 0 already holds djId. UserName gets the current user's name, the two time
            // columns get the current time, and priceName gets the value last stored by
            // SavepriceNameText(). Every other column starts as an empty string.
            for (int i = 1; i < this.cfgmain.Columns.Count; i++)
            {
                if (this.cfgmain.Columns[i].ColumnName == "UserName")
                {
                    r[i] = StartValue.TrueName;
                }
                else if (this.cfgmain.Columns[i].ColumnName == "DjDateTime")
                {
                    r[i] = DateTime.Now.ToString();
                }
                else if (this.cfgmain.Columns[i].ColumnName == "UpdateTime")
                {
                    r[i] = DateTime.Now.ToString();
                }
                else if (this.cfgmain.Columns[i].ColumnName == "priceName")
                {
                    r[i] = WpfMeltalorNew.Properties.Settings.Default.pricefzren;
                }
                else
                {
                    r[i] = "";
                }
                
            }
            (cfgmain.Columns[0]).IsReadOnly = true;
            Edit.TextAlignforWPF(cfgmain, tbNameMain, true);
            Edit.getShowChinesAndAutoColWith(tbNameMain, cfgmain, true);
            Edit.InsertIntoQxlist(tbNameMain, this.Title);
            if (!Edit.CheckExistsTable(tbName))
            {
                // Creates the detail table with an identity DetailID key and a testID link column
                // when none exists.
                Edit.EditData("CREATE TABLE [dbo].[" + tbName + "]([DetailID] [int] IDENTITY(1,1) NOT NULL,[testID] [varchar](21) NULL,CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED([DetailID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);
            }
            Edit.InsertDetail(tbName, true);
            Edit.sysStupValue(tbName);
            // The detail grid uses the same where clause, built from the master table's key field
            // name and djId.
            Edit.loadData(cfg, tbName, strWhere, true);
            Edit.TextAlignforWPF(cfg, tbName, true);
            (cfg.Columns[0]).HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            Edit.getShowChinesAndAutoColWith(tbName, cfg, true);
            Edit.LoadTotalRow(cfg, tbName, true);
            // Subtracts one for the new-row placeholder row that AllowAddNew adds, so a grid with
            // only the placeholder shows 0.
            tsInfo.Text = "共有" + (cfg.Rows.Count - 1).ToString() + "条数据！";
            // Starts with add-new disabled and save and delete enabled.
            getButEnable(false);
            // The menu checks reflect the stored default report style; getButEnable1 then disables
            // the setup items when the user report is selected.
            if (Edit.ynDefaultReportbool(tbNameMain, true))
            {
                mtb_sys.IsChecked = true;
                mtb_us.IsChecked = false;
            }
            else
            {
                mtb_sys.IsChecked = false;
                mtb_us.IsChecked = true;
            }
            getButEnable1(mtb_us.IsChecked);
            // Reset so that the next save inserts the header rather than updating it.
            ynSaveBool = false;
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// true enables add-new and disables save and delete; false does the reverse.
        /// </summary>
        private void getButEnable(bool bl)
        {
            tsAddNew.IsEnabled = mAddNew.IsEnabled = bl;
            tSave.IsEnabled = mSave.IsEnabled = !bl;
            tDelete.IsEnabled = mDelete.IsEnabled = !bl;
        }
        /// <summary>
        /// Pass true when the user-defined report is selected: page setup and system setup then
        /// become disabled, since only the built-in ReportPrint path uses them.
        /// </summary>
        private void getButEnable1(bool bl)
        {
            tPageSetup.IsEnabled = tsetup.IsEnabled= msysSetup.IsEnabled = mpageSetup.IsEnabled = !bl;

        }
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge dd = new wpfTableSinge();
            dd.ynRelationTablebool = true;
            dd.tbName = tbName;
            dd.ShowDialog();
        }
        /// <summary>
        /// Saves the window size under tbName so the next load can restore it.
        /// </summary>
        private void wpfMainDetail_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit xmledit = new XmlFileEdit();
            xmledit.TableName = tbName;
            xmledit.SaveXmlFormSizeforWPF(this);
        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup ps = new wpfPageSetup();
            // Shows a wait cursor while the page setup dialog is open and restores the arrow
            // afterwards.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            ps.TableName = tbName;
            ps.ShowDialog();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit Edit = new DataEdit();
            // diagsult checks the named right ("FileSetup"); the column setup dialog opens only
            // when it returns true.
            if (Edit.diagsult("FileSetup"))
            {
                wpfSysSetup0 dd = new wpfSysSetup0();
                dd.TableName = tbName;
                dd.ShowDialog();
            }
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit Edit = new DataEdit();
            if (!Edit.diagsult("OutExcel"))
            {
                return;
            }
            // Empty-grid guard. With AllowAddNew one row is the placeholder, so a count of 1 means
            // no data; without it, 0 means no data. The print, delete and save handlers repeat
            // this guard.
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1)
                {
                    System.Windows.MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
            }
            else
            {
                if (cfg.Rows.Count == 0)
                {
                    System.Windows.MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
            }
            ExcelOut Excel = new ExcelOut();
            // Exports the detail grid together with the title text and the header summary string
            // built by getMainText(cfgmain).
            Excel.ExcelOut_CfgWithMainforwpf(cfg, false, txtTital.Text, getMainText(cfgmain), tbName);
        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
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
            DataEdit Edit = new DataEdit();
            if (!Edit.diagsult("Print"))
            {
                return;
            }
            // Built-in report path.
            if (mtb_sys.IsChecked)
            {
                ReportPrint rp1 = new ReportPrint();
                rp1.TableName = tbName;
                // When no printer is saved under "打印机名称", page setup opens first, and the preview
                // then continues.
                if (rp1.GetPageData("打印机名称").Trim().Length == 0)
                {
                    tPageSetup_Click(null, null);
                }
                Edit = new DataEdit();
                DataSet myds = new DataSet();
                // Detail rows are read from the database for the header key in cell (0,0) and
                // passed to the report along with the grid itself.
                myds = Edit.ds(tbName, " where " + cfgmain.Columns[0].ColumnName + "='" + cfgmain[0, 0].ToString() + "'", true);
                // Both branches make the same call and differ only in the last argument, which
                // says whether to print the total row configured for the detail table.
                if (Edit.ynShowTotalbool(tbName, true))
                {
                    rp1.PrintPreviewWithMainTb(this.Title, cfg, myds, this.Title, "单位盖章:       ", getMainText(cfgmain), true);
                }
                else
                {
                    rp1.PrintPreviewWithMainTb(this.Title, cfg, myds, this.Title, "单位盖章:       ", getMainText(cfgmain), false);
                }
            }
            else
            {
                // User-defined report path; any exception here is shown in a message box.
                try
                {
                    string reportName = tbNameMain;
                    // An unpublished user report blocks preview with a message.
                    if (!Edit.ynFaBubool(reportName))
                    {
                        System.Windows.MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    ((StiSqlDatabase)rep.Dictionary.Databases[0]).ConnectionString = Edit.myConnString();
                    ((StiSimpleText)((StiPageHeaderBand)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtTitle"]).Text = txtTital.Text.Trim();
                    rep["@priceID"] = cfgmain[0, 0].ToString();
                    rep.Compile();
                    rep.RenderWithWpf();
                    wdfPrintPriew fr = new wdfPrintPriew();
                    fr.myReport = this.rep;
                    fr.ShowDialog();
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Builds a one-line summary of row 0, such as "Header1:value1  Header2:value2". Only
        /// visible, non-blank columns are included, and the trailing separator is trimmed.
        /// </summary>
        private string getMainText(C1.WPF.FlexGrid.C1FlexGrid cfg)
        {
            string txt = "";
            for (int j = 0; j < cfg.Columns.Count; j++)
            {
                if (cfg.Columns[j].Visible)
                {
                    if (cfg[0, j].ToString().Trim().Length > 0)
                    {
                        DataEdit edit = new DataEdit();
                        string texts = cfg[0, j].ToString();
                        // Looks in sys_ComboxInput for a lookup configured for this master column;
                        // when one exists, the stored value is replaced by its display text.
                        string selecttablename = edit.GetAllInfo("select SelectedTableName from sys_ComboxInput where tbName='" + tbNameMain + "' and ComboxFieldName='" + cfg.Columns[j].ColumnName + "'");
                        if (selecttablename.Trim().Length > 0)
                        {
                            DataTable dt = edit.getTable("select SelectedValuePath,DisplayMemberPath,SelectedTableName from sys_ComboxInput where tbName='" + tbNameMain + "' and ComboxFieldName='" + cfg.Columns[j].ColumnName + "'");
                            if (dt.Rows.Count > 0)
                            {
                                string valuePath = dt.Rows[0][0].ToString();
                                string DisplayMemberPath = dt.Rows[0][1].ToString();
                                string SelectedTableName = dt.Rows[0][2].ToString();
                                // Takes the DisplayMemberPath value from SelectedTableName where
                                // valuePath equals the cell value, with single quotes in the value
                                // doubled. For example, a stored code becomes the name shown in
                                // the drop-down.
                                texts = edit.GetAllInfo("select " + DisplayMemberPath + " from " + SelectedTableName + " where " + valuePath + "='" + cfg[0, j].ToString().Replace("'", "''") + "'");
                            }
                        }
                        // Entries are separated by two spaces.
                        txt = txt + cfg.Columns[j].Header + ":" + texts + "  ";
                    }
                }
            }
            return txt.Trim();
        }
        /// <summary>
        /// Stores row 0's priceName in user settings so the next new header defaults to it.
        /// Settings are saved even when no visible priceName column is found.
        /// </summary>
        private void SavepriceNameText(C1.WPF.FlexGrid.C1FlexGrid cfg)
        {
            for (int j = 0; j < cfg.Columns.Count; j++)
            {
                if (cfg.Columns[j].Visible)
                {
                    if (cfg.Columns[j].ColumnName.ToString() == "priceName")
                    {
                        WpfMeltalorNew.Properties.Settings.Default.pricefzren = cfg[0, j].ToString();
                    }
                }
            }
            WpfMeltalorNew.Properties.Settings.Default.Save();
        }
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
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
            DataEdit Edit = new DataEdit();
            if (!Edit.diagsult("Print"))
            {
                return;
            }
            if (mtb_sys.IsChecked)
            {
                // Same setup as the preview, but PrintWithMainTb sends the report to the printer
                // instead of opening a preview.
                ReportPrint rp1 = new ReportPrint();
                rp1.TableName = tbName;
                if (rp1.GetPageData("打印机名称").Trim().Length == 0)
                {
                    tPageSetup_Click(null, null);
                }
                Edit = new DataEdit();
                DataSet myds = new DataSet();
                myds = Edit.ds(tbName, " where " + cfgmain.Columns[0].ColumnName + "='" + cfgmain[0, 0].ToString() + "'", true);
                if (Edit.ynShowTotalbool(tbName, true))
                {
                    rp1.PrintWithMainTb(this.Title, cfg, myds, this.Title, "单位盖章:       ", getMainText(cfgmain), true);
                }
                else
                {
                    rp1.PrintWithMainTb(this.Title, cfg, myds, this.Title, "单位盖章:       ", getMainText(cfgmain), false);
                }
            }
            else
            {
                // Same report setup as the preview path, except that the rendered report is
                // printed directly.
                string reportName = tbNameMain;
                if (!Edit.ynFaBubool(reportName))
                {
                    System.Windows.MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                ((StiSqlDatabase)rep.Dictionary.Databases[0]).ConnectionString = Edit.myConnString();
                ((StiSimpleText)((StiPageHeaderBand)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtTitle"]).Text = txtTital.Text.Trim();
                rep["@priceID"] = cfgmain[0, 0].ToString();
                rep.Compile();
                rep.RenderWithWpf();
                rep.PrintWithWpf();
            }
        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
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
            // Stops when the selected row has nothing in column 0.
            if (cfg[cfg.Selection.Row, 0] == null)
            {
                return;
            }
            DataEdit Edit = new DataEdit();
            if (!Edit.diagsult("Delete"))
            {
                return;
            }
            Edit = new DataEdit();
            // After the selected detail row is deleted, totals are recomputed and copied into the
            // header, and the header is updated so its totals match the remaining lines.
            Edit.DeleteDateWithMain(cfg, cfgmain, tbName);
            Edit.LoadTotalRow(cfg, tbName, true);
            getMainText();
            Edit.SaveData(cfgmain, tbNameMain, false, true, true);
            tsInfo.Text = "共有" + (cfg.Rows.Count - 1).ToString() + "条数据！";
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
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
            DataEdit Edit = new DataEdit();
            if (!Edit.diagsult("Save"))
            {
                return;
            }
            // Every master column configured as not nullable must be non-blank. The first blank
            // one stops the save with a message naming its header.
            for (int i = 0; i < cfgmain.Columns.Count; i++)
            {
                if (!Edit.ynAllowNullbool(cfgmain.Columns[i].ColumnName, tbNameMain, true))
                {
                    if (cfgmain[0, i].ToString().Trim().Length == 0)
                    {
                        System.Windows.MessageBox.Show("【" + cfgmain.Columns[i].Header + "】不允许为空，请录入后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                }
            }
            // Remembers priceName, then copies the footer totals into the header before anything
            // is written.
            SavepriceNameText(cfgmain);
            getMainText();
            // Detail rows are saved before the header.
            Edit.SaveData(cfg, tbName, true, true, false);
            ArrayList _totalList = Edit.getTotalList(tbName, true);
            ArrayList _mainTotalList = Edit.getTotalList(tbNameMain, true);
            string keyField = Edit.getTableFieldName(tbNameMain);
            string strWhere = " where " + keyField + "='" + djId + "'";
            // First save only: FinishEditing commits any cell still being edited, the header row
            // is inserted, the flag is set, and both grids reload from the database with the same
            // filter.
            if (!ynSaveBool)
            {
                cfgmain.FinishEditing();
                Edit.SaveDataMainAdd(cfgmain, tbNameMain);
                ynSaveBool = true;
                Edit.loadData(cfgmain, tbNameMain, strWhere, true);
                Edit.TextAlignforWPF(cfgmain, tbNameMain, true);
                Edit.ShowSelectInputText(cfgmain, tbNameMain);
                Edit.loadData(cfg, tbName, strWhere, true);
                Edit.TextAlignforWPF(cfg, tbName, true);
                Edit.ShowSelectInputText(cfg, tbName);
                Edit.getShowChinesAndAutoColWith(tbName, cfg, true);
                Edit.LoadTotalRow(cfg, tbName, true);
            }
            // Runs on every save, including the first one after the insert, so the header always
            // carries the latest totals.
            Edit.SaveData(cfgmain, tbNameMain, false, true, true);
            Edit.getShowChinesAndAutoColWith(tbNameMain, cfgmain, true);

            // Add-new becomes available after a save; save and delete stay enabled.
            tsAddNew.IsEnabled = mAddNew.IsEnabled = true;
        }

        /// <summary>
        /// The menu handlers pass null sender and args, which the toolbar handlers do not use.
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
        /// Before a detail cell is edited, this handler refreshes lookup text, numbering,
        /// alignment, totals and the row count, and copies the totals into the header.
        /// </summary>
        private void cfg_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            DataEdit Edit = new DataEdit();
            Edit.ShowSelectInputText(cfg, tbName);
            try
            {
                // On the second-to-last row, column 0 gets a sequence number. Row 0 gets 1;
                // otherwise it is the previous row's column 0 plus one. For example, a previous
                // value of 3 gives 4. Column 1 gets djId so the line links to this header.
                if (cfg.Selection.Row == cfg.Rows.Count - 2)
                {
                    if (cfg.Selection.Row == 0)
                    {
                        cfg[0, 0] = 1;
                    }
                    else
                    {
                        cfg[cfg.Selection.Row, 0] = Convert.ToInt32(cfg[cfg.Selection.Row - 1, 0]) + 1;
                    }
                    cfg[cfg.Selection.Row, 1] = this.djId;
                }
                Edit.TextAlignforWPF(cfg, tbName, true);
                Edit.getShowChinesAndAutoColWith(tbName, cfg, true);
                Edit.LoadTotalRow(cfg, tbName, true);
                tsInfo.Text = "共有" + (cfg.Rows.Count - 1).ToString() + "条数据！";
                getMainText();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString(), "开始编辑");
            }
        }
        /// <summary>
        /// Copies footer totals into the header using the list from getGlList. Each entry is "j-k":
        /// master column j receives detail footer column k, so "5-7" puts footer column 7 into
        /// header column 5. Nothing happens when only the placeholder row exists or totals are not
        /// configured.
        /// </summary>
        private void getMainText()
        {
            if (cfg.Rows.Count > 1)
            {
                DataEdit Edit = new DataEdit();
                ArrayList _list = Edit.getGlList(tbNameMain, tbName);
                if (Edit.ynShowTotalbool(tbName, true))
                {
                    if (_list.Count > 0)
                    {
                        for (int i = 0; i < _list.Count; i++)
                        {
                            int j = 0, k = 0;
                            j = System.Convert.ToInt32(_list[i].ToString().Split('-')[0].ToString());
                            k = System.Convert.ToInt32(_list[i].ToString().Split('-')[1].ToString());
                            cfgmain[0, j] = cfg.ColumnFooterRows[0][k];
                        }
                    }
                }
            }
        }

        private void cfgmain_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            // Refreshes the lookup display text and header totals before a master cell is edited.
            DataEdit Edit = new DataEdit();
            Edit.ShowSelectInputText(cfgmain, tbNameMain);
            getMainText();
        }

        private void tSave_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Moves the master grid's selection to its first cell when the pointer enters the save
            // button, before any click reaches tSave_Click.
            cfgmain.Select(0, 0);
        }

        private void cfg_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            DataEdit Edit = new DataEdit();
            // Applies the detail table's configured calculation formulas, if any exist, after each
            // edit.
            if (Edit.ynDetailTb_jsgs(tbName, true))
            {
                Edit.Begin_jsgs(tbName, cfg, true);
            }
            string selectcolStr = "";
            try
            {
                // Column 3 holds the product search text; if reading it throws, an empty string is
                // used.
                selectcolStr = cfg[cfg.Selection.Row, 3].ToString();
            }
            catch
            {
                selectcolStr = "";
            }
            // Only edits to column 3 trigger the product lookup.
            if (e.Column == 3)
            {
                getInputData(selectcolStr);
            }
            Int32 cpid = 0;
            try
            {
                cpid = Convert.ToInt32(cfg[cfg.Selection.Row, 2].ToString());
            }
            catch
            {
                cpid = 0;
            }
            // Totals are recomputed after every detail edit.
            Edit.LoadTotalRow(cfg, tbName, true);
        }

        private void mtb_sys_Click(object sender, RoutedEventArgs e)
        {
            // Flips the two checks based on mtb_sys's current state, updates the setup buttons,
            // stores mtb_sys as the default style and reloads the report file. mtb_us_Click
            // mirrors this logic.
            bool bl = mtb_sys.IsChecked;
            if (bl)
            {
                mtb_sys.IsChecked = false;
                mtb_us.IsChecked = true;
            }
            else
            {
                mtb_sys.IsChecked = true;
                mtb_us.IsChecked = false;
            }
            getButEnable1(mtb_us.IsChecked);
            DataEdit Edit = new DataEdit();
            Edit.UpdateDefaultReportStyle(tbNameMain, true, mtb_sys.IsChecked);
            loadReportFile();
        }

        private void mtb_us_Click(object sender, RoutedEventArgs e)
        {
            // Same flip as mtb_sys_Click, driven by mtb_us's current state.
            bool bl = mtb_us.IsChecked;
            if (bl)
            {
                mtb_sys.IsChecked = true;
                mtb_us.IsChecked = false;
            }
            else
            {
                mtb_sys.IsChecked = false;
                mtb_us.IsChecked = true;
            }
            getButEnable1(mtb_us.IsChecked);
            DataEdit Edit = new DataEdit();
            Edit.UpdateDefaultReportStyle(tbNameMain, true, mtb_sys.IsChecked);
            loadReportFile();
        }
        private void loadReportFile()
        {
            DataEdit Edit = new DataEdit();
            string reportName = tbNameMain;
            // The report file is data\<master table name>.mrt under the application base
            // directory.
            string rptName = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\data\\" + reportName + ".mrt";
            // When no report record exists for this name, one is written from the form's table and
            // title.
            if (!Edit.ynReportNamebool(reportName))
            {
                Edit.WriteReportFiel(rptName, true, tbNameMain, reportName, this.Title,StartValue.TrueName);
            }
            repID = Convert.ToInt32(Edit.GetAllInfo("select repID from sys_ReportData where ReportName='" + reportName + "'"));
            if (Edit.ynFaBubool(reportName))
            {
                if (File.Exists(rptName))//本地有报表
                {
                    string times = Edit.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + reportName + "'");
                    DateTime databaseTime = Convert.ToDateTime(times);
                    FileInfo f = new FileInfo(rptName);
                    DateTime localFileTime = f.LastWriteTime;  // 文件的最后修改时间 
                    // A database UpdateTime later than the file's last write time means the local
                    // copy is stale, so it is deleted and recreated from the database before
                    // loading.
                    if (databaseTime > localFileTime)
                    {
                        File.Delete(rptName);
                        Edit.ReadAndCrearReportFile(reportName);
                    }
                    this.rep.Load(rptName);
                }
                else
                {
                    // When there is no local file, it is created from the database first so Load
                    // has a file to read.
                    Edit.ReadAndCrearReportFile(reportName);
                    this.rep.Load(rptName);
                }
            }
            else
            {
                System.Windows.MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Starting a new header reruns the whole load: a new order number, a blank header row,
        /// detail rows reloaded for that number, the save flag reset and the buttons reset.
        /// </summary>
        private void tsAddNew_Click(object sender, RoutedEventArgs e)
        {
            wpfMainDetail_Loaded(null, null);
        }
        /// <summary>
        /// Looks up a product from the text typed in column 3 and fills the current row. One match
        /// fills the row directly; several open a picker; none leaves the row unchanged.
        /// </summary>
        private void getInputData(string selectcolStr)
        {
            wpfSelectsAll sa = new wpfSelectsAll();
            int row = this.cfg.Selection.Row;
            DataEdit Edit = new DataEdit();
            //关键在于设置SQLText
            string sqlstr = Edit.GetAllInfo("select SelectSQL from sys_SelectItems where tbName='" + this.tbName + "'");
            string str2 = "";
            string inputStr = selectcolStr;
            // Blank text adds no filter. Letters only (IsABC) search cpPym with like, so "abc"
            // gives like '%abc%'. A number matches cpID exactly, so "102" gives cpID=102. Anything
            // else searches cpName with like.
            if (inputStr.Trim().Length > 0)
            {
                IsNumberOrDate IsNum = new IsNumberOrDate();
                string safeStr = inputStr.Replace("'", "''");
                if (IsNum.IsABC(inputStr))
                {
                    str2 = " and cpPym like '%" + safeStr + "%'";
                }
                else if (IsNum.IsNumber(inputStr))
                {
                    str2 = " and cpID=" + inputStr;
                }
                else
                {
                    str2 = " and cpName like '%" + safeStr + "%'";
                }
            }
            sa.SQLText = sqlstr + str2;
            DataTable dt = Edit.getTable(sa.SQLText);
            if (dt.Rows.Count == 1)
            {
                // A product already on this price sheet is rejected with a message.
                if (yncpinfobool(Convert.ToInt32(dt.Rows[0][0].ToString())))
                {
                    System.Windows.MessageBox.Show("此产品折扣信息已经录入，请选择未录入的产品", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    sa.Close();
                    return;
                }
                // Column 2 receives the product id and column 3 its name, then price defaults are
                // filled in.
                this.cfg[row, 2] = dt.Rows[0][0].ToString();
                this.cfg[row, 3] = dt.Rows[0][1].ToString();
                getzgDefaultValue(Convert.ToInt32(cfg[row, 2]), cfg);
                sa.Close();
            }
            else if (dt.Rows.Count > 1)
            {
                sa.ShowDialog();
                ArrayList _list = new ArrayList();
                _list = sa.GetInputList;
                if (_list.Count > 0)
                {
                    if (yncpinfobool(Convert.ToInt32(_list[0].ToString())))
                    {
                        System.Windows.MessageBox.Show("此产品折扣信息已经录入，请选择未录入的产品", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                        sa.Close();
                        return;
                    }
                    // The picker's first two entries become the id in column 2 and the name in
                    // column 3.
                    for (int i = 0; i < 2; i++)
                    {
                        this.cfg[row, i + 2] = _list[i].ToString();
                    }
                    getzgDefaultValue(Convert.ToInt32(cfg[row, 2]), cfg);
                    _list.Clear();
                    sa.Close();
                }
            }
        }
        /// <summary>
        /// Fills default values for a product into the selected row, starting at column 4. The
        /// query asks for xlID, typeID and hsxs plus one column for each PriceName in base_xsPrice.
        /// For example, price names A and B give five columns that land in grid columns 4 to 8.
        /// </summary>
        private void getzgDefaultValue(Int32 cpid, C1.WPF.FlexGrid.C1FlexGrid cfg)
        {
            DataEdit Edit = new DataEdit();
            DataTable tbtemp = Edit.getTable("select PriceName from base_xsPrice");
            string pricfzrens = "";
            if (tbtemp.Rows.Count > 0)
            {
                for (int i = 0; i < tbtemp.Rows.Count; i++)
                {
                    if (i == tbtemp.Rows.Count - 1)
                    {
                        pricfzrens = pricfzrens + tbtemp.Rows[i][0].ToString();
                    }
                    else
                    {
                        pricfzrens = pricfzrens + tbtemp.Rows[i][0].ToString() + ",";
                    }
                }
            }
            tbtemp = Edit.getTable("select xlID,typeID,hsxs," + pricfzrens + " from base_cpinfo where cpID=" + cpid + "");
            // When no product row is found, every queried column position in the grid is set to 0
            // instead.
            if (tbtemp.Rows.Count < 1)
            {
                int iRow = cfg.Selection.Row;
                for (int i = 0; i < tbtemp.Columns.Count; i++)
                {
                    cfg[iRow, i + 4] = 0;
                }
                return;
            }
            else
            {
                // Writes to the grid's selected row, not to a row passed in by the caller.
                int iRow = cfg.Selection.Row;
                for (int i = 0; i < tbtemp.Columns.Count; i++)
                {
                    cfg[iRow, i + 4] = tbtemp.Rows[0][i].ToString();
                }
            }
        }
        /// <summary>
        /// Returns true when the detail table already holds this cpID under the current djId as
        /// priceID, that is, when the query returns any non-blank result.
        /// </summary>
        private bool yncpinfobool(Int32 cpid)
        {
            DataEdit Edit = new DataEdit();
            string outstr = Edit.GetAllInfo("select cpID from " + tbName + " where priceID='" + this.djId + "' and cpID=" + cpid);
            if (outstr.Trim().Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}

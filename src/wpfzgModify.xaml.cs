/*
 * Edits one header record and its detail rows, stored in two SQL Server tables named after the
 * window's Name (Name, and Name + "Detail"). On load it creates either table if missing, generates
 * a new document number, adds a prefilled header row and loads the detail rows that match that
 * number. Editing the detail grid numbers new rows, looks up products through a configurable
 * selection query, fills defaults from base_jxsZGinfo and copies footer totals into mapped header
 * cells through getMainText(). Saving writes the detail grid, inserts the header on the first save
 * only (tracked by ynSaveBool), then updates it. Printing uses either the built-in ReportPrint
 * layout or a Stimulsoft .mrt report kept under data\ and refreshed when the database copy is
 * newer.
 */
using C1.WPF.FlexGrid;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Data;
using System.Collections;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using System.IO;
namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfzgModify.xaml 的交互逻辑
    /// </summary>
    public partial class wpfzgModify : Window
    {
        /// <summary>
        /// Header table name, copied from the window's Name in the Loaded handler; it also serves
        /// as the report name and as the key for the report style and permission list.
        /// </summary>
        public string tbNameMain;
        /// <summary>
        /// Detail table name, always tbNameMain + "Detail"; it also keys the saved window size,
        /// page setup and system setup.
        /// </summary>
        public string tbName;
        StiReport rep = new StiReport();
        /// <summary>
        /// Number of the document being edited, regenerated on every load; it filters both grids,
        /// goes into column 1 of new detail rows and scopes the duplicate-product check.
        /// </summary>
        private string djId;
        /// <summary>
        /// False until the first save has inserted the header row; after that, saves only update
        /// it. Each load resets it, so New starts a fresh insert.
        /// </summary>
        private bool ynSaveBool;
        /// <summary>
        /// Id of this report's row in sys_ReportData, read in loadReportFile.
        /// </summary>
        private int repID;
        public wpfzgModify()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Also called by tsAddNew_Click with null arguments, so running it again resets the window
        /// to a new, empty document.
        /// </summary>
        private void wpfMainDetail_Loaded(object sender, RoutedEventArgs e)
        {

            // Table names follow the window's Name: for example, Name "A" gives header table "A"
            // and detail table "ADetail".
            tbNameMain = this.Name;
            tbName = tbNameMain + "Detail";


            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            XmlFileEdit X1 = new XmlFileEdit();
            X1.TableName = tbName;
            // Restores the window size stored under the detail table name; the Closing handler
            // saves it under the same key.
            X1.ReadXmlFormSizeforWPF(this);//读窗体大小设定
            // Runs after tbNameMain is set, because the report file name and its sys_ReportData
            // lookups are built from it.
            loadReportFile();
            iAddNew.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/BNAdd.png"));
            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png"));
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png"));
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png"));
            ipagesetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png"));
            iprint.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png"));
            iprintperive.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png"));
            isetup.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png"));
            iexcel.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png"));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png"));

            // AllowAddNew keeps a placeholder row at the end of the detail grid, so elsewhere one
            // row counts as empty and displayed counts subtract one.
            cfg.AllowAddNew = true;
            // The sign button and its separator are removed for users whose ManageType is below 9.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            //主窗体加载********

            DataEdit Dc = new DataEdit();

            txtTital.Text = Dc.ReadCompanyInfo("CompanyName") + this.Title;
            // The YNModifyTitle flag in sys_SetupPublic row 1 decides whether the title text can
            // be edited; Convert.ToBoolean throws if the stored value can't be parsed.
            bool b = Convert.ToBoolean(Dc.GetAllInfo("select YNModifyTitle from sys_SetupPublic where sysStupID=1"));

            txtTital.IsReadOnly = !b;
            Dc.InsertIntoDataClear(tbNameMain + "_" + tbName, this.Title, true);




            ArrayList al = Dc.getGlList(tbNameMain, tbName);

            //创建表名********
            if (!Dc.CheckExistsTable(tbNameMain))
            {
                // Runs only when the table doesn't exist yet, and creates a minimal header table
                // keyed by a varchar(21) testID.
                Dc.EditData("CREATE TABLE [dbo].[" + tbNameMain + "](" +
            "[" + "testID" + "] [varchar](21) NOT NULL," +
            "[" + "testName" + "] [varchar](50) NULL," +
            "CONSTRAINT [PK_" + tbNameMain + "] PRIMARY KEY CLUSTERED" +
                "(" +
                "[" + "testID" + "] ASC" +
                ")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);
            }
            Dc.InsertDetail(tbNameMain, true);


            // The key column name is read from the database rather than assumed to be testID.
            string tbidname = Dc.getTableFieldName(tbNameMain);//表1的ID名
            djId = DataEdit.GenerateOrderNumber();

            // The same filter is later applied to the detail table, so the detail table must have
            // a column named like the header key.
            String SelectSQLstr = " where " + tbidname + "='" + djId + "'";

            Dc.loadData(cfgmain, tbNameMain, SelectSQLstr, true);
            // The header grid holds exactly one row, and every other method reads it as cfgmain[0,
            // column].
            Row newRow = new Row();
            cfgmain.Rows.Add(newRow);
            // Column 0 receives the document number and is made read-only further down, so the key
            // can't be edited.
            newRow[0] = djId;
            // Columns after the key are filled by name. zgName gets the value remembered by
            // SavezgNameText on the last save, and every other column gets an empty string, so
            // later ToString().Trim() checks never meet a null.
            for (int i = 1; i < cfgmain.Columns.Count; i++)
            {
                if (cfgmain.Columns[i].ColumnName == "UserName")
                {
                    newRow[i] = StartValue.TrueName;
                }
                else if (cfgmain.Columns[i].ColumnName == "DjDateTime")
                {
                    newRow[i] = System.DateTime.Now.ToString();
                }
                else if (cfgmain.Columns[i].ColumnName == "UpdateTime")
                {
                    newRow[i] = System.DateTime.Now.ToString();
                }
                else if (cfgmain.Columns[i].ColumnName == "zgName")
                {
                    newRow[i] = Properties.Settings.Default.zgfzren;
                }
                else
                {
                    newRow[i] = "";
                }
            }
            cfgmain.Columns[0].IsReadOnly = true;
            Dc.TextAlignforWPF(cfgmain, tbNameMain, true);
            Dc.getShowChinesAndAutoColWith(tbNameMain, cfgmain, true);
            Dc.InsertIntoQxlist(tbNameMain, Title);
            //子窗体加载*****
            if (!Dc.CheckExistsTable(tbName))
            {
                // Runs only when the table is missing, and creates a detail table with an identity
                // DetailID key and a testID link column.
                Dc.EditData("CREATE TABLE [dbo].[" + tbName + "](" +
                     "[" + "DetailID" + "] [int] IDENTITY(1,1) NOT NULL," +
                     "[" + "testID" + "] [varchar](21) NULL," +
                     "CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED" +
                     "(" +
                     "[" + "DetailID" + "] ASC" +
                     ")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);
            }

            Dc.InsertDetail(tbName, true);//增加明细表表头
            Dc.sysStupValue(tbName);

            Dc.loadData(cfg, tbName, SelectSQLstr, true);
            Dc.TextAlignforWPF(cfg, tbName, true);
            cfg.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            Dc.getShowChinesAndAutoColWith(tbName, cfg, true);
            // Builds the footer totals row; getMainText() later copies values from
            // ColumnFooterRows[0].
            Dc.LoadTotalRow(cfg, tbName, true);

            // The minus one leaves out the AllowAddNew placeholder row.
            tsInfo.Text = "共有" + (cfg.Rows.Count - 1).ToString() + "条数据！";
            // Passing false disables New and enables Save and Delete until the next save.
            getButEnable(false);
            // The stored default report style picks which of the two menu items is checked:
            // mtb_sys means the built-in layout, mtb_us the user report. getButEnable1 then
            // disables the setup buttons for the user report.
            if (Dc.ynDefaultReportbool(tbNameMain, true))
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

            ynSaveBool = false;
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Keeps New in the opposite state to Save and Delete: true enables only New, and false
        /// enables only Save and Delete.
        /// </summary>
        private void getButEnable(bool bl)
        {
            tsAddNew.IsEnabled = mAddNew.IsEnabled = bl;
            tSave.IsEnabled = mSave.IsEnabled = !bl;
            tDelete.IsEnabled = mDelete.IsEnabled = !bl;
        }
        /// <summary>
        /// Page setup and system setup apply only to the built-in layout, so both are disabled when
        /// bl, meaning the user report, is true.
        /// </summary>
        private void getButEnable1(bool bl)
        {
            tPageSetup.IsEnabled = tsetup.IsEnabled = !bl;
            mpageSetup.IsEnabled = msysSetup.IsEnabled = !bl;
        }
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge wT = new wpfTableSinge();
            wT.ynRelationTablebool = true;
            wT.tbName = tbName;
            wT.ShowDialog();
        }

        /// <summary>
        /// Saves the window size under the detail table name, matching the read done on load.
        /// </summary>
        private void wpfMainDetail_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit X1 = new XmlFileEdit();
            X1.TableName = tbName;
            X1.SaveXmlFormSizeforWPF(this);//保存窗体大小设定
        }

        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup ps = new wpfPageSetup();
            // The wait cursor stays on while the modal dialog is open and is restored after it
            // closes.
            this.Cursor = Cursors.Wait;
            ps.TableName = tbName;
            ps.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit Dc = new DataEdit();
            // Dc.diagsult("FileSetup") acts as a gate: a false result ends the method without
            // opening the dialog.
            if (!Dc.diagsult("FileSetup"))
            {
                return;
            }

            wpfSysSetup0 d = new wpfSysSetup0();
            d.TableName = tbName;
            d.ShowDialog();
        }
        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit Dc = new DataEdit();
            if (!Dc.diagsult("OutExcel"))
            {
                return;
            }

            // With AllowAddNew on, a single row is only the placeholder, so the export is refused;
            // without it, zero rows is the empty case.
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1)
                {
                    MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
            }
            else
            {
                if (cfg.Rows.Count == 0)
                {
                    MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
            }

            ExcelOut eo = new ExcelOut();
            // The header's visible values, built by getMainText, go into the export along with the
            // detail grid.
            eo.ExcelOut_CfgWithMainforwpf(cfg, false, txtTital.Text, getMainText(cfgmain), tbName);
        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            // Unlike Excel export, an empty grid simply returns with no message.
            if (cfg.AllowAddNew)//允许增加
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
            DataEdit Dc = new DataEdit();
            if (!Dc.diagsult("Print"))
            {
                return;
            }
            if ((bool)mtb_sys.IsChecked)
            {
                ReportPrint rp = new ReportPrint();
                rp.TableName = tbName;
                // When no printer name is stored in the page settings, page setup opens before
                // printing.
                if (rp.GetPageData("打印机名称").Trim().Length == 0)
                {
                    tPageSetup_Click(null, null);
                }
                Dc = new DataEdit();
                DataSet ds1 = new DataSet();
                // Fetches a DataSet for the detail table, filtered by the header key column name
                // and the key value in cfgmain[0, 0].
                ds1 = Dc.ds(tbName, " where " + cfgmain.Columns[0].ColumnName + "='" + cfgmain[0, 0].ToString() + "'", true);
                // Both branches are identical except for the last flag, which says whether totals
                // are printed.
                if (Dc.ynShowTotalbool(tbName, true))
                {
                    rp.PrintPreviewWithMainTb(Title, cfg, ds1, Title, "单位盖章:       ", getMainText(cfgmain), true);
                }
                else
                {
                    rp.PrintPreviewWithMainTb(Title, cfg, ds1, Title, "单位盖章:       ", getMainText(cfgmain), false);
                }
            }
            else
            {
                // User-report path; any exception from loading, compiling or rendering is shown in
                // a message box.
                try
                {
                    string strReportName = tbNameMain;
                    if (!Dc.ynFaBubool(strReportName))
                    {
                        MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    ((StiSqlDatabase)rep.Dictionary.Databases[0]).ConnectionString = Dc.myConnString();
                    ((StiSimpleText)((StiPageHeaderBand)((StiPage)rep.Pages["Page1"]).Components["PageHeaderBand1"]).Components["txtTitle"]).Text = txtTital.Text.Trim();
                    // The report's @zgID parameter gets the header key. The connection string and
                    // title are set above, before Compile, so the compiled report uses them.
                    rep["@zgID"] = cfgmain[0, 0].ToString();
                    rep.Compile();
                    rep.RenderWithWpf();
                    wdfPrintPriew wprint = new wdfPrintPriew();
                    wprint.myReport = rep;
                    wprint.ShowDialog();
                }
                catch (Exception ee)
                {
                    MessageBox.Show(ee.ToString());
                }
            }

        }

        /// <summary>
        /// Builds a one-line summary such as "A:1  B:x" from the visible, non-blank header cells,
        /// joined by two spaces and trimmed at the end. A column listed in sys_ComboxInput for
        /// tbNameMain shows the display field looked up in its source table instead of the stored
        /// value.
        /// </summary>
        private string getMainText(C1.WPF.FlexGrid.C1FlexGrid cfg)
        {
            string str = "";
            for (int j = 0; j < cfg.Columns.Count; j++)
            {
                if (cfg.Columns[j].Visible)
                {
                    // The cell must not be null; the load loop fills unused columns with empty
                    // strings, which are skipped here.
                    if (cfg[0, j].ToString().Trim().Length > 0)
                    {
                        DataEdit Dc = new DataEdit();
                        string strValue;
                        // The first query only checks that a mapping exists; the second fetches
                        // the value field, display field and table of that mapping.
                        if (Dc.GetAllInfo("select SelectedTableName from sys_ComboxInput where tbName='" + tbNameMain + "' and ComboxFieldName='" + cfg.Columns[j].ColumnName + "'").Trim().Length > 0)
                        {
                            DataTable dt = Dc.getTable("select SelectedValuePath,DisplayMemberPath,SelectedTableName from sys_ComboxInput where tbName='" + tbNameMain + "' and ComboxFieldName='" + cfg.Columns[j].ColumnName + "'");
                            if (dt.Rows.Count > 0)
                            {
                                string selectedValuePathField = dt.Rows[0][0].ToString();
                                string displayMemberPathField = dt.Rows[0][1].ToString();
                                string selectedTableName = dt.Rows[0][2].ToString();
                                // Single quotes in the cell value are doubled before it goes into
                                // the lookup query.
                                strValue = Dc.GetAllInfo("select " + displayMemberPathField + " from " + selectedTableName + " where " + selectedValuePathField + "='" + cfg[0, j].ToString().Replace("'", "''") + "'");
                            }
                            else
                            {
                                strValue = cfg[0, j].ToString();
                            }
                        }
                        else
                        {
                            strValue = cfg[0, j].ToString();
                        }
                        str += cfg.Columns[j].Header + ":" + strValue + "  ";
                    }
                }
            }
            return str.Trim();
        }
        /// <summary>
        /// Stores the visible zgName header value in user settings, so the next load prefills it in
        /// a new header row.
        /// </summary>
        private void SavezgNameText(C1.WPF.FlexGrid.C1FlexGrid cfg)
        {
            for (int j = 0; j < cfg.Columns.Count; j++)
            {
                if (cfg.Columns[j].Visible)
                {
                    if (cfg.Columns[j].ColumnName.ToString() == "zgName")
                    {
                        Properties.Settings.Default.zgfzren = cfg[0, j].ToString();
                        Properties.Settings.Default.Save();
                    }
                }
            }
        }
        /// <summary>
        /// Same checks and branches as preview, but prints directly. The user-report branch here
        /// isn't wrapped in try/catch, so its exceptions aren't caught in this method.
        /// </summary>
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            if (cfg.AllowAddNew)//允许增加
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
            DataEdit Dc = new DataEdit();
            if (!Dc.diagsult("Print"))
            {
                return;
            }
            if ((bool)mtb_sys.IsChecked)
            {
                ReportPrint rp = new ReportPrint();
                rp.TableName = tbName;
                if (rp.GetPageData("打印机名称").Trim().Length == 0)
                {
                    tPageSetup_Click(null, null);
                }
                Dc = new DataEdit();
                DataSet ds1 = new DataSet();
                ds1 = Dc.ds(tbName, " where " + cfgmain.Columns[0].ColumnName + "='" + cfgmain[0, 0].ToString() + "'", true);
                if (Dc.ynShowTotalbool(tbName, true))
                {
                    rp.PrintWithMainTb(Title, cfg, ds1, Title, "单位盖章:       ", getMainText(cfgmain), true);
                }
                else
                {
                    rp.PrintWithMainTb(Title, cfg, ds1, Title, "单位盖章:       ", getMainText(cfgmain), false);
                }
            }
            else
            {
                string strReportName = tbNameMain;
                if (!Dc.ynFaBubool(strReportName))
                {
                    MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                ((StiSqlDatabase)rep.Dictionary.Databases[0]).ConnectionString = Dc.myConnString();
                ((StiSimpleText)((StiPageHeaderBand)((StiPage)rep.Pages["Page1"]).Components["PageHeaderBand1"]).Components["txtTitle"]).Text = txtTital.Text.Trim();
                rep["@zgID"] = cfgmain[0, 0].ToString();
                rep.Compile();
                rep.RenderWithWpf();
                rep.PrintWithWpf();
            }
        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            if (cfg.AllowAddNew)//允许增加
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
            // A selected row whose column 0 is null, such as the placeholder row, isn't deleted.
            if (cfg[cfg.Selection.Row,0]==null)
            {
                return;
            }
            DataEdit Dc = new DataEdit();
            if (!Dc.diagsult("Delete"))
            {
                return;
            }
            Dc  = new DataEdit();
            // After the rows are deleted, totals are rebuilt, copied into the header and the
            // header is saved again, so the stored totals match the remaining rows.
            Dc.DeleteDateWithMain(cfg, cfgmain, tbName);
            Dc.LoadTotalRow(cfg, tbName, true);
             getMainText();
            Dc.SaveData(this.cfgmain, tbNameMain, false, true, true);
           
            tsInfo.Text = "共有" + cfg.Rows.Count.ToString() + "条数据！";
        }

        /// <summary>
        /// Order matters: permission check, required header fields, totals copied into the header,
        /// detail rows saved, header inserted once and both grids reloaded, then the header updated
        /// and zgName remembered.
        /// </summary>
        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            if (cfg.AllowAddNew)//允许增加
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
            DataEdit Dc = new DataEdit();
            if (!Dc.diagsult("Save"))
            {
                return;
            }
            for (int i = 0; i < cfgmain.Columns.Count; i++)
            {
                // Each header column flagged as not nullable for tbNameMain must hold non-blank
                // text, or the save stops and names the column header.
                if (!Dc.ynAllowNullbool(cfgmain.Columns[i].ColumnName, tbNameMain, true))
                {
                    if (cfgmain[0, i].ToString().Trim().Length == 0)
                    {
                        MessageBox.Show("【" + cfgmain.Columns[i].Header + "】不允许为空，请录入后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                }
            }
             // Copies the footer totals into the header before anything is written.
             getMainText();
            Dc.SaveData(cfg, tbName, true, true, false);
            System.Collections.ArrayList al = new ArrayList();
            System.Collections.ArrayList alMain = new ArrayList();
            al = Dc.getTotalList(tbName, true);
            alMain = Dc.getTotalList(tbNameMain, true);
            string tbMainid = Dc.getTableFieldName(tbNameMain);//表1的ID名
           string SelectSQLstrMain = " where " + tbMainid + "='" + djId + "'";
            if (!ynSaveBool)
            {
                // FinishEditing commits any pending header cell edit before the header row is
                // inserted.
                cfgmain.FinishEditing();
                Dc.SaveDataMainAdd(cfgmain, tbNameMain);
                ynSaveBool = true;

                // Both grids are reloaded from the database by djId after the insert, and layout
                // and combo display text are reapplied.
                Dc.loadData(cfgmain, tbNameMain, SelectSQLstrMain, true);
                Dc.TextAlignforWPF(cfgmain, tbNameMain, true);
                Dc.ShowSelectInputText(cfgmain, tbNameMain);
                Dc.loadData(cfg, tbName, SelectSQLstrMain, true);
                Dc.TextAlignforWPF(cfg, tbName, true);
                Dc.ShowSelectInputText(cfg, tbName);
                Dc.getShowChinesAndAutoColWith(tbName, cfg, true);

                Dc.LoadTotalRow(cfg, tbName, true);
            }

            // Runs on every save, including the first one, right after the insert.
            Dc.SaveData(cfgmain, tbNameMain, false, true, true);
            Dc.getShowChinesAndAutoColWith(tbNameMain, cfgmain, true);
            // Only New is re-enabled; Save and Delete stay enabled so the same document can be
            // saved again.
            tsAddNew.IsEnabled = this.mAddNew.IsEnabled = true;
            SavezgNameText(cfgmain);
        }

     

        /// <summary>
        /// The menu handlers forward to the toolbar handlers with null arguments, which those
        /// handlers never read.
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
        /// When the edited row is the second-to-last grid row, it gets a sequence number and the
        /// document number. Row 0 gets 1; otherwise the number above plus one, so a row under 7
        /// gets 8. Column 1 gets djId.
        /// </summary>
        private void cfg_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            DataEdit Dc = new DataEdit();
            Dc.ShowSelectInputText(cfg, tbName);
            try
            {
                if (cfg.Selection.Row == cfg.Rows.Count - 2)
                {
                    if (cfg.Selection.Row == 0)
                    {
                        cfg[0, 0] = 1;
                    }
                    else
                    {
                        // Convert.ToInt32 throws if the row above holds a non-numeric value; the
                        // catch below shows the error.
                        cfg[cfg.Selection.Row, 0] = Convert.ToInt32(cfg[cfg.Selection.Row - 1, 0]) + 1;
                    }
                    cfg[cfg.Selection.Row, 1] = djId;
                }
              
               
                // Layout, totals, the row count and the header totals are refreshed each time an
                // edit begins.
                Dc.TextAlignforWPF(cfg, tbName, true);
                Dc.getShowChinesAndAutoColWith(tbName, cfg, true);
                Dc.LoadTotalRow(cfg, tbName, true);
                tsInfo.Text = "共有" + (cfg.Rows.Count - 1).ToString() + "条数据！";
                getMainText();
              
            }
            catch (Exception  ee)
            {
                MessageBox.Show(ee.ToString(),"开始编辑");
                
            }
        }
        /// <summary>
        /// getGlList returns "a-b" strings: footer column b of the detail grid is copied into
        /// header column a, whatever the variable names say. For example, "3-5" copies
        /// ColumnFooterRows[0][5] into cfgmain[0, 3]. It does this only when the detail grid has
        /// more than one row and totals are enabled.
        /// </summary>
        private void getMainText()
        {
            if (cfg.Rows.Count > 1)
            {
                DataEdit Dc = new DataEdit();
                System.Collections.ArrayList al = Dc.getGlList(tbNameMain, tbName);
                if (Dc.ynShowTotalbool(tbName, true))
                {
                    if (al.Count > 0)
                    {
                        for (int i = 0; i < al.Count; i++)
                        {
                            int iRow = Convert.ToInt32(al[i].ToString().Split('-')[0].ToString());
                            int jCol = Convert.ToInt32(al[i].ToString().Split('-')[1].ToString());
                            cfgmain[0, iRow] = this.cfg.ColumnFooterRows[0][jCol];
                        }
                    }
                }
            }
        }
        private void cfgmain_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            DataEdit Dc = new DataEdit();
            Dc.ShowSelectInputText(cfgmain, tbNameMain);
            getMainText();
        }

        private void tSave_MouseEnter(object sender, MouseEventArgs e)
        {
            // Moves the header grid's selection to cell (0, 0) when the pointer enters the Save
            // button.
            cfgmain.Select(0, 0);
        }

        private void cfg_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            DataEdit Dc = new DataEdit();
            // Runs the configured calculation on the detail grid only when one is set up for
            // tbName.
            if (Dc.ynDetailTb_jsgs(tbName, true))
            {
                Dc.Begin_jsgs(tbName, cfg, true);//第三方计算：明细表
            }
           

            #region 查询录入
            string xh = "";
            int jxsid = 0;
            try
            {

                // Column 4 holds the search text and column 2 the id passed as jxsid. If either
                // read fails, the search text falls back to empty.
                xh = cfg[cfg.Selection.Row, 4].ToString();
                jxsid = Convert.ToInt32(cfg[cfg.Selection.Row, 2].ToString());
            }
            catch
            {
                xh = "";
            }

            // The product lookup runs only when the edited column is 4.
            if (e.Column == 4)
            {
                getInputData(xh,jxsid);
            }

            #endregion

            #region 单位默认

            int cpid = 0;
            try
            {
                cpid = Convert.ToInt32(cfg[cfg.Selection.Row, 3].ToString());
            }
            catch
            {
                cpid = 0;
            }

            #endregion
           
            // Totals are rebuilt after every cell edit, after any lookup has filled the row.
            Dc.LoadTotalRow(cfg, tbName, true);
        }

        /// <summary>
        /// Sets both items to the opposite of mtb_sys's current state, so exactly one stays
        /// checked. It then stores that choice as the default style for tbNameMain and reloads the
        /// report file. mtb_us_Click mirrors this from the other item.
        /// </summary>
        private void mtb_sys_Click(object sender, RoutedEventArgs e)
        {
            bool bl = (bool)mtb_sys.IsChecked;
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
            getButEnable1((bool)mtb_us.IsChecked);
            DataEdit Dc = new DataEdit();
            Dc.UpdateDefaultReportStyle(tbNameMain, true, (bool)mtb_sys.IsChecked);
            loadReportFile();
        }

        private void mtb_us_Click(object sender, RoutedEventArgs e)
        {
            bool bl = (bool)mtb_us.IsChecked;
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
            getButEnable1((bool)mtb_us.IsChecked);
            DataEdit Dc = new DataEdit();
            Dc.UpdateDefaultReportStyle(tbNameMain, true, (bool)mtb_sys.IsChecked);
            loadReportFile();
        }


        /// <summary>
        /// The report file path is BaseDirectory\data\&lt;tbNameMain&gt;.mrt. If the report isn't
        /// registered, a report file is written first. If it is published, the local file is used
        /// unless the database UpdateTime is later than the file's last write time; in that case,
        /// and when the file is missing, ReadAndCrearReportFile recreates it before loading.
        /// </summary>
        private void loadReportFile()
        {
            DataEdit Dc = new DataEdit();
            String strReportName = tbNameMain;
            String strFile = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\data\" + strReportName + ".mrt";
            if (!Dc.ynReportNamebool(strReportName))
            {
                Dc.WriteReportFiel(strFile, true, tbNameMain, strReportName, Title, StartValue.TrueName);
            }
            // Convert.ToInt32 throws if the lookup returns text that isn't a number.
            repID = Convert.ToInt32(Dc.GetAllInfo("select repID from sys_ReportData where ReportName='" + strReportName + "'"));
            if (Dc.ynFaBubool(strReportName))
            {
                if (System.IO.File.Exists(strFile))
                    {
                        string st = Dc.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + strReportName + "'");
                        // Convert.ToDateTime throws if UpdateTime is empty or can't be parsed.
                        DateTime netTime = Convert.ToDateTime(st);
                        FileInfo fi = new FileInfo(strFile);
                        DateTime dd = fi.LastWriteTime;
                        if (netTime > dd)
                        {
                            File.Delete(strFile);
                            Dc.ReadAndCrearReportFile(strReportName);
                        }
                        this.rep.Load(strFile);
                    }
                    else
                    {
                        Dc.ReadAndCrearReportFile(strReportName);
                        this.rep.Load(strFile);
                    }
            }
            else
            {
                // An unpublished report only shows a message, and rep keeps whatever it held
                // before.
                MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// New reruns the whole load sequence, which generates a new document number and resets
        /// ynSaveBool.
        /// </summary>
        private void tsAddNew_Click(object sender, RoutedEventArgs e)
        {
            wpfMainDetail_Loaded(null, null);
        }

        /// <summary>
        /// Appends " and d.jxsID=&lt;jsxid&gt;" and a search condition to the SelectSQL stored for
        /// tbName, so that query must already end inside a WHERE clause. Letters search cpPym, a
        /// number matches cpID exactly and anything else searches cpName. For example, "abc" adds "
        /// and a.cpPym like '%abc%'".
        /// </summary>
        private void getInputData(string selectcolStr, int jsxid)//对应下拉查询选择框里的录入功能
        {
            wpfSelectsAll S1 = new wpfSelectsAll();
            int selectRow = cfg.Selection.Row;
            DataEdit Dc = new DataEdit();
            string strSQLget = Dc.GetAllInfo("select SelectSQL from sys_SelectItems where tbName='" + tbName + "'");
            string wherestr = "";
            string inputxh = selectcolStr;

            if (inputxh.Trim().Length > 0)
            {
                IsNumberOrDate I1 = new IsNumberOrDate();
                if (I1.IsABC(inputxh))
                {
                    wherestr = " and a.cpPym like '%" + inputxh.Replace("'", "''") + "%'";
                }
                else if (I1.IsNumber(inputxh))
                {
                    wherestr = " and d.cpID=" + inputxh + "";
                }
                else
                {
                    wherestr = " and d.cpName like '%" + inputxh.Replace("'", "''") + "%'";
                }
            }

            // The dialog receives the same SQL, so when it opens it can list the same rows this
            // method counts.
            S1.SQLText = strSQLget + " and d.jxsID=" + jsxid + wherestr;

            DataTable dt = Dc.getTable(S1.SQLText);
            // One match fills the row directly, several open the selection dialog, and none does
            // nothing.
            if (dt.Rows.Count == 1)
            {

                // A product that already has a saved detail row for this document is refused.
                if (yncpinfobool(Convert.ToInt32(dt.Rows[0][0].ToString())))
                {
                    MessageBox.Show("此产品折扣信息已经录入，请选择未录入的产品", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    S1.Close();
                }
                else
                {
                    cfg[selectRow, 3] = dt.Rows[0][0].ToString();
                    cfg[selectRow, 4] = dt.Rows[0][1].ToString();
                    // After the id lands in column 3 and the name in column 4, the default values
                    // for this jxsid and product are filled in.
                    getzgDefaultValue(jsxid, Convert.ToInt32( cfg[selectRow, 3]), cfg);
                    S1.Close();
                }
            }
            else if (dt.Rows.Count > 1)
            {
                S1.ShowDialog();
                ArrayList array = new ArrayList();

                array = S1.GetInputList;
                if (array.Count > 0)
                {
                    if (yncpinfobool(Convert.ToInt32(array[0].ToString())))
                    {
                        MessageBox.Show("此产品折扣信息已经录入，请选择未录入的产品", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                        S1.Close();
                        return;
                    }

                    // The first two entries of the dialog's result, id then name, go into columns
                    // 3 and 4, so the result must hold at least two entries.
                    for (int i = 0; i < 2; i++)
                    {

                        cfg[selectRow, i + 3] = array[i].ToString();
                    }
                    getzgDefaultValue(jsxid, Convert.ToInt32(cfg[selectRow, 3]), cfg);
                    array.Clear();
                    S1.Close();
                }
            }
        }

        /// <summary>
        /// Copies cpzg, yfzg, mothzg and yearzg for the given jxsid and cpid into columns 5 to 8 of
        /// the selected row, not of a passed-in row. With no match, the query still reports its
        /// four columns, so the same four cells are set to 0.
        /// </summary>
        private void getzgDefaultValue(int jxsid,int cpid,C1.WPF.FlexGrid.C1FlexGrid cfg)
        {
            DataEdit Dc = new DataEdit();
            DataTable dt = Dc.getTable("select cpzg,yfzg,mothzg,yearzg from base_jxsZGinfo where jxsID=" + jxsid + " and cpID=" + cpid + "");
            if (dt.Rows.Count>=1)
            {
                int selectRow = cfg.Selection.Row;
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    cfg[selectRow, i+5] = dt.Rows[0][i].ToString();
                }
               
            }
            else
            {
                int selectRow = cfg.Selection.Row;
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    cfg[selectRow, i + 5] = 0;
                }
                
            }
           
        }




        /// <summary>
        /// Returns true when the detail table already has a saved row with zgID equal to djId and
        /// this cpID. It checks the database only, so rows that exist only in the grid aren't seen.
        /// </summary>
        private bool yncpinfobool(int cpid)
        {
            DataEdit Dc = new DataEdit();
            string strSQL = "select cpID from " + tbName + " where zgID='" + djId + "' and cpID=" + cpid + "";
           string   st = Dc.GetAllInfo(strSQL);
           if (st.Trim().Length > 0)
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

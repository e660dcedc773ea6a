/*
 * Edits one sales document held in two grids: cfgmain holds a single header row backed by table
 * tbNameMain, and cfg holds its detail rows backed by tbNameMain + "Detail". Both are keyed by the
 * number in djId. Loading creates the tables if they are missing, starts a fresh header row, loads
 * the matching detail rows and picks either the system report path or the user report. Adding a
 * new document just reruns that load. Editing header column 1 or the yfzgbool column sets jxsID
 * and ynyfZGbool, which then drive the zgbl and cpPrice lookups on every detail row. Saving writes
 * the details first, inserts the header once (guarded by ynSaveBool) and updates it on every save
 * after that.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfProductXS.xaml 的交互逻辑
    /// </summary>
    public partial class wpfProductXS : Window
    {
        public wpfProductXS()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copied from the window's Name in the Loaded handler. It serves as the header table name
        /// and as the key for report, combobox, total and permission lookups.
        /// </summary>
        public string tbNameMain;
        /// <summary>
        /// The detail table name, always tbNameMain + "Detail". It is also the key under which
        /// window size, page setup and system setup are stored.
        /// </summary>
        public string tbName;
        /// <summary>
        /// Document number made fresh on every load. It is the header key value, the filter for
        /// loading both grids, the value written into column 1 of new detail rows, and the xsID
        /// that yncpinfobool checks against.
        /// </summary>
        private string djId;
        /// <summary>
        /// Zero means no valid value has been resolved yet. While it is zero, Save refuses to run
        /// and every detail edit shows a warning. It is set only in cfgmain_CellEditEnded.
        /// </summary>
        private int jxsID = 0;
        /// <summary>
        /// Read from the header's yfzgbool cell. When true, GetCpZGData adds yfzg to cpzg;
        /// otherwise it returns cpzg alone.
        /// </summary>
        private Boolean ynyfZGbool;
        /// <summary>
        /// False until the first save has inserted the header row, and reset by every load. It also
        /// changes how header column 1 becomes jxsID: before the first save the cell is looked up
        /// by jxsName, after it the cell is parsed directly as an integer.
        /// </summary>
        private Boolean ynSaveBool = false;
        Stimulsoft.Report.StiReport rep = new Stimulsoft.Report.StiReport();
        /// <summary>
        /// Set in loadReportFile from the sys_ReportData row whose ReportName matches tbNameMain.
        /// </summary>
        private int repID;


        /// <summary>
        /// Full (re)initialisation of the window, also called with null arguments by
        /// tsAddNew_Click. tbName must be set before the size XML is read, because both the stored
        /// size and the detail table are keyed by it.
        /// </summary>
        void wpfProductXS_Loaded(object sender, RoutedEventArgs e)
        {
            tbNameMain = this.Name;
            tbName = tbNameMain + "Detail";

            // siteoforigin resolves against the application's launch folder, so the images
            // directory must sit beside the executable for the icon and every toolbar image below.
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);

            XmlFileEdit readerXml = new XmlFileEdit();
            readerXml.TableName = tbName;
            readerXml.ReadXmlFormSizeforWPF(this);

            DataEdit m = new DataEdit();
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

            // The grid keeps an extra last row for adding new lines. Row counts here therefore
            // subtract one, and the empty checks treat a count of 1 as "no data".
            cfg.AllowAddNew = true;
            // Users with ManageType below 9 lose the toolbar button that opens wpfTableSinge,
            // together with its separator.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            txtTital.Text = m.ReadCompanyInfo("CompanyName") + Title;
            // The YNModifyTitle flag from sys_SetupPublic row 1 decides whether the printed title
            // text can be edited.
            Boolean ynModifyTitle = Convert.ToBoolean(m.GetAllInfo("select YNModifyTitle from sys_SetupPublic where sysStupID=1"));
            txtTital.IsReadOnly = !ynModifyTitle;
            m.InsertIntoDataClear(tbNameMain + "_" + tbName, Title, true);

            System.Collections.ArrayList arrlst = m.getGlList(tbNameMain, tbName);

            string keyIDText, sqlStr;
            // A missing header table is created with only testID as primary key and testName. The
            // InsertDetail call on the next step runs whether or not the table already existed.
            if (!m.CheckExistsTable(tbNameMain))
            {
                m.EditData("CREATE TABLE [dbo].[" + tbNameMain + "]([testID] [varchar](21) NOT NULL,[testName] [varchar](50) NULL," +
                "CONSTRAINT [PK_" + tbNameMain + "] PRIMARY KEY CLUSTERED([testID] ASC)" +
                "WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);
            }
            m.InsertDetail(tbNameMain, true);
            keyIDText = m.getTableFieldName(tbNameMain);
            // The where clause is built on the header's key field name and reused unchanged for
            // the detail table, so both tables are filtered by the same column name and value.
            djId = DataEdit.GenerateOrderNumber();
            sqlStr = " where " + keyIDText + "='" + djId + "'";
            m.loadData(cfgmain, tbNameMain, sqlStr, true);
            // The header grid is expected to hold exactly this one row; every later read and write
            // of the header uses row 0.
            C1.WPF.FlexGrid.Row addRow = new C1.WPF.FlexGrid.Row();
            this.cfgmain.Rows.Add(addRow);
            addRow[0] = djId;
            // Column 0 already holds djId, so the loop starts at 1. Example: columns UserName and
            // skren receive StartValue.TrueName and the saved skren setting; any other column gets
            // an empty string.
            for (int i = 1; i < cfgmain.Columns.Count; i++)
            {
                if (cfgmain.Columns[i].ColumnName == "UserName")
                {
                    addRow[i] = StartValue.TrueName;
                }
                else if (cfgmain.Columns[i].ColumnName == "DjDateTime")
                {
                    addRow[i] = DateTime.Now.ToString();
                }
                else if (cfgmain.Columns[i].ColumnName == "xsWay")
                {
                    addRow[i] = "产品销售";
                }
                else if (cfgmain.Columns[i].ColumnName == "skren")
                {
                    // skren, thren and fhren come from user settings written by SaveJBRText on
                    // each save, so the last names used carry into the next new document.
                    addRow[i] = WpfMeltalorNew.Properties.Settings.Default.skren;
                }
                else if (cfgmain.Columns[i].ColumnName == "thren")
                {
                    addRow[i] = WpfMeltalorNew.Properties.Settings.Default.thren;
                }
                else if (cfgmain.Columns[i].ColumnName == "fhren")
                {
                    addRow[i] = WpfMeltalorNew.Properties.Settings.Default.fhren;
                }
                else
                {
                    addRow[i] = "";
                }
            }
            m.TextAlignforWPF(cfgmain, tbNameMain, true);
            m.getShowChinesAndAutoColWith(tbNameMain, cfgmain, true);
            // Hides the oldxsID header column.
            hiddenOldxsID();
            m.InsertIntoQxlist(tbNameMain, Title);
            if (!m.CheckExistsTable(tbName))
            {
                m.EditData("CREATE TABLE [dbo].[" + tbName + "]([DetailID] [int] IDENTITY(1,1) NOT NULL,[testID] [varchar](21) NULL," +
                "CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED([DetailID] ASC)" +
                "WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]", true);
            }
            m.InsertDetail(tbName, true);
            m.sysStupValue(tbName);
            m.loadData(cfg, tbName, sqlStr, true);
            m.TextAlignforWPF(cfg, tbName, true);
            cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            m.getShowChinesAndAutoColWith(tbName, cfg, true);
            m.LoadTotalRow(cfg, tbName, true);
            // Count - 1 leaves out the new-line row. Example: two real lines plus the new-line row
            // gives Count 3, and the text reports 2.
            tsInfo.Text = "共有" + (cfg.Rows.Count - 1).ToString() + "条数据！";

            // A fresh document can be saved or deleted from, but Add New stays disabled until a
            // save turns it back on.
            getButEnable(false);

            // The two menu checks act as a pair: exactly one of system report (mtb_sys) and user
            // report (mtb_us) is checked.
            if (m.ynDefaultReportbool(tbNameMain, true))
            {
                mtb_sys.IsChecked = true;
                mtb_us.IsChecked = false;
            }
            else
            {
                mtb_sys.IsChecked = false;
                mtb_us.IsChecked = true;
            }
            // Page setup and system setup apply to the system report path only, so they are
            // enabled only when mtb_us is unchecked.
            getButEnable1(mtb_us.IsChecked);
            // Must run after the checks are set, because it only loads rep when mtb_us is checked.
            loadReportFile();
            // Reset so the next save inserts the new header row instead of only updating it.
            ynSaveBool = false;

        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// true enables Add New and disables Save and Delete; false does the reverse. Each toolbar
        /// button is paired with its menu item.
        /// </summary>
        private void getButEnable(Boolean bl)
        {
            tsAddNew.IsEnabled = mAddNew.IsEnabled = bl;
            tSave.IsEnabled = mSave.IsEnabled = !bl;
            tDelete.IsEnabled = mDelete.IsEnabled = !bl;
        }
        /// <summary>
        /// The argument is the user-report state, so system-report mode enables the page and system
        /// setup commands.
        /// </summary>
        private void getButEnable1(Boolean bl)
        {
            tPageSetup.IsEnabled = tsetup.IsEnabled = !bl;
            mpageSetup.IsEnabled = msysSetup.IsEnabled = !bl;
        }

        /// <summary>
        /// Opens wpfTableSinge against the detail table, with ynRelationTablebool set to true.
        /// </summary>
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge singep = new wpfTableSinge();
            singep.ynRelationTablebool = true;
            singep.tbName = tbName;
            singep.ShowDialog();
        }

        /// <summary>
        /// Stores the window size under the same tbName key that the Loaded handler reads back.
        /// </summary>
        private void wpfProductXS_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit readerXml = new XmlFileEdit();
            readerXml.TableName = tbName;
            readerXml.SaveXmlFormSizeforWPF(this);

        }

        /// <summary>
        /// Shows a wait cursor while the modal page setup is open. The print paths also call this
        /// with null arguments when no printer name is stored.
        /// </summary>
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup frmPages = new wpfPageSetup();
            this.Cursor = Cursors.Wait;
            frmPages.TableName = tbName;
            frmPages.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// diagsult is checked with the key "FileSetup"; a false result ends the handler before the
        /// dialog opens.
        /// </summary>
        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit m = new DataEdit();
            string str = "FileSetup";
            if (!m.diagsult(str)) { return; }
            wpfSysSetup0 ssP = new wpfSysSetup0();
            ssP.TableName = tbName;
            ssP.ShowDialog();
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit m = new DataEdit();
            string str = "OutExcel";
            if (!m.diagsult(str)) { return; }

            // With the new-line row present, a count of 1 means only that row exists. Without it,
            // a count of 0 means empty. The same test opens the print, preview, delete and save
            // handlers.
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1)
                {
                    MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示",
                 MessageBoxButton.OK,
                 MessageBoxImage.Information);
                    return;
                }
            }
            else
            {
                if (cfg.Rows.Count == 0)
                {
                    MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示",
                 MessageBoxButton.OK,
                 MessageBoxImage.Information);
                    return;
                }
            }
            ExcelOut myExcel = new ExcelOut();
            // The header grid is flattened by getMainText into one "Header:value" line that goes
            // with the detail export.
            myExcel.ExcelOut_CfgWithMainforwpf(cfg, false, Title, getMainText(cfgmain), tbName);
        }

        /// <summary>
        /// Preview follows two paths. The system path uses ReportPrint with the detail grid plus a
        /// dataset of the header row. The user path uses the Stimulsoft report in rep. The empty
        /// check runs before the "Print" diagsult gate.
        /// </summary>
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
            DataEdit m = new DataEdit();
            string str = "Print";
            if (!m.diagsult(str)) { return; }
            if (mtb_sys.IsChecked)
            {
                ReportPrint reportprint = new ReportPrint();
                reportprint.TableName = tbName;
                // If no printer name has been saved for tbName, page setup is opened first so the
                // preview has one.
                if (reportprint.GetPageData("打印机名称").Trim().Length == 0)
                {
                    tPageSetup_Click(null, null);
                }
                m = new DataEdit();
                System.Data.DataSet myds = new System.Data.DataSet();
                // The dataset comes from the detail table, filtered by the header's first column
                // name and the value in header cell (0,0), which is the document number.
                myds = m.ds(tbName, " where " + cfgmain.Columns[0].ColumnName + "='" + cfgmain[0, 0].ToString() + "'", true);
                // ynShowTotalbool only decides the last flag passed to the preview; the two calls
                // are otherwise identical.
                if (m.ynShowTotalbool(tbName, true))
                {
                    reportprint.PrintPreviewWithMainTb(Title, cfg, myds, Title, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), true);
                }
                else
                {
                    reportprint.PrintPreviewWithMainTb(Title, cfg, myds, Title, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), false);
                }
            }
            else
            {
                try
                {
                    string strTbName = tbNameMain;
                    // The user report must be published (ynFaBubool) before it is used. Otherwise
                    // a message is shown and nothing is previewed.
                    if (!m.ynFaBubool(strTbName))
                    {
                        MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Information);
                        return;
                    }
                    ((Stimulsoft.Report.Dictionary.StiSqlDatabase)rep.Dictionary.Databases[0]).ConnectionString = m.myConnString();
                    ((Stimulsoft.Report.Components.StiText)((Stimulsoft.Report.Components.StiPageHeaderBand)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtTitle"]).Text = txtTital.Text.Trim();
                    // The report's @xsID variable receives the current document number from header
                    // cell (0,0).
                    rep["@xsID"] = cfgmain[0, 0].ToString();
                    rep.Compile();//先编译
                    rep.RenderWithWpf();
                    wdfPrintPriew frmSW = new wdfPrintPriew();
                    frmSW.myReport = rep;
                    frmSW.ShowDialog();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString());
                }

            }
        }

        /// <summary>
        /// Builds one line of "Header:value" pairs, each followed by two spaces, from row 0 of the
        /// grid passed in (cfgmain). It skips hidden columns, empty cells and the four person
        /// columns that getJBRText handles. The result is trimmed.
        /// </summary>
        private string getMainText(C1.WPF.FlexGrid.C1FlexGrid cfg)
        {
            string mainT = "";
            for (int j = 0; j < cfg.Columns.Count; j++)
            {
                if (cfg.Columns[j].Visible)
                {
                    if (cfg.Columns[j].ColumnName.ToString() != "skren" && cfg.Columns[j].ColumnName.ToString() != "thren" && cfg.Columns[j].ColumnName.ToString() != "fhren" && cfg.Columns[j].ColumnName.ToString() != "UserName")
                    {
                        if (cfg[0, j].ToString().Trim().Length > 0)
                        {
                            DataEdit datae = new DataEdit();
                            string rText = cfg[0, j].ToString();
                            // If sys_ComboxInput maps this header column to a lookup table, the
                            // stored value is swapped for its display value. Otherwise the raw
                            // cell text is used.
                            string SelectedName = datae.GetAllInfo("select SelectedTableName from sys_ComboxInput where tbName='" + tbNameMain + "' and ComboxFieldName='" + cfg.Columns[j].ColumnName + "'");
                            if (SelectedName.Trim().Length > 0)
                            {
                                System.Data.DataTable mt = datae.getTable("select SelectedValuePath,DisplayMemberPath,SelectedTableName from sys_ComboxInput where tbName='" + tbNameMain + "' and ComboxFieldName='" + cfg.Columns[j].ColumnName + "'");
                                if (mt.Rows.Count > 0)
                                {
                                    string SelectedValuePath = mt.Rows[0][0].ToString();
                                    string DisplayMemberPath = mt.Rows[0][1].ToString();
                                    string SelectedTableName = mt.Rows[0][2].ToString();
                                    // Example: with SelectedValuePath id, DisplayMemberPath name
                                    // and table T, a cell value 7 becomes the result of select
                                    // name from T where id='7'. Only the first mapping row is
                                    // used.
                                    rText = datae.GetAllInfo("select " + DisplayMemberPath + " from " + SelectedTableName + " where " + SelectedValuePath + "='" + cfg[0, j].ToString().Replace("'", "''") + "'");
                                }
                            }
                            mainT = mainT + cfg.Columns[j].Header + ":" + rText + "  ";
                        }
                    }
                }
            }
            return mainT.Trim();
        }
        /// <summary>
        /// The counterpart of getMainText: it keeps only the visible, non-empty skren, thren, fhren
        /// and UserName cells of row 0. Example: header X with value Y gives "X:Y". The result is
        /// appended after the seal text in printed output.
        /// </summary>
        private string getJBRText(C1.WPF.FlexGrid.C1FlexGrid cfg)
        {
            string jbrT = "";
            for (int j = 0; j < cfg.Columns.Count; j++)
            {
                if (cfg.Columns[j].Visible)
                {
                    if (cfg.Columns[j].ColumnName.ToString() == "skren" || cfg.Columns[j].ColumnName.ToString() == "thren" || cfg.Columns[j].ColumnName.ToString() == "fhren" || cfg.Columns[j].ColumnName.ToString() == "UserName")
                    {
                        if (cfg[0, j].ToString().Trim().Length > 0)
                        {
                            jbrT = jbrT + cfg.Columns[j].Header + ":" + cfg[0, j].ToString() + "  ";
                        }
                    }
                }
            }
            return jbrT.Trim();
        }
        /// <summary>
        /// Saves the header's visible skren, thren and fhren values to user settings so the next
        /// new document starts with them. UserName is not saved here, and hidden columns are
        /// skipped.
        /// </summary>
        private void SaveJBRText(C1.WPF.FlexGrid.C1FlexGrid cfg)
        {
            for (int j = 0; j < cfg.Columns.Count; j++)
            {
                if (cfg.Columns[j].Visible)
                {
                    if (cfg.Columns[j].ColumnName.ToString() == "skren")
                    {
                        WpfMeltalorNew.Properties.Settings.Default.skren = cfg[0, j].ToString();
                    }
                    else if (cfg.Columns[j].ColumnName.ToString() == "thren")
                    {
                        WpfMeltalorNew.Properties.Settings.Default.thren = cfg[0, j].ToString();
                    }
                    else if (cfg.Columns[j].ColumnName.ToString() == "fhren")
                    {
                        WpfMeltalorNew.Properties.Settings.Default.fhren = cfg[0, j].ToString();
                    }
                }
            }
            WpfMeltalorNew.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Mirrors the preview handler but prints directly. In user-report mode it has no
        /// try/catch, so an exception from the report is not caught here.
        /// </summary>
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
            DataEdit m = new DataEdit();
            string str = "Print";
            if (!m.diagsult(str)) { return; }
            if (mtb_sys.IsChecked)
            {
                ReportPrint reportprint = new ReportPrint();
                reportprint.TableName = tbName;
                if (reportprint.GetPageData("打印机名称").Trim().Length == 0)
                {
                    tPageSetup_Click(null, null);
                }
                m = new DataEdit();
                System.Data.DataSet myds = new System.Data.DataSet();
                myds = m.ds(tbName, " where " + cfgmain.Columns[0].ColumnName + "='" + cfgmain[0, 0].ToString() + "'", true);
                if (m.ynShowTotalbool(tbName, true))
                {
                    reportprint.PrintWithMainTb(Title, cfg, myds, Title, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), true);
                }
                else
                {
                    reportprint.PrintWithMainTb(Title, cfg, myds, Title, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), false);
                }
            }
            else
            {
                string strTbName = tbNameMain;
                if (!m.ynFaBubool(strTbName))
                {
                    MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示",
                                 MessageBoxButton.OK,
                                 MessageBoxImage.Information);
                    return;
                }
                ((Stimulsoft.Report.Dictionary.StiSqlDatabase)rep.Dictionary.Databases[0]).ConnectionString = m.myConnString();
                ((Stimulsoft.Report.Components.StiText)((Stimulsoft.Report.Components.StiPageHeaderBand)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtTitle"]).Text = txtTital.Text.Trim();
                rep["@xsID"] = cfgmain[0, 0].ToString();
                rep.Compile();//先编译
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
            // Stops when column 0 of the selected row is null, for example when the new-line row
            // is selected.
            if (cfg[cfg.Selection.Row, 0] == null)
            {
                return;
            }
            DataEdit m = new DataEdit();
            string str = "Delete";
            if (!m.diagsult(str)) { return; }
            m = new DataEdit();
            // After the detail row is removed, the totals are reloaded and copied into the header
            // by getMainText(), and the header is saved so its total columns match.
            m.DeleteDateWithMain(cfg, cfgmain, tbName);
            m.LoadTotalRow(cfg, tbName, true);
            getMainText();
            m.SaveData(cfgmain, tbNameMain, false, true, true);

            tsInfo.Text = "共有" + cfg.Rows.Count.ToString() + "条数据！";
        }

        /// <summary>
        /// The order matters. The checks run first, then settings are saved, then detail totals are
        /// copied into the header, then details are saved, and the header is saved last so it
        /// stores the current totals.
        /// </summary>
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

            DataEdit m = new DataEdit();
            string str = "Save";
            if (!m.diagsult(str)) { return; }
            // A document cannot be saved until header column 1 has resolved to a nonzero jxsID.
            if (jxsID == 0)
            {
                MessageBox.Show("没有选择经销商，请选择后继续！", "提示",
                                         MessageBoxButton.OK,
                                         MessageBoxImage.Information);
                return;
            }
            // Every header column that ynAllowNullbool marks as not nullable must be non-blank.
            // The first blank one stops the save and names its header.
            for (int i = 0; i < cfgmain.Columns.Count; i++)
            {
                if (!m.ynAllowNullbool(cfgmain.Columns[i].ColumnName, tbNameMain, true))
                {
                    if (cfgmain[0, i].ToString().Trim().Length == 0)
                    {
                        MessageBox.Show("【" + cfgmain.Columns[i].Header + "】不允许为空，请录入后继续！", "提示",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Information);
                        return;
                    }
                }
            }

            SaveJBRText(cfgmain);
            getMainText();
            m.SaveData(cfg, tbName, true, true, false);
            System.Collections.ArrayList totalcolList = m.getTotalList(tbName, true);
            System.Collections.ArrayList totalcolList1 = m.getTotalList(tbNameMain, true);
            string keyIDText = m.getTableFieldName(tbNameMain);
            string sqlStr = " where " + keyIDText + "='" + djId + "'";
            // Only the first save inserts the header row. FinishEditing commits a pending header
            // edit before the insert. Both grids are then reloaded from the database with the
            // document filter.
            if (!ynSaveBool)
            {
                cfgmain.FinishEditing();
                m.SaveDataMainAdd(cfgmain, tbNameMain);
                ynSaveBool = true;
                m.loadData(cfgmain, tbNameMain, sqlStr, true);
                m.TextAlignforWPF(cfgmain, tbNameMain, true);
                m.ShowSelectInputText(cfgmain, tbNameMain);
                m.loadData(cfg, tbName, sqlStr, true);
                m.TextAlignforWPF(cfg, tbName, true);
                m.getShowChinesAndAutoColWith(tbName, cfg, true);
                m.LoadTotalRow(cfg, tbName, true);
            }
            // Runs on every save, including right after the first insert.
            m.SaveData(cfgmain, tbNameMain, false, true, true);
            m.getShowChinesAndAutoColWith(tbNameMain, cfgmain, true);
            tsAddNew.IsEnabled = mAddNew.IsEnabled = true;

            // The column is hidden again after the grids have been reloaded.
            hiddenOldxsID();
        }

        /// <summary>
        /// Each menu handler calls its toolbar handler with null arguments; the toolbar handlers do
        /// not read sender or e.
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
        /// When the edited row is Count - 2, the last line above the new-line row, it gets a line
        /// number and the document number. Example: if the row above holds 5, this row gets 6; the
        /// first row gets 1. Column 1 gets djId. The grid then refreshes its layout, totals, count
        /// text and header totals.
        /// </summary>
        private void cfg_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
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
                        // If the previous row's column 0 is null, Convert.ToInt32 yields 0, so
                        // numbering restarts at 1.
                        cfg[cfg.Selection.Row, 0] = Convert.ToInt32(cfg[cfg.Selection.Row - 1, 0]) + 1;
                    }
                    cfg[cfg.Selection.Row, 1] = djId;
                }
                DataEdit datae = new DataEdit();
                datae.TextAlignforWPF(cfg, tbName, true);
                datae.getShowChinesAndAutoColWith(tbName, cfg, true);
                datae.LoadTotalRow(cfg, tbName, true);
                tsInfo.Text = "共有" + (cfg.Rows.Count - 1).ToString() + "条数据！";
                getMainText();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "开始编辑");
            }
        }
        /// <summary>
        /// Copies detail footer totals into header cells, but only when at least one real detail
        /// row exists and totals are shown for tbName. Each getGlList entry has the form
        /// "mainCol-detailCol". Example: "5-7" sets header cell (0,5) to footer column 7.
        /// </summary>
        private void getMainText()
        {
            if (cfg.Rows.Count > 1)
            {
                DataEdit m = new DataEdit();
                System.Collections.ArrayList keyitem = m.getGlList(tbNameMain, tbName);
                if (m.ynShowTotalbool(tbName, true))
                {
                    if (keyitem.Count > 0)
                    {
                        for (int i = 0; i < keyitem.Count; i++)
                        {
                            int maintablecol = Convert.ToInt32(keyitem[i].ToString().Split(char.Parse("-"))[0].ToString());
                            int detailtablecol = Convert.ToInt32(keyitem[i].ToString().Split(char.Parse("-"))[1].ToString());
                            cfgmain[0, maintablecol] = cfg.ColumnFooterRows[0][detailtablecol];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Before a header cell is edited, the select-input text is refreshed and the current
        /// detail totals are copied into the header.
        /// </summary>
        private void cfgmain_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            DataEdit m = new DataEdit();
            m.ShowSelectInputText(cfgmain, tbNameMain);
            getMainText();
        }

        /// <summary>
        /// Hovering over Save moves the header selection to cell (0,0) before the click.
        /// </summary>
        private void tSave_MouseEnter(object sender, MouseEventArgs e)
        {
            cfgmain.Select(0, 0);
        }

        /// <summary>
        /// Runs after each detail cell edit. Formulas run first if configured. An edit to column 3
        /// runs the product search, the product id in column 2 drives the unit conversion, and with
        /// a nonzero jxsID zgbl and cpPrice are refilled and totals reloaded.
        /// </summary>
        private void cfg_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            DataEdit m = new DataEdit();
            if (m.ynDetailTb_jsgs(tbName, true))
            {
                m.Begin_jsgs(tbName, cfg, true);
            }
            String keytext = "";
            try
            {
                // Column 3 holds the search text. A null cell throws on ToString, which shows the
                // message and leaves keytext empty.
                keytext = cfg[cfg.Selection.Row, 3].ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString());
            }
            int j;
            if (e.Column == 3)
            {
                getInputData(keytext);
            }
            int cpid = 0;
            try
            {
                // A blank or non-numeric column 2 leaves cpid at 0, which skips the conversion,
                // zgbl and price steps.
                cpid = Convert.ToInt32(cfg[cfg.Selection.Row, 2].ToString());
            }
            catch
            {
                cpid = 0;
            }
            if (cpid > 0)
            {
                GetCPhxbl(cpid, cfg, tbName);
            }
            // With no jxsID this warning appears after every detail edit, and totals are not
            // reloaded.
            if (jxsID == 0)
            {
                MessageBox.Show("没有选择经销商，请选择后继续！", "提示",
                                         MessageBoxButton.OK,
                                         MessageBoxImage.Information);
            }
            else
            {
                if (jxsID > 0 && cpid > 0)
                {
                    for (j = 0; j < cfg.Columns.Count; j++)
                    {
                        if (cfg.Columns[j].ColumnName == "zgbl")
                        {
                            cfg[cfg.Selection.Row, j] = GetCpZGData(jxsID, cpid, ynyfZGbool);
                            break;
                        }
                    }
                }

                if (jxsID > 0 && cpid > 0)
                {
                    for (j = 0; j < cfg.Columns.Count; j++)
                    {
                        if (cfg.Columns[j].ColumnName == "cpPrice")
                        {
                            string scolName = getxsPriceColName(jxsID);
                            // The price column name is looked up per jxsID by getxsPriceColName,
                            // so different jxsID values can read different price columns of
                            // base_cpinfo.
                            cfg[cfg.Selection.Row, j] = m.GetAllInfo("select " + scolName + " from base_cpinfo where cpID=" + cpid);
                            break;
                        }
                    }
                }
                m.LoadTotalRow(cfg, tbName, true);
            }

        }

        /// <summary>
        /// Flips the pair based on mtb_sys's state when the handler runs. It stores the new default
        /// for tbNameMain (true when the system report is chosen) and reloads the user report if
        /// that mode is now active.
        /// </summary>
        private void mtb_sys_Click(object sender, RoutedEventArgs e)
        {
            Boolean bl = mtb_sys.IsChecked;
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

            DataEdit m = new DataEdit();
            m.UpdateDefaultReportStyle(tbNameMain, true, mtb_sys.IsChecked);
            loadReportFile();
        }

        /// <summary>
        /// Same as mtb_sys_Click, but the flip is decided from mtb_us's state.
        /// </summary>
        private void mtb_us_Click(object sender, RoutedEventArgs e)
        {
            Boolean bl = mtb_us.IsChecked;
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

            DataEdit m = new DataEdit();
            m.UpdateDefaultReportStyle(tbNameMain, true, mtb_sys.IsChecked);
            loadReportFile();
        }
        /// <summary>
        /// Does anything only in user-report mode. It keeps data\&lt;tbNameMain&gt;.mrt under the
        /// base directory in step with sys_ReportData, then loads it into rep.
        /// </summary>
        private void loadReportFile()
        {
            if (mtb_us.IsChecked)
            {
                DataEdit m = new DataEdit();
                string strTbName = tbNameMain;
                string path = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\data\\" + strTbName + ".mrt";
                if (!m.ynReportNamebool(strTbName))//第一次打开，自动生成报表样式，发布用户定义报表
                {
                    m.WriteReportFiel(path, true, tbNameMain, strTbName, "测试数据", StartValue.TrueName);
                }
                // repID comes from sys_ReportData by ReportName.
                repID = Convert.ToInt32(m.GetAllInfo("select repID from sys_ReportData where ReportName='" + strTbName + "'"));
                {
                    if (m.ynFaBubool(strTbName))
                    {
                        if (System.IO.File.Exists(path))
                        {
                            string strUpdateTime = m.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + strTbName + "'");
                            DateTime strUpdateTime2 = Convert.ToDateTime(strUpdateTime);
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
                            DateTime strUpdateTime1 = fileInfo.LastWriteTime;
                            // A database UpdateTime newer than the file's last write time means
                            // the local copy is stale. Example: database 10:05, file 10:00, so the
                            // file is deleted and rebuilt by ReadAndCrearReportFile before
                            // loading.
                            if (strUpdateTime2 > strUpdateTime1)
                            {
                                System.IO.File.Delete(path);
                                m.ReadAndCrearReportFile(strTbName);
                            }
                            rep.Load(path);
                        }
                        else
                        {
                            // A missing local file is rebuilt from the database before loading.
                            m.ReadAndCrearReportFile(strTbName);
                            rep.Load(path);
                        }
                    }
                    else
                    {
                        MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Add New reruns the whole load: a new djId, a new header row, detail rows filtered by the
        /// new number, and ynSaveBool reset.
        /// </summary>
        private void tsAddNew_Click(object sender, RoutedEventArgs e)
        {
            wpfProductXS_Loaded(null, null);
        }

        /// <summary>
        /// Looks up products from the text typed in detail column 3 and fills columns 2 and 3 of
        /// the selected row. The SelectSQL for tbName in sys_SelectItems gets one extra " and ..."
        /// condition, so it must already contain a where clause.
        /// </summary>
        private void getInputData(string selectcolStr)
        {
            wpfSelectsAll wsa = new wpfSelectsAll();
            int j = cfg.Selection.Row;
            DataEdit m = new DataEdit();
            string sqlStr = m.GetAllInfo("select SelectSQL from " + "sys_SelectItems where tbName='" + tbName + "'");
            string whereStr = "";
            string selectcolText = selectcolStr;
            // The filter depends on the text. IsABC text matches cpPym with like, IsNumber text
            // matches cpID exactly, anything else matches cpName with like. Single quotes are
            // doubled first. Blank text adds no filter.
            if (selectcolText.Trim().Length > 0)
            {
                IsNumberOrDate isNO = new IsNumberOrDate();
                if (isNO.IsABC(selectcolText))
                {
                    whereStr = " and cpPym like '%" + selectcolText.Replace("'", "''") + "%'";
                }
                else if (isNO.IsNumber(selectcolText))
                {
                    whereStr = " and cpID='" + selectcolText.Replace("'", "''") + "'";
                }
                else
                {
                    whereStr = " and cpName like '%" + selectcolText.Replace("'", "''") + "%'";
                }
            }
            wsa.SQLText = sqlStr + whereStr;
            System.Data.DataTable dt = m.getTable(wsa.SQLText);
            // With exactly one match, the row is filled without a dialog, using the result's first
            // column (id) and second column (name). With no match, nothing changes.
            if (dt.Rows.Count == 1)
            {
                // Refuses a product already saved in this document. Lines added in the grid but
                // not yet saved are not seen by this check.
                if (yncpinfobool(Convert.ToInt32(dt.Rows[0][0].ToString())))
                {
                    MessageBox.Show("此产品销售信息已经录入，请选择未录入的产品", "提示",
                                      MessageBoxButton.OK,
                                      MessageBoxImage.Information);
                    wsa.Close();
                }
                else
                {
                    cfg[j, 2] = dt.Rows[0][0].ToString();
                    cfg[j, 3] = dt.Rows[0][1].ToString();
                    wsa.Close();
                }
            }
            else if (dt.Rows.Count > 1)
            {
                // With several matches the picker opens modally. The first two entries of
                // GetInputList become columns 2 and 3.
                wsa.ShowDialog();
                System.Collections.ArrayList al = new System.Collections.ArrayList();
                if (wsa.GetInputList.Count > 0)
                {
                    al = wsa.GetInputList;
                    if (yncpinfobool(Convert.ToInt32(al[0].ToString())))
                    {
                        MessageBox.Show("此产品销售信息已经录入，请选择未录入的产品", "提示",
                                      MessageBoxButton.OK,
                                      MessageBoxImage.Information);
                        wsa.Close();
                        return;
                    }
                    for (int k = 0; k < 2; k++)
                    {
                        cfg[j, k+2] = al[k].ToString();
                    }
                    al.Clear();
                    wsa.Close();
                }
            }

        }

        /// <summary>
        /// True when tbName already has a saved row with xsID equal to djId and the given cpID.
        /// </summary>
        private Boolean yncpinfobool(int cpid)
        {
            DataEdit m = new DataEdit();
            string xx = m.GetAllInfo("select cpID from " + tbName + " where xsID='" + djId + "' and cpID=" + cpid);
            if (xx.Trim().Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// For each big/small column pair configured in sys_cpUnitSetup for tbname, the selected
        /// row's small value is set to the big value times hsxs from base_cpinfo. Example: big 3,
        /// hsxs 12 gives small 36. A table with no configuration returns at once.
        /// </summary>
        private void GetCPhxbl(int cpid, C1.WPF.FlexGrid.C1FlexGrid cfg, string tbname)
        {
            DataEdit m = new DataEdit();
            string ynBl = m.GetAllInfo("select tbName from sys_cpUnitSetup where tbName='" + tbname + "'");
            if (ynBl.Trim().Length == 0)
                return;
            System.Collections.ArrayList arrList = new System.Collections.ArrayList();
            System.Data.DataTable dt = m.getTable("select bigUnitColName,smallUnitColName from sys_cpUnitSetup where tbName='" + tbname + "'");
            for (int k = 0; k < dt.Rows.Count; k++)
            {
                arrList.Add(dt.Rows[k][0].ToString() + "|" + dt.Rows[k][1].ToString());
            }
            double hsxs = Convert.ToDouble(m.GetAllInfo("select hsxs from base_cpinfo where cpID=" + cpid));
            string bit, sit;
            for (int k = 0; k < arrList.Count; k++)
            {
                int tabCol = 0;
                bit = arrList[k].ToString().Split(char.Parse("|"))[0].ToString();
                sit = arrList[k].ToString().Split(char.Parse("|"))[1].ToString();
                // Finds the index of the big-unit column; tabCol keeps 0 if no column has that
                // name.
                for (int j = 0; j < cfg.Columns.Count; j++)
                {
                    if (cfg.Columns[j].ColumnName == bit)
                    {
                        tabCol = j;
                        break;
                    }
                }
                for (int j = 0; j < cfg.Columns.Count; j++)
                {
                    if (cfg.Columns[j].ColumnName == sit)
                    {
                        try
                        {
                            // Writes to cfg.Selection.Row, so callers that loop over rows must
                            // select each row first.
                            cfg[cfg.Selection.Row, j] = Convert.ToDouble(cfg[cfg.Selection.Row, tabCol].ToString()) * hsxs;
                        }
                        catch
                        {
                            // A big-unit value that does not parse sets both the big and small
                            // cells to 0.
                            cfg[cfg.Selection.Row, tabCol] = 0;
                            cfg[cfg.Selection.Row, j] = 0;
                            continue;
                        }
                        break;
                    }
                }
            }
            arrList.Clear();
        }

        /// <summary>
        /// Reads the first base_jxsZGinfo row for this jxsid and cpid. No row gives 0, and an
        /// unparseable cpzg or yfzg counts as 0. Example: cpzg 0.05, yfzg 0.02 with the flag set
        /// gives 0.07; without the flag it gives 0.05.
        /// </summary>
        private double GetCpZGData(int jxsid, int cpid, Boolean yfzgbool)
        {
            DataEdit m = new DataEdit();
            System.Data.DataTable dt = m.getTable("select cpzg,yfzg from base_jxsZGinfo where jxsID=" + jxsid  + " and cpID=" + cpid );
            double zgblnum = 0;
            if (dt.Rows.Count == 0)
            {
                zgblnum = 0;
            }
            else
            {
                double cpzg = 0;
                try
                {
                    cpzg = Convert.ToDouble(dt.Rows[0][0].ToString());
                }
                catch
                {
                    cpzg = 0;
                }
                double yfzg = 0;
                try
                {
                    yfzg = Convert.ToDouble(dt.Rows[0][1].ToString());
                }
                catch
                {
                    yfzg = 0;
                }
                if (yfzgbool)
                {
                    zgblnum = cpzg + yfzg;
                }
                else
                {
                    zgblnum = cpzg;
                }
            }
            return zgblnum;
        }

        /// <summary>
        /// Edits to header column 1 or to the yfzgbool column both resolve jxsID and ynyfZGbool
        /// again. They then recompute unit conversions, zgbl, cpPrice and formulas on every real
        /// detail row. Totals are reloaded after any header edit.
        /// </summary>
        private void cfgmain_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            int j;
            int yfzgCol = 0;
            // yfzgCol stays 0 when the header has no yfzgbool column.
            for (int i = 0; i < cfgmain.Columns.Count; i++)
            {
                if (cfgmain.Columns[i].ColumnName == "yfzgbool")
                {
                    yfzgCol = i;
                    break;
                }
            }
            string strjxsname;
            if (e.Column == 1)
            {
                strjxsname = cfgmain[0, 1].ToString();
                DataEdit myDE = new DataEdit();
                if (ynSaveBool)
                {
                    // After the first save, column 1 is parsed as an integer with no try/catch, so
                    // a non-numeric value throws here. Before the first save the name is looked
                    // up, and a failure sets jxsID to 0.
                    jxsID = Convert.ToInt32(cfgmain[0, 1].ToString());
                }
                else
                {
                    try
                    {
                        jxsID = Convert.ToInt32(myDE.GetAllInfo("select jxsID from base_jxsinfo where jxsName='" + strjxsname.Replace("'", "''") + "'"));
                    }
                    catch
                    {
                        jxsID = 0;
                    }
                }
                for (j = 0; j < cfgmain.Columns.Count; j++)
                {
                    if (cfgmain.Columns[j].ColumnName == "yfzgbool")
                    {
                        string xx = cfgmain[0, j].ToString();
                        // A blank yfzgbool cell is set to false first so that Convert.ToBoolean
                        // gets a value it can parse.
                        if (xx.Trim().Length == 0)
                        {
                            cfgmain[0, j] = false;
                        }
                        xx = cfgmain[0, j].ToString();
                        ynyfZGbool = Convert.ToBoolean(xx);
                        break;
                    }
                }
                // Count - 1 leaves out the new-line row.
                for (int i = 0; i < cfg.Rows.Count - 1; i++)
                { 
                    // Selecting row i makes GetCPhxbl, which works on the selected row, act on
                    // this row.
                    cfg.SelectedIndex = i;
                    int cpid = 0;
                    try
                    {
                        cpid = Convert.ToInt32(cfg[i, 2].ToString());
                    }
                    catch
                    {
                        cpid = 0;
                    }
                    if (cpid > 0)
                    {
                        GetCPhxbl(cpid, cfg, tbName);
                    }
                    if (jxsID > 0 && cpid > 0)
                    {
                        for (j = 0; j < cfg.Columns.Count; j++)
                        {
                            if (cfg.Columns[j].ColumnName == "zgbl")
                            {
                                cfg[i, j] = GetCpZGData(jxsID, cpid, ynyfZGbool);
                                break;
                            }
                        }
                    }

                    if (jxsID > 0 && cpid > 0)
                    {
                        
                        for (j = 0; j < cfg.Columns.Count; j++)
                        {
                            if (cfg.Columns[j].ColumnName == "cpPrice")
                            {
                                string scolName = getxsPriceColName(jxsID);
                                cfg[i, j] = myDE.GetAllInfo("select " + scolName + " from base_cpinfo where cpID=" + cpid);
                                break;
                            }
                        }
                    }
                    if (myDE.ynDetailTb_jsgs(tbName, true))
                    {
                        myDE.Begin_jsgs(tbName, cfg, true);
                    }
                }
            }
            else if (e.Column == yfzgCol)
            {
                strjxsname = cfgmain[0, 1].ToString();
                DataEdit myDE = new DataEdit();
                if (ynSaveBool)
                {
                    jxsID = Convert.ToInt32(cfgmain[0, 1].ToString());
                }
                else
                {
                    try
                    {
                        jxsID = Convert.ToInt32(myDE.GetAllInfo("select jxsID from base_jxsinfo where jxsName='" + strjxsname.Replace("'", "''") + "'"));
                    }
                    catch
                    {
                        jxsID = 0;
                    }
                }
                for (j = 0; j < cfgmain.Columns.Count; j++)
                {
                    if (cfgmain.Columns[j].ColumnName == "yfzgbool")
                    {
                        string xx = cfgmain[0, j].ToString();
                        if (xx.Trim().Length == 0)
                        {
                            cfgmain[0, j] = false;
                        }
                        xx = cfgmain[0, j].ToString();
                        ynyfZGbool = Convert.ToBoolean(xx);
                        break;
                    }
                }
                for (int i = 0; i < cfg.Rows.Count - 1; i++)
                {
                    cfg.SelectedIndex = i;
                    int cpid = 0;
                    try
                    {
                        cpid = Convert.ToInt32(cfg[i, 2].ToString());
                    }
                    catch
                    {
                        cpid = 0;
                    }
                    if (cpid > 0)
                    {
                        GetCPhxbl(cpid, cfg, tbName);
                    }
                    if (jxsID > 0 && cpid > 0)
                    {
                        for (j = 0; j < cfg.Columns.Count; j++)
                        {
                            if (cfg.Columns[j].ColumnName == "zgbl")
                            {
                                cfg[i, j] = GetCpZGData(jxsID, cpid, ynyfZGbool);
                                break;
                            }
                        }
                    }
                    if (jxsID > 0 && cpid > 0)
                    {
                        for (j = 0; j < cfg.Columns.Count; j++)
                        {
                            if (cfg.Columns[j].ColumnName == "cpPrice")
                            {
                                string scolName = getxsPriceColName(jxsID);
                                cfg[i, j] = myDE.GetAllInfo("select " + scolName + " from base_cpinfo where cpID=" + cpid);
                                break;
                            }
                        }
                    }
                    if (myDE.ynDetailTb_jsgs(tbName, true))
                    {
                        myDE.Begin_jsgs(tbName, cfg, true);
                    }
                }
            }
            // Runs after any header edit, including edits to columns that triggered neither
            // branch.
            DataEdit datae = new DataEdit();
            datae.LoadTotalRow(cfg, tbName, true);
        }
        /// <summary>
        /// Hides the first header column named oldxsID, starting the search at column 1.
        /// </summary>
        private void hiddenOldxsID()
        {
            for (int i = 1; i < cfgmain.Columns.Count; i++)
            {
                if (cfgmain.Columns[i].ColumnName == "oldxsID")
                {
                    cfgmain.Columns[i].Visible = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Two lookups: jxsid gives a PriceID from base_jxsinfo, and PriceID gives a PriceName from
        /// base_xsPrice. That name is used by the callers as the column selected from base_cpinfo.
        /// Example: PriceID 2 with PriceName p2 makes the price query select p2.
        /// </summary>
        private string getxsPriceColName(int jxsid)
        {
            DataEdit myDE = new DataEdit();
            int PriceID = Convert.ToInt32(myDE.GetAllInfo("select PriceID from base_jxsinfo where jxsID=" + jxsid));
            string vrColumnName = myDE.GetAllInfo("select PriceName from base_xsPrice where PriceID=" + PriceID);
            return vrColumnName;
        }
    }
}

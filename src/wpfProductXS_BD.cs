/*
 * Shows one sales document as a read-only main row (cfgmain) over its detail rows (cfg), and lets
 * the user find it, export it to Excel and preview or print it. Loading the window derives the
 * main and detail table names from the window Name, loads both grids with a fixed key, picks the
 * report mode and loads the user report template into the shared rep field. butFind_Click resolves
 * an xsID from the two search boxes, then calls loadMainData and loadDetailData, or loaderror when
 * nothing matches. Printing uses either ReportPrint (system mode, mtb_sys checked) or the
 * Stimulsoft template in rep (user mode), which loadReportFile must have loaded first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using C1.WPF.FlexGrid;
using System.Data;
using System.IO;
using System.Windows.Interop;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfProductXS_BD.xaml 的交互逻辑
    /// </summary>
    public partial class wpfProductXS_BD : Window
    {
        /// <summary>
        /// Main table name: the part of the window Name before the first underscore, set in the
        /// Loaded handler and used as the key for report files, lookup settings and the
        /// default-report flag.
        /// </summary>
        public string tbNameMain;
        /// <summary>
        /// Detail table name, always tbNameMain plus "Detail"; for a Name of "A_B" this is
        /// "ADetail". It also keys the saved window size, page setup and signing dialog.
        /// </summary>
        public string tbName;

        public wpfProductXS_BD()
        {
            InitializeComponent();
        }
        private StiReport rep = new StiReport();
        /// <summary>
        /// Loaded handler that also serves as a full reset, since tsAddNew_Click calls it with null
        /// arguments; nothing in it reads sender or e.
        /// </summary>
        void wpfProductXS_Loaded(object sender, RoutedEventArgs e)
        {
            // Split('_')[0] returns the whole Name when it has no underscore, so tbNameMain is
            // never empty unless Name is.
            tbNameMain = Name.Split('_')[0].ToString();
            tbName = tbNameMain + "Detail";
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            Icon = BitmapFrame.Create(iconUri);

            XmlFileEdit xfe = new XmlFileEdit();
            xfe.TableName = tbName;
            // Restores the size saved by wpfProductXS_Closing; both use tbName as TableName, so
            // they must be kept the same.
            xfe.ReadXmlFormSizeforWPF(this);
            iAddNew.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/BNAdd.png", UriKind.Absolute));
            isave.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new System.Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            // Adding rows is turned off, so the export and print handlers usually take their else
            // branch and treat zero rows as empty.
            cfg.AllowAddNew = false;
            // The signing button and its separator are removed from the toolbar when ManageType is
            // below 9.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }

            DataEdit myde = new DataEdit();

            // The title box shows the company name followed by the window Title; butFind_Click
            // later replaces the Title part with the document's xsWay value.
            txtTital.Text = myde.ReadCompanyInfo("CompanyName") + Title;
            bool rtn = System.Convert.ToBoolean(myde.GetAllInfo("select YNModifyTitle from sys_SetupPublic where sysStupID=1"));
            // The title can be edited only when YNModifyTitle in setup row 1 converts to true.
            txtTital.IsReadOnly = !rtn;
            ArrayList ht = myde.getGlList(tbNameMain, tbName);
            // InsertDetail is called for each table just before its grid is loaded, first the main
            // table and then the detail table.
            myde.InsertDetail(tbNameMain, true);
            loadMainData("0000000000");
            myde.InsertDetail(tbName, true);
            loadDetailData("0000000000");
            // The stored default-report flag decides which of the two report-mode items starts
            // checked; exactly one of them is checked.
            if (myde.ynDefaultReportbool(tbNameMain, true))
            {
                mtb_sys.IsChecked = true;
                mtb_us.IsChecked = false;
            }
            else
            {
                mtb_sys.IsChecked = false;
                mtb_us.IsChecked = true;
            }
            myde.InsertIntoQxlist(this.Name, Title);
            // Passes the user-mode state, so page setup and system setup start enabled only in
            // system mode.
            getButEnable1(mtb_us.IsChecked);

            // Loads the user report template into rep; the print handlers in user mode depend on
            // this having run.
            loadReportFile();
            cfg.IsReadOnly = true;
        }
        /// <summary>
        /// Fills the main grid with the main-table rows whose key column, named by
        /// getTableFieldName, equals djid. SqlText doubles quotes in djid before it is placed
        /// between quotes in the where clause.
        /// </summary>
        private void loadMainData(string djid)
        {

            DataEdit myde = new DataEdit();
            string tableFieldname = myde.getTableFieldName(tbNameMain);
            string strWhere = " where " + tableFieldname + "='" + SqlText(djid) + "'";
            myde.loadData(cfgmain, tbNameMain, strWhere, true);
            myde.TextAlignforWPF(cfgmain, tbNameMain, true);
            myde.getShowChinesAndAutoColWith(tbNameMain, cfgmain, true);
            myde.ShowSelectInputText(cfgmain, tbNameMain);
            // The main grid is always left read-only after a load.
            cfgmain.IsReadOnly = true;
        }
        /// <summary>
        /// Fills the detail grid. The filter column name comes from the main table, so the detail
        /// table must carry the same key column as its parent.
        /// </summary>
        private void loadDetailData(string djid)
        {

            DataEdit myde = new DataEdit();
            string tableFieldname = myde.getTableFieldName(tbNameMain);
            myde.loadData(cfg, tbName, " where " + tableFieldname + "='" + SqlText(djid) + "'", true);
            myde.TextAlignforWPF(cfg, tbName, true);
            // Column 0 is centred after the general alignment is applied, so that call's setting
            // for it is overridden.
            cfg.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            myde.getShowChinesAndAutoColWith(tbName, cfg, true);
            myde.LoadTotalRow(cfg, tbName, true);
            // The row count shown here is cfg.Rows.Count after LoadTotalRow has run.
            tsInfo.Text = "共有" + cfg.Rows.Count.ToString() + "条数据！";
            // After every detail load Add New is disabled and Save is enabled.
            getButEnable(false);

        }
        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Add New follows bl and Save is always the opposite, so exactly one of the pair is
        /// enabled.
        /// </summary>
        private void getButEnable(bool bl)
        {

            tsAddNew.IsEnabled = mAddNew.IsEnabled = bl;
            tSave.IsEnabled = mSave.IsEnabled = !bl;
        }
        /// <summary>
        /// bl is the user-report state: page setup and system setup are enabled only when it is
        /// false, that is, in system mode.
        /// </summary>
        private void getButEnable1(bool bl)
        {
            tPageSetup.IsEnabled = tsetup.IsEnabled = !bl;
            mpageSetup.IsEnabled = msysSetup.IsEnabled = !bl;
        }

        /// <summary>
        /// Opens the signing dialog for the detail table with ynRelationTablebool set; the button
        /// exists only when ManageType is 9 or more.
        /// </summary>
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge wts = new wpfTableSinge();
            wts.ynRelationTablebool = true;
            wts.tbName = tbName;
            wts.ShowDialog();
        }

        /// <summary>
        /// Saves the window size under tbName so the Loaded handler can restore it next time.
        /// </summary>
        private void wpfProductXS_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit xfe = new XmlFileEdit();
            xfe.TableName = tbName;
            xfe.SaveXmlFormSizeforWPF(this);
        }
        /// <summary>
        /// Also called with null arguments from the print handlers when no printer name is stored,
        /// and from the menu item; it does not read its arguments.
        /// </summary>
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup pageset = new wpfPageSetup();

            // The wait cursor is shown while the modal dialog is open and reset once ShowDialog
            // returns.
            this.Cursor = Cursors.Wait;

            pageset.TableName = tbName;
            pageset.ShowDialog();
            this.Cursor = Cursors.Arrow;
        }
        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit myde = new DataEdit();
            // The setup dialog opens only when diagsult returns true for "FileSetup".
            if (!myde.diagsult("FileSetup")) return;
            wpfSysSetup0 w_ss = new wpfSysSetup0();
            w_ss.TableName = tbName;
            w_ss.ShowDialog();

        }

        /// <summary>
        /// Export runs only when diagsult allows "OutExcel" and the detail grid has data.
        /// </summary>
        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit myde = new DataEdit();
            if (!myde.diagsult("OutExcel")) return;
            // With AllowAddNew on, a row count of 1 is treated as empty; otherwise a count of 0
            // is.
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1)
                {
                    MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            else
            {
                if (cfg.Rows.Count == 0)
                {
                    MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            ExcelOut exo = new ExcelOut();

            // The main-row summary from getMainText is passed with the detail grid.
            exo.ExcelOut_CfgWithMainforwpf(cfg, false, Title, getMainText(cfgmain), tbName);

        }

        /// <summary>
        /// Previews in the mode that is checked. With no detail data it returns silently, unlike
        /// the export, which shows a message.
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
            DataEdit myde = new DataEdit();
            if (!myde.diagsult("Print")) return;
            if (mtb_sys.IsChecked)
            {
                ReportPrint rp = new ReportPrint();
                rp.TableName = tbName;
                // When the stored page setting for the printer name is blank, page setup opens
                // first so one can be chosen before printing.
                if (rp.GetPageData("打印机名称").Trim().Length == 0)
                {
                    tPageSetup_Click(null, null);
                }

                myde = new DataEdit();
                System.Data.DataSet ds = new System.Data.DataSet();

                // The preview data set is the detail table filtered by the first main-grid column
                // equal to the value in main cell [0,0], the key of the loaded document.
                ds = myde.ds(tbName, " where " + cfgmain.Columns[0].ColumnName + "='" + SqlText(cfgmain[0, 0].ToString()) + "'", true);

                // The two calls differ only in the last argument, the totals flag read for the
                // detail table.
                if (myde.ynShowTotalbool(tbName, true))
                {
                    rp.PrintPreviewWithMainTb(txtTital.Text, cfg, ds, txtTital.Text, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), true);
                }
                else
                {
                    rp.PrintPreviewWithMainTb(txtTital.Text, cfg, ds, txtTital.Text, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), false);
                }
            }
            else
            {
                // User-report path: any failure while preparing or rendering rep is shown in a
                // message box instead of being thrown.
                try
                {
                    string strTableName = tbNameMain;
                    // A report that is not published stops here with a message, before rep is
                    // touched.
                    if (!myde.ynFaBubool(strTableName))
                    {
                        MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    ((StiSqlDatabase)rep.Dictionary.Databases[0]).ConnectionString = myde.myConnString();
                    ((StiText)((StiPageHeaderBand)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtTitle"]).Text = txtTital.Text.Trim();
                    // The template receives the document key through its @xsID variable; it must
                    // also contain the first database, page "Page1" and the named header text, or
                    // the casts above throw.
                    rep["@xsID"] = cfgmain[0, 0].ToString();

                    // The report is compiled and rendered again on every preview, so it uses the
                    // connection, title and key set just above.
                    rep.Compile();
                    rep.RenderWithWpf();
                    wdfPrintPriew wpro = new wdfPrintPriew();
                    wpro.myReport = rep;
                    wpro.ShowDialog();

                }
                catch (System.Exception s)
                {
                    // The full exception text, stack trace included, is shown.
                    MessageBox.Show(s.ToString());
                }
            }
        }

        /// <summary>
        /// Builds the "Header:value" summary of main-grid row 0 from visible, non-empty columns,
        /// skipping the four person columns that getJBRText handles. A column listed in
        /// sys_ComboxInput for tbNameMain has its stored value replaced by the display value from
        /// its lookup table; for example, a stored "7" whose lookup display is "X" under header "H"
        /// gives "H:X".
        /// </summary>
        private string getMainText(C1FlexGrid cfg)
        {

            string text = "";
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (cfg.Columns[i].Visible)
                {
                    if (cfg.Columns[i].ColumnName.ToString() != "skren" && cfg.Columns[i].ColumnName.ToString() != "thren" && cfg.Columns[i].ColumnName.ToString() != "fhren" && cfg.Columns[i].ColumnName.ToString() != "UserName")
                    {

                        if (cfg[0, i].ToString().Trim().Length > 0)
                        {
                            DataEdit myde = new DataEdit();
                            string hold = cfg[0, i].ToString();
                            // Only a non-blank SelectedTableName makes the column a lookup;
                            // otherwise the raw cell text is kept.
                            string getcomstr = myde.GetAllInfo("select SelectedTableName from sys_ComboxInput where tbName='" + tbNameMain + "' and ComboxFieldName='" + cfg.Columns[i].ColumnName + "'");
                            if (getcomstr.Trim().Length > 0)
                            {
                                DataTable dt = myde.getTable("select SelectedValuePath,DisplayMemberPath,SelectedTableName from sys_ComboxInput where tbName='" + tbNameMain + "' and ComboxFieldName='" + cfg.Columns[i].ColumnName + "'");
                                if (dt.Rows.Count > 0)
                                {
                                    // The columns are read by position, in the order
                                    // SelectedValuePath, DisplayMemberPath, SelectedTableName, so
                                    // the select list order must not change.
                                    string strValue = dt.Rows[0][0].ToString();
                                    string strName = dt.Rows[0][1].ToString();

                                    string getTableName = dt.Rows[0][2].ToString();
                                    hold = myde.GetAllInfo("select " + strName + " from " + getTableName + " where " + strValue + "='" + cfg[0, i].ToString().Replace("'", "''") + "'");
                                }
                            }
                            // Each part ends with two spaces, and the final Trim removes the
                            // trailing pair.
                            text = text + cfg.Columns[i].Header + ":" + hold + "  ";
                        }
                    }
                }
            }
            return text.Trim();
        }
        /// <summary>
        /// Complement of getMainText: collects only the visible, non-empty skren, thren, fhren and
        /// UserName columns of row 0, with raw values and no lookup, for the line after the fixed
        /// label in the printout.
        /// </summary>
        private string getJBRText(C1FlexGrid cfg)
        {

            string text = "";
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (cfg.Columns[i].Visible)
                {
                    if (cfg.Columns[i].ColumnName.ToString() == "skren" || cfg.Columns[i].ColumnName.ToString() == "thren" || cfg.Columns[i].ColumnName.ToString() == "fhren" || cfg.Columns[i].ColumnName.ToString() == "UserName")
                    {

                        if (cfg[0, i].ToString().Trim().Length > 0)
                            text = text + cfg.Columns[i].Header + ":" + cfg[0, i].ToString() + "  ";
                    }
                }
            }
            return text.Trim();
        }
        /// <summary>
        /// Same checks and data as tPrintPerive_Click, but prints directly; the user-report branch
        /// has no try/catch, so its errors propagate.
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
            DataEdit myde = new DataEdit();
            if (!myde.diagsult("Print")) return;
            if (mtb_sys.IsChecked)
            {
                ReportPrint rp = new ReportPrint();
                rp.TableName = tbName;
                if (rp.GetPageData("打印机名称").Trim().Length == 0)
                {
                    tPageSetup_Click(null, null);
                }

                // Same filter as the preview: the detail rows whose first main-grid column matches
                // main cell [0,0].
                myde = new DataEdit();
                System.Data.DataSet ds = new System.Data.DataSet();

                ds = myde.ds(tbName, " where " + cfgmain.Columns[0].ColumnName + "='" + SqlText(cfgmain[0, 0].ToString()) + "'", true);

                if (myde.ynShowTotalbool(tbName, true))
                {
                    rp.PrintWithMainTb(txtTital.Text, cfg, ds, txtTital.Text, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), true);
                }
                else
                {
                    rp.PrintWithMainTb(txtTital.Text, cfg, ds, txtTital.Text, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), false);
                }
            }
            else
            {
                string strTableName = tbNameMain;
                if (!myde.ynFaBubool(strTableName))
                {
                    MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
                ((StiSqlDatabase)rep.Dictionary.Databases[0]).ConnectionString = myde.myConnString();
                ((StiText)((StiPageHeaderBand)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtTitle"]).Text = txtTital.Text.Trim();
                // rep is set up and compiled exactly as in the preview path before printing.
                rep["@xsID"] = cfgmain[0, 0].ToString();

                rep.Compile();
                rep.RenderWithWpf();

                //使用此语法，无需调用预览打印机对话框
                rep.PrintWithWpf();

            }
        }

        /// <summary>
        /// The four menu handlers forward to the toolbar handlers with null arguments, which those
        /// handlers never read.
        /// </summary>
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
        /// Copies detail footer totals into main row 0, only when the detail grid has more than one
        /// row and totals are shown. Each getGlList entry is "mainColumn-detailColumn"; for "3-5",
        /// main cell [0,3] gets the footer value of detail column 5. An entry that is not in this
        /// form makes Convert.ToInt32 throw.
        /// </summary>
        private void getMainText()
        {
            if (cfg.Rows.Count > 1)
            {
                DataEdit myde = new DataEdit();
                ArrayList ht = myde.getGlList(tbNameMain, tbName);
                if (myde.ynShowTotalbool(tbName, true))
                {
                    if (ht.Count > 0)
                    {
                        for (int i = 0; i < ht.Count; i++)
                        {
                            int mainCol = Convert.ToInt32(ht[i].ToString().Split('-')[0].ToString());
                            int detailCol = Convert.ToInt32(ht[i].ToString().Split('-')[1].ToString());

                            cfgmain[0, mainCol] = cfg.ColumnFooterRows[0][detailCol];
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Before a main cell is edited, the select-input text and the footer totals are refreshed.
        /// </summary>
        private void cfgmain_BeginningEdit(object sender, CellEditEventArgs e)
        {
            DataEdit myde = new DataEdit();
            myde.ShowSelectInputText(cfgmain, tbNameMain);
            getMainText();
        }

        /// <summary>
        /// Moves the main-grid selection to cell [0,0] when the pointer enters the Save button.
        /// </summary>
        private void tSave_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            cfgmain.Select(0, 0);
        }

        /// <summary>
        /// Sets the pair opposite to the state just read, so the two mode items stay mutually
        /// exclusive. It then saves the choice as the default for tbNameMain and reloads the
        /// template.
        /// </summary>
        private void mtb_sys_Click(object sender, RoutedEventArgs e)
        {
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
            DataEdit myde = new DataEdit();
            myde.UpdateDefaultReportStyle(tbNameMain, true, mtb_sys.IsChecked);
            loadReportFile();
        }

        /// <summary>
        /// Mirror of mtb_sys_Click: it reads mtb_us and inverts the pair the same way, then saves
        /// and reloads.
        /// </summary>
        private void mtb_us_Click(object sender, RoutedEventArgs e)
        {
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
            DataEdit myde = new DataEdit();
            myde.UpdateDefaultReportStyle(tbNameMain, true, mtb_sys.IsChecked);
            loadReportFile();
        }
        /// <summary>
        /// Makes sure rep holds the current user template from data\&lt;tbNameMain&gt;.mrt under
        /// the app folder. A report name that is not yet registered is written first. For a
        /// published report the local file is rebuilt when missing, or when
        /// sys_ReportData.UpdateTime is later than the file's last write time, and then loaded.
        /// </summary>
        private void loadReportFile()
        {

            DataEdit myde = null;

            string strTableName = tbNameMain;

            string AppPath = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\data\\" + strTableName + ".mrt";
            myde = new DataEdit();
            if (!myde.ynReportNamebool(strTableName))
            {
                myde.WriteReportFiel(AppPath, true, tbNameMain, strTableName, Title, StartValue.TrueName);
            }
            {
                if (myde.ynFaBubool(strTableName))
                {
                    if (File.Exists(AppPath))
                    {
                        string getUpdateTime = myde.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + strTableName + "'");
                        // ToDateTime throws when UpdateTime is blank or not a date.
                        DateTime dtUp = System.Convert.ToDateTime(getUpdateTime);
                        FileInfo fileinfo = new FileInfo(AppPath);
                        DateTime orgCreationTime = fileinfo.LastWriteTime;
                        // A newer database copy wins: the local file is deleted and recreated
                        // before loading, so edits made only to the local file are lost.
                        if (dtUp > orgCreationTime)
                        {
                            File.Delete(AppPath);
                            myde.ReadAndCrearReportFile(strTableName);
                        }
                        rep.Load(AppPath);
                    }
                    else
                    {
                        myde.ReadAndCrearReportFile(strTableName);
                        rep.Load(AppPath);
                    }
                }
                else
                {
                    // For an unpublished report nothing is loaded, so rep keeps whatever it held
                    // before.
                    MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        /// <summary>
        /// Add New resets the whole window by running the Loaded handler again.
        /// </summary>
        private void tsAddNew_Click(object sender, RoutedEventArgs e)
        {
            wpfProductXS_Loaded(null, null);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; "O'Neil"
        /// becomes "O''Neil". A null value throws.
        /// </summary>
        private static string SqlText(string value)
        {
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Finds a document from the xsID box and/or the jxsName box; at least one must be
        /// non-blank. An exact xsID is loaded directly. A jxsName search uses LIKE '%name%' joined
        /// to base_jxsinfo. Zero matches call loaderror, one match loads it, and several open a
        /// picker.
        /// </summary>
        private void butFind_Click(object sender, RoutedEventArgs e)
        {
            if (txtxsID.Text.Trim().Length == 0 && txtjxsName.Text.Trim().Length == 0)
            {
                MessageBox.Show("单据编号和经销商名称至少一个选项要输入内容，请输入内容后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                this.Cursor = Cursors.Wait;
                // Only the xsID is given: an exact lookup. The title is set before the empty
                // check, and loaderror then replaces it when nothing is found.
                if (txtxsID.Text.Trim().Length > 0 && txtjxsName.Text.Trim().Length == 0)
                {
                    DataEdit myde = new DataEdit();
                    string xsID = myde.GetAllInfo("select xsID from ProductXS where xsID='" + SqlText(txtxsID.Text.Trim()) + "'");
                    string getcheckdj = myde.GetAllInfo("select xsWay from ProductXS where xsID='" + SqlText(xsID) + "'");
                    txtTital.Text = myde.ReadCompanyInfo("CompanyName") + getcheckdj;
                    if (xsID.Trim().Length == 0)
                    {
                        loaderror();

                    }
                    else
                    {
                        loadMainData(xsID.Trim()); //加载主数据
                        loadDetailData(xsID.Trim());
                    }
                }
                else if (txtxsID.Text.Trim().Length == 0 && txtjxsName.Text.Trim().Length > 0)
                {
                    DataEdit myde = new DataEdit();
                    // Only the name is given: substring match on jxsName through the jxsID join.
                    DataTable itemtable = myde.getTable("select a.xsID from ProductXS a,base_jxsinfo b where a.jxsID=b.jxsID and b.jxsName like '%" + SqlText(txtjxsName.Text.Trim()) + "%'");
                    if (itemtable.Rows.Count == 0)
                    {
                        loaderror();

                    }
                    else if (itemtable.Rows.Count == 1)
                    {
                        string xsID = itemtable.Rows[0][0].ToString();

                        // A single match is written back into the xsID box so the search form
                        // shows which document was loaded.
                        txtxsID.Text = xsID;
                        string getcheckdj = myde.GetAllInfo("select xsWay from ProductXS where xsID='" + SqlText(xsID) + "'");
                        txtTital.Text = myde.ReadCompanyInfo("CompanyName") + getcheckdj;

                        loadMainData(xsID.Trim()); //加载主数据
                        loadDetailData(xsID.Trim());
                    }
                    else if (itemtable.Rows.Count > 1)
                    {

                        // With several matches the user picks one in a dialog that lists them
                        // newest first by DjDateTime.
                        wpfSelectsAll wslm = new wpfSelectsAll();
                        wslm.SQLText = "select a.xsID as 单据编号, b.jxsName as 经销商名称,a.tcpsl as 合计数量,a.tcpjs as 合计件数,a.tAmount as 合计金额,a.tzgAmount as 合计折扣,a.tshAmount as 合计实收,a.DjDateTime as 销售时间 from ProductXS a,base_jxsinfo b where a.jxsID=b.jxsID and b.jxsName like '%" + SqlText(txtjxsName.Text.Trim()) + "%' order by a.DjDateTime Desc";  //写入查询语句不包括其它参数，并将列名匹配成中文列标题
                        wslm.ShowDialog();
                        ArrayList AL = new ArrayList();
                        AL = wslm.GetInputList; //获取多个输入值。
                        // The picker must return at least two values: the first is the xsID and
                        // the second the jxsName.
                        if (AL.Count > 1)
                        {
                            this.Cursor = Cursors.Wait;
                            txtxsID.Text = AL[0].ToString();
                            txtjxsName.Text = AL[1].ToString();
                            string getcheckdj = myde.GetAllInfo("select xsWay from ProductXS where xsID='" + SqlText(txtxsID.Text.Trim()) + "'");
                            txtTital.Text = myde.ReadCompanyInfo("CompanyName") + getcheckdj;
                        }
                        // In this branch the xsID box was empty on entry, so if the picker returns
                        // nothing, nothing is loaded and the grids keep their previous contents.
                        if (txtxsID.Text.Trim().Length > 0)
                        {
                            loadMainData(txtxsID.Text.Trim()); //加载主数据
                            loadDetailData(txtxsID.Text.Trim());
                        }
                    }

                }
                else if (txtxsID.Text.Trim().Length > 0 && txtjxsName.Text.Trim().Length > 0)
                {
                    DataEdit myde = new DataEdit();
                    // Both are given: the exact xsID must also have a jxsName that matches the
                    // substring.
                    DataTable itemtable = myde.getTable("select a.xsID from ProductXS a,base_jxsinfo b where a.xsID='" + SqlText(txtxsID.Text.Trim()) + "' and a.jxsID=b.jxsID and b.jxsName like '%" + SqlText(txtjxsName.Text.Trim()) + "%'");
                    if (itemtable.Rows.Count == 0)
                    {
                        loaderror();

                    }
                    else if (itemtable.Rows.Count == 1)
                    {
                        string xsID = itemtable.Rows[0][0].ToString();
                        string getcheckdj = myde.GetAllInfo("select xsWay from ProductXS where xsID='" + SqlText(xsID) + "'");
                        txtTital.Text = myde.ReadCompanyInfo("CompanyName") + getcheckdj;

                        loadMainData(xsID.Trim()); //加载主数据
                        loadDetailData(xsID.Trim());
                    }
                    else if (itemtable.Rows.Count > 1)
                    {

                        wpfSelectsAll wslm = new wpfSelectsAll();
                        wslm.SQLText = "select a.xsID as 单据编号, b.jxsName as 经销商名称,a.tcpsl as 合计数量,a.tcpjs as 合计件数,a.tAmount as 合计金额,a.tzgAmount as 合计折扣,a.tshAmount as 合计实收,a.DjDateTime as 销售时间 from ProductXS a,base_jxsinfo b where a.xsID='" + SqlText(txtxsID.Text.Trim()) + "' and a.jxsID=b.jxsID and b.jxsName like '%" + SqlText(txtjxsName.Text.Trim()) + "%' order by a.DjDateTime Desc";  //写入查询语句不包括其它参数，并将列名匹配成中文列标题
                        wslm.ShowDialog();
                        ArrayList AL = new ArrayList();
                        AL = wslm.GetInputList; //获取多个输入值。
                        if (AL.Count > 1)
                        {
                            this.Cursor = Cursors.Wait;

                            txtxsID.Text = AL[0].ToString();
                            txtjxsName.Text = AL[1].ToString();
                            string getcheckdj = myde.GetAllInfo("select xsWay from ProductXS where xsID='" + SqlText(txtxsID.Text.Trim()) + "'");
                            txtTital.Text = myde.ReadCompanyInfo("CompanyName") + getcheckdj;

                        }
                        // Here the xsID box already held the typed value, so the document is
                        // loaded even when the picker returns nothing.
                        if (txtxsID.Text.Trim().Length > 0)
                        {
                            loadMainData(txtxsID.Text.Trim()); //加载主数据
                            loadDetailData(txtxsID.Text.Trim());
                        }
                    }
                }
                // The cursor is reset only on this path; the empty-input message above never sets
                // it to wait.
                this.Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// Handles a failed search: restores the default title, clears the xsID box, reloads both
        /// grids with a fixed key, shows a message and returns focus to the xsID box for a new
        /// entry.
        /// </summary>
        private void loaderror()
        {
            DataEdit myde = new DataEdit();
            txtTital.Text = myde.ReadCompanyInfo("CompanyName") + Title;

            txtxsID.Text = "";
            loadMainData("00000000000");
            loadDetailData("00000000000");
            MessageBox.Show("没有找到所需单据，请输入其它内容后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            txtxsID.Focus();
        }
    }
}

/*
 * Drives a window that builds a new sales document as a negated copy of an earlier one. On load it
 * generates a fresh document number, adds a single header row to the main grid cfgmain, and leaves
 * the detail grid cfg read-only. Typing an earlier document number into the oldxsID cell pulls
 * that document's header values and detail lines from the database, moves the lines onto the new
 * number and flips the sign of their quantity columns. The first save inserts both grids and sets
 * ynSaveBool, and later saves update in place. Print and preview save first, then use either the
 * built-in ReportPrint layout or a Stimulsoft report that loadReportFile keeps in the shared rep
 * field, as chosen by the mtb_sys and mtb_us menu items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.WPF.FlexGrid;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfproductxs_ch.xaml 的交互逻辑
    /// </summary>
    public partial class wpfProductXS_CH : Window
    {
        /// <summary>
        /// Number generated on every load or "add new". It keys the single main row, replaces the
        /// document number on copied detail lines, and filters both grids when they are reloaded
        /// after the first save.
        /// </summary>
        private string djId = ""; //当前单据ID
        /// <summary>
        /// Dealer id resolved in cfgmain_CellEditEnded; it falls back to 0 when the name lookup
        /// throws.
        /// </summary>
        private int jxsID = 0; //经销商ID
        /// <summary>
        /// False until the first save has inserted the rows. tSave_Click uses it to choose between
        /// the insert path and the update path, and each run of the Loaded handler clears it again.
        /// </summary>
        private bool ynSaveBool = false; //记录是否已经保存
        /// <summary>
        /// Report definition loaded from data\&lt;tbNameMain&gt;.mrt by loadReportFile and reused
        /// by both the print and preview handlers when the user report style is selected.
        /// </summary>
        StiReport rep = new StiReport();
        /// <summary>
        /// Taken from the window's Name at load time; it also names the report file and the report
        /// record.
        /// </summary>
        public String tbNameMain = "";
        /// <summary>
        /// Detail table name, built as tbNameMain plus "Detail"; for example, a window named "X"
        /// gives "XDetail".
        /// </summary>
        public String tbName = "";
        public wpfProductXS_CH()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Also called with null arguments by tsAddNew_Click, so it must rebuild the whole form and
        /// must not read sender or e. Each run starts a fresh document.
        /// </summary>
        private void wpfProductXS_Loaded(object sender, RoutedEventArgs e)
        {
            tbNameMain = this.Name;
            tbName = tbNameMain + "Detail";
            Uri uri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = System.Windows.Media.Imaging.BitmapFrame.Create(uri);

            // Restores the window size stored under tbName; the Closing handler saves it under the
            // same key.
            XmlFileEdit Xe = new XmlFileEdit();
            Xe.TableName = tbName;
           
                Xe.ReadXmlFormSizeforWPF(this);
            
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
            // With no placeholder add-new row, an empty detail grid has Rows.Count == 0, which is
            // the branch the empty checks below take.
            cfg.AllowAddNew = false;
            // Users with ManageType below 9 lose the signing button and its separator.
            if (StartValue.ManageType < 9)
            {
                toobar1.Items.Remove(tsSinge);
                toobar1.Items.Remove(toolStripSeparator5);
            }
            DataEdit dt1 = new DataEdit();
            txtTital.Text = dt1.ReadCompanyInfo("CompanyName") + this.Title;
            // Reads the flag from row 1 of sys_SetupPublic; the title box is editable only when
            // that flag is true.
            bool YNB = Convert.ToBoolean(dt1.GetAllInfo("select YNModifyTitle from sys_SetupPublic where sysStupID=1"));
            txtTital.IsReadOnly = (YNB == true ? false : true);
            dt1.InsertIntoDataClear(tbNameMain + "_" + tbName, this.Title, true);
            //单据对照的表的列表
            System.Collections.ArrayList Glarr = dt1.getGlList(tbNameMain, tbName);
            /***************显示主表单据******************/
            if (dt1.CheckExistsTable(tbNameMain) == false)
            {
                // When the main table does not exist yet, this creates a two-column table keyed on
                // testID.
                dt1.EditData("CREATE TABLE [dbo].[" + tbNameMain + "](" + "[testID] [varchar](21) NOT NULL," + "[testName] [varchar](50) NULL," + "CONSTRAINT [PK_" + tbNameMain + "] PRIMARY KEY CLUSTERED(" + "[testID] ASC" + ")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]" + ") ON [PRIMARY]", true);
            }
            dt1.InsertDetail(this.tbNameMain, true); //加入主表字段信息
            string sfield = dt1.getTableFieldName(tbNameMain);
            // Each load takes a new number, so reopening the form never reuses the previous
            // document's key.
            djId = DataEdit.GenerateOrderNumber(); //得到一个编号

            // Filtering on the new number normally matches nothing, so loadData brings in the
            // columns and the header row is added by hand below.
            string whereStr = (" where " + sfield + "='" + djId + "'");
            dt1.loadData(cfgmain, tbNameMain, whereStr, true);
            C1.WPF.FlexGrid.Row r = new C1.WPF.FlexGrid.Row();
            cfgmain.Rows.Add(r);
            // Column 0 is treated as the key column and receives djId; the loop starts at 1 so
            // that it is not overwritten.
            r[0] = djId;
            for (int i = 1; i < cfgmain.Columns.Count; i++)
            {
                if (cfgmain.Columns[i].ColumnName == "UserName")
                {
                    r[i] = StartValue.TrueName;
                }
                else if (cfgmain.Columns[i].ColumnName == "DjDateTime")
                {
                    r[i] = System.DateTime.Now.ToString();
                }
                else if (cfgmain.Columns[i].ColumnName == "xsWay")
                {
                    // Marks the document type with the fixed text "单据冲红"; every other column
                    // without a default starts as an empty string.
                    r[i] = "单据冲红";
                }
                else
                {
                    r[i] = "";
                }
            }
            
            dt1.TextAlignforWPF(cfgmain, tbNameMain, true);
            dt1.getShowChinesAndAutoColWith(tbNameMain, cfgmain, true);
            dt1.InsertDetail(this.tbName, true);
            //设置明细表中“单价”列是否显示
            dt1.sysStupValue(tbName);
            // The detail table is filtered on the same field name as the main key, so it starts
            // empty for the new number.
            dt1.loadData(cfg, tbName, (" where " + sfield + "='" + djId + "'"), true);
            dt1.TextAlignforWPF(cfg, tbName, true);
            cfg.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            dt1.getShowChinesAndAutoColWith(tbName, cfg, true);
            // Adds the footer totals row, which getMainText() later copies into the header.
            dt1.LoadTotalRow(cfg, tbName, true);
            tsInfo.Text = "共有" + cfg.Rows.Count.ToString() + "条数据！";
            // Add-new stays off and Save stays on until the document has been saved once.
            getButEnable(false);
            // Before the first save, only the source document number (oldxsID) and the note column
            // (tsay) can be edited in the header.
            for (int i = 1; i < cfgmain.Columns.Count; i++)
            {
                if (cfgmain.Columns[i].ColumnName=="oldxsID" || cfgmain.Columns[i].ColumnName=="tsay")
                {
                    cfgmain.Columns[i].IsReadOnly = false;
                }
                else
                {
                    cfgmain.Columns[i].IsReadOnly = true;
                }
            }
            // The stored default picks the report style, with system versus user layout held in
            // two mutually exclusive menu checks.
            if (dt1.ynDefaultReportbool(tbNameMain, true))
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
            // The report file is loaded on every load, so an updated layout in the database is
            // picked up when a new document starts.
            loadReportFile();
             ynSaveBool = false;
            // Detail lines cannot be typed in; they only arrive by copying a source document in
            // cfgmain_CellEditEnded.
            cfg.IsReadOnly = true;
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Enables add-new when bl is true and Save when it is false, so exactly one of the two
        /// actions is available.
        /// </summary>
        private void getButEnable(bool bl)
        {
            tsAddNew.IsEnabled = mAddNew.IsEnabled = bl;
            tSave.IsEnabled = mSave.IsEnabled = (!bl);
        }

        /// <summary>
        /// Page setup and system setup apply only to the built-in layout, so they are disabled when
        /// the user report style (bl true) is active.
        /// </summary>
        private void getButEnable1(bool bl)
        {
            tPageSetup.IsEnabled = tsetup.IsEnabled = !(bl);
            mpageSetup.IsEnabled = msysSetup.IsEnabled = !(bl);
        }
        /// <summary>
        /// Opens the signing dialog for the detail table with the relation-table flag set.
        /// </summary>
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge f = new wpfTableSinge();
            f.ynRelationTablebool = true;
            f.tbName = this.tbName;
            f.ShowDialog();
        }


        /// <summary>
        /// Saves the window size under tbName, the same key that the Loaded handler reads.
        /// </summary>
        private void wpfProductXS_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit Xe = new XmlFileEdit();
            Xe.TableName = tbName;
            Xe.SaveXmlFormSizeforWPF(this);
        }


        /// <summary>
        /// Shows a wait cursor while the modal page-setup dialog for tbName is open, then restores
        /// the arrow.
        /// </summary>
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup ws = new wpfPageSetup();
            this.Cursor = System.Windows.Input.Cursors.Wait;
            ws.TableName = tbName;
            ws.ShowDialog();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// diagsult returning false for "FileSetup" aborts without opening the setup dialog.
        /// </summary>
        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit sa = new DataEdit();
            if (sa.diagsult("FileSetup") == false)
            {
                return;
            }

            wpfSysSetup0 us = new wpfSysSetup0();
            us.TableName = tbName;
            us.ShowDialog();
        }
        /// <summary>
        /// Exports the detail grid with the header summary from getMainText(cfgmain) as its
        /// heading, after the "OutExcel" permission check.
        /// </summary>
        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit sa = new DataEdit();
            if (sa.diagsult("OutExcel") == false)
            {
                return;
            }
            // With add-new enabled, a single row is just the placeholder, so one row counts as
            // empty; otherwise, zero rows counts as empty.
            if (cfg.AllowAddNew == true)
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
            ExcelOut excel = new ExcelOut();
            excel.ExcelOut_CfgWithMainforwpf(cfg, false, this.Title, getMainText(cfgmain), tbName);
        }

        /// <summary>
        /// Previews the document using the same empty-grid rule as export, followed by the "Print"
        /// permission check.
        /// </summary>
        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            if (cfg.AllowAddNew == true)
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
            DataEdit sa = new DataEdit();
            if (sa.diagsult("Print") == false)
            {
                return;
            }
            // Saves before building the report, because both the ds2 query and the @xsID parameter
            // read rows from the database by the main key.
            this.tSave_Click(null, null);
            if (mtb_sys.IsChecked == true)
            {
                ReportPrint rp = new ReportPrint();
                rp.TableName = tbName;
                // A blank stored printer name sends the user through page setup before previewing.
                if (rp.GetPageData("打印机名称").Trim().Length == 0)
                {
                    tPageSetup_Click(null, null);
                }
                sa = new DataEdit();
                System.Data.DataSet ds2 = new System.Data.DataSet();
                // Reads the detail rows whose column, named like the main grid's first column,
                // equals the header's key value.
                ds2 = sa.ds(tbName, " where " + cfgmain.Columns[0].ColumnName + "='" + cfgmain[0, 0].ToString() + "'", true);
                // The same call is made in both branches; only the final flag changes, and it
                // controls whether the totals line is printed.
                if (sa.ynShowTotalbool(tbName, true) == true)
                    rp.PrintPreviewWithMainTb(Title, cfg, ds2, txtTital.Text, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), true);
                else
                    rp.PrintPreviewWithMainTb(Title, cfg, ds2, txtTital.Text, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), false);
            }
            else
            {
                try
                {
                    string ReportName = tbNameMain;  //报表名称
                    // An unpublished user report stops the preview with a message.
                    if (sa.ynFaBubool(ReportName) == false)
                    {
                        MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    // Points the report's first database at the application's connection string
                    // before compiling.
                    StiSqlDatabase sdb = (StiSqlDatabase)this.rep.Dictionary.Databases[0];
                    sdb.ConnectionString = sa.myConnString();

                    // Overrides the report title with the text in the on-screen title box, taken
                    // from PageHeaderBand1 on Page1.
                    StiPageHeaderBand ds = (StiPageHeaderBand)((StiPage)this.rep.Pages["Page1"]).Components["PageHeaderBand1"];
                    StiSimpleText txtTitle = (StiSimpleText)ds.Components["txtTitle"];
                    txtTitle.Text = txtTital.Text.Trim();
                    // The report selects its data through the @xsID parameter, which is set to the
                    // header's key value.
                    rep["@xsID"] = cfgmain[0, 0].ToString();
                    // The report must be compiled before it is rendered; the rendered report is
                    // then handed to the preview window.
                    this.rep.Compile();
                    this.rep.RenderWithWpf();

                   wdfPrintPriew f = new wdfPrintPriew();
                   f.myReport = this.rep;
                   f.ShowDialog();
                }
                catch (Exception ex)
                {
                    // Any failure in the user-report path is shown as the full exception text.
                    MessageBox.Show(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Builds a one-line "Header:value  " summary of the header row. It skips hidden columns,
        /// empty values and the four signer columns (skren, thren, fhren, UserName), which
        /// getJBRText covers instead.
        /// </summary>
        private string getMainText(C1FlexGrid cfg)
        {
            string th = "";
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (cfg.Columns[i].Visible == true)
                {
                    if (cfg.Columns[i].ColumnName.ToString() != "skren" && cfg.Columns[i].ColumnName.ToString() != "thren" && cfg.Columns[i].ColumnName.ToString() != "fhren" && cfg.Columns[i].ColumnName.ToString() != "UserName")
                    {
                        if (cfg[0, i].ToString().Trim().Length > 0)
                        {
                            DataEdit sa = new DataEdit();
                            string str1 = cfg[0, i].ToString();
                            // A non-empty SelectedTableName in sys_ComboxInput means the column
                            // stores a code whose display text lives in another table.
                            string str = sa.GetAllInfo("select SelectedTableName from sys_ComboxInput where tbName='" + tbNameMain + "' and ComboxFieldName='" + cfg.Columns[i].ColumnName + "'");
                            if (str.Trim().Length > 0)
                            {
                                System.Data.DataTable da = sa.getTable("select SelectedValuePath,DisplayMemberPath,SelectedTableName from sys_ComboxInput where tbName='" + tbNameMain + "' and ComboxFieldName='" + cfg.Columns[i].ColumnName + "'");
                                if (da.Rows.Count > 0)
                                {
                                    string str2 = da.Rows[0][0].ToString();
                                    string str3 = da.Rows[0][1].ToString();
                                    string str4 = da.Rows[0][2].ToString();
                                    // The mapping row gives value column, display column and table
                                    // in that order. For example, a mapping (A, B, T) with cell
                                    // value 5 runs "select B from T where A='5'" and prints B's
                                    // result instead of 5.
                                    str1 = sa.GetAllInfo("select " + str3 + " from " + str4 + " where " + str2 + "='" + cfg[0, i].ToString().Replace("'", "''") + "'");
                                }
                            }
                            th = th + cfg.Columns[i].Header + ":" + str1 + "  ";
                        }
                    }
                }
            }

            // Trimming removes the two trailing spaces left after the last pair; a row with
            // nothing to show gives an empty string.
            return th.Trim();
        }

        /// <summary>
        /// The counterpart to getMainText: it lists only the four signer columns, printing their
        /// raw cell values without any lookup.
        /// </summary>
        private string getJBRText(C1FlexGrid cfg)
        {
            string th = "";
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (cfg.Columns[i].Visible == true)
                {
                    if (cfg.Columns[i].ColumnName.ToString() == "skren" || cfg.Columns[i].ColumnName.ToString() == "thren" || cfg.Columns[i].ColumnName.ToString() == "fhren" || cfg.Columns[i].ColumnName.ToString() == "UserName")
                    {
                        if (cfg[0, i].ToString().Trim().Length > 0)
                        {
                            th = th + cfg.Columns[i].Header + ":" + cfg[0, i].ToString() + "  ";
                        }
                    }
                }
            }

            return th.Trim();
        }

        /// <summary>
        /// Follows the same steps as tPrintPerive_Click, but sends the rendered report straight to
        /// the printer rather than opening a preview window.
        /// </summary>
        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            if (cfg.AllowAddNew == true)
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
            DataEdit sa = new DataEdit();
            if (sa.diagsult("Print") == false)
            {
                return;
            }
            this.tSave_Click(null, null);
            if (mtb_sys.IsChecked == true)
            {
                ReportPrint rp = new ReportPrint();
                rp.TableName = tbName;
                if (rp.GetPageData("打印机名称").Trim().Length == 0)
                {
                    tPageSetup_Click(null, null);
                }
                sa = new DataEdit();
                System.Data.DataSet ds2 = new System.Data.DataSet();
                ds2 = sa.ds(tbName, " where " + cfgmain.Columns[0].ColumnName + "='" + cfgmain[0, 0].ToString() + "'", true);
                if (sa.ynShowTotalbool(tbName, true) == true)
                    rp.PrintWithMainTb(Title, cfg, ds2, txtTital.Text, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), true);
                else
                    rp.PrintWithMainTb(Title, cfg, ds2, txtTital.Text, "单位盖章:       " + getJBRText(cfgmain), getMainText(cfgmain), false);
            }
            else
            {
                string ReportName = tbNameMain;  //报表名称
                if (sa.ynFaBubool(ReportName) == false)
                {
                    MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                StiSqlDatabase sdb = (StiSqlDatabase)this.rep.Dictionary.Databases[0];
                sdb.ConnectionString = sa.myConnString();

                StiPageHeaderBand ds = (StiPageHeaderBand)((StiPage)this.rep.Pages["Page1"]).Components["PageHeaderBand1"];
                StiSimpleText txtTitle = (StiSimpleText)ds.Components["txtTitle"];
                txtTitle.Text = txtTital.Text.Trim();
                rep["@xsID"] = cfgmain[0, 0].ToString();
                this.rep.Compile();
                this.rep.RenderWithWpf();
                this.rep.PrintWithWpf();
            }
        }

        /// <summary>
        /// Saves the header and detail grids. The first call inserts them, and later calls update
        /// the stored rows.
        /// </summary>
        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            // Applies the same empty-grid rule as export and print, so a document with no copied
            // lines is never saved.
            if (cfg.AllowAddNew == true)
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
            DataEdit sa = new DataEdit();
            if (sa.diagsult("Save") == false)
            {
                return;
            }
            // Column 0 is included, so the key is checked against its not-null setting as well.
            for (int i = 0; i < cfgmain.Columns.Count; i++)
            {
                if (sa.ynAllowNullbool(cfgmain.Columns[i].ColumnName, tbNameMain, true) == false)
                {
                    if (cfgmain[0, i].ToString().Trim().Length == 0)
                    {
                        MessageBox.Show("【" + cfgmain.Columns[i].Header + "】不允许为空，请录入后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                }
                // The note column (tsay) is required even if the table allows nulls, because a
                // negated document must state its reason.
                if (cfgmain.Columns[i].ColumnName == "tsay")
                {
                    if (cfgmain[0, i].ToString().Trim().Length == 0)
                    {
                        MessageBox.Show("单据冲红时必须说明具体原因，请在【" + cfgmain.Columns[i].Header.ToString() + "】栏简要录入冲红原因。", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                }
            }
            // Copies the current footer totals into the header before anything is written.
            getMainText();
            System.Collections.ArrayList str = sa.getTotalList(tbName, true);
            System.Collections.ArrayList str1 = sa.getTotalList(tbNameMain, true);

            string sfield = sa.getTableFieldName(tbNameMain);
            string fenlei = " where " + sfield + "='" + djId + "'";

            // The first save inserts the detail rows, finishes any open header edit so its value
            // is committed, and then inserts the header, in that order.
            if (ynSaveBool == false)
            {
                sa.SaveDataMainDetailAdd(cfg, tbName); //保存明细表记录
                cfgmain.FinishEditing();
                sa.SaveDataMainAdd(cfgmain, tbNameMain); //保存主表记录 
                ynSaveBool = true;
                // Reloads both grids from the database by djId so they show the stored values and
                // display texts.
                sa.loadData(cfgmain, tbNameMain, fenlei, true);
                sa.TextAlignforWPF(cfgmain, tbNameMain, true); //对齐
                sa.ShowSelectInputText(cfgmain, tbNameMain);
                sa.loadData(cfg, tbName, fenlei, true);
                sa.TextAlignforWPF(cfg, tbName, true);
                //更新中文标题与列宽
                sa.getShowChinesAndAutoColWith(tbName, cfg, true);
                //重新装载统计行
                sa.LoadTotalRow(cfg, tbName, true);
            }
            else
            {
                // Later saves write the detail grid through SaveData and re-enable add-new for
                // starting another document.
                sa.SaveData(cfg, tbName, true,true,false); //保存明细表记录
                tsAddNew.IsEnabled = mAddNew.IsEnabled = true;
            }
            // Both paths end by saving the header through SaveData.
            sa.SaveData(cfgmain, tbNameMain, false,true,true); 
            sa.getShowChinesAndAutoColWith(tbNameMain, cfgmain, true);
            // After a save, only the note column (tsay) stays editable; oldxsID is locked so the
            // source document cannot change.
            for (int i = 1; i < cfgmain.Columns.Count; i++)
            {
                if (cfgmain.Columns[i].ColumnName == "tsay")
                {
                    cfgmain.Columns[i].IsReadOnly = false;
                }
                else
                {
                    cfgmain.Columns[i].IsReadOnly = true;
                }
            }
        }

        /// <summary>
        /// The menu handlers from here down forward to their toolbar counterparts with null
        /// arguments.
        /// </summary>
        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            tSave_Click(null, null);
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
        /// Copies footer totals into the header row. Each getGlList entry has the form "m-d"; for
        /// example, "4-6" writes footer column 6 of cfg into column 4 of cfgmain. Nothing happens
        /// when the detail grid is empty or the detail table has totals turned off.
        /// </summary>
        private void getMainText()
        {
            if (cfg.Rows.Count > 0)
            {
                DataEdit dt = new DataEdit();
                System.Collections.ArrayList Glarr = dt.getGlList(tbNameMain, tbName);
                if (dt.ynShowTotalbool(tbName, true) == true)
                {
                    if (Glarr.Count > 0)
                    {
                        for (int i = 0; i < Glarr.Count; i++)
                        {
                            string str = Glarr[i].ToString();
                            // The part before the dash is the header column index, and the part
                            // after it is the detail footer column index.
                            int sr = Convert.ToInt32(str.Split('-')[0].ToString());
                            string str1 = Glarr[i].ToString();
                            int sr1 = Convert.ToInt32(str1.Split('-')[1].ToString());

                            cfgmain[0, sr] = cfg.ColumnFooterRows[0][sr1];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the header's display texts and recopies the totals each time a header cell
        /// starts editing.
        /// </summary>
        private void cfgmain_BeginningEdit(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            DataEdit sa = new DataEdit();
            sa.ShowSelectInputText(cfgmain, tbNameMain);
            getMainText();
        }

        /// <summary>
        /// Moves the header selection to its first cell when the pointer enters the Save button.
        /// </summary>
        private void tSave_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            cfgmain.Select(0, 0);
        }

        /// <summary>
        /// Switches the report style depending on the check state seen when the handler runs, so
        /// the two items always hold opposite states.
        /// </summary>
        private void mtb_sys_Click(object sender, RoutedEventArgs e)
        {
            bool bl = mtb_sys.IsChecked;
            if (bl == true)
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
            //更新报表默认样式
            DataEdit sa = new DataEdit();
            // Stores the new default style for tbNameMain and reloads the report file.
            sa.UpdateDefaultReportStyle(tbNameMain, true, mtb_sys.IsChecked);
            loadReportFile();
        }

        /// <summary>
        /// Mirrors mtb_sys_Click from the user-style item.
        /// </summary>
        private void mtb_us_Click(object sender, RoutedEventArgs e)
        {
            bool bl = mtb_us.IsChecked;
            if (bl == true)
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
            //更新报表默认样式
            DataEdit sa = new DataEdit();
            sa.UpdateDefaultReportStyle(tbNameMain, true, mtb_sys.IsChecked);
            loadReportFile();
        }
        /// <summary>
        /// Makes sure rep holds the newest published layout. It creates a report record and file
        /// when none exists, regenerates the local file when the database copy is newer, and warns
        /// when the report is not published.
        /// </summary>
        private void loadReportFile()
        {
            DataEdit sa = null;
            string ReportName = tbNameMain;  //报表名称(与表名相同)
            // For example, with tbNameMain "X", the path is <app folder>\data\X.mrt.
            string pathStr = AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\data\\" + ReportName + ".mrt";
            sa = new DataEdit();
            // With no report record, a new report is written to pathStr and registered under the
            // table name, flagged as system-published.
            if (sa.ynReportNamebool(ReportName) == false)
            {
                sa.WriteReportFiel(pathStr, true, tbNameMain, ReportName, this.Title, StartValue.TrueName);  //参数依次为：报表保存路径，系统发布报表？，数据表名，报表名称，报表标题，制表人
            }
            //如果存在此报表的记录，本地不一定存在报表文件
            {
                if (sa.ynFaBubool(ReportName) == true)
                {
                    if (System.IO.File.Exists(pathStr))
                    {
                        // Compares the database UpdateTime with the file's last write time.
                        string str = sa.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + ReportName + "'");
                        System.DateTime dt = Convert.ToDateTime(str); //数据库中的时间
                        System.IO.FileInfo eFile = new System.IO.FileInfo(pathStr);  //本地的时间
                        DateTime dt1 = eFile.LastWriteTime; //有报表文件，提取报表文件上次写入的时间

                        // A newer database copy replaces the local file before loading; otherwise,
                        // the existing file is loaded as it stands.
                        if (dt > dt1) //如果数据库中的时间大于本地时间
                        {
                            System.IO.File.Delete(pathStr);
                            sa.ReadAndCrearReportFile(ReportName);
                        }
                        rep.Load(pathStr);
                    }
                    else
                    {
                        //如果本地不存在，就从数据库中生成一份
                        sa.ReadAndCrearReportFile(ReportName);
                        // When the local file is missing, it is regenerated from the database
                        // before loading.
                        rep.Load(pathStr);
                    }
                }
                else
                {
                    // When the report is not published, rep keeps whatever it held before.
                    MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }

            }

        }

        /// <summary>
        /// Starts a new document by rerunning the load handler, which takes a new djId and clears
        /// ynSaveBool.
        /// </summary>
        private void tsAddNew_Click(object sender, RoutedEventArgs e)
        {
            wpfProductXS_Loaded(null, null);
        }

        /// <summary>
        /// Runs when a header cell edit ends. Only an edit to the oldxsID column imports a source
        /// document, but every call refreshes the totals row and the row count.
        /// </summary>
        private void cfgmain_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            int oldxsIDcols = 0;
            // oldxsIDcols stays 0 when no oldxsID column exists.
            for (int i = 0; i < cfgmain.Columns.Count; i++)
            {
                if (cfgmain.Columns[i].ColumnName == "oldxsID")
                {
                    oldxsIDcols = i;
                    break;
                }
            }
            string s2 = "";
            // Builds the list of header columns to read from the source document, leaving out the
            // key and the five columns this form fills itself.
            for(int i=1;i<cfgmain.Columns.Count;i++)
            {
                if (cfgmain.Columns[i].ColumnName != "DjDateTime"  
                            && cfgmain.Columns[i].ColumnName != "UserName" 
                            && cfgmain.Columns[i].ColumnName != "oldxsID"
                            && cfgmain.Columns[i].ColumnName != "xsWay" && cfgmain.Columns[i].ColumnName != "tsay")
                {
                    if (i == cfgmain.Columns.Count)
                    {
                        s2 += cfgmain.Columns[i].ColumnName;
                    }
                    else
                    {
                        s2 +=cfgmain.Columns[i].ColumnName + ",";
                    }
                }
            }
            // Removes the trailing comma; for example, "a,b," becomes "a,b".
            s2 = s2.Substring(0, s2.Length - 1);

            if (e.Column == oldxsIDcols)
            {
                string str = cfgmain[0, oldxsIDcols].ToString();
                DataEdit sa = new DataEdit();
                if (str.Trim().Length==0)
                {
                    MessageBox.Show("冲红单号不能为空，请重新输入后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // Any existing document that already points at this source number blocks a second
                // negated copy.
                string str1 = sa.GetAllInfo("select xsID from ProductXS where oldxsID='" + str.Replace("'", "''") + "'");
                if (str1.Trim().Length > 0)
                {
                    MessageBox.Show("此单据已经冲红，请核实后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                string ss ="select "+s2+" from ProductXS where xsID ='" + str.Replace("'", "''") + "'";
                DataTable dt = sa.getTable(ss);
                if (dt.Rows.Count == 0)
                {
                    MessageBox.Show("没有此单据号，请重新输入后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // Values are placed by position: result column y goes to header column y+1. This
                // matches only when the selected columns sit at grid columns 1 onward in the same
                // order.
                for (int y = 0; y < dt.Columns.Count; y++)
                {
                        cfgmain[0, y + 1] = dt.Rows[0][y];
                        cfgmain.Columns[y + 1].IsReadOnly = true;
                        if (cfgmain.Columns[y + 1].ColumnName == "jxsID")
                        {
                            // The dealer, settlement and salesperson ids are replaced by their
                            // names for display.
                            string str1111 = sa.GetAllInfo("select jxsName from base_jxsinfo where jxsID=" + Convert.ToInt32(cfgmain[0, y + 1]).ToString());
                            cfgmain[0, y + 1] = str1111;
                        }
                        if (cfgmain.Columns[y + 1].ColumnName == "jsID")
                        {
                            string str1111 = sa.GetAllInfo("select jsName from base_jsway where jsID=" + Convert.ToInt32(cfgmain[0, y + 1]).ToString());
                            cfgmain[0, y + 1] = str1111;
                        }
                        if (cfgmain.Columns[y + 1].ColumnName == "xsyID")
                        {
                            string str1111 = sa.GetAllInfo("select xsyName from base_xsyinfo where xsyID=" + Convert.ToInt32(cfgmain[0, y + 1]).ToString());
                            cfgmain[0, y + 1] = str1111;
                        }
                }
                // Column 1 is read as the dealer. Before saving, it holds a name that is looked up
                // back to an id; a failed lookup leaves jxsID at 0.
                string jxsname = cfgmain[0, 1].ToString();
                if (ynSaveBool == true)
                {
                    jxsID = Convert.ToInt32(cfgmain[0, 1].ToString());
                }
                else
                {
                    try
                    {
                        jxsID = Convert.ToInt32(sa.GetAllInfo("select jxsID from base_jxsinfo where jxsName='" + jxsname.Replace("'", "''") + "'"));
                    }
                    catch
                    {
                        jxsID = 0;
                    }
                }
                // Loads the source document's lines by matching detail column 1 against the
                // entered number.
                sa.loadData(cfg, tbName, " where " + cfg.Columns[1].ColumnName + "='" + str.Replace("'", "''") + "'", true);
                sa.TextAlignforWPF(cfg, tbName, true);
                sa.getShowChinesAndAutoColWith(tbName, cfg, true);
                // Moves every copied line onto the new document number.
                for (int i = 0; i < cfg.Rows.Count; i++)
                {
                    cfg[i, 1] = djId;
                }
                for (int i = 0; i < cfg.Rows.Count; i++)
                {
                    cfg.SelectedIndex = i;
                    for (int j = 0; j < cfg.Columns.Count; j++)
                    {
                        // Negates the four quantity columns, so a cpsl of 12 becomes -12.
                        if (cfg.Columns[j].ColumnName == "cpsl" || cfg.Columns[j].ColumnName == "cpjs" || cfg.Columns[j].ColumnName == "zlcpsl" || cfg.Columns[j].ColumnName == "zlcpjs")
                        {
                            double double1 = Convert.ToDouble(cfg[i, j].ToString());
                            cfg[i, j] = -1.0 * double1;
                        }
                    }
                    //自动价格计算的明细表
                    if (sa.ynDetailTb_jsgs(tbName, true) == true)
                    {
                        // When the detail table has a price formula, it is recalculated for each
                        // row in turn after that row is selected.
                        sa.Begin_jsgs(tbName, cfg, true);
                    }
                }
            }
            // Rebuilds the footer totals and the row count whether or not a source document was
            // imported.
            DataEdit sa1 = new DataEdit();
            sa1.LoadTotalRow(cfg, tbName, true);
            tsInfo.Text = "共有" + cfg.Rows.Count.ToString() + "条数据！";
        }
    }
}

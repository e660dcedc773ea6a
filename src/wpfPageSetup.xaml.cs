/*
 * Lets the user choose page settings (printer, paper, custom size, orientation and four margins)
 * for the table named by TableName, and keeps them as one row per table name in PSDetail.xml. On
 * load it lists the installed printers and their paper names, then loads this table's saved row,
 * or writes a default row when there is none. After that, the checkbox, combo boxes, radio buttons
 * and size boxes all call into ShowPageSize_Size, which refills width and height either from the
 * saved custom values or from the chosen paper. The loadover flag keeps change handlers from
 * redrawing while loading runs. OK checks the fields, writes them back into the existing row and
 * closes the window.
 */
using System.Data;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Management;
using System.Drawing.Printing;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfPageSetup.xaml 的交互逻辑
    /// </summary>
    public partial class wpfPageSetup : Window
    {
        public wpfPageSetup()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Stays false until WPageSetup_Loaded has filled the controls from the XML row;
        /// ComPageSize_SelectionChanged and both size TextChanged handlers only update the preview
        /// or sizes once it is true, so values set during loading don't trigger that work early.
        /// </summary>
        bool loadover = false;
        /// <summary>
        /// Key used to find this window's row in PSDetail.xml by the 表格名称 column; it must be set
        /// before the window loads, or the empty name becomes the key.
        /// </summary>
        string _TableName = "";
        public string TableName
        {
            set { _TableName = value; }
            get { return _TableName; }
        }

        /// <summary>
        /// Order matters here: printers and paper names must be listed before ReadXmlPage, because
        /// both the default row and the saved-row lookup read ComPrint.Text and ComPageSize.Text.
        /// </summary>
        private void WPageSetup_Loaded(object sender, RoutedEventArgs e)
        {
            #region
            //图片加载
            Uri iconUri1 = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            // siteoforigin URIs resolve against the application's launch folder, so the images
            // folder must sit next to the executable or these loads throw.
            this.Icon = BitmapFrame.Create(iconUri1);

            pictureBox1.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/1.png", UriKind.Absolute));
            pictureBox2.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/2.png", UriKind.Absolute));
            pictureBox3.Source = new BitmapImage(new Uri(@"pack://siteoforigin:,,,/images/3.png", UriKind.Absolute));

            ShowPrints(ComPrint);
            if (ComPrint.Text.Trim() != "")
            {
                // Lists the first printer's paper names and selects the first one, so ComPageSize
                // has a value before the saved row is applied.
                ShowPageSize(ComPrint.SelectedItem.ToString());
            }

            // Sets loadover only after this call, so text and selection changes made while the
            // saved row is applied skip the preview and size updates.
            ReadXmlPage();
            loadover = true;
            if (loadover == true)
            {
                double ix = Convert.ToDouble(txtWidth.Text.Trim());
                double iy = Convert.ToDouble(txtHeight.Text.Trim());
                getImage(ix, iy); 
            }
            
            #endregion

            #region
            // Called directly with null arguments to apply the same read-only and enabled states a
            // real checkbox click would, then to refresh width and height.
            CBCust_Click(null, null);
           
            #endregion
        }

        /// <summary>
        /// Shows exactly one of three preview images by comparing width to height: wider gives
        /// pictureBox2, taller gives pictureBox1, equal gives pictureBox3. For example, 297 by 210
        /// shows pictureBox2. If either value is NaN, every comparison is false and all three stay
        /// collapsed.
        /// </summary>
        private void getImage(double ix, double iy)
        {
            pictureBox1.Visibility = pictureBox2.Visibility = pictureBox3.Visibility = Visibility.Collapsed; 
           if (ix > iy)
           {
               pictureBox2.Visibility = Visibility.Visible;
               
           }
           else if (ix < iy)
           {
               pictureBox1.Visibility = Visibility.Visible;
              
           }
           else if (ix == iy)
           {
               pictureBox3.Visibility =Visibility.Visible;
               
           }
        }
        #region 打印机的方法
        /// <summary>
        /// Fills the given combo box with the installed printer names in system order and selects
        /// the first, which raises ComPrint_SelectionChanged.
        /// </summary>
        private void ShowPrints(ComboBox ComPrint)
        {
            string PrintName = "";
            for (int i = 0; i <= System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count - 1; i++)
            {

                PrintName = System.Drawing.Printing.PrinterSettings.InstalledPrinters[i].ToString();

                ComPrint.Items.Add(PrintName);

            }
            if (ComPrint.Items.Count > 0)
            {
                ComPrint.SelectedIndex = 0;
            }
        }

     
        /// <summary>
        /// 显示对应打印机的数据
        /// </summary>
        private void ShowPageSize(string  PrintName)
        {
            // Clearing the items and then selecting index 0 each raise
            // ComPageSize_SelectionChanged; after loading, that recomputes width and height from
            // the new printer's first paper.
            ComPageSize.Items.Clear();
            // A fresh PageSettings starts on the system default printer, so an empty name lists
            // the default printer's papers.
            PageSettings PageDefaultsetting = new PageSettings();//创建新的PageSettings
            if (PrintName.Trim() != "")
            {
            PageDefaultsetting.PrinterSettings.PrinterName =PrintName;
            }
            if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count > 0)
            {


                // IsValid is false when the name doesn't match an installed printer; the list then
                // stays empty and no paper is selected.
                if (PageDefaultsetting.PrinterSettings.IsValid)
                {
                    foreach (System.Drawing.Printing.PaperSize OnePaper in PageDefaultsetting.PrinterSettings.PaperSizes)
                    {
                            ComPageSize.Items.Add(OnePaper.PaperName); 
                    }
                }
               
            }
            if (ComPageSize.Items.Count > 0)
            {
                ComPageSize.SelectedIndex = 0;
            }
        }
        #endregion

        #region //把对应表格的纸张信息读取到相应控件里
        /// <summary>
        /// Has three outcomes: the file exists and has this table's row, so that row is loaded into
        /// the controls; the file exists without it, so a default row is appended and saved; or
        /// there is no file, so one is created with the eleven string columns and a default row.
        /// </summary>
        private void ReadXmlPage()
        {
            DataSet PSSet;
            DataTable PSTable;
            DataRow PSRow = null;


            if (xmlFileData_bool() == true) { 
                // xmlTableData_RowIndex rereads the whole file on every call, so this method reads
                // PSDetail.xml three times on the found path.
                if (xmlTableData_RowIndex() != -1) {
                
                       PSSet = new DataSet("PageSetting");
                       PSSet.ReadXml("PSDetail.xml");
                       PSTable = PSSet.Tables[0];
                       PSRow = PSTable.Rows[xmlTableData_RowIndex()];

                       // ToLower lets Convert.ToBoolean accept the True/False that MySaveXmlPage
                       // writes; any other text throws here.
                       CBCust.IsChecked = Convert.ToBoolean(PSRow["是否自定纸张"].ToString().ToLower());
                       // A failed printer assignment is ignored, and ComPrint keeps the first
                       // printer chosen in ShowPrints.
                       try
                       {
                       ComPrint.Text =Convert.ToString(PSRow["打印机名称"]);
                       }
                       catch
                       {
                       }
                       // loadover is still false, so this selection change does not recalculate
                       // sizes by itself; the branch below does that explicitly.
                       ComPageSize.Text = Convert.ToString(PSRow["纸张规格"]);
                       txtWidth.Text = Convert.ToString(PSRow["自定纸张宽"]);
                       txtHeight.Text = Convert.ToString(PSRow["自定纸张高"]);
                       // Only the exact string "True" selects RBO; any other stored value falls to
                       // RBA.
                       if (PSRow["打印方向"].ToString() == "True")
                       {
                           RBO.IsChecked = true;
                       }
                       else
                       {
                           RBA.IsChecked = true;
                       }
                        txtLeft.Text = Convert.ToString(PSRow["左"]);
                       
                        txtRight.Text = Convert.ToString(PSRow["右"]);
                         txtTop.Text = Convert.ToString(PSRow["上"]);
                        txtBottom.Text = Convert.ToString(PSRow["下"]);
                       
                       if (CBCust.IsChecked == true)
                       {

                           Label7.Text = "自定纸张";
                           txtWidth.Text = Convert.ToString(PSRow["自定纸张宽"]);

                           txtHeight.Text = Convert.ToString(PSRow["自定纸张高"]);
                       }
                       else
                       {
                           // When custom paper is off, the saved width and height just loaded are
                           // replaced by the dimensions of the selected paper in
                           // ShowPageSize_Size.
                           Label7.Text = "纸张大小";

                           if (ComPrint.Text.Trim() != "")
                           {
                               if (ComPageSize.Text.Trim() != "")
                               {
                                   ShowPageSize_Size(ComPageSize, ComPrint.Text.Trim());
                               }
                           }
                       }
                       ChangeButton();
                       // Clear only empties the in-memory data; the file on disk is unchanged.
                       PSSet.Clear();
                 }

                
                else {
                       PSSet = new DataSet("PageSetting");
                       PSSet.ReadXml("PSDetail.xml");
                       PSTable = PSSet.Tables[0];
                       // Default row: not custom, current printer and paper, 210 by 297 (the same
                       // units ShowPageSize_Size produces), direction True and 20 on each margin;
                       // ShowFirstData later mirrors these values in the controls.
                       PSRow = PSTable.NewRow();
                       PSRow["表格名称"] = _TableName;
                       PSRow["是否自定纸张"] = "False";
                       PSRow["打印机名称"] = ComPrint.Text;
                       PSRow["纸张规格"] = ComPageSize.Text;
                       PSRow["自定纸张宽"] = "210";
                       PSRow["自定纸张高"] = "297";
                       PSRow["打印方向"] = "True";
                       PSRow["左"] = "20";
                       PSRow["右"] = "20";
                       PSRow["上"] = "20";
                       PSRow["下"] = "20";

                       PSTable.Rows.Add(PSRow);
                       PSTable.AcceptChanges();
                       // Rewrites the whole file, with the new row appended after the rows read
                       // in.
                       PSSet.WriteXml("PSDetail.xml");
                       PSSet.Clear();
                       ShowFirstData() ;

                 }                


            }
            else
            {
                // The table is named PSDetail inside a PageSetting data set, so the file written
                // below reads back with this table as Tables[0].
                PSSet = new DataSet("PageSetting");
                PSTable = new DataTable("PSDetail");
                PSSet.Tables.Add(PSTable);

                DataColumn P1 = new DataColumn("表格名称");
                DataColumn P2 = new DataColumn("是否自定纸张");
                DataColumn P3 = new DataColumn("打印机名称");
                DataColumn P4 = new DataColumn("纸张规格");
                DataColumn P5 = new DataColumn("自定纸张宽");
                DataColumn P6 = new DataColumn("自定纸张高");
                DataColumn P7 = new DataColumn("打印方向");
                DataColumn P8 = new DataColumn("左");
                DataColumn P9 = new DataColumn("右");
                DataColumn P10 = new DataColumn("上");
                DataColumn P11 = new DataColumn("下");

                PSTable.Columns.Add(P1);
                PSTable.Columns.Add(P2);
                PSTable.Columns.Add(P3);
                PSTable.Columns.Add(P4);
                PSTable.Columns.Add(P5);
                PSTable.Columns.Add(P6);
                PSTable.Columns.Add(P7);
                PSTable.Columns.Add(P8);
                PSTable.Columns.Add(P9);
                PSTable.Columns.Add(P10);
                PSTable.Columns.Add(P11);




                PSRow = PSTable.NewRow();
                PSRow["表格名称"] = _TableName;
                PSRow["是否自定纸张"] = "False";
                PSRow["打印机名称"] = ComPrint.Text;
                PSRow["纸张规格"] = ComPageSize.Text;
                PSRow["自定纸张宽"] = "210";
                PSRow["自定纸张高"] = "297";
                PSRow["打印方向"] = "True";
                PSRow["左"] = "20";
                PSRow["右"] = "20";
                PSRow["上"] = "20";
                PSRow["下"] = "20";

                PSTable.Rows.Add(PSRow);
                PSTable.AcceptChanges();
                // WriteXml writes to the current working directory, the same relative path every
                // later read uses.
                PSSet.WriteXml("PSDetail.xml");
                PSSet.Clear();
                ShowFirstData();

                
            }
        }

        /// <summary>
        /// 判断是否存在数据
        /// </summary>
        /// <returns></returns>
        private bool xmlFileData_bool()
        {
            // Checks only that the file exists; a malformed file still fails later in ReadXml.
            if (File.Exists("PSDetail.xml"))
            {
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// 判断是否存在对应表格的数据
        /// </summary>
        /// <returns></returns>
        private int xmlTableData_RowIndex()
        {
            // Returns the index of the first row whose 表格名称 equals _TableName, or -1 when rows
            // exist and none match; callers use the index straight into Tables[0].Rows of a fresh
            // read, so the file must not change between the two reads.
            DataSet OldDS = new DataSet();
            OldDS.ReadXml("PSDetail.xml");
            DataRow OldRow = null;
            int iRow = 0;
            for (int i = 0; i <= OldDS.Tables[0].Rows.Count - 1; i++)
            {
                OldRow = OldDS.Tables[0].Rows[i];
                if (OldRow["表格名称"].ToString() == _TableName)
                {
                    iRow = i;
                    return iRow;

                }
                iRow = -1;
            }
            OldDS.Clear();
            return iRow;
        }
        /// <summary>
        /// 显示出数据
        /// </summary>
        private void ShowFirstData()
        {
            // Puts the default row's values into the controls; this raises the size TextChanged
            // handlers, which only check the text while loadover is false.
            CBCust.IsChecked = false;
            RBO.IsChecked = true;
            txtLeft.Text = "20";
            txtRight.Text = "20";
            txtTop.Text = "20";
            txtBottom.Text = "20";
            txtWidth.Text = "210";
            txtHeight.Text = "297";
            ChangeButton();
        }
        #endregion
        /// <summary>
        /// Turns only the paper-size list on or off; the read-only state of width and height is set
        /// in CBCust_Click.
        /// </summary>
        private void ChangeButton()
        {

            if (CBCust.IsChecked == true)
            {
                ComPageSize.IsEnabled = false;

            }
            else
            {
                ComPageSize.IsEnabled = true;

            }
        }
        #region 纸张的大小转换
        /// <summary>
        /// Callers pass ComPageSize as comPrint, so SelectedItem here is the chosen paper name,
        /// matched against the paper names of printer PrintName. With custom paper on, it reloads
        /// the saved custom size instead.
        /// </summary>
        private void ShowPageSize_Size(ComboBox comPrint, string PrintName)
        {
            if (CBCust.IsChecked == true)
            {
                ReadXmlPage_Size();
            }
            else
            {
                PageSettings PageDefaultsetting = new PageSettings();//创建新的PageSettings
                if (PrintName.Trim() != "")
                {
                    PageDefaultsetting.PrinterSettings.PrinterName = PrintName;
                }
                if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count > 0)
                {
                    if (PageDefaultsetting.PrinterSettings.IsValid)
                    {
                        foreach (System.Drawing.Printing.PaperSize OnePaper in PageDefaultsetting.PrinterSettings.PaperSizes)
                        {
                            // The null check covers the moment the list was just cleared; the
                            // first paper with a matching name wins, and if none matches the text
                            // boxes keep their values.
                            if (comPrint.SelectedItem != null && OnePaper.PaperName == comPrint.SelectedItem.ToString())
                            {
                                if (RBO.IsChecked == true)
                                {
                                    // PaperSize reports hundredths of an inch, and multiplying by
                                    // 2.54/10 gives millimetres: A4 at 827 by 1169 gives 210.058
                                    // and 296.926, which Convert.ToInt32 rounds to 210 and 297.
                                    // RBO keeps the paper's width and height, and the other choice
                                    // swaps them.
                                    this.txtWidth.Text = Convert.ToString(Convert.ToInt32((OnePaper.Width * 2.54 / 10)));
                                    this.txtHeight.Text = Convert.ToString(Convert.ToInt32(OnePaper.Height * 2.54 / 10));


                                }
                                else
                                {
                                    this.txtWidth.Text = Convert.ToString(Convert.ToInt32((OnePaper.Height * 2.54 / 10)));
                                    this.txtHeight.Text = Convert.ToString(Convert.ToInt32(OnePaper.Width * 2.54 / 10));
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 把对应表格的纸张信息读取到相应控件里
        /// </summary>
       
        private void ReadXmlPage_Size()
        {
            // Does nothing when this table has no saved row, so custom width and height keep
            // whatever the user typed.
            if (xmlTableData_RowIndex() != -1)
            {
                DataSet PSSet = new DataSet("PageSetting");
                PSSet.ReadXml("PSDetail.xml");
                DataTable PSTable = new DataTable();
                DataRow PSRow = null;

                PSTable = PSSet.Tables[0];
                PSRow = PSTable.Rows[xmlTableData_RowIndex()];

                // With custom paper on, this replaces any unsaved custom width and height with the
                // stored ones.
                if (CBCust.IsChecked == true)
                {

                    Label7.Text = "自定纸张";
                    this.txtWidth.Text = Convert.ToString(PSRow["自定纸张宽"]);
                    this.txtHeight.Text = Convert.ToString(PSRow["自定纸张高"]);
                }
                else
                {
                    Label7.Text = "纸张大小";

                    if (ComPrint.Text.Trim() != "")
                    {
                        if (ComPageSize.Text.Trim() != "")//解决加载时报错问题
                        {
                            ShowPageSize_Size(ComPageSize, ComPrint.Text.Trim());
                        }
                    }
                }
                ChangeButton();
                PSSet.Clear();
            }
        }
        #endregion
        #region 关闭按钮
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
        /// <summary>
        /// Skipped until loading finishes, so the saved selection applied in ReadXmlPage doesn't
        /// overwrite sizes during the load.
        /// </summary>
        private void ComPageSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
          
            if (ComPrint.Text.Trim() != "")
            {
                if (ComPageSize.Text.Trim() != "")//解决加载时报错问题
                {
                    //定义是否加载完毕的变量在LOAD结束时赋值TRUE
                    if (loadover == true)
                    {
                        ShowPageSize_Size(ComPageSize, ComPrint.Text.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Refills the paper list for the chosen printer, which in turn resets the paper to that
        /// printer's first entry.
        /// </summary>
        private void ComPrint_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ComPrint.Text.Trim() != "")
            {
                try
                {
                    ShowPageSize(ComPrint.SelectedItem.ToString());
                }
                catch
                {
                    ShowPageSize(ComPrint.SelectedItem.ToString());
                }
            }
        }

        /// <summary>
        /// Both orientation buttons recompute width and height, so switching orientation swaps them
        /// for the selected paper.
        /// </summary>
        private void RBO_Click(object sender, RoutedEventArgs e)
        {
            if (ComPrint.Text.Trim() != "")
            {
                if (ComPageSize.Text.Trim() != "")
                {
                    ShowPageSize_Size(ComPageSize, ComPrint.Text.Trim());
                }
            }
        }

        private void RBA_Click(object sender, RoutedEventArgs e)
        {
            if (ComPrint.Text.Trim() != "")
            {
                if (ComPageSize.Text.Trim() != "")
                {
                    ShowPageSize_Size(ComPageSize, ComPrint.Text.Trim());
                }
            }
        }
        #region txt的检测
        /// <summary>
        /// Runs on every change, including ones made in code; an empty box shows a message right
        /// away, so clearing the field while typing also warns. The preview is redrawn only after
        /// loading, and only when the other dimension also parses.
        /// </summary>
        private void txtWidth_TextChanged(object sender, TextChangedEventArgs e)
        {
            double ix = 0;
            double iy = 0;
            IsNumberOrDate PAN = new IsNumberOrDate();
          

            if (txtWidth.Text.Trim().Length ==0)
            {
                MessageBox.Show("必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txtWidth.Focus();
            }
            else
            {
                if (PAN.IsNumber(txtWidth.Text.Trim()) != true)
                {
                    MessageBox.Show("输入的不是数字，必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    // TryParse on the height keeps a half-typed or invalid height from throwing
                    // here; the preview then keeps its last state.
                    if (loadover == true && double.TryParse(txtHeight.Text.Trim(), out iy))
                    {
                        ix = Convert.ToDouble(txtWidth.Text.Trim());

                        getImage(ix, iy);
                    }
                }
            }

           
        }

        /// <summary>
        /// Mirrors txtWidth_TextChanged with the roles of width and height swapped.
        /// </summary>
        private void txtHeight_TextChanged(object sender, TextChangedEventArgs e)
        {
            double ix = 0;
            double iy = 0;
            IsNumberOrDate PAN = new IsNumberOrDate();
           

            if (txtHeight.Text.Trim().Length == 0)
            {
                MessageBox.Show("必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txtHeight.Focus();
            }
            else
            {
                if (PAN.IsNumber(txtHeight.Text.Trim()) != true)
                {
                    MessageBox.Show("输入的不是数字，必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    if (loadover == true && double.TryParse(txtWidth.Text.Trim(), out ix))
                    {
                        iy = Convert.ToDouble(txtHeight.Text.Trim());

                        getImage(ix, iy);
                    }
                }
            }

        }
        #endregion
        /// <summary>
        /// Only updates an existing row for _TableName; if none is found, nothing is saved and no
        /// error is raised. PSDetail.xml must exist, or ReadXml throws into btnOK_Click's catch.
        /// </summary>
        private void MySaveXmlPage()
        {
            DataSet PSSet = new DataSet("PageSetting");
            PSSet.ReadXml("PSDetail.xml");
            DataTable PSTable = PSSet.Tables[0];
            DataRow PSRow = null;
            if (xmlTableData_RowIndex() != -1)
            {
                PSRow = PSSet.Tables[0].Rows[xmlTableData_RowIndex()];
                //更改其中一行数据  
                PSRow.BeginEdit();
                PSRow["表格名称"] = _TableName;
                // Stored as "True" or "False", the form ReadXmlPage turns back into a checkbox
                // value.
                PSRow["是否自定纸张"] = CBCust.IsChecked.ToString();
                PSRow["打印机名称"] = ComPrint.Text;
                PSRow["纸张规格"] = ComPageSize.Text;
                PSRow["自定纸张宽"] = txtWidth.Text;
                PSRow["自定纸张高"] = txtHeight.Text;
                if (RBO.IsChecked == true)
                {
                PSRow["打印方向"] = "True";
                }
                else
                {
                    PSRow["打印方向"] = "False";
                }
                PSRow["左"] = txtLeft.Text;
                PSRow["右"] = txtRight.Text;
                PSRow["上"] = txtTop.Text;
                PSRow["下"] = txtBottom.Text;
                

                PSRow.EndEdit();

                // AcceptChanges before WriteXml keeps the write to plain current values for the
                // whole file.
                PSTable.AcceptChanges();
                PSSet.WriteXml("PSDetail.xml");

            }


        }

        /// <summary>
        /// Checks fields in a fixed order (width, height, then left, right, top, bottom) and stops
        /// at the first failure, focusing that box. Width and height are also checked for empty
        /// text, but the margins only by IsNumber.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            IsNumberOrDate PAN = new IsNumberOrDate();
           

            if (txtWidth.Text.Trim().Length == 0)
            {
                MessageBox.Show("必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txtWidth.Focus();
            }
            else
            {
                if (PAN.IsNumber(txtWidth.Text.Trim()) != true)
                {
                    MessageBox.Show("输入的不是数字，必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    txtWidth.Focus();
                }
                else
                {
                    if (txtHeight.Text.Trim().Length == 0)
                    {
                        MessageBox.Show("必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        txtHeight.Focus();
                    }
                    else
                    {
                        if (PAN.IsNumber(txtHeight.Text.Trim()) != true)
                        {
                            MessageBox.Show("输入的不是数字，必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            txtHeight.Focus();
                        }
                        else
                        {
                            if (PAN.IsNumber(txtLeft.Text.Trim()) != true)
                            {
                                MessageBox.Show("输入的不是数字，必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                txtLeft.Focus();
                            }
                            else
                            {
                                if (PAN.IsNumber(txtRight.Text.Trim()) != true)
                                {
                                    MessageBox.Show("输入的不是数字，必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    txtRight.Focus();
                                }
                                else
                                {
                                    if (PAN.IsNumber(txtTop.Text.Trim()) != true)
                                    {
                                        MessageBox.Show("输入的不是数字，必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        txtTop.Focus();
                                    }
                                    else
                                    {
                                        if (PAN.IsNumber(txtBottom.Text.Trim()) != true)
                                        {
                                            MessageBox.Show("输入的不是数字，必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                            txtBottom.Focus();
                                        }
                                        else
                                        {


                                            // Closes only if saving succeeds; on an exception the
                                            // message is shown and the window stays open with the
                                            // user's values.
                                            try
                                            {
                                                MySaveXmlPage();
                                                this.Close();
                                            }
                                            catch (Exception ex)
                                            {
                                                MessageBox.Show(ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Stop);
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }



        }

        /// <summary>
        /// Switches between custom size (paper list off, width and height editable) and paper size
        /// (list on, boxes read-only), then refreshes width and height from the saved custom values
        /// or from the selected paper.
        /// </summary>
        private void CBCust_Click(object sender, RoutedEventArgs e)
        {
            if (CBCust.IsChecked == true)
            {
                Label7.Text = "自定纸张";
                ComPageSize.IsEnabled = false;
                txtWidth.IsReadOnly = false;
                txtHeight.IsReadOnly = false;

            }
            else
            {
                Label7.Text = "纸张大小";
                ComPageSize.IsEnabled = true;
                txtWidth.IsReadOnly = true;
                txtHeight.IsReadOnly = true;
            }
            // Passes ComPrint.Text untrimmed, unlike the other callers; an all-space name still
            // counts as empty inside ShowPageSize_Size because it trims.
            ShowPageSize_Size(ComPageSize, ComPrint.Text);
        }
    }
}

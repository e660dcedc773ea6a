/*
 * A settings window for printing one named table, which stores its page header, page footer,
 * title, page number, table-heading and summary-row options in one row of sys_Setup_0 keyed by
 * tableName. When the window loads, it inserts a row of defaults if none exists yet and then
 * copies that row into the controls. The OK button checks the user's permission and the numeric
 * heights, then writes the controls back through a series of UPDATE statements and closes the
 * window. The click handlers only show, hide, enable or disable controls, and the font and colour
 * handlers fill fields that cannot be typed into.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfSysSetup0.xaml 的交互逻辑
    /// </summary>
    public partial class wpfSysSetup0 : Window
    {
        /// <summary>
        /// Holds the key of the settings row; the caller must set TableName before the window
        /// loads, because the Loaded handler and every query use this value.
        /// </summary>
        private string _TableName;
        public wpfSysSetup0()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 表名
        /// </summary>
        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; }
        }

 
        /// <summary>
        /// Runs once on load and makes sure a settings row exists before ReadTableData, which
        /// indexes Rows[0] and would fail on an empty result.
        /// </summary>
        private void msyssetup0_Loaded(object sender, RoutedEventArgs e)
        {
            //设置窗口左上角定义的图标
            Uri uriIconUrl = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);  
            this.Icon = BitmapFrame.Create(uriIconUrl); 

            // These three texts are what updateTableData stores in pageHeaderAlign,
            // pageFooterAlign and pageAlign, and what ReadTableData puts back into the combo
            // boxes' Text.
            com_pageHeaderAlign.Items.Add("左对齐");
            com_pageHeaderAlign.Items.Add("居中");
            com_pageHeaderAlign.Items.Add("右对齐");

            com_pageFooterAlign.Items.Add("左对齐");
            com_pageFooterAlign.Items.Add("居中");
            com_pageFooterAlign.Items.Add("右对齐");

            com_pageAlign.Items.Add("左对齐");
            com_pageAlign.Items.Add("居中");
            com_pageAlign.Items.Add("右对齐");

            // The font fields can only be filled through ShowFontDialog, so their text always
            // comes from the font dialog or from the database.
            txt_pageFooterFont.IsReadOnly = true;
            txt_pageHeaderFont.IsReadOnly = true;

            //如果取得的表名在数据库不存在，则进行添加表名，否则进行数据查询
            if (ynTableNamebool(_TableName) == false)
            {
                // A new row gets defaults such as 10 for heights and 'Black' for colours; 'Black'
                // is a name that ColorConverter can parse when ReadTableData rebuilds the title
                // colour brush.
                AddTableData(_TableName);
                ReadTableData(_TableName);
            }
            else
            {
                //将标题更新为自定义和发生改变
                if (ckb_custTitlebool.IsChecked == true)
                {
                    txt_custTitleText.Visibility = Visibility.Visible;
                }
                else
                {
                    txt_custTitleText.Visibility = Visibility.Hidden;
                }

                if (ckb_custTitlebool.IsChecked == true)
                {
                    label11.Visibility = Visibility.Visible;
                }
                else
                {
                    label11.Visibility = Visibility.Hidden;
                }

                txt_titleFontColor.IsReadOnly = true;
                txt_titleFont.IsReadOnly = true;

                ReadTableData(_TableName);
            }
        } 

        #region 表名相关操作

        /// <summary>
        /// 将文本转为可放入SQL单引号中的形式
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, for
            // example a'b becomes a''b; null becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// 判断表名是否在表中存在
        /// </summary>
        /// <param name="tbleName"></param>
        /// <returns></returns>
        private bool ynTableNamebool(string tbleName)
        {
            // Returns true when the query finds at least one row for the name, so a duplicate row
            // still counts as existing.
            DataTable dt = new DataTable();
            DataEdit myedit = new DataEdit();
            //如果查询不出数据，就进行添加数据操作
            dt = myedit.getTable("select tableName from sys_Setup_0 where tableName='" + SqlText(tbleName) + "'");
            if (dt.Rows.Count > 0)
            { return true; }
            else
            { return false; }
        }

        /// <summary>
        /// 添加窗体参数设置数据
        /// </summary>
        /// <param name="tableName"></param>
        private void AddTableData(string tableName)
        {
            // Sets only the key, the flags, the heights and the colours; the text columns are left
            // to the database defaults until updateTableData writes them.
            DataEdit myedit = new DataEdit();
            //添加数据
            myedit.EditData("Insert into sys_Setup_0(tableName,pageHeaderVisible,PageHeaderHeight,pageFooterVisible,pageFooterHeight,showPrintTimebool,showAddUninNamebool,showPageNumberbool,custTitlebool,showQZRowbool,showTableHeaderbool,pageHeaderColor,PageFooterColor,titleFontColor,titleHeight) values('" + SqlText(tableName) + "',0,10,0,10,0,0,0,0,0,0,'Black','Black','Black',10)", true);
        }

        /// <summary>
        /// 数据更新
        /// </summary>
        /// <param name="tableName"></param>
        private void updateTableData(string tableName)
        {
            // Writes the form in several separate UPDATE statements, each keyed on _TableName.
            // Texts and heights that belong to a section are written only when that section's
            // check box is on, so turning a section off keeps its old values in the row.
            DataEdit myedit = new DataEdit();
            //更新数据
            byte tempbool_pageHeaderVisible = 0;
            // Check boxes are stored as 0 or 1; ReadTableData turns them back into booleans.
            if (ckb_pageHeaderVisible.IsChecked == true)
            { tempbool_pageHeaderVisible = 1; }

            byte tempbool_showQZRowbool = 0;
            if (ckb_showQZRowbool.IsChecked == true)
            {
                tempbool_showQZRowbool = 1;
                // The summary-row text is saved only while the summary row is checked.
                myedit.EditData("update sys_Setup_0 set CustQZRowText='" + SqlText(txt_CustQZRowText.Text.Trim()) + "' where tableName='" + SqlText(_TableName) + "'", true);
            }

            // The title colour is saved as the brush's text, for example "#FF000000" for black, so
            // ReadTableData can turn it back into a brush. The title height is always written,
            // which is why btnOK_Click always checks it. Convert.ToInt16 only takes -32768 to
            // 32767, so btnOK_Click also checks that range.
            myedit.EditData("update sys_Setup_0 set pageHeaderVisible=" + tempbool_pageHeaderVisible + ",showQZRowbool=" + tempbool_showQZRowbool + ",titleFont='" + SqlText(txt_titleFont.Text.Trim()) + "',titleFontColor='" + SqlText(txt_titleFontColor.Background.ToString()) + "',titleHeight=" + Convert.ToInt16(txt_titleHeight.Text.Trim()) + " where tableName='" + SqlText(_TableName) + "'", true);

            //如果选择打印页头数据进行更新设置
            if (tempbool_pageHeaderVisible == 1)
            {
                // btnOK_Click has already checked with short.TryParse that this text fits in a
                // short, so Convert.ToInt16 does not throw here.
                int tempPageHeaderHeight = Convert.ToInt16(txt_PageHeaderHeight.Text.Trim());
                myedit.EditData("update sys_Setup_0 set pageHeaderText='" + SqlText(txt_pageHeaderText.Text.Trim()) + "',PageHeaderHeight=" + tempPageHeaderHeight + ",pageHeaderAlign='" + SqlText(com_pageHeaderAlign.Text) + "',pageHeaderFont='" + SqlText(txt_pageHeaderFont.Text) + "' where tableName='" + SqlText(_TableName) + "'", true);


            }

            // The same byte variable is reused for the footer, the custom title and the
            // table-heading flags; each use resets it to 0 first.
            tempbool_pageHeaderVisible = 0;
            if (ckb_pageFooterVisible.IsChecked == true)
            { tempbool_pageHeaderVisible = 1; }

            myedit = new DataEdit();
            myedit.EditData("update sys_Setup_0 set pageFooterVisible=" + tempbool_pageHeaderVisible + " where tableName='" + SqlText(_TableName) + "'", true);

            //如果选择打印页脚更新设置项
            if (tempbool_pageHeaderVisible == 1)
            {
                int tempPageFooterHeight = Convert.ToInt16(txt_pageFooterHeight.Text.Trim());
                myedit.EditData("update sys_Setup_0 set pageFooterText='" + SqlText(txt_pageFooterText.Text.Trim()) + "',pageFooterHeight=" + tempPageFooterHeight + ",pageFooterAlign='" + SqlText(com_pageFooterAlign.Text) + "',pageFooterFont='" + SqlText(txt_pageFooterFont.Text) + "' where tableName='" + SqlText(_TableName) + "'", true);

            }

            //页码
 
            byte tempbool_showPageNumberbool = 0;
            if (ckb_showPageNumberbool.IsChecked == true) { tempbool_showPageNumberbool = 1; }

            // The page alignment and page-number flag are written on every save, with no
            // condition.
            myedit.EditData("update sys_Setup_0 set pageAlign='" + SqlText(com_pageAlign.Text.Trim()) + "', showPageNumberbool = " + tempbool_showPageNumberbool + " where tableName='" + SqlText(_TableName) + "'", true);

            //制表人员

            byte tempbool_showAddUninNamebool = 0;
            if (ckb_showAddUninNamebool.IsChecked == true) { tempbool_showAddUninNamebool = 1; }

            myedit = new DataEdit();
            myedit.EditData("update sys_Setup_0 set showAddUninNamebool=" + tempbool_showAddUninNamebool + " where tableName='" + SqlText(_TableName) + "'", true);

            myedit = new DataEdit();
            tempbool_pageHeaderVisible = 0;
            if (ckb_custTitlebool.IsChecked == true)
            { tempbool_pageHeaderVisible = 1; }

            myedit.EditData("update sys_Setup_0 set custTitlebool=" + tempbool_pageHeaderVisible + " where tableName='" + SqlText(_TableName) + "'", true);

            if (tempbool_pageHeaderVisible == 1)
            {
                myedit = new DataEdit();
                myedit.EditData("update sys_Setup_0 set custTitleText='" + SqlText(txt_custTitleText.Text.Trim()) + "' where tableName='" + SqlText(_TableName) + "'", true);
            }

            myedit = new DataEdit();
            // Clears curUser and records the save time as DateTime.Now text in the current
            // culture's format.
            myedit.EditData("update sys_Setup_0 set curUser='',modifyTime='" + System.DateTime.Now.ToString() + "'  where tableName='" + SqlText(_TableName) + "'", true);

            //打印表名
            tempbool_pageHeaderVisible = 0;
            if (ckb_showTableHeaderbool.IsChecked == true)
            { tempbool_pageHeaderVisible = 1; }
            myedit = new DataEdit();
            myedit.EditData("update sys_Setup_0 set showTableHeaderbool=" + tempbool_pageHeaderVisible + " where tableName='" + SqlText(_TableName) + "'", true);

            // The print-time flag is saved only while the table heading is shown, which matches
            // ReadTableData disabling that check box when the heading is off.
            if (tempbool_pageHeaderVisible == 1)
            {
                byte tempbool_showPrintTimebool = 0;
                if (ckb_showPrintTimebool.IsChecked == true) { tempbool_showPrintTimebool = 1; }
                myedit = new DataEdit();
                myedit.EditData("update sys_Setup_0 set showTableHeaderText='" + SqlText(txt_showTableHeaderText.Text.Trim()) + "',showPrintTimebool=" + tempbool_showPrintTimebool + " where tableName='" + SqlText(_TableName) + "'", true);
            }
            // The message appears after all statements have run; this method does not check each
            // EditData call's result.
            MessageBox.Show("数据更新成功！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// 读取表名对应的数据，并显示在窗体相应地方
        /// </summary>
        /// <param name="tableName"></param>
        private void ReadTableData(string tableName)
        {
            DataEdit myedit = new DataEdit();
            DataTable dt = new DataTable();
            // Columns are read by position, so these indexes depend on the column order of
            // sys_Setup_0, for example 3 for pageHeaderVisible and 25 for titleFontColor.
            dt = myedit.getTable("select * from sys_Setup_0 where tableName='" + SqlText(_TableName) + "'");
            //页头设置
            ckb_pageHeaderVisible.IsChecked = System.Convert.ToBoolean(dt.Rows[0].ItemArray[3].ToString());
            txt_pageHeaderText.Text = dt.Rows[0].ItemArray[2].ToString();
            com_pageHeaderAlign.Text = dt.Rows[0].ItemArray[5].ToString();
            txt_PageHeaderHeight.Text = dt.Rows[0].ItemArray[4].ToString();
            txt_pageHeaderFont.Text = dt.Rows[0].ItemArray[6].ToString();

            //页脚设置
            ckb_pageFooterVisible.IsChecked = System.Convert.ToBoolean(dt.Rows[0].ItemArray[8].ToString());
            txt_pageFooterText.Text = dt.Rows[0].ItemArray[7].ToString();
            com_pageFooterAlign.Text = dt.Rows[0].ItemArray[10].ToString();
            txt_pageFooterHeight.Text = dt.Rows[0].ItemArray[9].ToString();
            txt_pageFooterFont.Text = dt.Rows[0].ItemArray[11].ToString();

            //默认页脚设置
            ckb_showPrintTimebool.IsChecked = System.Convert.ToBoolean(dt.Rows[0].ItemArray[12].ToString());
            ckb_showAddUninNamebool.IsChecked = System.Convert.ToBoolean(dt.Rows[0].ItemArray[13].ToString());
            ckb_showPageNumberbool.IsChecked = System.Convert.ToBoolean(dt.Rows[0].ItemArray[14].ToString());

            //标题设置
            ckb_custTitlebool.IsChecked = System.Convert.ToBoolean(dt.Rows[0].ItemArray[15].ToString());
            txt_custTitleText.Text = dt.Rows[0].ItemArray[16].ToString();



            //汇总行
            ckb_showQZRowbool.IsChecked = System.Convert.ToBoolean(dt.Rows[0].ItemArray[19].ToString());

            ckb_showTableHeaderbool.IsChecked = System.Convert.ToBoolean(dt.Rows[0].ItemArray[20].ToString());
            txt_showTableHeaderText.Text = dt.Rows[0].ItemArray[21].ToString();

            txt_titleFont.Text = dt.Rows[0].ItemArray[24].ToString();
            // The stored colour text, such as 'Black' or '#FF000000', is parsed by ColorConverter
            // into a Color and wrapped in a new brush; text it cannot parse throws here.
            txt_titleFontColor.Background = (Brush)new SolidColorBrush((Color)ColorConverter.ConvertFromString(dt.Rows[0].ItemArray[25].ToString()));
            txt_titleHeight.Text = dt.Rows[0].ItemArray[26].ToString();
            txt_CustQZRowText.Text = dt.Rows[0].ItemArray[27].ToString();

            //页面对齐方式.
            com_pageAlign.Text = dt.Rows[0].ItemArray[28].ToString();

            // Hidden, not Collapsed, is used, so the hidden controls keep their space in the
            // layout.
            if (ckb_showTableHeaderbool.IsChecked == true)
            {
                txt_showTableHeaderText.Visibility = Visibility.Visible;
            }
            else
            {
                txt_showTableHeaderText.Visibility = Visibility.Hidden;
                
            }
            // IsChecked.Value throws if the box is ever left in the indeterminate (null) state, so
            // these check boxes must stay two-state.
            ckb_showPrintTimebool.IsEnabled = ckb_showTableHeaderbool.IsChecked.Value;
            if (ckb_showTableHeaderbool.IsChecked == true)
            {
                label12.Visibility = Visibility.Visible;
            }
            else
            {
                label12.Visibility = Visibility.Hidden;
            }

            if (ckb_custTitlebool.IsChecked == true)
            {
                txt_custTitleText.Visibility = Visibility.Visible;
                label11.Visibility = Visibility.Visible;
            }
            else
            {
                txt_custTitleText.Visibility = Visibility.Hidden;
                label11.Visibility = Visibility.Hidden;

            }

            // The header and footer group boxes follow their check boxes here and again in the
            // click handlers, so the controls for a hidden section cannot be edited.
            groupBox1.IsEnabled = ckb_pageHeaderVisible.IsChecked.Value;
            groupBox2.IsEnabled = ckb_pageFooterVisible.IsChecked.Value;
        }

        #endregion

        //“取消”按钮
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without writing anything, so edits made since loading are discarded.
            this.Close();
        }

        #region 各个单击事件

        /// <summary>
        /// Keeps the header group box enabled only while the header is turned on, the same rule
        /// ReadTableData applies on load.
        /// </summary>
        private void ckb_pageHeaderVisible_Click(object sender, RoutedEventArgs e)
        {
            groupBox1.IsEnabled = ckb_pageHeaderVisible.IsChecked.Value;
        }

        private void ckb_pageFooterVisible_Click(object sender, RoutedEventArgs e)
        {
            groupBox2.IsEnabled = ckb_pageFooterVisible.IsChecked.Value;
        }

        /// <summary>
        /// Applies the same show and hide rules as the end of ReadTableData, so the form looks the
        /// same after a click as it does after a reload.
        /// </summary>
        private void ckb_showTableHeaderbool_Click(object sender, RoutedEventArgs e)
        {
            if (ckb_showTableHeaderbool.IsChecked == true)
            {
                txt_showTableHeaderText.Visibility = Visibility.Visible;
            }
            else
            {
                txt_showTableHeaderText.Visibility = Visibility.Hidden;
            }
            ckb_showPrintTimebool.IsEnabled = ckb_showTableHeaderbool.IsChecked.Value;
            if (ckb_showTableHeaderbool.IsChecked == true)
            {
                label12.Visibility = Visibility.Visible;
            }
            else
            {
                label12.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Shows the custom title text and its label only while the custom title is checked.
        /// </summary>
        private void ckb_custTitlebool_Click(object sender, RoutedEventArgs e)
        {
            if (ckb_custTitlebool.IsChecked == true)
            {
                txt_custTitleText.Visibility = Visibility.Visible;
            }
            else
            {
                txt_custTitleText.Visibility = Visibility.Hidden;

            }

            if (ckb_custTitlebool.IsChecked == true)
            {
                label11.Visibility = Visibility.Visible;
            }
            else
            {
                label11.Visibility = Visibility.Hidden;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            //更新操作之前，进行用户相关操作权限判断 
            DataEdit dt = new DataEdit();
            // If diagsult returns false for "Save", the handler stops before any check or write.
            if (dt.diagsult("Save") == false)
            {
                return;
            }

            //更新
            IsNumberOrDate MyNumber;
            short tempShort;
            if (ckb_pageHeaderVisible.IsChecked == true)
            {
                if (txt_PageHeaderHeight.Text.Trim().Length == 0)
                {
                    MessageBox.Show("高度不能为空，请重新输入后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    txt_PageHeaderHeight.Focus();
                    return;
                }
                //判断输入的值是正确的
                MyNumber = new IsNumberOrDate();
                // IsNumber and short.TryParse must both pass; the TryParse check limits the value
                // to -32768 to 32767, the range that Convert.ToInt16 in updateTableData accepts.
                // For example, 40000 fails here and the field gets focus.
                if (MyNumber.IsNumber(txt_PageHeaderHeight.Text.Trim()) == false || !short.TryParse(txt_PageHeaderHeight.Text.Trim(), out tempShort))
                {
                    MessageBox.Show("输入格式不正确，必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    txt_PageHeaderHeight.Focus(); return;
                }
            }

            //如果选择打印页脚，检查页脚设置项
            if (ckb_pageFooterVisible.IsChecked == true)
            {
                // Footer height is checked only when the footer is on, because updateTableData
                // writes it only in that case.
                if (txt_pageFooterHeight.Text.Trim().Length == 0)
                {
                    MessageBox.Show("高度不能为空，请重新输入后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    txt_pageFooterHeight.Focus();
                    return;
                }
                //判断输入的值是正确的
                MyNumber = new IsNumberOrDate();
                if (MyNumber.IsNumber(txt_pageFooterHeight.Text.Trim()) == false || !short.TryParse(txt_pageFooterHeight.Text.Trim(), out tempShort))
                {
                    MessageBox.Show("输入格式不正确，必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    txt_pageFooterHeight.Focus(); return;
                }


            }

            MyNumber = new IsNumberOrDate();
            if (MyNumber.IsNumber(txt_titleHeight.Text.Trim()) == false || !short.TryParse(txt_titleHeight.Text.Trim(), out tempShort))
            {
                MessageBox.Show("输入格式不正确，必须输入数字！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txt_titleHeight.Focus(); return;
            }

            // Reached only after every height that updateTableData will convert has passed its
            // check.
            updateTableData(_TableName);
            this.Close();
        }
        #endregion

        #region 各种字体相关操作
        /// <summary>
        /// 页头字体
        /// </summary>
        private void btnSelectFont1_Click(object sender, RoutedEventArgs e)
        {
            // Only the header font button catches errors from the font dialog and shows them in a
            // message box; the footer and title font buttons let them propagate.
            try
            {
                ShowFontDialog(txt_pageHeaderFont);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// Opens wpfFontAndColor as a modal dialog and copies getSetupStr into the field only when
        /// ynOKbool is true, so a cancelled dialog leaves the field unchanged.
        /// </summary>
        private void ShowFontDialog(TextBox usertext)
        {
            wpfFontAndColor changeFont = new wpfFontAndColor();
            changeFont.ShowDialog();
            if (changeFont.ynOKbool)
            {
                usertext.Text = changeFont.getSetupStr;
            }
        }

        //页脚字体
        private void btnSelectFont2_Click(object sender, RoutedEventArgs e)
        {
            ShowFontDialog(txt_pageFooterFont);
        }

        //标题字体
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            ShowFontDialog(txt_titleFont);
        }

        private void kpcolor_ColorChanged(object sender, RoutedEventArgs e)
        {
            //获取选择的颜色
            string skpcolor = kpcolor.SelectedColor.Brush.ToString();
            // Turns the picker's brush text back into a Color and a new SolidColorBrush;
            // updateTableData later saves this brush's text as titleFontColor.
            txt_titleFontColor.Background = (Brush)new SolidColorBrush((Color)ColorConverter.ConvertFromString(skpcolor));
        }





        #endregion
    }
}

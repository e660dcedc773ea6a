/*
 * Hosts a SQL editor that, on load, restores the window size saved under the SQLEdit key and fills
 * two grids with table lists from sys_tbSigneMain and sys_tbSigneMain_Relation. Clicking a row in
 * either grid fills tbFieldList with one checkbox per field of that table and records in
 * ynRelationBool which grid was used. curbpym_Click turns the checked fields into a select
 * statement for that table and writes it into InputText. tsSinge_Click runs whatever text is
 * selected in InputText, either as a query whose rows are shown in cfg or as a statement that
 * changes data. Closing the window saves its size under the same key.
 */
namespace WpfMeltalorNew
{
    using System;
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using C1.WPF.FlexGrid;
    using System.ComponentModel;
    using System.Windows.Input;

    /// <summary>
    ///     SQLEdit.xaml 的交互逻辑
    /// </summary>
    public partial class wpfSQLEdit : Window
    {
        /// <summary>
        /// SQL窗口界面
        /// </summary>
        public wpfSQLEdit()
        {
            this.InitializeComponent();
        }

        #region SQLText
        /// <summary>
        /// SQL窗口内容SQLText
        /// </summary>
        private string _sqltext;
        /// <summary>
        /// SQLT内容SQLText
        /// </summary>
        public string SQLText
        {
            // No handler in this window reads this property, because the editor executes the text
            // in InputText instead.
            get { return this._sqltext; }
            set { this._sqltext = value; }
        }
        #endregion

        /// <summary>
        /// 是否为主表关联
        /// </summary>
        private bool ynRelationBool;

        /// <summary>
        /// SQL编写窗口工作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wpfSQLEdit_Loaded(object sender, RoutedEventArgs e)
        {
            //获取主程序图标
            var _iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            System.Windows.Media.ImageSource imageSource = System.Windows.Media.Imaging.BitmapFrame.Create(_iconUri);
            this.Icon = imageSource;
            // The window size is read here and written back in SQLEdit_Closing under the same
            // TableName, so both places must use the same key.
            XmlFileEdit myform = new XmlFileEdit();
            myform.TableName = "SQLEdit";
            myform.ReadXmlFormSizeforWPF(this);
            idelete.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute)); ;
            iSigne.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute)); ;
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute)); ;
            DataEdit mydata = new DataEdit();
            mydata.loadData(this.cfgLeftTop, "sys_tbSigneMain", false);
            mydata.getShowChinesAndAutoColWith("sys_tbSigneMain", cfgLeftTop, false);
            // Only columns 1 and 2 stay visible, because columns from index 3 onward are hidden
            // here and column 0 just below. Column 1 is what the click handlers read as the table
            // name.
            for (int i = 3; i < cfgLeftTop.Columns.Count; i++)
            {
                cfgLeftTop.Columns[i].Visible = false;
            }
            cfgLeftTop.Columns[0].Visible = false;
            // The relation grid is loaded the same way and gets the same column layout as the top
            // grid.
            mydata.loadData(cfgLeftBottom, "sys_tbSigneMain_Relation", false);
            mydata.getShowChinesAndAutoColWith("sys_tbSigneMain_Relation", cfgLeftBottom, false);
            for (int i = 3; i < cfgLeftBottom.Columns.Count; i++)
            {
                cfgLeftBottom.Columns[i].Visible = false;
            }
            cfgLeftBottom.Columns[0].Visible = false;
        }

        /// <summary>
        /// SQL编写窗口关闭时保存窗口的大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SQLEdit_Closing(object sender, CancelEventArgs e)
        {
            XmlFileEdit myform = new XmlFileEdit();
            myform.TableName = "SQLEdit"; 
            myform.SaveXmlFormSizeforWPF(this);
        }
        /// <summary>
        /// SQL编写窗口清空SQL语句
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            this.InputText.Text ="";
        }


        /// <summary>
        /// 执行选择和编写的SQL语句
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            var mydata = new DataEdit();
            // Only the highlighted part of InputText is executed, so several statements can stay
            // in the box and be run one at a time.
            string sqlText = this.InputText.SelectedText.Trim();
            // The trimmed selection must be longer than six characters; an empty selection, or one
            // exactly six characters long such as "select", goes to the message box below.
            if (sqlText.ToLower().Length > 6)
            {
                // The first six characters, lower-cased, choose the path: "SELECT * FROM t" goes
                // to getTable and the grid, while "update t set a=1" goes to EditData.
                if (sqlText.ToLower().Substring(0, 6) == "select")
                {
                    DataTable dt = mydata.getTable(sqlText);
                    this.cfg.ItemsSource = dt.DefaultView;
                    for (int i = 0; i < cfg.Columns.Count; i++)
                    {
                        this.cfg.AutoSizeColumn(i, 2.0);
                    }
                    this.stateText.Text = "查询到" + this.cfg.Rows.Count.ToString() + "条数据!"; 
                }
                else
                {
                    try
                    {
                        // Any exception from EditData is caught below, and in both outcomes the
                        // result grid is cleared so it does not keep showing an earlier query's
                        // rows.
                        mydata.EditData(sqlText);
                        this.stateText.Text = "数据操作成功!";
                        cfg.ItemsSource = null;
                    }
                    catch
                    {
                        cfg.ItemsSource = null;
                        this.stateText.Text = "数据操作失败!"; 
                    }
                }
            }
            else
            {
                MessageBox.Show("没有选择需要执行的内容,请选择后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
              
            }
        }

        /// <summary>
        ///  退出SQL编写窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 将选中的数据拼接SQL写入文本中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void curbpym_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string tbName = "";
                //主表关联
                if (this.ynRelationBool)
                {
                    // ynRelationBool, set by whichever left grid was clicked last, chooses the
                    // grid, and column 1 of that grid's selected row supplies the table name. If
                    // neither grid has been clicked yet, the flag is false and the top grid is
                    // used.
                    tbName = this.cfgLeftBottom[this.cfgLeftBottom.Selection.Row, 1].ToString();
                }
                //单表
                else
                {
                    tbName = this.cfgLeftTop[this.cfgLeftTop.Selection.Row, 1].ToString();
                }
                string fieldName = "";
                string fieldShowName = "";
                CheckBox myCheck = null;
                string selectSQLText = "";
                // Each item is a checkbox built by a left-grid click handler with the content
                // "fName|fShowName"; each checked item adds "fName as fShowName," to the list.
                for (int i = 0; i < this.tbFieldList.Items.Count; i++)
                {
                    myCheck = new CheckBox();
                    myCheck = (CheckBox)this.tbFieldList.Items[i];
                    //判断那些字段被选取
                    if (myCheck.IsChecked == true)
                    {
                        fieldName = myCheck.Content.ToString().Split('|')[0].ToString();
                        fieldShowName = myCheck.Content.ToString().Split('|')[1].ToString();
                        selectSQLText +=  fieldName + " as " + fieldShowName + ",";
                    }
                }
                // Drops the trailing comma. With nothing checked the string is empty, so
                // Substring(0, -1) throws ArgumentOutOfRangeException and the catch below shows
                // the hint.
                selectSQLText = selectSQLText.Substring(0, selectSQLText.Length - 1);
                // If the box is empty it receives the statement alone; otherwise the statement is
                // appended after a line break, for example "select a as A,b as B from t" on a new
                // line.
                if (this.InputText.Text.Trim().Length == 0)
                {
                    this.InputText.Text = "select " + selectSQLText + " from " + tbName;
                }
                else
                {
                    this.InputText.Text +="\n\rselect " + selectSQLText + " from " + tbName;
                }
            }
            catch
            {
                // Any exception in the block above ends up here, including one from a field item
                // whose content has no '|'.
                MessageBox.Show("还没有选择项目，请选择后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
               
            }
        }

        /// <summary>
        /// 任何动作都弹出菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbFieldList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
        }
        /// <summary>
        /// 选择项目后触发主表字段
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cfgLeftTop_Click(object sender, MouseButtonEventArgs e)
        {
            // Marks the top grid as the source before the lookup, so curbpym_Click reads the table
            // name from cfgLeftTop even if loading the fields fails.
            this.ynRelationBool = false;
            try
            {
                DataEdit mydata = new DataEdit();
                // Column 1 of the selected row is the table name; the false argument goes with the
                // top grid, while cfgLeftBottom_Click passes true.
                int ID = mydata.gettbSigne_MainID(this.cfgLeftTop[this.cfgLeftTop.Selection.Row, 1].ToString(), false);
                DataTable dt = new DataTable();
                dt = mydata.getTable("select fName,fShowName from sys_tbSigneDetail where tbID=" + ID + " order by showXH");
                // The old checkboxes are removed so that the list shows only the fields of the
                // table just clicked.
                if (this.tbFieldList.Items.Count > 0)
                {
                    this.tbFieldList.Items.Clear();
                }
                CheckBox myCheck = null;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    myCheck = new CheckBox();
                    myCheck.Name = dt.Rows[i][0].ToString();
                    // The name and the display name are joined with '|' because curbpym_Click
                    // splits the content on that character to rebuild the select list.
                    myCheck.Content =  dt.Rows[i][0].ToString() + "|" + dt.Rows[i][1].ToString();
                    this.tbFieldList.Items.Add(myCheck);
                }
            }
            catch(Exception ee)
            {
                MessageBox.Show(ee.ToString());
            }
           
        }

        /// <summary>
        /// 选择项目后触发主表关联字段
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cfgLeftBottom_Click(object sender, MouseButtonEventArgs e)
        {
            // Unlike the top grid's handler, this one has no try/catch; an empty grid is skipped
            // by the row-count check instead, although the flag has already been set to true.
            this.ynRelationBool = true;
            if (cfgLeftBottom.Rows.Count > 0)
            {
                DataEdit mydata = new DataEdit();
                int ID = mydata.gettbSigne_MainID(this.cfgLeftBottom[this.cfgLeftBottom.Selection.Row, 1].ToString(), true);
                DataTable dt = new DataTable();
                // Fields come from the relation detail table, ordered by showXH in the same way as
                // the top grid's field list.
                dt = mydata.getTable("select fName,fShowName from sys_tbSigneDetail_Relation where tbID=" + ID + " order by showXH");
                if (this.tbFieldList.Items.Count > 0)
                {
                    this.tbFieldList.Items.Clear();
                }
                CheckBox myCheck = null;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    myCheck = new CheckBox();
                    myCheck.Name = dt.Rows[i][0].ToString();
                    myCheck.Content = dt.Rows[i][0].ToString() + "|" + dt.Rows[i][1].ToString();
                    this.tbFieldList.Items.Add(myCheck);
                }
            }
        }
    }
}

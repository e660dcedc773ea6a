/*
 * Builds one delete button for each row of sys_DataClear and clears the tables that row names when
 * its button is confirmed. On load the window ensures that a table named after the window exists,
 * restores its size and fills the DataClear panel with buttons. A button is disabled when none of
 * its tables hold data. Clicking a button asks for confirmation, then runs one delete per table.
 * The window Name, kept in tbName, is also the key under which the size is read on load and saved
 * on close.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfDataClear.xaml 的交互逻辑
    /// </summary>
    public partial class wpfDataClear : Window
    {
//*******************************************************
        public wpfDataClear()
        {
            InitializeComponent();
        }
//*******************************************************
//*******************************************************
        private string tbName;
        private void dataclear_Loaded(object sender, RoutedEventArgs e)
        {
            // tbName is set only here, and dataclear_Closing reuses it as its size key, so Loaded
            // must run before Closing.
            tbName = this.Name;

            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);

            XmlFileEdit x = new XmlFileEdit();
            x.TableName = tbName;
            x.ReadXmlFormSizeforWPF(this);

            DataEdit dt = new DataEdit();
            // The script creates the key column DataClearID and the columns tbName, ShowText and
            // ynGlTable. Its primary key constraint is named PK_ followed by the table name.
            string s = "CREATE TABLE [dbo].[" + tbName + "]([DataClearID] [int] NOT NULL,";
            s = s + "[tbName] [varchar](50) NULL,[ShowText] [varchar](50) NULL,[ynGlTable] [bit] NULL,";
            s = s + "CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED(";
            s = s + "[DataClearID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, ";
            s = s + "IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]";
            s = s + ") ON [PRIMARY]";
            // The table is created only when CheckExistsTable reports it missing, so opening the
            // window again does not re-run CREATE TABLE.
            if (!dt.CheckExistsTable(tbName))
            {
                dt.EditData(s, true);
            }
            // Columns are read by position: 0 holds the table name or names, 1 the caption and 2
            // the multi-table flag.
            DataTable add = dt.getTable("select tbName,ShowText,ynGlTable from sys_DataClear");
            if (add.Rows.Count > 0)
            {
                for (int i = 0; i < add.Rows.Count; i++)
                {
                    //******************            
                    Button bt = new Button();
                    // The table name string is stored in the button Name so that bt_Click can read
                    // it back.
                    bt.Name = add.Rows[i][0].ToString();
                    bt.Height = 25;
                    bt.Width = 90;
                    Thickness mg = new Thickness(5, 5, 5, 5);
                    bt.Margin = mg;
                    // DBNull is tested first, so a null flag falls to the single-table branch
                    // instead of failing in Convert.ToBoolean.
                    if (add.Rows[i][2] != DBNull.Value && Convert.ToBoolean(add.Rows[i][2].ToString()))
                    {                      
                        // The trailing "+" marks the multi-table case, and bt_Click detects it
                        // from the caption's last character.
                        bt.Content = add.Rows[i][1].ToString() + "+";

                        // The name splits on underscores: "A_B" gives "A" and "B". Each part adds
                        // 0 or 1, so the button is disabled only when every listed table is empty.
                        string[] tbname = add.Rows[i][0].ToString().Split('_');
                        int result = 0;
                        for (int j = 0; j < tbname.Length; j++)
                        {
                            result = result + ReadTbnameData(tbname[j].ToString());
                        }                        
                        if (result == 0)
                        {
                            bt.IsEnabled = false;
                        }
                    }
                    else
                    {
                        bt.Content = add.Rows[i][1].ToString();
                        int result = ReadTbnameData(add.Rows[i][0].ToString());
                        if (result == 0)
                        {
                            bt.IsEnabled = false;
                        }
                    }
                    
                    DataClear.Children.Add(bt);
                    bt.Click += new RoutedEventHandler(bt_Click);
                }
            }
        }
//*******************************************************
        void bt_Click(object sender, EventArgs e){
            Button bt = sender as Button;
            string name = bt.Name;
            string content = bt.Content.ToString();

            DataEdit dt = new DataEdit();
            // A final "+" takes the multi-table path, and the "+" is stripped from the caption
            // shown in the prompt.
            if (content.Substring(content.Length - 1, 1) == "+")
            {
                string[] tbname = name.Split('_');
                if (MessageBox.Show("删除之后不能恢复，真的要" + "删除【" + content.Substring(0, content.Length - 1) + "】吗？", "提示",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    for (int i = 0; i < tbname.Length; i++)
                    {
                        // Each part of the split name is cleared in turn with an unfiltered
                        // delete.
                        dt.EditData("delete from " + tbname[i].ToString(), true);
                    }
                }
            }
            else
            {
                if (MessageBox.Show("删除之后不能恢复，真的要" + "删除【" + content + "】吗？", "提示", 
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    dt.EditData("delete from " + name, true);
                }
            }
        }
        /// <summary>
        /// Returns 1 when GetAllInfo gives non-blank text for select * on the table, otherwise 0,
        /// so the result acts as a has-data flag that Loaded can add up.
        /// </summary>
        private int ReadTbnameData(string tbname)
        {
            DataEdit dt = new DataEdit();
            string sql = dt.GetAllInfo("select * from " + tbname);
            if (sql.Trim().Length == 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
//*******************************************************
        private void dataclear_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves the size under the same key that Loaded read.
            XmlFileEdit x = new XmlFileEdit();
            x.TableName = tbName;
            x.SaveXmlFormSizeforWPF(this);
        }
    }
}

/*
 * A settings window loads the default company record, the admin's display name, a message-box
 * preference and a set of public setup flags into its controls, and writes them back on OK. On
 * load, the user list is bound to the combo box first. Then the company row with ynDefaultbool=1
 * fills the text boxes, and one checkbox per flag column of sys_SetupPublic row 1 is added to
 * listboxQx. Saving pairs column j of that same table with listbox item j-1, so the columns and
 * items must stay in step.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfSysSetup.xaml 的交互逻辑
    /// </summary>
    public partial class wpfSysSetup : Window
    {
        public wpfSysSetup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Expects at least one company row with ynDefaultbool=1, since Rows[0] is read without a
        /// count check.
        /// </summary>
        private void wpfSysSetup_Loaded(object sender, RoutedEventArgs e)
        {
            System.Uri iconUri = new System.Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);

            GetjlUnitlist();

            DataEdit data = new DataEdit();
            DataTable dt = new DataTable();

            dt = data.getTable("select * from sys_CompanyInfo where ynDefaultbool=1");
            this.txt_BankID.Text = dt.Rows[0]["BankID"].ToString();
            this.txt_BankIDName.Text = dt.Rows[0]["BankIDName"].ToString();
            this.txt_CompanyAddress.Text = dt.Rows[0]["CompanyAddress"].ToString();
            this.txt_CompanyFax.Text = dt.Rows[0]["CompanyFax"].ToString();
            this.txt_CompanyName.Text = dt.Rows[0]["CompanyName"].ToString();
            this.txt_CompanyRepresentatives.Text = dt.Rows[0]["CompanyRepresentatives"].ToString();
            this.txt_CompanyTel.Text = dt.Rows[0]["CompanyTel"].ToString();
            this.txt_CompanyWeb.Text = dt.Rows[0]["CompanyWeb"].ToString();
            this.txt_CompanyZip.Text = dt.Rows[0]["CompanyZip"].ToString();
            this.txt_cwManage.Text = dt.Rows[0]["cwManage"].ToString();

            checkBox1.IsChecked = WpfMeltalorNew.Properties.Settings.Default.ynShowMessboxbool;

            this.comManage.Text = data.GetAllInfo("select TrueName from sys_Manager where ManageName='admin'");

            dt = data.getTable("select * from sys_SetupPublic where sysStupID=1");
            // The detail rows for this table id supply the checkbox captions.
            int ftbID = data.gettbSigne_MainID("sys_SetupPublic", false);
            DataTable dtName = new DataTable();
            dtName = data.getTable("select fShowName,fName from sys_tbSigneDetail where tbID=" + ftbID);
            if (dtName.Rows.Count > 0)
            {
                CheckBox check = null;
                // Starts at 1 to skip the first column, and each later column becomes one
                // checkbox. With 5 columns, four boxes are added as items 0 to 3.
                for (int j = 1; j < dt.Columns.Count; j++)
                {
                    check = new CheckBox();
                    check.Name = dt.Rows[0].ItemArray[j].ToString();
                    // Takes the caption from row j's first column (fShowName), so dtName needs
                    // more than j rows for every column index used.
                    check.Content = dtName.Rows[j].ItemArray[0].ToString();
                    // Compares the cell's text case-insensitively, so a value that prints as
                    // "True" checks the box.
                    if (dt.Rows[0].ItemArray[j].ToString().ToLower() == "true")
                    {
                        check.IsChecked = true;
                    }
                    else
                    {
                        check.IsChecked = false;
                    }
                    listboxQx.Items.Add(check);
                }
            }
        }

        private void GetjlUnitlist()
        {
            DataEdit data = new DataEdit();
            DataTable dt = new DataTable();
            dt = data.getTable("select usID,UserName from sys_userInfo");
            if (dt.Rows.Count > 0)
            {
                this.comManage.ItemsSource = dt.DefaultView;
                comManage.SelectedValuePath = "usID";
                comManage.DisplayMemberPath = "UserName";
            }
        }

        /// <summary>
        /// Doubles single quotes so the text can sit inside a quoted SQL literal, e.g. it's becomes
        /// it''s. A null value is returned unchanged.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DataEdit data = new DataEdit();
            // Returns without saving anything when the confirmation call gives false.
            if (!data.diagsult("Save"))
            {
                return;
            }
            try
            {
                // The cast throws if IsChecked is null. The catch below then reports it before any
                // database write has happened.
                Properties.Settings.Default.ynShowMessboxbool = (bool)checkBox1.IsChecked;
                Properties.Settings.Default.Save();

                data = new DataEdit();
                string sql = "update sys_CompanyInfo set BankID='" + SqlText(this.txt_BankID.Text.Trim()) + "',BankIDName='" +
                    SqlText(this.txt_BankIDName.Text.Trim()) + "'," +
                    "CompanyAddress='" + SqlText(this.txt_CompanyAddress.Text.Trim()) + "',CompanyFax='" +
                    SqlText(this.txt_CompanyFax.Text) + "',CompanyName='" + SqlText(this.txt_CompanyName.Text.Trim()) +
                    "',CompanyRepresentatives='" + SqlText(this.txt_CompanyRepresentatives.Text.Trim()) + "',CompanyTel='" +
                    SqlText(this.txt_CompanyTel.Text.Trim()) + "'," +
                    "CompanyWeb='" + SqlText(this.txt_CompanyWeb.Text.Trim()) + "',CompanyZip='" + SqlText(this.txt_CompanyZip.Text.Trim()) + "',cwManage='" + SqlText(this.txt_cwManage.Text.Trim());
                // Writes the row with ynDefaultbool=1, the same row the form was filled from.
                sql = sql + "' where ynDefaultbool=1";
                data.EditData(sql, true);

                // Only updates the admin name when the user list was bound, since the combo box is
                // empty otherwise.
                if (comManage.Items.Count > 0)
                {
                    data = new DataEdit();
                    data.EditData("update sys_Manager set TrueName='" + SqlText(comManage.Text.Trim()) + "' where ManageName='" + "admin" + "'", true);
                }

                #region  首配公共信息
                string fieldName = "";
                DataTable dt = data.getTable("select * from sys_SetupPublic where sysStupID=1");

                // Walks the columns in the same order as the load, so column j maps to item j-1
                // (column 1 to item 0). Each flag is sent as its own update, so a failure partway
                // leaves the earlier flags written.
                for (int j = 1; j < dt.Columns.Count; j++)
                {
                    fieldName = dt.Columns[j].ColumnName;
                    CheckBox check = null;

                    check = listboxQx.Items[j - 1] as CheckBox;
                    // A null IsChecked is stored as 0, the same as unchecked.
                    string sqlEdit = "update sys_SetupPublic set " + fieldName + "=" + ((check.IsChecked != null && (bool)check.IsChecked) ? 1 : 0) + " where sysStupID=1";

                    data.EditData(sqlEdit, true);
                }
                #endregion

                MessageBox.Show("数据保存成功！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception err)
            {
                // Any exception from the settings save or the updates ends here, and its message
                // is shown to the user.
                MessageBox.Show(err.Message.ToString(), "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without writing anything.
            this.Close();
        }

    }
}

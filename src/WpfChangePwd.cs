/*
 * Lets the signed-in user change their password. On load, the window sets its icon and an image
 * from files beside the application. On OK, it checks the old password against StartValue.UserPwd,
 * checks that both new entries are non-empty and equal, then writes the new password through
 * DataEdit.MD5Pwd and EditData. The table and key column written depend on StartValue.ManageType,
 * and the window closes after a write or on Cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WpfMeltalorNew
{
    /// <summary> 
    /// wpfChangePwd.xaml 的交互逻辑
    /// </summary>
    public partial class wpfChangePwd : Window
    {
        public wpfChangePwd()
        {
            InitializeComponent();
        }

        private void wChangePwd_Loaded(object sender, RoutedEventArgs e)
        {
            // siteoforigin resolves against the application's launch folder, so lm.ico and
            // News.png must exist in its images folder at run time.
            Uri transtype1 = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = System.Windows.Media.Imaging.BitmapFrame.Create(transtype1);

            myimage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/News.png", System.UriKind.Absolute));
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            /////////////////.. 判断密码输入正确性
            if (txtOldPwd.Password.Trim() != StartValue.UserPwd)
            {
                MessageBox.Show("原始密码错误，请重新输入！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txtOldPwd.Focus();
                return;
            }
            // Every check trims the entries first, so surrounding spaces are ignored and a
            // password made only of spaces counts as empty.
            if (txtNewPwd.Password.Trim().Length == 0)
            {
                MessageBox.Show("新密码不能为空，请重新输入！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txtNewPwd.Focus();
                return;
            }
            if (txtNewPwd1.Password.Trim().Length == 0)
            {
                MessageBox.Show("确认新密码不能为空，请重新输入！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txtNewPwd1.Focus();
                return;
            }
            if (txtNewPwd.Password.Trim() != txtNewPwd1.Password.Trim())
            {
                MessageBox.Show("新密码与确认新密码不一致，请重新输入！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                txtNewPwd1.Focus();
                return;
            }

            DataEdit ud = new DataEdit();
            // ManageType 9 and 8 update sys_Manager keyed by ManageID, and type 9 does so only
            // when UserName is sysdev. Every other type updates sys_userInfo keyed by usID.
            if (StartValue.ManageType == 9)
            {
                if (StartValue.UserName == "sysdev")
                {
                    ud.EditData("Update sys_Manager set ManagePwd='" + ud.MD5Pwd(txtNewPwd.Password.Trim()).Replace("'", "''") + "' where ManageID=" + StartValue.UserID, true);
                }
            }
            else if (StartValue.ManageType == 8)
            {
                ud.EditData("Update sys_Manager set ManagePwd='" + ud.MD5Pwd(txtNewPwd.Password.Trim()).Replace("'", "''") + "' where ManageID=" + StartValue.UserID, true);
            }
            else
            {
                ud.EditData("Update sys_userInfo set UserPwd='" + ud.MD5Pwd(txtNewPwd.Password.Trim()).Replace("'", "''") + "' where usID=" + StartValue.UserID, true);
            }
            MessageBox.Show("修改密码成功，欢迎使用本软件！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);

            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WpfMeltalorNew.SoftAddPwd;

namespace WpfMeltalorNew
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);

            // The licence is checked before the menu is built, so nothing opens while it fails.
            if (!CheckReg())
            {
                Application.Current.Shutdown();
                return;
            }

            LoadMenu();

            DataEdit data = new DataEdit();
            this.txtUser.Text = "操作员：" + (StartValue.TrueName ?? StartValue.UserName);
            this.txtCompany.Text = "单位：" + data.ReadCompanyInfo("CompanyName");
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Child windows are modeless, so closing the main window ends the program.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 软件注册检查：没有加密锁时按注册文件判断，未注册时显示注册窗口
        /// </summary>
        private bool CheckReg()
        {
            SoftKey ytsoftkey = new SoftKey();
            // 0 means a hardware key is present; the software then counts as registered (as in wpfReg).
            if (ytsoftkey.FindPort(0, ref wpfReg.KeyPath) == 0)
            {
                return true;
            }
            SoftReg reg = new SoftReg();
            reg.RegFileName = StartValue.softRegName;
            // SoftReg keeps its record in "<system directory>\<RegFileName>.bin". When there is no
            // record yet, the first one is written with an empty code; the machine code it gets
            // carries today's date, which starts the 30-day trial.
            if (!File.Exists(Environment.SystemDirectory + "\\" + reg.RegFileName + ".bin"))
            {
                reg.WriteRegInfo(reg.GetHardId(), "");
                // WriteRegInfo has told the user why it could not write (e.g. no administrator
                // rights); without a record the trial cannot be counted, so the program ends.
                if (!File.Exists(Environment.SystemDirectory + "\\" + reg.RegFileName + ".bin"))
                {
                    return false;
                }
            }
            if (RegisteredBool(reg))
            {
                return true;
            }
            wpfReg regwin = new wpfReg();
            regwin.Owner = this;
            regwin.ShowDialog();
            // The dialog can also be closed by its title bar, so the state is read again:
            // registered, or a trial record (code "Null") within its 30 days.
            if (RegisteredBool(reg))
            {
                return true;
            }
            if (reg.ReadRegInfo() != "")
            {
                return false;
            }
            long days = reg.ReadDateDay();
            return days >= 0 && days <= 30;
        }

        /// <summary>
        /// 已注册：注册码正确，且保存的硬盘号等于本机的硬盘号（同 wpfReg）
        /// </summary>
        private bool RegisteredBool(SoftReg reg)
        {
            return reg.RegOKBool() && (reg.ReadHardNumberId() == reg.GetHardNumberId());
        }

        /// <summary>
        /// 由 sys_Menu1 和 sys_Menu2 生成菜单
        /// </summary>
        private void LoadMenu()
        {
            DataEdit data = new DataEdit();
            DataTable dt1 = data.getTable("select MenuID,HeaderText from sys_Menu1 order by MenuID");
            foreach (DataRow row1 in dt1.Rows)
            {
                MenuItem item1 = new MenuItem();
                item1.Header = row1["HeaderText"].ToString();
                DataTable dt2 = data.getTable("select MenuID1,HeaderText2,DataName,InstanceName from sys_Menu2 where MenuID1=@id and ynUsebool=1 order by ShowXH",
                    new SqlParameter("@id", row1["MenuID"]));
                foreach (DataRow row2 in dt2.Rows)
                {
                    MenuItem item2 = new MenuItem();
                    item2.Header = row2["HeaderText2"].ToString();
                    item2.Tag = row2;
                    item2.Click += MenuItem_Click;
                    item1.Items.Add(item2);
                }
                this.mainMenu.Items.Add(item1);
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            DataRow row = (DataRow)((MenuItem)sender).Tag;
            string headerText = row["HeaderText2"].ToString();
            string dataName = row["DataName"].ToString().Trim();
            string instanceName = row["InstanceName"].ToString().Trim();

            if (instanceName.Length > 0)
            {
                // Items whose permission key is in sys_User_qxList open for operators only when
                // allowed. wpfYearMoth registers the two adjustment-bill browse windows as
                // <DataName>Find; 数据设计 (menu 7), 权限设置 and 权限管理 need 设计功能 (TbSigne).
                string qxKey = instanceName == "wpfYearMoth" && (dataName == "priceModify" || dataName == "zgModify") ? dataName + "Find" : dataName;
                if (Convert.ToInt32(row["MenuID1"]) == 7 || dataName == "sys_User_qxSetup" || dataName == "sys_User_qxList")
                {
                    qxKey = "TbSigne";
                }
                if (StartValue.ManageType < 8 && IsQxKey(qxKey) && !StartValue.yn_qx_bool(qxKey, StartValue.UserID))
                {
                    NoRightMessage(headerText);
                    return;
                }
                Window win = Assembly.GetExecutingAssembly().CreateInstance("WpfMeltalorNew." + instanceName) as Window;
                // Many windows read this.Name in Loaded as their table or report name, so Name and
                // Title are set before the window loads.
                win.Name = dataName;
                win.Title = headerText;
                win.Owner = this;
                win.Show();
                return;
            }

            switch (dataName)
            {
                case "exit":
                    Application.Current.Shutdown();
                    break;
                case "dataBack":
                    if (StartValue.ManageType < 8 && !StartValue.yn_qx_bool("DataBak", StartValue.UserID))
                    {
                        NoRightMessage(headerText);
                        return;
                    }
                    DataBack();
                    break;
                case "dataRe":
                    if (StartValue.ManageType < 8 && !StartValue.yn_qx_bool("DataRe", StartValue.UserID))
                    {
                        NoRightMessage(headerText);
                        return;
                    }
                    DataRe();
                    break;
                case "help":
                    Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "help.htm"));
                    break;
            }
        }

        /// <summary>
        /// DataName 是否为 sys_User_qxList 中的权限项目
        /// </summary>
        private bool IsQxKey(string dataName)
        {
            return new DataEdit().getTable("select xmName from sys_User_qxList where xmName=@name",
                new SqlParameter("@name", dataName)).Rows.Count > 0;
        }

        private void NoRightMessage(string headerText)
        {
            MessageBox.Show("你没有【" + headerText + "】的操作权限！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// 数据备份
        /// </summary>
        private void DataBack()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "备份文件(*.bak)|*.bak";
            if (dlg.ShowDialog(this) == true)
            {
                // The path is written by the SQL Server, so it is a path on the server's machine.
                sqlDataBase mydata = new sqlDataBase();
                mydata.ConnectionString = mydata.MyConnString(true);
                mydata.DataBaseName = StartValue.myDataBaseName;
                mydata.DataBaseOfBackupPath = dlg.FileName;
                mydata.BackupDataBase();
            }
        }

        /// <summary>
        /// 数据还原，还原后退出程序
        /// </summary>
        private void DataRe()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "备份文件(*.bak)|*.bak";
            if (dlg.ShowDialog(this) == true)
            {
                sqlDataBase mydata = new sqlDataBase();
                mydata.ConnectionString = mydata.MyConnString(true);
                mydata.DataBaseName = StartValue.myDataBaseName;
                mydata.DataBaseOfBackupPath = dlg.FileName;
                // DataBaseRestore8 first ends every session on the database, this program's own
                // pooled connections included, so they do not block the restore. Those connections
                // are gone afterwards, so the program ends and is started again on the restored data.
                mydata.DataBaseRestore8();
                MessageBox.Show("程序将退出，请重新启动。", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Application.Current.Shutdown();
            }
        }
    }
}

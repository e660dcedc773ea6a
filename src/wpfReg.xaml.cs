/*
 * Registration window that shows this machine's code, the trial or registered status and a box for
 * entering a registration code. On load it picks one of three states: a zero FindPort result, a
 * registered install, or an unregistered trial. The cancel and OK handlers repeat these checks to
 * decide whether to close, end the application or save a new code.
 */
using System;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WpfMeltalorNew.SoftAddPwd;

namespace WpfMeltalorNew {
    /// <summary>
    /// wpfReg.xaml 的交互逻辑
    /// </summary>
    public partial class wpfReg : Window {
        private SoftReg reg;
        private SoftKey ytsoftkey;
        /// <summary>
        /// Static, so every instance of this window shares one value, and each FindPort call gets
        /// it by ref.
        /// </summary>
        public static String KeyPath; //锁端口路径

        public wpfReg() {
            InitializeComponent();
        }

        private void wpfReg1_Loaded( object sender, RoutedEventArgs e ) {
            Uri icon = new Uri( "pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute );
            this.Icon = BitmapFrame.Create( icon );

            myimage.Source = new BitmapImage( new Uri( "pack://siteoforigin:,,,/images/News.png", UriKind.Absolute ) );
            String myEmployee = "";
            myEmployee = "联系电话：00000000000\r\n";
            myEmployee += "业 务 QQ：000000000\r\n";
            myEmployee += "公司地址：某省某市某区\r\n";
            myEmployee += "网    址：http://www.vendor.example";
            this.richTextBox1.Text = myEmployee;
            this.richTextBox1.IsReadOnly = true;
            this.TxtMainchNum.IsReadOnly = true;
            ytsoftkey = new SoftKey();
            // A zero result from FindPort skips SoftReg entirely, leaves reg null and shows the
            // window as registered.
            if ( ytsoftkey.FindPort( 0, ref KeyPath ) != 0 ) {
                reg = new SoftReg();
                reg.RegFileName = StartValue.softRegName;
                this.TxtMainchNum.Text = reg.GetHardId();
                // Counts as registered only if the stored hardware number also matches the current
                // one; otherwise the trial branch runs.
                if ( reg.RegOKBool() && ( reg.ReadHardNumberId() == reg.GetHardNumberId() ) ) {
                    this.Title = "软件已注册";
                    this.TxtReg.Text = "注册成功，谢谢合作！";
                    this.TxtReg.IsReadOnly = true;
                    this.BtnOK.IsEnabled = false;
                }
                else {
                    // Days 0 to 30 inclusive mean an active trial. For example, 12 gives a title
                    // saying 12 days remain, while -1 or 31 gives the expired title.
                    if ( reg.ReadDateDay() >= 0 && ( reg.ReadDateDay() <= 30 ) ) {
                        this.Title = "软件未注册 试用时间还有" + reg.ReadDateDay().ToString() + "天";
                    }
                    else {
                        this.Title = "软件未注册 试用时间已到 请注册！";
                    }
                }
            }
            else {
                this.Title = "软件已注册";
                this.TxtReg.Text = "注册成功，谢谢合作！";
                this.TxtReg.IsReadOnly = true;
                this.BtnOK.IsEnabled = false;
                this.TxtMainchNum.Text = "硬件注册，不需要提供机器特征码！";
            }
        }

        private void Cancel_Click( object sender, RoutedEventArgs e ) {
            if ( ytsoftkey.FindPort( 0, ref KeyPath ) != 0 ) {
                if ( !reg.RegOKBool() ) {
                    // If the software is unregistered and the day count is outside 0 to 30,
                    // cancelling ends the whole application instead of only closing this window.
                    if ( ( reg.ReadDateDay() < 0 ) || ( reg.ReadDateDay() > 30 ) ) {
                        Application.Current.Shutdown();
                    }
                    else {
                        this.Close();
                    }
                }
                else {
                    this.Close();
                }
            }
            else {
                this.Close();
            }
        }

        private void BtnOK_Click( object sender, RoutedEventArgs e ) {
            // Relies on reg having been created; on the zero FindPort path BtnOK is disabled at
            // load. Both codes are trimmed before the check.
            if ( !reg.MyRegStringBool( this.TxtMainchNum.Text.Trim(), this.TxtReg.Text.Trim() ) ) {
                MessageBox.Show( "注册码错误，请核实后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk );
                this.TxtReg.Focus();
                this.TxtReg.SelectAll();
                return;
            }
            else {
                // Saves the codes only after the check passes, then switches the window to its
                // registered state.
                reg.WriteRegInfo( this.TxtMainchNum.Text.Trim(), this.TxtReg.Text.Trim() );
                System.Windows.MessageBox.Show( "注册成功，感谢你的使用！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk );
                this.TxtReg.Text = "注册成功，谢谢合作！";
                this.Title = "软件已注册";
                this.BtnOK.IsEnabled = false;
            }
        }
    }
}

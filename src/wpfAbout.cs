using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfAbout.xaml 的交互逻辑
    /// </summary>
    public partial class wpfAbout : Window
    {
        public wpfAbout()
        {
            InitializeComponent();
        }

        private void wpfabout_Loaded(object sender, RoutedEventArgs e)
        {
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            this.myimage.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/News.png", UriKind.Absolute));

            this.Title = "关于 饲料行业开票系统";
            DataEdit de = new DataEdit();
            // The company name from DataEdit.ReadCompanyInfo is read twice, once as a prefix to
            // the product title and once on its own in LblcpName.
            this.LblName.Text = de.ReadCompanyInfo("CompanyName") + "饲料行业开票系统";
            this.LblId.Text = "V20160801";
            this.Lblsm.Text = "版权 © 2016 星辰软件保留所有版权";
            this.LblcpName.Text = de.ReadCompanyInfo("CompanyName");
            this.label5.Text = "警告：本计算机程序受版权法和国际条约保护。如未经授权擅自复制或传播本软件（或本软件的任何部分）。将受到严历的民事和刑事制裁。并在法律许可的最大限度内受到起诉。";
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

/*
 * Shows a Stimulsoft report in a viewer window: the caller sets the report, the load handler hands
 * it to the viewer and refreshes it, and the viewer's close event closes the window.
 */
using Stimulsoft.Report;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wdfPrintPriew.xaml 的交互逻辑
    /// </summary>
    public partial class wdfPrintPriew : Window
    {
        public wdfPrintPriew()
        {
            InitializeComponent();
        }

        StiReport _myReport;

        /// <summary>
        /// Read only in the load handler, so set it before showing the window; later assignments
        /// never reach the viewer.
        /// </summary>
        public StiReport myReport
        {
            get { return _myReport; }
            set { _myReport = value; }
        }
        private void printPriew_Loaded(object sender, RoutedEventArgs e)
        {
            // A siteoforigin URI resolves against the application's launch folder, so the icon
            // file must sit there.
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            myview.Report = _myReport;
            myview.Refresh();
        }

        private void myview_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

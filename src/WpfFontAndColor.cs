/*
 * Shows a font chooser. On OK it sets ynOKbool true and packs the chosen family, size and weight
 * into getSetupStr as "family|size|weight". Cancel sets ynOKbool false and leaves getSetupStr
 * unset, and the caller reads both public fields after the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ColorFont;

namespace WpfMeltalorNew
{
    /// <summary> 
    /// wpfFontAndColor.xaml 的交互逻辑
    /// </summary>
    public partial class wpfFontAndColor : Window
    {
        public bool ynOKbool;
        public string getSetupStr;
        public wpfFontAndColor()
        {
            InitializeComponent();
        }
        
         
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {

            ynOKbool = true;


            String sFamily = colorFontChooser.SelectedFont.Family.ToString();
            String fW ="";
            String fS = colorFontChooser.SelectedFont.Size.ToString();

            String  fweight= colorFontChooser.SelectedFont.Weight.ToString();
        
            fW = fweight;
            // Weight names are folded: Normal, 290 and Light become Regular, SemiBold becomes
            // Bold, and any other name passes through unchanged. For example, Arial at size 12 and
            // weight Bold gives "Arial|12|Bold".
            if (fW.Trim() == "Normal" || fW.Trim() == "290" || fW.Trim() == "Light")
            {
                fW = "Regular";
            }
            if (fW.Trim() == "SemiBold")
            {
                fW = "Bold";
            }

            getSetupStr = sFamily + "|" + fS + "|" + fW;

            this.Close();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
             
            ynOKbool = false;
            this.Close();

        }
        private void wfontcolof_Loaded(object sender, RoutedEventArgs e)
        {
            Uri transtype1 = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = System.Windows.Media.Imaging.BitmapFrame.Create(transtype1);
        }
    }
}

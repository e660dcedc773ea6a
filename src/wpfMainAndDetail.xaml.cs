/*
 * A WPF window for editing a settings table in which each row pairs a main table with a detail
 * table and keeps a list of linked column pairs. On load it restores the saved window size,
 * creates the settings table if it is missing and fills grid cfg from it. Clicking a cfg row loads
 * the named main and detail tables into cfgMain and cfgDetail, both filtered on one shared value.
 * Right-clicking cfgDetail opens a menu whose OK button appends a "main-detail" column pair to the
 * selected cfg row. Nothing reaches the database until Save is clicked; closing the window stores
 * its size.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;


namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfMainAndDetail.xaml 的交互逻辑
    /// </summary>
    public partial class wpfMainAndDetail : Window
    {
        /// <summary>
        /// Serves as both the XmlFileEdit key for the saved window size and the name of the
        /// database table shown in cfg.
        /// </summary>
        public string tbName = "sys_MainAndDetail";
        public wpfMainAndDetail()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A siteoforigin URI resolves against the application's launch location, so the images
            // folder must sit beside the executable.
            this.Icon = BitmapFrame.Create(new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute));
            XmlFileEdit myx = new XmlFileEdit();
            myx.TableName = tbName;
            myx.ReadXmlFormSizeforWPF(this);
            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));

            DataEdit myD = new DataEdit();
            // The click and OK handlers read cfg columns 1, 2 and 3 as the main table, detail
            // table and link list, matching this column order after glID.
            if (myD.CheckExistsTable(tbName) == false)
            {
                myD.EditData("CREATE TABLE [dbo].[" + tbName + "]([glID] [int] IDENTITY(1,1) NOT NULL," +
                        "[glMainName] [varchar](50) NULL,[glDetailName] [varchar](50) NULL,[glList] [varchar](100) NULL," +
               "CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED([glID] ASC)" +
                "WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]" +
              ") ON [PRIMARY]", true);
            }
            myD.InsertDetail(tbName, false);
            myD.loadData(cfg, tbName, false);
            ((cfg.Columns[0])).HorizontalAlignment = HorizontalAlignment.Center;
            myD.TextAlignforWPF(cfg, tbName, false);
            myD.getShowChinesAndAutoColWith(tbName, cfg, false);
            myD.LoadTotalRow(cfg, tbName, false);
        }

        private void cfg_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataEdit myD = new DataEdit();
            String maintable = cfg[cfg.Selection.Row, 1].ToString();
            String detailtable = cfg[cfg.Selection.Row, 2].ToString();
            String FildName = myD.getTableFieldName(maintable);
            System.Data.DataTable myTable = new System.Data.DataTable();
            // Only the first row of the main table is fetched. Its value for the field returned by
            // getTableFieldName then filters both grids, so the detail table needs a field with
            // the same name.
            myTable = myD.getTable("select top 1 " + FildName + " from " + maintable);
            String mytiaojian;
            int i;
            if (myTable.Rows.Count == 1)
            {
                // Single quotes are doubled so the value stays inside the SQL string literal, e.g.
                // O'Neil becomes 'O''Neil'.
                mytiaojian = " where " + FildName + "='" + myTable.Rows[0][0].ToString().Replace("'", "''") + "'";
                myD.loadData(cfgMain, maintable, mytiaojian, true);
                myD.TextAlignforWPF(cfgMain, maintable, true);
                myD.getShowChinesAndAutoColWith(maintable, cfgMain, true);
                // Setting every column visible and autosizing it runs after
                // getShowChinesAndAutoColWith, so its result applies last.
                for (i = 0; i < cfgMain.Columns.Count; i++)
                {
                    cfgMain.Columns[i].Visible = true;
                    cfgMain.AutoSizeColumn(i, 1);
                }
                myD.loadData(cfgDetail, detailtable, mytiaojian, true);
                myD.TextAlignforWPF(cfgDetail, detailtable, true);
                myD.getShowChinesAndAutoColWith(detailtable, cfgDetail, true);
                for (i = 0; i < cfgDetail.Columns.Count; i++)
                {
                    cfgDetail.Columns[i].Visible = true;
                    cfgDetail.AutoSizeColumn(i, 1);
                }
            }
            else
            {
                // An empty main table still goes through the same loading steps, using a fixed
                // comparison value in place of a real key.
                mytiaojian = " where " + FildName + "='00000000'";
                myD.loadData(cfgMain, maintable, mytiaojian, true);
                myD.TextAlignforWPF(cfgMain, maintable, true);
                myD.getShowChinesAndAutoColWith(maintable, cfgMain, true);
                for (i = 0; i < cfgMain.Columns.Count; i++)
                {
                    cfgMain.Columns[i].Visible = true;
                    cfgMain.AutoSizeColumn(i, 1);
                }
                myD.loadData(cfgDetail, detailtable, mytiaojian, true);
                myD.TextAlignforWPF(cfgDetail, detailtable, true);
                myD.getShowChinesAndAutoColWith(detailtable, cfgDetail, true);
                for (i = 0; i < cfgDetail.Columns.Count; i++)
                {
                    cfgDetail.Columns[i].Visible = true;
                    cfgDetail.AutoSizeColumn(i, 1);
                }
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit myx = new XmlFileEdit();
            myx.TableName = tbName;
            // Saving here lets Window_Loaded restore the same size next time.
            myx.SaveXmlFormSizeforWPF(this);
        }

        private void cfgDetail_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The menu stays hidden until a cfg row has been clicked and cfgDetail has columns.
            if (this.cfgDetail == null || this.cfgDetail.Columns.Count == 0)
            {
                cm.Visibility = Visibility.Hidden;
            }
            else
            {
                cm.Visibility = Visibility.Visible;
            }
            // The detail column number comes from the current selection; the main column number is
            // typed in by the user.
            detailCol.Text = cfgDetail.Selection.Column2.ToString();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            String tishi;
            // Only the main column is checked because the detail column is filled in automatically
            // on right-click.
            if (mainCol.Text.Trim().Length == 0)
            {
                tishi = "没有输入主表列数，设置失败！";
                MessageBox.Show(tishi, "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // Column 3 holds comma-separated pairs. Starting empty, main 2 with detail 5 gives
            // "2-5", and then 3 with 1 gives "2-5,3-1". This changes only the grid until Save.
            if (cfg[cfg.Selection.Row, 3].ToString().Trim().Length == 0)
                cfg[cfg.Selection.Row, 3] = mainCol.Text + "-" + detailCol.Text;
            else
                cfg[cfg.Selection.Row, 3] = cfg[cfg.Selection.Row, 3] + "," + mainCol.Text + "-" + detailCol.Text;

            cm.IsOpen = false;
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty grid is not saved.
            if (cfg.Rows.Count <= 0) return;
            DataEdit myD = new DataEdit();
            myD.SaveData(cfg, "sys_MainAndDetail", true, false, false);
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

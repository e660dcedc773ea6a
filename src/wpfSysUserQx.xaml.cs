/*
 * Lets the user pick an operator from a read-only grid filled from sys_UserInfo and switch that
 * operator's permission rows in sys_User_qxSetup on or off through a list of checkboxes.
 * Window_Loaded fills the grid, selects the first row and calls updateuserinfo. Each grid click
 * does the same for the clicked row and keeps its UserID column in curygid. updateuserinfo tops up
 * the operator's rows from the master table sys_User_qxList, then rebuilds chk_list in qxid order.
 * Saving matches each checkbox by index to the qxid at the same index in getqxid_list, so both
 * lists must keep the same qxid order and length.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using C1.WPF.FlexGrid;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfSysUserQx.xaml 的交互逻辑
    /// </summary>
    public partial class wpfSysUserQx : Window
    {
        /// <summary>
        /// UserID (grid column 1) of the operator whose permissions are on screen. It is set on
        /// load and on each grid click, and tSave_Click reads it to find the rows to update.
        /// </summary>
        private int curygid;
        public wpfSysUserQx()
        {
            InitializeComponent();
        }

        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A siteoforigin pack URI resolves against the application's launch location, so the
            // icon and button images are read from an images folder beside the program, not from
            // embedded resources.
            this.Icon = System.Windows.Media.Imaging.BitmapFrame.Create(new System.Uri("pack://siteoforigin:,,,/images/lm.ico")); 
            XmlFileEdit xword = new XmlFileEdit();
            xword.TableName = "sys_User_qxSetup";
            // The window size is restored here under the key sys_User_qxSetup, and
            // wsysuserqx_Closing saves it under the same key.
            xword.ReadXmlFormSizeforWPF(this);
            isave.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            iexit.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            // Read-only so that a click only selects a row; the cell values are never edited here.
            cfg.IsReadOnly = true;
            loaddata();
            // This is skipped when loaddata found no operators and has already closed the window.
            if (cfg.Rows.Count > 0)
            {
                cfg.SelectedIndex = 0;
                // Column 1 holds UserID because the query in loaddata selects usID, UserID,
                // WorkerID, UserName in that order.
                curygid = Convert.ToInt32(cfg[cfg.Selection.Row, 1].ToString());
                updateuserinfo(curygid);
            }
        }




        private void loaddata()
        {
            DataTable tb = new DataTable();
            DataEdit det = new DataEdit();
            det = new DataEdit();
            // The column order of this query is relied on by index in getcfgdata, cfg_Click and
            // tSave_Click.
            tb = det.getTable("select usID,UserID,WorkerID,UserName from sys_UserInfo");
            if (tb.Rows.Count > 0)
            {
                getcfgdata(tb);
            }
            else
            {
                // With no operators there is nothing to assign permissions to, so the window
                // closes right after the message.
                MessageBox.Show("还没有添加操作员信息，请添加后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                this.Close();
            }
        }

        private void getcfgdata(DataTable tb)
        {
            // The grid stays hidden while it is bound and its columns are set up, and is shown
            // again once that is done.
            cfg.Visibility = Visibility.Hidden;
            cfg.ItemsSource = tb.DefaultView;
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                cfg[i, 0] = i.ToString();
                cfg.Rows[i].Height = 23;
            }
            for (int j = 0; j < tb.Columns.Count; j++)
            {
                cfg.Columns[j].VerticalAlignment = VerticalAlignment.Center;

            }
            cfg.Rows[0].Height = 23;
            // usID and UserID are hidden from view, but UserID is still read from column 1 by
            // index elsewhere.
            cfg.Columns[0].Visible = false;
            cfg.Columns[1].Visible = false;
            cfg.Columns[2].Header = "登录编号";
            cfg.Columns[2].Width = new GridLength(79);
            cfg.Columns[3].Header = "员工姓名";
            cfg.Columns[3].Width = new GridLength(91);
            cfg.Visibility = Visibility.Visible;
        }

        private void wsysuserqx_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit xword = new XmlFileEdit();
            xword.TableName = "sys_User_qxSetup";
            xword.SaveXmlFormSizeforWPF(this);
        }

        private void cfg_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The guard keeps an empty grid from being indexed by its selected row.
            if (cfg.Rows.Count > 0)
            {
                curygid = Convert.ToInt32(cfg[cfg.Selection.Row, 1].ToString());
                updateuserinfo(curygid);
            }

        }




        
        /// <summary>
        /// Counts every row in the master permission list, which is the number of permissions each
        /// operator should have.
        /// </summary>
        private int getsoureNumber()
        {
            DataEdit det = new DataEdit();
            DataTable tb = new DataTable();
            tb = det.getTable("select * from sys_User_qxList");
            return tb.Rows.Count;
         }

        /// <summary>
        /// Counts how many setup rows the given operator already has.
        /// </summary>
        private int getqxNumber(int ydid)
        {
            DataEdit det = new DataEdit();
            DataTable tb = new DataTable();
            tb = det.getTable("select * from sys_User_qxSetup where UserID="+ydid);
            return tb.Rows.Count;
        }

        /// <summary>
        /// Makes sure the operator has one setup row per master permission, then rebuilds the
        /// checkbox list from the operator's rows. With no rows, the whole master list is copied.
        /// With fewer rows, only the missing tail is copied. With an equal or greater count, the
        /// rows are only loaded.
        /// </summary>
        private void updateuserinfo(int ygid)
        {
            DataEdit det = new DataEdit();
            DataTable tb = new DataTable();
            // Only whether at least one row exists matters here. It chooses between topping up or
            // loading the existing rows and seeding every row from the master list.
            tb = det.getTable("select top 1 qxid from sys_User_qxSetup where UserID=" + ygid);
            int qxzs = getsoureNumber();
            int qxshuju = getqxNumber(ygid);
            if (tb.Rows.Count > 0)
            {
                if (qxzs > qxshuju)
                {
                    det = new DataEdit();
                    // Every master row's UserID is set to this operator so that the insert…select
                    // below copies that UserID into the new setup rows. This means the master
                    // table is rewritten each time a user is seeded or topped up.
                    det.EditData("update sys_User_qxList set UserID=" + ygid, true);
                    tb = new DataTable();
                    tb = det.getTable("select qxid, xmName,xmShowName,ynbool from sys_User_qxList order by qxid");
                    // Example: the master list has 10 rows and the operator has 7. Then i runs 7,
                    // 8, 9 and copies the master rows at positions 7–9 in qxid order. This assumes
                    // the existing 7 rows match the first 7 master rows.
                    for (int i = qxshuju; i < tb.Rows.Count; i++)
                    {
                        det = new DataEdit();
                        det.EditData("insert into sys_User_qxSetup(UserID,xmName,xmShowName,ynbool)  select UserID,xmName,xmShowName,ynbool from sys_User_qxList where qxid=" + Convert.ToInt32(tb.Rows[i][0].ToString()), true);
                    }
                    if (this.chk_list.Items.Count > 0)
                    {
                        this.chk_list.Items.Clear();
                    }
                    tb = new DataTable();
                    // The rows are reloaded in qxid order, the same order getqxid_list returns,
                    // which tSave_Click depends on to map checkboxes to rows.
                    tb = det.getTable("select xmName,xmShowName,ynbool from sys_User_qxSetup where UserID=" + ygid + " order by qxid");

                    CheckBox ch = null;
                    for (int i = 0; i < tb.Rows.Count; i++)
                    {
                        ch = new CheckBox();
                        ch.Name = tb.Rows[i].ItemArray[0].ToString();
                        // ynbool is compared as text, ignoring case. A boolean column gives "True"
                        // or "False". Any other value, including an empty string, leaves the box
                        // unchecked.
                        if (tb.Rows[i].ItemArray[2].ToString().ToLower() == "true")
                        {
                            ch.IsChecked = true;
                        }
                        else
                        {
                            ch.IsChecked = false;
                        }
                        ch.Content = tb.Rows[i]["xmShowName"].ToString();
                        this.chk_list.Items.Add(ch);
                    }
                }
                else
                {
                    tb = new DataTable();
                    // The operator already has at least as many rows as the master list, so
                    // nothing is copied; every row the operator has is shown.
                    tb = det.getTable("select xmName,xmShowName,ynbool from sys_User_qxSetup where UserID=" + ygid + " order by qxid");
                    if (this.chk_list.Items.Count > 0)
                    {
                        this.chk_list.Items.Clear();
                    }
                    CheckBox ch = null;
                    for (int i = 0; i < tb.Rows.Count; i++)
                    {
                        ch = new CheckBox();
                        ch.Name = tb.Rows[i].ItemArray[0].ToString();
                        if (tb.Rows[i].ItemArray[2].ToString().ToLower() == "true")
                        {
                            ch.IsChecked = true;
                        }
                        else
                        {
                            ch.IsChecked = false;
                        }
                        ch.Content = tb.Rows[i]["xmShowName"].ToString();
                        this.chk_list.Items.Add(ch);
                    }
                }
                
            }
            else
            {
                det = new DataEdit();
                // Same UserID stamping as above, but followed by copying the whole master list,
                // because the operator has no setup rows yet.
                det.EditData("update sys_User_qxList set UserID=" + ygid, true);
                det = new DataEdit();
                det.EditData("insert into sys_User_qxSetup(UserID,xmName,xmShowName,ynbool)  select UserID,xmName,xmShowName,ynbool from sys_User_qxList", true);
                tb = new DataTable();
                tb = det.getTable("select xmName,xmShowName,ynbool from sys_User_qxSetup where UserID=" + ygid + " order by qxid");
                if (this.chk_list.Items.Count > 0)
                {
                    this.chk_list.Items.Clear();
                }
                CheckBox ch = null;
                for (int i = 0; i < tb.Rows.Count; i++)
                {
                    ch = new CheckBox();
                    ch.Name = tb.Rows[i].ItemArray[0].ToString();
                    ch.Content = tb.Rows[i]["xmShowName"].ToString();
                    if (tb.Rows[i].ItemArray[2].ToString().ToLower() == "true")
                    {
                        ch.IsChecked = true;
                    }
                    else
                    {
                        ch.IsChecked = false;
                    }
                    this.chk_list.Items.Add(ch);
                }
            }
        }

        /// <summary>
        /// Only the on-screen boxes change; nothing is stored until tSave_Click runs.
        /// </summary>
        private void AllSelected_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ch=null;
            for (int i = 0; i < this.chk_list.Items.Count; i++)
            {
                ch = new CheckBox();
                ch = (CheckBox)this.chk_list.Items[i];
                ch.IsChecked = true;
            }
        }

        private void AllCancel_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ch = null;
            for (int i = 0; i < this.chk_list.Items.Count; i++)
            {
                ch = new CheckBox();
                ch = (CheckBox)this.chk_list.Items[i];
                ch.IsChecked = false;
            }
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit det = new DataEdit();
            // If diagsult returns false for "Save", nothing is written.
            if (!det.diagsult("Save"))
            {
                return;
            }
            CheckBox ch = null;
            int ydbl;
            for (int i = 0; i < this.chk_list.Items.Count; i++)
            {
                ch = new CheckBox();
                ch = (CheckBox)this.chk_list.Items[i];
                if (ch.IsChecked == true)
                {
                    ydbl = 1;
                }
                else
                {
                    ydbl = 0;
                }
                det = new DataEdit();
                ArrayList plist = new ArrayList();
                // Checkbox i is mapped to the i-th qxid of the current operator. For example, the
                // third box updates the row whose qxid is plist[2]. Both lists come from the same
                // UserID in qxid order.
                plist = getqxid_list(curygid);
                det.EditData("update sys_User_qxSetup set ynbool=" + ydbl + " where qxid=" + Convert.ToInt32(plist[i].ToString()), true);

            }
            // Column 3 is UserName, so the message names the operator selected in the grid.
            MessageBox.Show("操作员【" + cfg[cfg.Selection.Row,3].ToString() + "】权限设置成功！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);

        }
        /// <summary>
        /// Returns the operator's qxid values as strings in ascending qxid order, matching the
        /// order in which updateuserinfo adds checkboxes to chk_list.
        /// </summary>
        private ArrayList getqxid_list(int ygid)
        {
            ArrayList list = new ArrayList();
            DataEdit det = new DataEdit();
            DataTable tb = new DataTable();
            tb = det.getTable("select qxid from sys_User_qxSetup where UserID=" + ygid + " order by qxid");
            for (int i = 0; i < tb.Rows.Count; i++)
            {
                list.Add(tb.Rows[i][0].ToString());
            }
            return list;
        }

    }
}

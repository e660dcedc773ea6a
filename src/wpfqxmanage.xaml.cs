/*
 * Window for maintaining the rows of the table named by tbName in a C1 FlexGrid, driven from a
 * toolbar and a menu. On load it restores the window size, creates a two-column table if none
 * exists, then fills, aligns and sizes the grid through DataEdit and shows the row count; closing
 * saves the size under the same table name. Save, delete, export, print, preview and settings each
 * first call DataEdit.diagsult with an action name and stop when it returns false. Menu handlers
 * forward to the toolbar handlers with null arguments, which those handlers never read.
 */
using C1.WPF.FlexGrid;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfMeltalorNew
{
    public partial class wpfQxManage : System.Windows.Window
    {
        /// <summary>
        /// Every step keys off this name: the stored window size, the table check and creation,
        /// grid loading, printing and page setup, so it must be set before the window loads.
        /// </summary>
        public string tbName = "sys_User_qxList";
        public wpfQxManage()
        {
            InitializeComponent();
        }

        private void wuserinfo_Loaded(object sender, RoutedEventArgs e)
        {
            // The site-of-origin pack URIs resolve against the application's launch location, so
            // the images folder must sit beside the running program.
            this.Icon = (ImageSource)System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(
                "pack://siteoforigin:,,,/" + "images/lm.ico", UriKind.RelativeOrAbsolute));

            //读取窗口大小
            XmlFileEdit m_xml = new XmlFileEdit();
            // Closing saves the size with the same TableName, so the two must match for the size
            // to come back.
            m_xml.TableName = tbName;
            m_xml.ReadXmlFormSizeforWPF(this);

            isave.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            idelete.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            iSigne.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSinge.Image.png", UriKind.Absolute));
            ipagesetup.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintSetupHS.png", UriKind.Absolute));
            iprint.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsPrint.Image.png", UriKind.Absolute));
            iprintperive.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/PrintPreviewHS.png", UriKind.Absolute));
            isetup.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/PropertiesHS.png", UriKind.Absolute));
            iexcel.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/excel.png", UriKind.Absolute));
            iexit.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));

            // Turned on before loading, so the grid keeps a row for entering new data; the delete
            // guard and the status-bar count both allow for that row.
            cfg.AllowAddNew = true;

            //添加或删除权限判断
            if (StartValue.ManageType < 9)
            {               
                // Operators whose ManageType is below 9 lose the tsSinge button and its separator,
                // so only level 9 and above can reach tsSinge_Click from the toolbar.
                toobar1.Items.Remove(tsSinge); toobar1.Items.Remove(toolStripSeparator5);               
            }

            //判断表是否存在
            DataEdit MyEditData = new DataEdit();
            // When the table is missing it is created with an int primary key testID and a
            // testName of up to 50 characters.
            if (!MyEditData.CheckExistsTable(tbName))
            {
                String strsql = "CREATE TABLE [dbo].[" + tbName + "]([testID] [int] NOT NULL,[testName] [varchar](50) NULL,CONSTRAINT [PK_" + tbName + "] PRIMARY KEY CLUSTERED"+
                                "([testID] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]) ON [PRIMARY]";
                MyEditData.EditData(strsql, true); 
                
            }
            // Runs on every load, after the table is known to exist.
            MyEditData.InsertDetail(tbName, false);

            //取系统值 
            MyEditData.sysStupValue(tbName);
            //加载数据
            MyEditData.loadData(cfg, tbName, false);

            // Only the first column is centred here; the other alignments come from
            // TextAlignforWPF.
            cfg.Columns[0].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            //文本对齐
            MyEditData.TextAlignforWPF(cfg, tbName, false);
            // Runs after TextAlignforWPF because each header copies its column's alignment; called
            // earlier, the headers would keep the old alignment.
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                cfg.AutoSizeColumn(i, 1);
                cfg.Columns[i].HeaderHorizontalAlignment = cfg.Columns[i].HorizontalAlignment;
            }
            MyEditData.LoadTotalRow(cfg, tbName, false);

            //状态栏显示

            tsInfo.Text = "共有" + (cfg.Rows.Count - 1).ToString() + "条数据！";
        }

        /// <summary>
        /// Closing this way still raises Closing, so the window size is saved.
        /// </summary>
        private void tExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void tsSinge_Click(object sender, RoutedEventArgs e)
        {
            wpfTableSinge m_set = new wpfTableSinge();
            m_set.tbName = tbName;
            m_set.ShowDialog();
        }

        private void wuserinfo_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit m_xml = new XmlFileEdit();
            m_xml.TableName = tbName;
            m_xml.SaveXmlFormSizeforWPF(this);
        }

        /// <summary>
        /// The wait cursor covers the time the modal dialog is open and is reset once it returns.
        /// </summary>
        private void tPageSetup_Click(object sender, RoutedEventArgs e)
        {
            wpfPageSetup m_pageset = new wpfPageSetup();
            this.Cursor = System.Windows.Input.Cursors.Wait;
            m_pageset.TableName = tbName;
            m_pageset.ShowDialog();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void tsetup_Click(object sender, RoutedEventArgs e)
        {
            DataEdit m_data = new DataEdit();
            // Opens the settings dialog for this table only after the FileSetup check passes.
            if (!(m_data.diagsult("FileSetup")))
            {
                return;
            }
            wpfSysSetup0 m_set1 = new wpfSysSetup0();
            m_set1.TableName = tbName;
            m_set1.ShowDialog();
        }

        private void tExcel_Click(object sender, RoutedEventArgs e)
        {
            DataEdit m_data = new DataEdit();
            if (!(m_data.diagsult("OutExcel")))
            {
                return;
            }

            // The message asks for data to be added before exporting.
            if (cfg.Rows.Count==0)
            {
                MessageBox.Show("没有数据可导出，请增加数据后继续！", "提示", MessageBoxButton.OK,MessageBoxImage.Information);
                return;
            }
            ExcelOut m_exc = new ExcelOut();
            // The window title is passed to the export as well as the grid.
            m_exc.ExcelOut_C1FlexGridforwpf(cfg, false,Title);
        }

        private void tPrintPerive_Click(object sender, RoutedEventArgs e)
        {
            DataEdit m_data = new DataEdit();
            if (!(m_data.diagsult("Print")))
            {
                return;
            }
            ReportPrint m_pri = new ReportPrint();
            m_pri.TableName = tbName;
            //检查当前表有无打印数据
            if (m_pri.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            // The table's data set is fetched fresh and passed with the grid; the title serves as
            // both report name and heading, and the last line names the current operator.
            m_data = new DataEdit(); DataSet m_ds10 = new DataSet();
            m_ds10 = m_data.dstbName(tbName, false);
            m_pri.PrintPreview(this.Title, cfg, m_ds10, this.Title, "操作员:" + StartValue.TrueName, false);
        }

        private void tPrint_Click(object sender, RoutedEventArgs e)
        {
            DataEdit m_data = new DataEdit();
            if (!(m_data.diagsult("Print")))
            {
                return;
            }
            ReportPrint m_pri = new ReportPrint();
            m_pri.TableName = tbName;
            //检查当前表有无打印数据
            if (m_pri.GetPageData("打印机名称").Trim().Length == 0)
            {
                tPageSetup_Click(null, null);
            }
            m_data = new DataEdit(); DataSet m_ds10 = new DataSet();
            m_ds10 = m_data.dstbName(tbName, false);
            m_pri.Print(this.Title, cfg,m_ds10, this.Title, "操作员:" + StartValue.TrueName, false);
        }

        private void tDelete_Click(object sender, RoutedEventArgs e)
        {
            // With a new-entry row present, one grid row means no data, e.g. a table with no saved
            // rows still shows that single row.
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count ==1) return;
            }
            else
            {
                if (cfg.Rows.Count == 0) return;
            }

            // A selected row with an empty first cell, such as the new-entry row, has nothing to
            // delete.
            if (cfg[cfg.Selection.Row, 0] == null) return;
            DataEdit m_data = new DataEdit();
            if (!(m_data.diagsult("Delete")))
            {
                return;
            }
            m_data = new DataEdit();
            m_data.DeleteDate(cfg, tbName, "", "");
            tsInfo.Text = "共有" + cfg.Rows.Count.ToString() + "条数据！";
        }

        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            DataEdit m_date = new DataEdit();
            if (!(m_date.diagsult("Save")))
            {
                return;
            }
            m_date = new DataEdit();
            m_date.SaveData(cfg, tbName, false, false, false);
            tsInfo.Text = "共有" + cfg.Rows.Count.ToString() + "条数据！";
        }

        private void mSave_Click(object sender, RoutedEventArgs e)
        {
            tSave_Click(null, null);
        }

        private void mDelete_Click(object sender, RoutedEventArgs e)
        {
            tDelete_Click(null, null);
        }

        private void mpageSetup_Click(object sender, RoutedEventArgs e)
        {
            tPageSetup_Click(null, null);
        }

        private void mPrint_Click(object sender, RoutedEventArgs e)
        {
            tPrint_Click(null, null);
        }

        private void mPrintPriew_Click(object sender, RoutedEventArgs e)
        {
            tPrintPerive_Click(null, null);
        }

        private void msysSetup_Click(object sender, RoutedEventArgs e)
        {
            tsetup_Click(null, null);
        }

        /// <summary>
        /// Refresh reruns the whole load sequence, including reading the window size and reloading
        /// the grid from the table.
        /// </summary>
        private void mupdate_Click(object sender, RoutedEventArgs e)
        {
            // Loaded does not read its arguments, so passing nulls is enough.
            wuserinfo_Loaded(null, null);//更新
        }        

        private void cfg_BeginningEdit(object sender, CellEditEventArgs e)
        {
            
        }
    }
}

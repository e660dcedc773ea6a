/*
 * Shows a sales summary report with filters in a WPF window. On load it restores the saved window
 * size, loads or regenerates the report template, sets the default date range and fills five
 * filter combo boxes from base tables. The preview button builds a WHERE fragment and caption text
 * from those filters, adds them to the SQL stored for the report, then compiles and renders the
 * report into stiView. tbName, rep and repID are shared between loading and preview, so
 * loadReportFile must run before any preview.
 */
using C1.WPF.FlexGrid;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    /// <summary>
    /// XS_Count.xaml 的交互逻辑
    /// </summary>
    public partial class XS_Count : Window
    {
        #region 字段属性事件定义
        /// <summary>
        /// Set from the window's Name on load; it is the key for the saved window size and for the
        /// InsertIntoQxlist registration.
        /// </summary>
        public string tbName;
        /// <summary>
        /// Filled only by loadReportFile and rebuilt by btnFind_Click; while no published template
        /// is loaded it holds no data sources, which btnFind_Click checks.
        /// </summary>
        StiReport rep = new StiReport();
        /// <summary>
        /// Taken from sys_ReportData on load and used to fetch this report's stored SQL parts from
        /// sys_ReportData1.
        /// </summary>
        int repID;//datagrid中的当前报表ID数据
        #endregion

        #region 构造方法
        public XS_Count()
        {
            InitializeComponent();

        }
        #endregion

        #region 窗体Load设置
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //获取当前窗体名称
            tbName = this.Name;
            // The window stays disabled until every load step below has finished, so filters and
            // buttons can't be used half-filled.
            this.IsEnabled = false;
             Uri uri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(uri);
            //读取窗体大小
            new XmlFileEdit { TableName = tbName }.ReadXmlFormSizeforWPF(this);
            loadReportFile();
            //默认起始,终止日期
            beginDate.Text = DateTimeManger.GetMonthFirstDay();
            endDate.Text = DateTime.Now.ToShortDateString();
            loadjxsinfo();
            loadxsyinfo();
            loadjswayinfo();
            loadcpinfo();
            loadpqinfo();
            DataEdit de = new DataEdit();
            de.InsertIntoQxlist(tbName, Title);
            this.IsEnabled = true;
        }
        #endregion

        #region 窗体Closing事件
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            new XmlFileEdit { TableName = tbName }.SaveXmlFormSizeforWPF(this);
        }
        #endregion
      

        #region 读取经销商信息
        /// <summary>
        /// Each combo keeps the ID column as its selected value and shows the name column, so
        /// getfindSql reads IDs and getfindText reads names from the same row.
        /// </summary>
        private void loadjxsinfo()
        {
            DataEdit de = new DataEdit();
            DataTable qxlist = de.getTable("select jxsID,jxsName from base_jxsinfo order by jxsName");
            com_jxsID.ItemsSource = qxlist.DefaultView; //设置下拉框检索的源            
            com_jxsID.SelectedValuePath = qxlist.Columns[0].ColumnName; //设置检索后获取的值         
            com_jxsID.DisplayMemberPath = qxlist.Columns[1].ColumnName;
        }
        #endregion

        #region 读取销售员信息
        private void loadxsyinfo()
        {
            DataEdit de = new DataEdit();
            DataTable qxlist = de.getTable("select xsyID,xsyName from base_xsyinfo order by xsyName");
            com_xsyID.ItemsSource = qxlist.DefaultView; //设置下拉框检索的源            
            com_xsyID.SelectedValuePath = qxlist.Columns[0].ColumnName; //设置检索后获取的值         
            com_xsyID.DisplayMemberPath = qxlist.Columns[1].ColumnName;
        }
        #endregion

        #region 读取结算方式
        /// <summary>
        /// Unlike the other lookups this query has no ORDER BY, so the list order is whatever the
        /// database returns.
        /// </summary>
        private void loadjswayinfo()
        {
            DataEdit de = new DataEdit();
            DataTable qxlist = de.getTable("select jsID,jsName from base_jsway");
            com_jsway.ItemsSource = qxlist.DefaultView; //设置下拉框检索的源            
            com_jsway.SelectedValuePath = qxlist.Columns[0].ColumnName; //设置检索后获取的值         
            com_jsway.DisplayMemberPath = qxlist.Columns[1].ColumnName;
        }
        #endregion

        #region 读取产品信息
        private void loadcpinfo()
        {
            DataEdit de = new DataEdit();
            DataTable qxlist = de.getTable("select cpID,cpName from base_cpinfo order by cpName");
            com_cpID.ItemsSource = qxlist.DefaultView; //设置下拉框检索的源            
            com_cpID.SelectedValuePath = qxlist.Columns[0].ColumnName; //设置检索后获取的值         
            com_cpID.DisplayMemberPath = qxlist.Columns[1].ColumnName;
        }
        #endregion

        #region 读取片区信息
        private void loadpqinfo()
        {
            DataEdit de = new DataEdit();
            DataTable qxlist = de.getTable("select pqID,pqName from base_pqinfo order by pqName");
            com_pqID.ItemsSource = qxlist.DefaultView; //设置下拉框检索的源            
            com_pqID.SelectedValuePath = qxlist.Columns[0].ColumnName; //设置检索后获取的值         
            com_pqID.DisplayMemberPath = qxlist.Columns[1].ColumnName;
        }
        #endregion

        #region 新预览区域
        private void stiView_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// When the template is published, the .mrt file under data is recreated from the database
        /// if it is missing or older than the stored UpdateTime, and is then loaded into rep. When
        /// it is unpublished, only a message is shown and rep stays empty.
        /// </summary>
        private void loadReportFile()
        {
            DataEdit de = new DataEdit();
            //报表名称
            string rptN = "XS_Count";//当前报表名
            //生成当前报表mrt文件
            string s = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\data\" + rptN + ".mrt";
            //该表是否已经存在
            if (!de.ynReportNamebool(rptN))
            {
                //不存在表，则新建默认表
                de.WriteReportFiel(s, true, this.tbName, rptN, Title, StartValue.TrueName);
            }
            //读取报表ID值
            repID = Convert.ToInt32(de.GetAllInfo("select repID from sys_ReportData where ReportName='" + rptN + "'"));
            {
                //判断当前表用户是否已经编辑
                if (de.ynFaBubool(rptN))
                {
                    //判断文件是否存在
                    if (System.IO.File.Exists(s))
                    {
                        //读取该文件更新时间
                        string t = de.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + rptN + "'");
                        // The database time beats the file only when strictly later; equal times
                        // keep the existing file.
                        DateTime T = Convert.ToDateTime(t);
                        //读取已有文件的更新时间
                        System.IO.FileInfo file = new System.IO.FileInfo(s);
                        DateTime LastWriteTime = file.LastWriteTime;
                        if (T > LastWriteTime)
                        {
                            //如果数据库表设计时间大于已有文件时间，则覆盖已有文件
                            System.IO.File.Delete(s);
                            //重新读取表并加载
                            de.ReadAndCrearReportFile(rptN);
                        }
                        //加载报表
                        rep.Load(s);
                    }
                    else
                    {
                        //重新读取表并加载
                        de.ReadAndCrearReportFile(rptN);
                        rep.Load(s);
                    }
                }
                else
                {
                    // rep is not loaded on this branch, so btnFind_Click later finds no data
                    // sources and repeats this message.
                    MessageBox.Show("用户自定报表还未发布，请联系管理员！","提示",MessageBoxButton.OK,MessageBoxImage.Asterisk);
                }
            }
        }

        
        #endregion

        #region 预览
        /// <summary>
        /// Uses data source 0 as the main query and 1 as the sub query. Both get the same filter,
        /// then ORDER BY on the main and GROUP BY on the sub, so the stored SQL must already end
        /// inside a WHERE clause that the leading " and" can join.
        /// </summary>
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            if (rep.DataSources.Count == 0)
            {
                MessageBox.Show("用户自定报表还未发布，请联系管理员！","提示",MessageBoxButton.OK,MessageBoxImage.Asterisk);
                return;
            }
            DataEdit de = new DataEdit();
            //获取当前报表对应的主报表中所有设计数据-带参数的总数据显示
            string mainSql = de.GetAllInfo("select SqlCommand from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=0");
            //获取当前报表对应的子报表中所有设计数据-带参数的总数据显示
            string subSql = de.GetAllInfo("select SqlCommand from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=1");
            //子报表再有groupby字段情况
            string subGroup = de.GetAllInfo("select GroupByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=1");
            //主报表的orderby情况
            string mainOrder = de.GetAllInfo("select OrderByText from sys_ReportData1 where repID=" + repID + " and SqlcommandNo=0");
            //得到查询sql语句
            string findsql = getfindSql();
            //查询语句重组
            ((StiSqlSource)rep.DataSources[0]).SqlCommand = mainSql + findsql + " " + mainOrder;
            ((StiSqlSource)rep.DataSources[1]).SqlCommand = subSql + findsql + " " + subGroup;
            ((StiSqlDatabase)rep.Dictionary.Databases[0]).ConnectionString = de.myConnString();
            // The viewer is detached before the report is recompiled and rendered, then given the
            // new render.
            stiView.Report = null;
            //重新组合报表条件文本
            ((StiText)((StiContainer)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtFind"]).Text = getfindText();
            ((StiText)((StiContainer)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtTitle"]).Text = de.ReadCompanyInfo("CompanyName") + Title;
            // The template must contain Page1 with PageHeaderBand1 holding txtFind and txtTitle;
            // the casts fail if any of them is missing.
            rep.Compile();
            rep.RenderWithWpf();
            stiView.Report = rep;
        }
        #endregion

        #region 由主哪些条件构造出Sql，str--->string
        /// <summary>
        /// Builds a string of " and ..." conditions on aliases a, b and c that the stored queries
        /// must define. For example, dealer 7 and product 12 selected add " and a.jxsID=7 and
        /// b.cpID=12" after the date range.
        /// </summary>
        private string getfindSql()
        {
            //起始日期，终止日期
            string findsql = " and a.DjDateTime>='" + beginDate.Text.Replace("'", "''") + " 00:00:00' and a.DjDateTime<='" + endDate.Text.Replace("'", "''") + " 23:59:59'";
            //开始构造条件
            int jxsid;
            // A combo with nothing selected adds no condition, so that filter covers all rows.
            if (com_jxsID.SelectedValue != null)
            {
                jxsid = Convert.ToInt32(com_jxsID.SelectedValue.ToString());
                findsql = findsql + " and a.jxsID=" + jxsid;
            }
            int xsyid;
            if (com_xsyID.SelectedValue != null)
            {
                xsyid = Convert.ToInt32(com_xsyID.SelectedValue.ToString());
                findsql = findsql + " and a.xsyID=" + xsyid;
            }
            int jsid;
            if (com_jsway.SelectedValue != null)
            {
                jsid = Convert.ToInt32(com_jsway.SelectedValue.ToString());
                findsql = findsql + " and a.jsID=" + jsid;
            }
            int cpid;
            if (com_cpID.SelectedValue != null)
            {
                cpid = Convert.ToInt32(com_cpID.SelectedValue.ToString());
                findsql = findsql + " and b.cpID=" + cpid;
            }
            if (com_pqID.SelectedValue != null)
            {
                findsql = findsql + " and c.pqID=" + Convert.ToInt32(com_pqID.SelectedValue.ToString()); ;
            }
            // Checking IsChecked against false lets an unset (null) box count as included,
            // matching getfindText.
            if (cb_djch.IsChecked == false)
            {
                // Excludes both reversal vouchers and the original sales that a reversal points to
                // through oldxsID.
                findsql = findsql + @" and a.xsID not in (select xsID from ProductXS where xsWay='单据冲红' or xsID in (select oldxsID from ProductXS where ProductXS.xsWay='单据冲红'))";
            }
            return findsql;
        }
        #endregion

        #region 由指定的查询条件构造文本
        /// <summary>
        /// 由指定的查询条件构造文本
        /// </summary>
        /// <returns></returns>
        private string getfindText()
        {
            // Builds the caption shown in txtFind, listing only the filters that getfindSql also
            // applied.
            string findtext = "销售日期:" + beginDate.Text + "至" + endDate.Text;
            string str = "";
            System.Data.DataRowView dr = null;
            if (com_jxsID.SelectedValue != null)
            {
                // SelectedItem is the DataRowView bound by the load methods, so the column names
                // here must match their SELECT lists.
                dr = com_jxsID.SelectedItem as System.Data.DataRowView;
                str = dr["jxsName"].ToString();
                findtext = findtext + "  经销商:" + str;
            }
            if (com_xsyID.SelectedValue != null)
            {
                dr = com_xsyID.SelectedItem as System.Data.DataRowView;
                str = dr["xsyName"].ToString();
                findtext = findtext + "  销售员:" + str;
            }
            if (com_jsway.SelectedValue != null)
            {
                dr = com_jsway.SelectedItem as System.Data.DataRowView;
                str = dr["jsName"].ToString();
                findtext = findtext + "  结算方式:" + str;
            }
            if (com_cpID.SelectedValue != null)
            {
                dr = com_cpID.SelectedItem as System.Data.DataRowView;
                str = dr["cpName"].ToString();
                findtext = findtext + "  产品名称:" + str;
            }
            if (com_pqID.SelectedValue != null)
            {
                dr = com_pqID.SelectedItem as System.Data.DataRowView;
                str = dr["pqName"].ToString();
                findtext = findtext + "  片区:" + str;
            }
            if (cb_djch.IsChecked == false)
                findtext = findtext + "  包括单据冲红:否";
            else
                findtext = findtext + "  包括单据冲红:是";
            return findtext;
        }
        #endregion

    }
}

/*
 * Shows a user-defined Stimulsoft report in a WPF window, with a one-row FlexGrid where the user
 * types the query conditions. On load the window restores its saved size, makes sure the .mrt
 * template under the data folder exists and is not older than the database's UpdateTime, and reads
 * repID. repID then selects the sys_MyReport field rows that define the grid's columns, types,
 * headers and starting values. The find button checks the dates, turns each grid cell into an "@"
 * report variable (exact, or wrapped in % for a fuzzy match), fills the header texts, then
 * compiles and renders the shared StiReport into the viewer.
 */
using C1.WPF.FlexGrid;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfMyReport.xaml 的交互逻辑
    /// </summary>
    public partial class wpfMyReport : Window
    {
        public string tbName;  //表命，通过调用进来的窗口（如券发行）重命名后对数据库进行操作
        /// <summary>
        /// Holds dttbSigne, the single-row table whose columns come from the sys_MyReport field
        /// rows and whose one row is the editable condition row bound to cfg.
        /// </summary>
        private DataSet dstbSigne;
        private DataTable dttbSigne;
        /// <summary>
        /// Loaded once by loadReportFile and reused by every search, which overwrites its
        /// variables, SQL, connection and header texts before compiling again.
        /// </summary>
        StiReport rep = new StiReport();
        /// <summary>
        /// Set in loadReportFile from sys_ReportData; Window_Loaded, getfindSql and getfindText all
        /// select sys_MyReport rows with it.
        /// </summary>
        int repID;


        public wpfMyReport()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tbName = this.Name;       //赋值给tbName，重命名方便数据库表处理 
            this.IsEnabled = false;   //设置窗口不可操作
            Uri iconUri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            XmlFileEdit xfe = new XmlFileEdit();
            xfe.TableName = tbName;   //这里是实例化对象时才能设置属性
            xfe.ReadXmlFormSizeforWPF(this);

            // Must run before the next query, because it assigns the repID that the query uses.
            loadReportFile();
            DataEdit de = new DataEdit();
            DataTable dt = de.getTable("select fieldName,fieldHeader,fieldType from sys_MyReport where RepID=" + repID);
            if (dt.Rows.Count > 0)
            {
                dstbSigne = new DataSet("dstbSigne");
                dttbSigne = new DataTable("dttbSigne");
                dstbSigne.Tables.Add(dttbSigne);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Type.GetType takes the stored fieldType text, such as System.Int32, so
                    // sys_MyReport row i becomes column i with that type.
                    DataColumn dc = new DataColumn(dt.Rows[i]["fieldName"].ToString(), Type.GetType(dt.Rows[i]["fieldType"].ToString()));
                    dttbSigne.Columns.Add(dc);
                }

                DataRow dr = dttbSigne.NewRow();
                // Fills the condition row by type: empty text, zero, or today's date; a column of
                // any other type keeps the DBNull that NewRow gives it.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][2].ToString() == "System.String")
                    {
                        dr[i] = "";
                    }
                    else if (dt.Rows[i][2].ToString() == "System.Int32")
                    {
                        dr[i] = 0;
                    }
                    else if (dt.Rows[i][2].ToString() == "System.DateTime")
                    {
                        dr[i] = DateTime.Now.ToShortDateString(); ;
                    }
                }
                dttbSigne.Rows.Add(dr);

                cfg.ItemsSource = dttbSigne.DefaultView;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // This loop relies on the grid's column i matching sys_MyReport row i.
                    cfg.Columns[i].Header = dt.Rows[i]["fieldHeader"].ToString();
                    if (cfg.Columns[i].DataType.ToString() == "System.Int32")
                    {
                        // #0 shows integers with no group separator or decimals, e.g. 1234 rather
                        // than 1,234.
                        cfg.Columns[i].Format = "#0";
                    }
                }
            }
            else
            {
                MessageBox.Show("还没有设置查询条件，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            // Runs whether or not condition fields were found.
            de.InsertIntoQxlist(tbName, Title);
            this.IsEnabled = true;    //设置窗口可操作
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit xfe = new XmlFileEdit();
            xfe.TableName = tbName;   //这里是实例化对象时才能设置属性
            xfe.SaveXmlFormSizeforWPF(this);
        }

        private void stiView_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region ------------加载报表文件模块
        /// <summary>
        /// 加载报表文件模块
        /// </summary>
        private void loadReportFile()
        {
            DataEdit de = new DataEdit();
            string sTitle = tbName;
            // Doubles single quotes so the name fits inside a quoted SQL literal, e.g. a'b becomes
            // a''b.
            string sTitleSql = sTitle == null ? null : sTitle.Replace("'", "''");
            // Example: with tbName abc the path is the program folder followed by \data\abc.mrt.
            string sFile = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"\data\" + sTitle + ".mrt";
            if (!de.ynReportNamebool(sTitle))
            {
                de.WriteReportFiel(sFile, true, tbName, sTitle, Title, StartValue.TrueName, 999);
            }
            // Runs after the possible write above; the returned text is converted to the int
            // repID.
            repID = Convert.ToInt32(de.GetAllInfo("select repID from sys_ReportData where ReportName='" + sTitleSql + "'"));

            // The template is loaded only when ynFaBubool returns true; otherwise rep stays empty,
            // and btnFind_Click detects this through a Databases count of zero.
            if (de.ynFaBubool(sTitle))
            {
                //加载报表，报表文件存储在可执行程序目录下data文件夹里，以表名命名,如token.mrt
                if (File.Exists(sFile))
                {
                    //文件存在,判读发布时间
                    //获取文件发布时间
                    string sReqTime = de.GetAllInfo("select UpdateTime from sys_ReportData where ReportName='" + sTitleSql + "'");
                    DateTime dReqTime = Convert.ToDateTime(sReqTime);
                    //获取文件最后修改时间
                    FileInfo fi = new FileInfo(sFile);
                    DateTime dFileTime = fi.LastWriteTime;
                    // Example: an UpdateTime later than the file's last write time means the
                    // database copy is newer, so the file is deleted and rebuilt before loading;
                    // an equal or earlier time keeps the existing file.
                    if (dReqTime > dFileTime)
                    {
                        //发布时间大于文件时间，更新文件
                        File.Delete(sFile);      //删除指定路径文件
                        de.ReadAndCrearReportFile(sTitle);
                    }
                    rep.Load(sFile);
                }
                else
                {
                    //文件不存在，重新生成
                    de.ReadAndCrearReportFile(sTitle);      //根据表名到数据库加载文件信息重新生成
                    rep.Load(sFile);
                }
            }
            else
            {
                MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        #endregion

        #region ----------查询模块
        /// <summary>
        /// 查询模块
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFind_Click(object sender, RoutedEventArgs e)
        {
            //-----------取编辑框的日期进行验证摸块
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                // Only date columns are checked; the first invalid date shows a message and stops
                // the search before the report is touched.
                if (cfg.Columns[i].DataType.ToString() == "System.DateTime")
                {
                    // Row 0 is the single condition row; its cell's ToString gives the text that
                    // IsDate checks.
                    string d1 = cfg[0, i].ToString();
                    IsNumberOrDate nd = new IsNumberOrDate();
                    if (!nd.IsDate(d1))
                    {
                        MessageBox.Show("输入的日期不正确，请重新输入后继续！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }
            }
            //------
            DataEdit de = new DataEdit();
            // Zero databases means loadReportFile never loaded a template, so the casts below have
            // nothing to work on.
            if (rep.Dictionary.Databases.Count == 0)
            {
                MessageBox.Show("用户自定报表还未发布，请联系管理员！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // The viewer is detached first and only gets the report back after it is rendered.
            stiView.Report = null;
            getfindSql();         //取查询值的模块
            // The report designer is not rebuilt, so the report's row in 报表SQL, which is entered
            // after its template was first written, gives its query.
            string mySql = de.CustomReportSql(tbName);
            // A null result keeps the SQL stored in the template.
            if (mySql != null)
            {
                ((StiSqlSource)rep.Dictionary.DataSources[0]).SqlCommand = mySql;
            }
            ((StiSqlDatabase)rep.Dictionary.Databases[0]).ConnectionString = de.myConnString();           //使用这种方式直接使用了报表数据库连接配置
            ((StiText)((StiPageHeaderBand)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtFind"]).Text = getfindText();
            ((StiText)((StiPageHeaderBand)rep.Pages["Page1"].Components["PageHeaderBand1"]).Components["txtTitle"]).Text = de.ReadCompanyInfo("CompanyName") + Title;
            // Compiles after every variable, SQL text and header text is set, so the rendered
            // output uses this search's values.
            rep.Compile();           //编译报表
            rep.RenderWithWpf();     //执行报表
            stiView.Report = rep;    //返回报表
        }

        private void getfindSql()
        {
            DataEdit de = new DataEdit();
            // Same query shape as in Window_Loaded, but here column 2 is findOption, read through
            // Convert.ToBoolean as text such as True or False.
            DataTable dt = de.getTable("select fieldName,fieldType,findOption from sys_MyReport where RepID=" + repID);
            // Row i of dt is taken to describe grid column i, so dt needs at least as many rows as
            // the grid has columns.
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (Convert.ToBoolean(dt.Rows[i][2].ToString()))   //精确查找
                {
                    rep["@" + cfg.Columns[i].ColumnName] = cfg[0, i].ToString().Trim();
                }
                else              //模糊查找
                {
                    // Example: an input of " abc " becomes %abc%, and an empty cell becomes %%.
                    rep["@" + cfg.Columns[i].ColumnName] = "%" + cfg[0, i].ToString().Trim() + "%";
                }
            }
        }

        private string getfindText()
        {
            String findText = "";
            DataEdit de = new DataEdit();
            DataTable dt = de.getTable("select fieldName,fieldType,findOption from sys_MyReport where RepID=" + repID);
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (Convert.ToBoolean(dt.Rows[i][2].ToString()))   //精确查找
                {
                    findText = findText + cfg.Columns[i].Header + ":" + cfg[0, i].ToString().Trim() + "  ";
                }
                else              //模糊查找
                {
                    // A blank fuzzy condition is shown as 包含所有 instead of empty brackets; its
                    // variable is %% from getfindSql.
                    if (cfg[0, i].ToString().Trim().Length == 0)
                    {
                        findText = findText + cfg.Columns[i].Header + ":包含所有  ";
                    }
                    else
                    {
                        findText = findText + cfg.Columns[i].Header + ":包含[" + cfg[0, i].ToString().Trim() + "]  ";
                    }
                }
            }
            // Entries are joined with two spaces, and Trim drops the trailing pair. Example: a
            // fuzzy 名称 with abc and an exact 数量 with 5 give 名称:包含[abc]  数量:5.
            return findText.Trim();
        }
        #endregion
    }
}

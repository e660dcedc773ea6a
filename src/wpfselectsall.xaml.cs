/*
 * Runs the query held in SQLText when the window loads and shows the result in the cfg grid. When
 * a row is double-clicked, it hands that row's first two cells back through GetInputList and
 * closes the window. The caller sets SQLText before the window is shown, because Window_Loaded
 * reads it once, and reads GetInputList after the window has closed. The status bar shows the
 * number of visible rows. It is refreshed on load and again whenever the grid filter is applied,
 * so it follows the filtered result.
 */
namespace WpfMeltalorNew
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    ///     数据窗口操作类
    /// </summary>
    public partial class wpfSelectsAll 
    {
        /// <summary>
        ///     数据窗口操作构造类
        /// </summary>
        public wpfSelectsAll()
        {
            this.InitializeComponent();
        }
        #region SQLText
        /// <summary>
        ///  SQL字符串定义
        /// </summary>
        private string _sqltext;
        /// <summary>
        /// SQL字符串定义
        /// </summary>
        public string SQLText
        {
            // Read only in Window_Loaded, so changing it after the window has loaded does not run
            // the query again.
            get { return this._sqltext; }
            set { this._sqltext = value; }
        }
        #endregion

        #region GetInputList
        /// <summary>
        ///   定义获取值集合
        /// </summary>
        private ArrayList _getInputList;
        /// <summary>
        ///获取值集合
        /// </summary>
        public ArrayList GetInputList
        {
            // Stays null until Window_Loaded creates an empty list; a double-click then fills it
            // with two strings, the values of columns 0 and 1 of the selected row.
            get { return this._getInputList; }
            set { this._getInputList = value; }
        }
        #endregion

        /// <summary>
        /// 定义窗体工作内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Uri iconUri =   new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            Icon = System.Windows.Media.Imaging.BitmapFrame.Create(iconUri);
            Title = "数据窗口";
            DataTable dt = new DataTable();
            DataEdit myedit = new DataEdit();
            // The query result replaces the DataTable created on the previous line, and the grid
            // binds to its DefaultView, so the grid's columns come from the result's schema.
            dt = myedit.getTable(this._sqltext);
            this.cfg.ItemsSource = dt.DefaultView;
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                this.cfg.AutoSizeColumn(i, 1.0);
                // DateTime columns get a fixed format down to the minute; columns of every other
                // type keep the grid's default display.
                if (this.cfg.Columns[i].DataType.ToString() == "System.DateTime")
                {
                    this.cfg.Columns[i].Format = ("yyyy-MM-dd HH:mm");
                }
            }
            
            this.UpdateStatusBar();
            // The list is created after the grid is filled, so the double-click handler starts
            // from an empty list once the window has loaded.
            this._getInputList = new ArrayList();
        }

        /// <summary>
        /// 获取过滤状态下的当前过滤值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void C1FlexGridFilter_FilterApplied(object sender, EventArgs e)
        {
            this.UpdateStatusBar();
        }
        /// <summary>
        /// 定义状态栏内容
        /// </summary>
        private void UpdateStatusBar()
        {
            if (this.cfg != null && this._txtStatus != null)
            {
                // Counts only the rows that are still visible, so rows hidden by the filter are
                // not included.
                var visibleRowCount = this.cfg.Rows.Count(r => r.Visible);

                // With AllowAddNew set, one visible row is left out of the count; for example, 11
                // visible rows are reported as 10.
                if (this.cfg.AllowAddNew)
                {
                    this._txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", visibleRowCount - 1, visibleRowCount == 1 ? string.Empty : string.Empty);
                }
                else
                {
                    this._txtStatus.Text = string.Format("共有{0:n0}行{1}数据！", visibleRowCount, visibleRowCount == 1 ? string.Empty : string.Empty);
                }
            }
        }
        /// <summary>
        ///  双击后获取对应数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cfg_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (cfg.Rows.Count > 0)
            {
                // Reads only columns 0 and 1 of the selected row, so the query must return at
                // least two columns.
                for (int i = 0; i < 2; i++)
                {
                    this._getInputList.Add(cfg[cfg.Selection.Row, i].ToString());
                }
                this.GetInputList = _getInputList;
                this.Close();
            }
        }
    }
}

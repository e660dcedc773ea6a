/*
 * Edits the field definitions stored for one database table and applies each change to that
 * table's real columns. On load, the header row for tbName is read from sys_tbSigneMain (or its
 * _Relation twin), its detail rows are copied into the in-memory dttbSigne and shown in the cfg
 * grid, and AcceptChanges marks them unchanged. tSave_Click walks two views of pending Added and
 * Modified rows and writes definition rows plus ALTER TABLE statements in one transaction.
 * tdelete_Click deletes a definition and drops its column, and cfg_CellEditEnded renames a column
 * as soon as its fName cell changes. tbName and ynRelationTablebool must be set before the window
 * loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfTableSinge.xaml 的交互逻辑
    /// </summary>
    public partial class wpfTableSinge : Window
    {
        /// <summary>
        /// Name of the physical table whose columns this window alters. It also filters the header
        /// query in wt_Loaded and, with "Sign" appended, keys the saved window layout, so load and
        /// close use the same key.
        /// </summary>
        string _tbName;
        /// <summary>
        /// When true, every definition query and statement goes to sys_tbSigneMain_Relation and
        /// sys_tbSigneDetail_Relation instead of sys_tbSigneMain and sys_tbSigneDetail. The ALTER
        /// TABLE target is _tbName in both cases.
        /// </summary>
        bool _ynRelationTablebool;

        /// <summary>
        /// Flags left for the code that opened the window. modifybool becomes true after a save
        /// that affected rows or after a successful delete, and false after a save that affected
        /// none. ModifyTitlebool becomes true once a changed title has been sent.
        /// </summary>
        public bool modifybool, ModifyTitlebool;

        /// <summary>
        /// beginTitleText is the title as loaded. tSave_Click compares it with the trimmed text box
        /// value (EndTitleText) and sends an update only when they differ. It is not refreshed
        /// after a save, so a later save with the same edited title sends the update again.
        /// </summary>
        string beginTitleText, EndTitleText;/*标题*/

        /// <summary>
        /// dttbSigne is the only table in dstbSigne. It is the grid's data source and the source of
        /// both pending-change views.
        /// </summary>
        DataSet dstbSigne;
        DataTable dttbSigne;

        /// <summary>
        /// Live views over dttbSigne, filtered by row state in wt_Loaded: dv_Insert lists rows
        /// added since the last AcceptChanges and dv_Update lists modified ones. tSave_Click reads
        /// them, so their contents depend on when AcceptChanges runs.
        /// </summary>
        DataView dv_Insert;
        DataView dv_Update;

        public wpfTableSinge()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read in wt_Loaded, so it must be set before the window is shown. The setter only stores
        /// the value, so changing it later does not reload the grid.
        /// </summary>
        public string tbName
        {
            get { return _tbName; }
            set { _tbName = value; }
        }

        /// <summary>
        /// Like tbName, this is read during load and by every later statement, so it must be set
        /// before Show.
        /// </summary>
        public bool ynRelationTablebool
        {
            get { return _ynRelationTablebool; }
            set { _ynRelationTablebool = value; }
        }

        /// <summary>
        /// Runs once when the window loads: it restores the layout, loads the title and header
        /// rows, builds dttbSigne with a fixed 14-column layout, fills it and binds the grid. The
        /// column indexes used throughout (0 tbDetailID, 2 showXH, 3 fName, 5 fDataType, 6 fWS)
        /// come from the order of the Columns.Add calls below.
        /// </summary>
        private void wt_Loaded(object sender, RoutedEventArgs e)
        {
            // siteoforigin pack URIs resolve against the application's launch folder, so the icon
            // and toolbar images are read from an images folder there and not from embedded
            // resources.
            Uri uriT = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(uriT);
            // The layout key is _tbName plus "Sign". wt_Closing saves under the same key, so each
            // edited table keeps its own window size.
            XmlFileEdit clsProgramXml = new XmlFileEdit();
            clsProgramXml.TableName = this._tbName + "Sign";
            clsProgramXml.ReadXmlFormSizeforWPF(this);//下次运行时窗体的大小样式跟上次最后一次关闭时一样
            // The one bi variable is reused for each toolbar image, and every Source gets its own
            // BitmapImage instance.
            BitmapImage bi = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/FillUpHS.png", UriKind.Absolute));
            imupmove.Source = bi;
            bi = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/FillDownHS.png", UriKind.Absolute));
            imdownmove.Source = bi;
            bi = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            imSave.Source = bi;
            bi = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            imdelete.Source = bi;
            bi = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            imdexit.Source = bi;
            DataTable dttbname = new DataTable();
            if (_ynRelationTablebool)
            {
                // The header query is parameterized. The ?? "" keeps the parameter supplied when
                // _tbName is null, because SqlClient treats a parameter whose Value is null as
                // missing.
                dttbname = getTable("select tbID,tbName,tbShowText from sys_tbSigneMain_Relation where tbName=@tbName", new SqlParameter("@tbName", _tbName ?? ""));
            }
            else
            {
                dttbname = getTable("select tbID,tbName,tbShowText from sys_tbSigneMain where tbName=@tbName", new SqlParameter("@tbName", _tbName ?? ""));
            }
            // The combo box lists the header rows with tbID as its value. loaddtTest and the title
            // update in tSave_Click both read tbID from SelectedValue.
            toolStripComboBox1.ItemsSource = dttbname.DefaultView;
            toolStripComboBox1.SelectedValuePath = "tbID";
            toolStripComboBox1.DisplayMemberPath = "tbName";
            // Rows[0] needs at least one header row for _tbName; with none, this line throws and
            // the grid is never built. Column 2 is tbShowText, the editable title.
            toolStripTextBox1.Text = dttbname.Rows[0][2].ToString();//提示文本框赋值
            // Selecting index 0 gives SelectedValue the first tbID before loaddtTest runs further
            // down. Nothing else here calls loaddtTest, so only that first header's details are
            // loaded.
            toolStripComboBox1.SelectedIndex = 0;
            beginTitleText = toolStripTextBox1.Text.Trim();

            dstbSigne = new DataSet("dstbSigne");
            dttbSigne = new DataTable("dttbSigne");
            dstbSigne.Tables.Add(dttbSigne);
            //定义列
            DataColumn colSigneDetailid = new DataColumn("tbDetailID", typeof(Int32));
            // tbDetailID (index 0) becomes the primary key below. tbID (index 1) links each field
            // row to its header row.
            DataColumn coltbid = new DataColumn("tbID", typeof(Int32));
            DataColumn colshowXH = new DataColumn("showXH", typeof(System.Int16));
            DataColumn colfName = new DataColumn("fName", typeof(String));
            // fName holds the real column name in _tbName. A value longer than 50 characters is
            // rejected by the DataRow.
            colfName.MaxLength = 50;
            colfName.AllowDBNull = true;
            DataColumn colfShowName = new DataColumn("fShowName", typeof(String));
            colfShowName.AllowDBNull = true;
            DataColumn colfDataType = new DataColumn("fDataType", typeof(String));
            colfDataType.AllowDBNull = true;
            DataColumn colfWS = new DataColumn("fWS", System.Type.GetType("System.Int16"));
            // A new field row starts with display order and length 0; save puts both into its SQL.
            colshowXH.DefaultValue = 0;
            colfWS.DefaultValue = 0;
            DataColumn colfJS = new DataColumn("fJSType", typeof(String));
            DataColumn colfShowBool = new DataColumn("fShowBool", typeof(Boolean));
            colfShowBool.AllowDBNull = true;
            DataColumn colfAlign = new DataColumn("fAlign", typeof(String));
            colfAlign.AllowDBNull = true;
            DataColumn colfAllowNull = new DataColumn("fAllowNull", typeof(Boolean));
            colfAllowNull.AllowDBNull = true;
            DataColumn colfUnique = new DataColumn("fUnique", typeof(Boolean));
            colfUnique.AllowDBNull = true;
            DataColumn colfAllowEdit = new DataColumn("fAllowEdit", typeof(Boolean));
            colfAllowEdit.AllowDBNull = true;
            DataColumn colfTotalWay = new DataColumn("TotalWay", typeof(string));
            dttbSigne.Columns.Add(colSigneDetailid);
            dttbSigne.Columns.Add(coltbid);
            dttbSigne.Columns.Add(colshowXH);
            dttbSigne.Columns.Add(colfName);
            dttbSigne.Columns.Add(colfShowName);
            dttbSigne.Columns.Add(colfDataType);
            dttbSigne.Columns.Add(colfWS);
            dttbSigne.Columns.Add(colfJS);
            dttbSigne.Columns.Add(colfShowBool);
            dttbSigne.Columns.Add(colfAlign);
            dttbSigne.Columns.Add(colfAllowNull);
            dttbSigne.Columns.Add(colfUnique);
            dttbSigne.Columns.Add(colfAllowEdit);
            dttbSigne.Columns.Add(colfTotalWay);
            // Keying on tbDetailID lets Rows.Find in tdelete_Click locate the row. The table also
            // rejects a second row with the same id or a null id, so cfg_CellEditEnding gives new
            // rows a local id.
            dttbSigne.PrimaryKey = new DataColumn[] { dttbSigne.Columns[0] };//定义表字段的主键
            dv_Insert = new DataView(dttbSigne);
            dv_Insert.RowStateFilter = DataViewRowState.Added;
            dv_Update = new DataView(dttbSigne);
            dv_Update.RowStateFilter = DataViewRowState.ModifiedCurrent;
            // loaddtTest adds the stored rows as Added. AcceptChanges then marks them Unchanged,
            // so neither view lists them and the first save sends only real edits.
            loaddtTest();
            dttbSigne.AcceptChanges();
            // The indexes below assume the grid's columns follow dttbSigne's column order, as do
            // the cfg[row, col] reads in the other handlers.
            cfg.ItemsSource = dttbSigne.DefaultView;
            // The id and tbID cells are not user-edited; cfg_CellEditEnding fills them for new
            // rows.
            cfg.Columns[0].IsReadOnly = true;
            cfg.Columns[1].IsReadOnly = true;
            cfg.Columns[0].Header = "序号";
            cfg.Columns[1].Header = "表格ID";
            cfg.Columns[2].Header = "显示顺序";
            cfg.Columns[3].Header = "表格字段";
            cfg.Columns[4].Header = "字段显示内容";
            cfg.Columns[5].Header = "数据类型";
            // The data-type column may only take these .NET type names. tSave_Click and
            // cfg_CellEditEnded map exactly these strings to SQL Server column types, such as
            // System.Int32 to int and System.Decimal to Decimal(18,fWS).
            string strtype = "System.String|System.Byte|System.Int16|System.Int32|System.Int64|System.Single|System.Double|System.Decimal|System.DateTime|System.Boolean|System.Byte[]";
            string[] items = strtype.Split('|');
            cfg.Columns[5].ValueConverter = new C1.WPF.FlexGrid.ColumnValueConverter(items, false);
            cfg.Columns[6].Header = "长度或位数";
            cfg.Columns[7].Header = "计算公式";
            cfg.Columns[8].Header = "是否显示";
            cfg.Columns[9].Header = "对齐方式";
            // Alignment is picked from a fixed list of three text values and kept as text in
            // fAlign.
            string strmethods = "左对齐|居中|右对齐";
            items = strmethods.Split('|');
            cfg.Columns[9].ValueConverter = new C1.WPF.FlexGrid.ColumnValueConverter(items, false);
            cfg.Columns[10].Header = "允许为空";
            cfg.Columns[11].Header = "是否唯一";
            cfg.Columns[12].Header = "允许编辑否";
            cfg.Columns[13].Header = "合计行方法";
            // 14 is dttbSigne's column count; each column is sized to its content and centered.
            for (int i = 0; i < 14; i++)
            {
                cfg.AutoSizeColumn(i, 0);
                cfg.Columns[i].HorizontalAlignment = HorizontalAlignment.Center;
            }
            // TotalWay is locked in the grid, but the move buttons still swap it between rows.
            cfg.Columns[13].IsReadOnly = true;
            // AllowAddNew adds a blank new-row line at the bottom of the grid. The Rows.Count == 1
            // checks elsewhere treat that line alone as an empty grid.
            cfg.AllowAddNew = true;
        }

        /// <summary>
        /// Copies every stored field row for the selected header into dttbSigne. Because of select
        /// *, each column of the detail table must exist by name in dttbSigne, or the DataRow
        /// indexer throws. Values pass through ToString and are converted back to each column's
        /// type on assignment; for example, a bit value becomes "True" and then Boolean true.
        /// </summary>
        private void loaddtTest()
        {
            DataTable dt = new DataTable();
            if (ynRelationTablebool)
            {
                // The tbID is inlined after Convert.ToInt32, so a non-numeric SelectedValue fails
                // before any query is sent.
                dt = getTable("select * from sys_tbSigneDetail_Relation where tbID=" + Convert.ToInt32(toolStripComboBox1.SelectedValue.ToString()));
            }
            else
            {
                dt = getTable("select * from sys_tbSigneDetail where tbID=" + Convert.ToInt32(toolStripComboBox1.SelectedValue.ToString()));
            }
            DataRow dr = null;
            // An empty result leaves dttbSigne empty, and the grid then shows only its new-row
            // line.
            if (dt.Rows.Count > 0)
            {

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    dr = dttbSigne.NewRow();
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        // Columns are matched by name, so the detail table's column order does not
                        // matter.
                        dr[dt.Columns[j].ColumnName.ToString()] = dt.Rows[i][dt.Columns[j].ColumnName.ToString()].ToString();
                    }
                    dttbSigne.Rows.Add(dr);
                }
            }
        }

        /// <summary>
        /// Gets the connection string from DataEdit; every statement in this window opens its own
        /// connection with it.
        /// </summary>
        private string myConnString()
        {
            DataEdit myConn = new DataEdit();
            return myConn.myConnString();
        }

        /// <summary>
        /// Brackets an identifier for use in DDL and doubles any ] inside it. For example, Qty]x
        /// becomes [Qty]]x], and null becomes [].
        /// </summary>
        private string QuoteName(string name)
        {
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Doubles single quotes so the text fits inside a quoted T-SQL literal; for example, it's
        /// becomes it''s. It adds no surrounding quotes, so callers write those themselves.
        /// </summary>
        private string QuoteText(string text)
        {
            return (text ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Runs a query and returns its first result table. Fill opens and closes the connection
        /// itself. When no parameters are passed, AddRange receives an empty array.
        /// </summary>
        private DataTable getTable(String tabstr, params SqlParameter[] parameters)
        {
            //定义数据的连接对象
            SqlConnection connDB = new SqlConnection();
            connDB.ConnectionString = myConnString();
            //定义数据库的数据适配器对象
            SqlDataAdapter dap = new SqlDataAdapter(tabstr, connDB);
            dap.SelectCommand.Parameters.AddRange(parameters);
            DataSet ds = new DataSet();
            //连接数据库，填充数据集
            dap.Fill(ds);
            return ds.Tables[0];
        }

        /// <summary>
        /// Runs one non-query on its own connection, outside any transaction. Errors are shown in a
        /// message box and not rethrown, so the caller cannot tell failure from success and carries
        /// on.
        /// </summary>
        private void EditData(string editstr, params SqlParameter[] parameters)
        {
            SqlConnection cnn = new SqlConnection();//定义数据的连接对象
            SqlCommand cmd = new SqlCommand();//定义数据库命令对象
            cnn.ConnectionString = myConnString();//连接数据库
            cmd.Connection = cnn;// 定义执行的层
            cmd.CommandType = CommandType.Text;//设置执行的内容类型为文本
            cmd.Parameters.AddRange(parameters);
            try
            {

                cnn.Open();//打开数据库连接
                cmd.CommandText = editstr;
                cmd.ExecuteNonQuery();//执行SQL语句
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());//连接异常是，弹出对话框，显示异常信息
            }
            finally
            {
                cnn.Close();
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Saves in stages. First the title is sent through EditData on its own. Then every
        /// modified and every added field row, each with its matching ALTER TABLE, runs in one
        /// transaction. Finally local ids are replaced and AcceptChanges runs. Returns right after
        /// the title stage when there are no rows or only the new-row line.
        /// </summary>
        private void tSave_Click(object sender, RoutedEventArgs e)//保存修改数据
        {
            // Remembered so the selection can be restored at the end, after it is moved to row 0
            // for the save.
            int MovetoRow = cfg.Selection.Row;
            EndTitleText = toolStripTextBox1.Text.Trim();
            if (toolStripComboBox1.Items.Count > 0)
            {
                // Only a changed title is written. The update runs before and outside the field
                // transaction, so it stays even if the field save later rolls back.
                if (beginTitleText != EndTitleText)//修改了标题
                {
                    if (_ynRelationTablebool)
                    {
                        EditData("update sys_tbSigneMain_Relation set tbShowText=@tbShowText where tbID=" + Convert.ToInt32(toolStripComboBox1.SelectedValue.ToString()), new SqlParameter("@tbShowText", toolStripTextBox1.Text.Trim()));
                    }
                    else
                    {
                        EditData("update sys_tbSigneMain set tbShowText=@tbShowText where tbID=" + Convert.ToInt32(toolStripComboBox1.SelectedValue.ToString()), new SqlParameter("@tbShowText", toolStripTextBox1.Text.Trim()));
                    }
                    // Set even when EditData reported an error, because EditData does not rethrow.
                    ModifyTitlebool = true;
                }
            }

            // No rows means no field work; the title update above has still happened.
            if (dttbSigne.Rows.Count == 0)
                return;
            if (cfg.AllowAddNew && cfg.Rows.Count == 1)
            return;//如果没有添加数据，默认有一行新为true行，所以为1时直接返回 
            int snum = 0;//新增记录数
            int unum = 0;//修改记录数
                         //定义数据的连接对象
            SqlConnection connDB = new SqlConnection();
            //定义数据库命令对象
            SqlCommand cmdDB = new SqlCommand();

            //连接数据库
            connDB.ConnectionString = myConnString();

            //定义执行的层

            cmdDB.Connection = connDB;

            //设置执行的内容类型为文本
            cmdDB.CommandType = CommandType.Text;


            // FinishEditing commits the cell being edited, and EndEdit closes a pending edit on
            // the first row. This turns those pending edits into Modified or Added rows before the
            // views are read.
            cfg.FinishEditing();
            cfg.SelectedIndex = 0;
            dttbSigne.Rows[0].EndEdit();
            try
            {
                connDB.Open();
                // One transaction covers every UPDATE, INSERT and ALTER below, and any exception
                // leads to the rollback in the catch block.
                cmdDB.Transaction = connDB.BeginTransaction();
                #region 修改

                // Each modified row yields one UPDATE of columns 1 to 13, keyed by its original
                // tbDetailID. It is followed by an ALTER COLUMN that sets the real column's type
                // from fDataType and fWS.
                foreach (DataRowView dr in dv_Update)//循环调用修改SQL进行修改
                {
                    string strSQLS = "";//修改SQL
                    // Parameters are cleared for each row because every statement reuses the names
                    // @p1..@p13.
                    cmdDB.Parameters.Clear();
                    int i = 1;
                    // Builds the SET list starting at 1, so tbDetailID is never assigned. Strings
                    // go in as @p parameters, Int16 and Int32 values are written inline, and
                    // Booleans become 0 or 1. For example, a row with tbID 5, showXH 2 and fName
                    // Qty gives tbID=5,showXH=2,fName=@p3,... and ends with TotalWay=@p13.
                    for (i = 1; i < dttbSigne.Columns.Count; i++)
                    {
                        if (i == dttbSigne.Columns.Count - 1)//当最后一列就不用添加逗号了
                        {
                            if (dttbSigne.Columns[i].DataType.ToString() == "System.String" || dttbSigne.Columns[i].DataType.ToString() == "System.DateTime")
                            {
                                // Values are read through the grid column's name, which matches
                                // dttbSigne's column at the same index.
                                cmdDB.Parameters.AddWithValue("@p" + i, dr.Row[cfg.Columns[i].ColumnName].ToString());
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=@p" + i;
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte" || dttbSigne.Columns[i].DataType.ToString() == "System.Int16")
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=" + dr.Row[cfg.Columns[i].ColumnName];
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Int32" || dttbSigne.Columns[i].DataType.ToString() == "System.Single" || dttbSigne.Columns[i].DataType.ToString() == "System.Int64")
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=" + dr.Row[cfg.Columns[i].ColumnName];
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Double" || dttbSigne.Columns[i].DataType.ToString() == "System.Decimal")
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=" + dr.Row[cfg.Columns[i].ColumnName];
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte[]")
                            {
                                byte[] imageBytes = (byte[])dr.Row[cfg.Columns[i].ColumnName];
                                cmdDB.Parameters.Add("@bytes", SqlDbType.Binary).Value = imageBytes;
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=@bytes";
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Boolean")
                            {
                                // A Boolean counts as 1 only when its text is exactly "True".
                                // False and DBNull, which prints as an empty string, both give 0.
                                string str1 = dr.Row[cfg.Columns[i].ColumnName].ToString();
                                int intboll = 0;
                                if (str1 == "True")
                                    intboll = 1;
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=" + intboll;
                            }
                        }
                        else
                        {
                            if (dttbSigne.Columns[i].DataType.ToString() == "System.String" || dttbSigne.Columns[i].DataType.ToString() == "System.DateTime")
                            {
                                cmdDB.Parameters.AddWithValue("@p" + i, dr.Row[cfg.Columns[i].ColumnName].ToString());
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=@p" + i + ",";
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte" || dttbSigne.Columns[i].DataType.ToString() == "System.Int16")
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=" + dr.Row[cfg.Columns[i].ColumnName] + ",";
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Int32" || dttbSigne.Columns[i].DataType.ToString() == "System.Single" || dttbSigne.Columns[i].DataType.ToString() == "System.Int64")
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=" + dr.Row[cfg.Columns[i].ColumnName] + ",";
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Double" || dttbSigne.Columns[i].DataType.ToString() == "System.Decimal")
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=" + dr.Row[cfg.Columns[i].ColumnName] + ",";
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte[]")
                            {
                                byte[] imageBytes = (byte[])dr.Row[cfg.Columns[i].ColumnName];
                                cmdDB.Parameters.Add("@bytes", SqlDbType.Binary).Value = imageBytes;
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=@bytes,";
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Boolean")
                            {
                                string str1 = dr.Row[cfg.Columns[i].ColumnName].ToString();
                                int intboll = 0;
                                if (str1 == "True")
                                    intboll = 1;
                                strSQLS = strSQLS + dttbSigne.Columns[i].ColumnName.ToString() + "=" + intboll + ",";
                            }
                        }
                    }
                    if (_ynRelationTablebool)
                    {
                        // DataRowVersion.Original is the id as loaded or last accepted, so the
                        // WHERE matches the stored row even if the current value differs.
                        cmdDB.CommandText = "update sys_tbSigneDetail_Relation set " + strSQLS + " where " + dttbSigne.Columns[0].ColumnName.ToString() + "=" + dr.Row[dttbSigne.Columns[0].ColumnName.ToString(), DataRowVersion.Original];
                    }
                    else
                    {
                        cmdDB.CommandText = "update sys_tbSigneDetail set " + strSQLS + " where " + dttbSigne.Columns[0].ColumnName.ToString() + "=" + dr.Row[dttbSigne.Columns[0].ColumnName.ToString(), DataRowVersion.Original];
                    }
                    // unum counts the rows the UPDATEs affected, for the message after commit.
                    unum = unum + cmdDB.ExecuteNonQuery();
                    // Index 5 is fDataType and index 6 is fWS. An empty fWS makes Convert.ToInt32
                    // throw, which rolls back the whole save.
                    string ZDSX = dr.Row[5].ToString();
                    int JND = Convert.ToInt32(dr.Row[6].ToString());
                    string strtt = "";
                    // Maps the type name to a SQL Server type. For example, System.String with fWS
                    // 20 gives varchar(20) NUll, with fWS 0 gives varchar(50) NUll, and
                    // System.Decimal with fWS 2 gives Decimal(18,2) null. A name outside the list
                    // leaves strtt empty, and the ALTER then fails on the server.
                    if (ZDSX == "System.Int16")
                    {
                        strtt = "smallint null";
                    }
                    if (ZDSX == "System.String")
                    {
                        if (Convert.ToInt16(dr.Row[6].ToString()) > 0)
                        {
                            strtt = "varchar(" + dr.Row[6].ToString() + ") NUll";
                        }
                        else
                        {
                            strtt = "varchar(50) NUll";
                        }
                    }
                    else if (ZDSX == "System.Int32")
                    {
                        strtt = "int null";
                    }
                    else if (ZDSX == "System.Int64")
                    {
                        strtt = "bigint null";
                    }
                    else if (ZDSX == "System.Decimal")
                    {
                        strtt = "Decimal(18," + JND + ") null";
                    }
                    else if (ZDSX == "System.Byte")
                    {
                        strtt = "tinyint null";
                    }
                    else if (ZDSX == "System.Double")
                    {
                        strtt = "float null";
                    }
                    else if (ZDSX == "System.Single")
                    {
                        strtt = "real null";
                    }
                    else if (ZDSX == "System.DateTime")
                    {
                        strtt = "DateTime";
                    }
                    else if (ZDSX == "System.Boolean")
                    {
                        strtt = "bit null";
                    }
                    else if (ZDSX == "System.Byte[]")
                    {
                        strtt = "image NUll";
                    }
                    // By save time a rename has already been applied by cfg_CellEditEnded, so the
                    // current fName is the column's real name here. The definition row was updated
                    // above in the same transaction, so if this ALTER throws, that UPDATE is rolled
                    // back and the local changes stay pending.
                    cmdDB.CommandText = "ALTER TABLE " + QuoteName(_tbName) + " ALTER column " + QuoteName(dr.Row[3].ToString()) + " " + strtt;
                    cmdDB.ExecuteNonQuery();
                    strSQLS = "";
                }
                #endregion
                #region 新增
                // newRows and newIds are filled in step, so the k-th id from the database belongs
                // to the k-th inserted row. They are applied only after every insert has run.
                List<DataRow> newRows = new List<DataRow>();
                List<int> newIds = new List<int>();
                // Each added row gets an INSERT of columns 1 to 13, a select @@IDENTITY for its
                // new id, and an ALTER TABLE ADD for its column.
                foreach (DataRowView dr in dv_Insert)//循环调用新增SQL进行新增
                {
                    string strInsert = "";
                    string strADD = "";
                    cmdDB.Parameters.Clear();
                    int i = 1;
                    // tbDetailID is left out of the column list, so the id set by
                    // cfg_CellEditEnding for a new row is never sent. It keeps the local
                    // PrimaryKey unique until the row gets the id the database gave it.
                    for (i = 1; i < dttbSigne.Columns.Count; i++)
                    {
                        if (i == dttbSigne.Columns.Count - 1)//当最后一列就不用添加逗号了
                        {
                            strInsert = strInsert + dttbSigne.Columns[i].ColumnName.ToString();
                        }
                        else
                        {
                            strInsert = strInsert + dttbSigne.Columns[i].ColumnName.ToString() + ",";
                        }
                    }
                    i = 1;
                    // Values follow the same per-type rules as the UPDATE and the same column
                    // order as strInsert, so the VALUES list lines up with the column list.
                    for (i = 1; i < dttbSigne.Columns.Count; i++)
                    {
                        if (i == dttbSigne.Columns.Count - 1)//当最后一列就不用添加逗号了
                        {
                            if (dttbSigne.Columns[i].DataType.ToString() == "System.String" || dttbSigne.Columns[i].DataType.ToString() == "System.DateTime")
                            {
                                cmdDB.Parameters.AddWithValue("@p" + i, dr.Row[cfg.Columns[i].ColumnName].ToString());
                                strADD = strADD + "@p" + i;
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte" || dttbSigne.Columns[i].DataType.ToString() == "System.Int16")
                                strADD = strADD + dr.Row[cfg.Columns[i].ColumnName];
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Int32" || dttbSigne.Columns[i].DataType.ToString() == "System.Single" || dttbSigne.Columns[i].DataType.ToString() == "System.Int64")
                                strADD = strADD + dr.Row[cfg.Columns[i].ColumnName];
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Double" || dttbSigne.Columns[i].DataType.ToString() == "System.Decimal")
                                strADD = strADD + dr.Row[cfg.Columns[i].ColumnName];
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte[]")
                                strADD = strADD + dr.Row[cfg.Columns[i].ColumnName];
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Boolean")
                            {
                                string str1 = dr.Row[cfg.Columns[i].ColumnName].ToString();
                                int intboll = 0;
                                if (str1 == "True")
                                    intboll = 1;
                                strADD = strADD + intboll;
                            }
                        }
                        else
                        {
                            if (dttbSigne.Columns[i].DataType.ToString() == "System.String" || dttbSigne.Columns[i].DataType.ToString() == "System.DateTime")
                            {
                                cmdDB.Parameters.AddWithValue("@p" + i, dr.Row[cfg.Columns[i].ColumnName].ToString());
                                strADD = strADD + "@p" + i + ",";
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte" || dttbSigne.Columns[i].DataType.ToString() == "System.Int16")
                                strADD = strADD + dr.Row[cfg.Columns[i].ColumnName] + ",";
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Int32" || dttbSigne.Columns[i].DataType.ToString() == "System.Single" || dttbSigne.Columns[i].DataType.ToString() == "System.Int64")
                                strADD = strADD + dr.Row[cfg.Columns[i].ColumnName] + ",";
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Double" || dttbSigne.Columns[i].DataType.ToString() == "System.Decimal")
                                strADD = strADD + dr.Row[cfg.Columns[i].ColumnName] + ",";
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte[]")
                            {
                                byte[] imageBytes = (byte[])dr.Row[cfg.Columns[i].ColumnName];
                                cmdDB.Parameters.Add("@bytes", SqlDbType.Binary).Value = imageBytes;
                                strADD = strADD + "=@bytes,";
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Boolean")
                            {
                                string str1 = dr.Row[cfg.Columns[i].ColumnName].ToString();
                                int intboll = 0;
                                if (str1 == "True")
                                    intboll = 1;
                                strADD = strADD + intboll + ",";
                            }
                        }
                    }

                    if (_ynRelationTablebool)
                    {
                        cmdDB.CommandText = "insert into sys_tbSigneDetail_Relation(" + strInsert + ") values (" + strADD + ")";
                    }
                    else
                    {
                        cmdDB.CommandText = "insert into sys_tbSigneDetail(" + strInsert + ") values (" + strADD + ")";
                    }
                    // snum counts inserted rows for the closing message.
                    snum = snum + cmdDB.ExecuteNonQuery();
                    // @@IDENTITY is read on the same connection and transaction right after the
                    // INSERT, so it yields the identity value that statement generated for the
                    // definition row.
                    cmdDB.CommandText = "select @@IDENTITY";
                    newRows.Add(dr.Row);
                    newIds.Add(Convert.ToInt32(cmdDB.ExecuteScalar()));
                    // Uses the same type mapping as the update loop; the column named by fName is
                    // then added to _tbName with that type.
                    string ZDSX = dr.Row[5].ToString();
                    int JND = Convert.ToInt32(dr.Row[6].ToString());
                    string str = "";
                    if (ZDSX == "System.Int16")
                    {
                        str = "smallint null";
                    }
                    if (ZDSX == "System.String")
                    {
                        if (Convert.ToInt16(dr.Row[6].ToString()) > 0)
                        {
                            str = "varchar(" + dr.Row[6].ToString() + ") NUll";
                        }
                        else
                        {
                            str = "varchar(50) NUll";
                        }
                    }
                    else if (ZDSX == "System.Int32")
                    {
                        str = "int null";
                    }
                    else if (ZDSX == "System.Int64")
                    {
                        str = "bigint null";
                    }
                    else if (ZDSX == "System.Decimal")
                    {
                        str = "Decimal(18," + JND + ") null";
                    }
                    else if (ZDSX == "System.Byte")
                    {
                        str = "tinyint null";
                    }
                    else if (ZDSX == "System.Double")
                    {
                        str = "float null";
                    }
                    else if (ZDSX == "System.Single")
                    {
                        str = "real null";
                    }
                    else if (ZDSX == "System.DateTime")
                    {
                        str = "DateTime";
                    }
                    else if (ZDSX == "System.Boolean")
                    {
                        str = "bit null";
                    }
                    else if (ZDSX == "System.Byte[]")
                    {
                        str = "image NUll";
                    }
                    // The new column gets the type derived from fDataType and fWS, just as for
                    // updates. The definition row was inserted first in the same transaction, so a
                    // failing ADD rolls it back.
                    cmdDB.CommandText = "ALTER TABLE " + QuoteName(_tbName) + " add " + QuoteName(dr.Row[3].ToString()) + " " + str;
                    cmdDB.ExecuteNonQuery();
                }
                #endregion
                // The database's ids lie above the local ones, so given last row first none meets
                // a local id still in use.
                for (int k = newRows.Count - 1; k >= 0; k--)
                {
                    newRows[k][0] = newIds[k];
                }
                // Accepting only after both loops keeps every row in its view until all statements
                // have run. One failure rolls back the whole batch in the database and leaves the
                // local changes pending.
                cmdDB.Transaction.Commit();
                // AcceptChanges empties both views, so the next save sends only edits made after
                // this one.
                dttbSigne.AcceptChanges();
                // Only a save that affected rows shows the counts and sets modifybool.
                if (snum + unum > 0)
                {
                    modifybool = true;
                    MessageBox.Show("更新成功！详情为→新增:" + snum.ToString() + "条记录；修改:" + unum.ToString() + "条记录", "修改提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                    modifybool = false;
            }
            catch (Exception ex)
            {
                // A committed or rolled-back SqlTransaction has no Connection. This check
                // therefore skips the rollback when the failure came after Commit, for example
                // from AcceptChanges.
                if (cmdDB.Transaction != null && cmdDB.Transaction.Connection != null)
                {
                    cmdDB.Transaction.Rollback();
                }
                // The error text is shown, and the method goes on to restore the selection.
                MessageBox.Show("" + ex.Message.ToString() + "", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                connDB.Close();
                cmdDB.Dispose();
            }
            cfg.SelectedIndex = MovetoRow;//保存新增或修改后光标返回到指定的位置
        }

        /// <summary>
        /// Gives a newly entered row its id and tbID when editing ends on the row just above the
        /// new-row line and its id cell is still blank. For example, if the row above has id 8 and
        /// tbID 5, the new row gets 9 and 5. The id stays local until tSave_Click replaces it with
        /// the database's.
        /// </summary>
        private void cfg_CellEditEnding(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            #region 按序自动添加序列号
            if (cfg.AllowAddNew)
            {
                // A grid holding only the new-row line has no row above to copy from.
                if (cfg.Rows.Count == 1)
                    return;
                if (e.Row == cfg.Rows.Count - 2 && Convert.ToString(cfg[e.Row, 0]) == "")
                {
                    cfg[e.Row, 0] = Convert.ToInt32(cfg[e.Row - 1, 0].ToString()) + 1;
                    cfg[e.Row, 1] = cfg[e.Row - 1, 1].ToString();
                }
                return;
            }
            else
            {
                if (cfg.Rows.Count == 0)
                    return;
            }
            #endregion
        }

        /// <summary>
        /// Deletes the selected field after confirmation. Its definition row and its real column
        /// are removed in one transaction, and the local row is removed only after commit.
        /// </summary>
        private void tdelete_Click(object sender, RoutedEventArgs e)
        {
            // With AllowAddNew set, a table holding a single row returns at once, so the last
            // remaining field cannot be deleted here.
            if (cfg.AllowAddNew)
            {
                if (dttbSigne.Rows.Count == 1)
                    return;
            }
            else
            {
                if (dttbSigne.Rows.Count == 0)
                    return;
            }
            if (cfg[cfg.Selection.Row, 0] == null)//当选中行为空时删除会报错
            {
                return;
            }
            if (MessageBox.Show("删除之后不能恢复，真的要删除当前数据吗？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                //定义数据的连接对象
                SqlConnection connDB = new SqlConnection();
                connDB.ConnectionString = myConnString();
                //定义数据库命令对象
                SqlCommand cmdDB = new SqlCommand();
                //定义执行的层
                cmdDB.Connection = connDB;
                //设置执行的内容类型为文本
                cmdDB.CommandType = CommandType.Text;
                try
                {
                    connDB.Open();
                    cmdDB.Transaction = connDB.BeginTransaction();
                    if (_ynRelationTablebool)
                    {
                        // The definition row is deleted before the column is dropped, in one
                        // transaction, so a failing DROP rolls the delete back and the local row stays.
                        cmdDB.CommandText = "delete from sys_tbSigneDetail_Relation where " + dttbSigne.Columns[0].ColumnName.ToString() + "=" + cfg[cfg.Selection.Row, 0].ToString();
                    }
                    else
                    {
                        cmdDB.CommandText = "delete from sys_tbSigneDetail where " + dttbSigne.Columns[0].ColumnName.ToString() + "=" + cfg[cfg.Selection.Row, 0].ToString();
                    }
                    cmdDB.ExecuteNonQuery();

                    // The column name comes from the grid's current fName. For a row not yet
                    // saved, the DELETE matches nothing and the DROP fails because the column does
                    // not exist, so the transaction rolls back and the row stays.
                    cmdDB.CommandText = "ALTER TABLE " + QuoteName(_tbName) + " DROP COLUMN " + QuoteName(cfg[cfg.Selection.Row, 3].ToString());
                    cmdDB.ExecuteNonQuery();
                    cmdDB.Transaction.Commit();
                    //只确保当前行删除成功后再删除标签行
                    dttbSigne.Rows.Remove(dttbSigne.Rows.Find(cfg[cfg.Selection.Row, 0]));
                    // Rebinding the same view refreshes the grid once the row is gone.
                    cfg.ItemsSource = dttbSigne.DefaultView;
                    // Records that the table's structure changed.
                    modifybool = true;
                }
                catch (Exception ex)
                {
                    // As in tSave_Click, the rollback is skipped once the transaction has
                    // completed.
                    if (cmdDB.Transaction != null && cmdDB.Transaction.Connection != null)
                    {
                        cmdDB.Transaction.Rollback();
                    }
                    MessageBox.Show(ex.ToString());
                }
                finally
                {
                    connDB.Close();
                    cmdDB.Dispose();
                }
            }
        }

        private void tdexit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();//关闭窗口
        }

        /// <summary>
        /// Swaps the field contents (columns 3 to 13) of the selected row with the row above. Id,
        /// tbID and showXH stay in place, so each id now carries the other field's name and
        /// settings. The next save writes both rows back and reapplies both columns' types.
        /// </summary>
        private void upmove_Click(object sender, RoutedEventArgs e)
        {
            if (cfg == null || cfg.Rows.Count == (int)1)//为cfg赋值为1时只有默认新增行没有数据行
                return;
            // The selected row is the new-row line, which holds no field to move.
            if ((cfg.Selection.Row) == (cfg.Rows.Count - 1))//为选中行在最后一行时返回
                return;

            var intLine = cfg.Selection.Row;
            // Row 1 also returns, so nothing is moved into row 0 and row 0 itself never moves up.
            if (intLine == 1 || intLine == 0)
                return;
            // The row above is copied into locals first so its values survive being overwritten.
            // The Boolean cells (8, 10, 11, 12) are parsed from their text.
            string a = cfg[intLine - 1, 3].ToString();
            string b = cfg[intLine - 1, 4].ToString();
            string c = cfg[intLine - 1, 5].ToString();
            string d = cfg[intLine - 1, 6].ToString();
            string e1 = cfg[intLine - 1, 7].ToString();
            bool f = Convert.ToBoolean(cfg[intLine - 1, 8].ToString());
            string g = cfg[intLine - 1, 9].ToString();
            bool h = Convert.ToBoolean(cfg[intLine - 1, 10].ToString());
            bool j = Convert.ToBoolean(cfg[intLine - 1, 11].ToString());
            bool k = Convert.ToBoolean(cfg[intLine - 1, 12].ToString());
            string lz = cfg[intLine - 1, 13].ToString();

            // The selected row's values overwrite the row above, and then the locals complete the
            // swap.
            cfg[cfg.Selection.Row - 1, 3] = cfg[cfg.Selection.Row, 3].ToString();
            cfg[cfg.Selection.Row - 1, 4] = cfg[cfg.Selection.Row, 4].ToString();
            cfg[cfg.Selection.Row - 1, 5] = cfg[cfg.Selection.Row, 5].ToString();
            cfg[cfg.Selection.Row - 1, 6] = cfg[cfg.Selection.Row, 6].ToString();
            cfg[cfg.Selection.Row - 1, 7] = cfg[cfg.Selection.Row, 7];
            cfg[cfg.Selection.Row - 1, 8] = cfg[cfg.Selection.Row, 8];
            cfg[cfg.Selection.Row - 1, 9] = cfg[cfg.Selection.Row, 9];
            cfg[cfg.Selection.Row - 1, 10] = cfg[cfg.Selection.Row, 10];
            cfg[cfg.Selection.Row - 1, 11] = cfg[cfg.Selection.Row, 11];
            cfg[cfg.Selection.Row - 1, 12] = cfg[cfg.Selection.Row, 12];
            cfg[cfg.Selection.Row - 1, 13] = cfg[cfg.Selection.Row, 13];

            cfg[cfg.Selection.Row, 3] = a;
            cfg[cfg.Selection.Row, 4] = b;
            cfg[cfg.Selection.Row, 5] = c;
            cfg[cfg.Selection.Row, 6] = d;
            cfg[cfg.Selection.Row, 7] = e1;
            cfg[cfg.Selection.Row, 8] = f;
            cfg[cfg.Selection.Row, 9] = g;
            cfg[cfg.Selection.Row, 10] = h;
            cfg[cfg.Selection.Row, 11] = j;
            cfg[cfg.Selection.Row, 12] = k;
            cfg[cfg.Selection.Row, 13] = lz;
            // The selection follows the moved field up one row.
            cfg.SelectedIndex = intLine - 1;
        }

        /// <summary>
        /// Mirror of upmove_Click: swaps columns 3 to 13 with the row below while ids and showXH
        /// stay in place.
        /// </summary>
        private void downmove_Click(object sender, RoutedEventArgs e)
        {
            if (cfg == null || cfg.Rows.Count == (int)1)//为cfg赋值为1时只有默认新增行没有数据行
                return;
            // Rows.Count - 2 is the last data row, because the new-row line comes last, so there
            // is nothing below it to swap with.
            if ((cfg.Selection.Row) == (cfg.Rows.Count - 2))//为选中行在最后一行时返回
                return;

            var intLine = cfg.Selection.Row + 1;
            // With the check above, this only catches a selection on the new-row line, whose next
            // row would be past the grid.
            if (intLine == cfg.Rows.Count || intLine == cfg.Rows.Count + 1)
                return;

            string a = cfg[intLine, 3].ToString();
            string b = cfg[intLine, 4].ToString();
            string c = cfg[intLine, 5].ToString();
            string d = cfg[intLine, 6].ToString();
            string e1 = cfg[intLine, 7].ToString();
            bool f = Convert.ToBoolean(cfg[intLine, 8].ToString());
            string g = cfg[intLine, 9].ToString();
            bool h = Convert.ToBoolean(cfg[intLine, 10].ToString());
            bool j = Convert.ToBoolean(cfg[intLine, 11].ToString());
            bool k = Convert.ToBoolean(cfg[intLine, 12].ToString());
            string lz = cfg[intLine, 13].ToString();

            cfg[cfg.Selection.Row + 1, 3] = cfg[cfg.Selection.Row, 3];
            cfg[cfg.Selection.Row + 1, 4] = cfg[cfg.Selection.Row, 4];
            cfg[cfg.Selection.Row + 1, 5] = cfg[cfg.Selection.Row, 5];
            cfg[cfg.Selection.Row + 1, 6] = cfg[cfg.Selection.Row, 6];
            cfg[cfg.Selection.Row + 1, 7] = cfg[cfg.Selection.Row, 7];
            cfg[cfg.Selection.Row + 1, 8] = cfg[cfg.Selection.Row, 8];
            cfg[cfg.Selection.Row + 1, 9] = cfg[cfg.Selection.Row, 9];
            cfg[cfg.Selection.Row + 1, 10] = cfg[cfg.Selection.Row, 10];
            cfg[cfg.Selection.Row + 1, 11] = cfg[cfg.Selection.Row, 11];
            cfg[cfg.Selection.Row + 1, 12] = cfg[cfg.Selection.Row, 12];
            cfg[cfg.Selection.Row + 1, 13] = cfg[cfg.Selection.Row, 13];

            cfg[cfg.Selection.Row, 3] = a;
            cfg[cfg.Selection.Row, 4] = b;
            cfg[cfg.Selection.Row, 5] = c;
            cfg[cfg.Selection.Row, 6] = d;
            cfg[cfg.Selection.Row, 7] = e1;
            cfg[cfg.Selection.Row, 8] = f;
            cfg[cfg.Selection.Row, 9] = g;
            cfg[cfg.Selection.Row, 10] = h;
            cfg[cfg.Selection.Row, 11] = j;
            cfg[cfg.Selection.Row, 12] = k;
            cfg[cfg.Selection.Row, 13] = lz;
            // The selection follows the moved field down one row.
            cfg.SelectedIndex = intLine;
        }

        /// <summary>
        /// Saves the window layout under the same key that wt_Loaded read.
        /// </summary>
        private void wt_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit clsProgramXml = new XmlFileEdit();
            clsProgramXml.TableName = this._tbName + "Sign";
            clsProgramXml.SaveXmlFormSizeforWPF(this);//将窗体的大小与样式保存在指定文件中用于下次加载时使用，在关闭窗体时候执行
        }

        /// <summary>
        /// Renames a stored column as soon as its fName cell is edited, outside any transaction.
        /// Only rows with an Original version qualify, meaning rows loaded or already saved. New
        /// rows get their column from the ADD in tSave_Click instead.
        /// </summary>
        private void cfg_CellEditEnded(object sender, C1.WPF.FlexGrid.CellEditEventArgs e)
        {
            System.Data.DataRowView dt = this.cfg.SelectedItem as DataRowView;
            if (dt != null && dt.Row.RowState.ToString() != "Detached" && dt.Row.HasVersion(DataRowVersion.Original))//当选中行属性为"Detached"表示是新插入的数据还未真正提交grid的ItemsSource
            {
                if (dt.ToString().Length > 0)
                {
                    // Only an edit of fName (column 3) that differs from the name stored in the
                    // definition row triggers the rename, so a second rename starts from the first.
                    string oldName = e.Column == 3 ? getTable("select fName from " + (_ynRelationTablebool ? "sys_tbSigneDetail_Relation" : "sys_tbSigneDetail") + " where tbDetailID=" + Convert.ToInt32(cfg[cfg.Selection.Row, 0].ToString())).Rows[0][0].ToString() : dt.Row[3].ToString();
                    // Equal names end here, including every edit of a column other than column 3.
                    if (oldName != dt.Row[3].ToString())
                    {
                        // For example, table Orders, stored name Qty and new name Amount give
                        // EXECUTE sp_rename N'dbo.Orders.Qty', N'Amount', 'COLUMN'. The dbo schema
                        // is fixed.
                        string mysqlStr = "EXECUTE sp_rename N'dbo." + QuoteText(_tbName) + "." + QuoteText(oldName) + "', N'" + QuoteText(dt.Row[3].ToString()) + "', 'COLUMN'";
                        DataEdit dbEdit = new DataEdit();
                        dbEdit.EditData(mysqlStr, true);
                        // The stored fName is updated right away, so the next rename reads this
                        // name as the old one. The local row stays Modified and is written again
                        // on save.
                        int tbDetailID = Convert.ToInt32(cfg[cfg.Selection.Row, 0].ToString());
                        if (_ynRelationTablebool)
                        {
                            mysqlStr = "update sys_tbSigneDetail_Relation set fName='" + QuoteText(Convert.ToString(cfg[e.Row, 3])) + "' where tbDetailID=" + tbDetailID;
                        }
                        else
                        {
                            mysqlStr = "update sys_tbSigneDetail set fName='" + QuoteText(Convert.ToString(cfg[e.Row, 3])) + "' where tbDetailID=" + tbDetailID;
                        }
                        dbEdit.EditData(mysqlStr, true);
                        string strtt = "";
                        string ZDSX = "";
                        ZDSX = dt.Row[5].ToString();
                        // Uses the same type mapping as tSave_Click, and fWS must hold a number
                        // here too.
                        int JND = Convert.ToInt32(dt.Row[6].ToString());
                        if (ZDSX == "System.Int16")
                        {
                            strtt = "smallint null";
                        }
                        if (ZDSX == "System.String")
                        {
                            if (Convert.ToInt16(dt.Row[6].ToString()) > 0)
                            {
                                strtt = "varchar(" + dt.Row[6].ToString() + ") NUll";
                            }
                            else
                            {
                                strtt = "varchar(50) NUll";
                            }
                        }
                        else if (ZDSX == "System.Int32")
                        {
                            strtt = "int null";
                        }
                        else if (ZDSX == "System.Int64")
                        {
                            strtt = "bigint null";
                        }
                        else if (ZDSX == "System.Decimal")
                        {
                            strtt = "Decimal(18," + JND + ") null";
                        }
                        else if (ZDSX == "System.Byte")
                        {
                            strtt = "tinyint null";
                        }
                        else if (ZDSX == "System.Double")
                        {
                            strtt = "float null";
                        }
                        else if (ZDSX == "System.Single")
                        {
                            strtt = "real null";
                        }
                        else if (ZDSX == "System.DateTime")
                        {
                            strtt = "DateTime";
                        }
                        else if (ZDSX == "System.Boolean")
                        {
                            strtt = "bit null";
                        }
                        else if (ZDSX == "System.Byte[]")
                        {
                            strtt = "image NUll";
                        }
                        // A showXH of 1 rebuilds the table's primary key on this column: drop PK_
                        // plus the table name, make the column NOT NULL, then add the key on it
                        // again. Each step is a separate EditData call, so a failed step is only
                        // reported and the next one still runs.
                        if (dt.Row[dttbSigne.Columns[2].ColumnName].ToString() == "1")
                        {
                            mysqlStr = "alter table " + QuoteName(_tbName) + " drop constraint " + QuoteName("PK_" + _tbName);
                            dbEdit.EditData(mysqlStr);
                            // Strips a trailing null, in any case, before NOT NULL is added. "int
                            // null" becomes "int " and "varchar(20) NUll" becomes "varchar(20) ",
                            // while "DateTime" has no such suffix and is kept whole.
                            if (strtt.Substring(strtt.Length - 4, 4).ToLower() == "null")
                            {
                                strtt = strtt.Substring(0, strtt.Length - 4);
                            }
                            mysqlStr = "ALTER TABLE " + QuoteName(_tbName) + " ALTER column " + QuoteName(dt.Row[3].ToString()) + " " + strtt + " NOT NULL";
                            dbEdit.EditData(mysqlStr);
                            mysqlStr = "ALTER TABLE " + QuoteName(_tbName) + " ADD CONSTRAINT  " + QuoteName("PK_" + _tbName) + " PRIMARY KEY(" + QuoteName(dt.Row[3].ToString()) + ")";
                            dbEdit.EditData(mysqlStr);
                        }
                        else
                        {
                            // Any other column only has its type reapplied under the new name.
                            mysqlStr = "ALTER TABLE " + QuoteName(_tbName) + " ALTER column " + QuoteName(dt.Row[3].ToString()) + " " + strtt + "";
                            dbEdit.EditData(mysqlStr);
                        }
                    }
                }
            }
        }
    }
}

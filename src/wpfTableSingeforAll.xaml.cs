/*
 * Edits the field definitions of user tables. The left grid lists the tables recorded in
 * sys_tbSigneMain; picking one loads its rows from sys_tbSigneDetail into an in-memory DataTable
 * bound to the right grid. Saving sends modified and added definition rows to sys_tbSigneDetail
 * and, in the same transaction, alters or adds the matching physical column of the chosen table.
 * Deleting removes a definition row and drops its column, and renaming a field in the grid renames
 * the column at once with sp_rename. The chosen table name, the left-grid row index and the two
 * DataViews are shared state set by cfgleft_Click and loaddataforTbName, so a table must be loaded
 * before save, delete, move or rename can work.
 */
using C1.WPF.FlexGrid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Data;
using System.IO;//用于流操作类

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfTableSingeforAll.xaml 的交互逻辑
    /// </summary>
    public partial class wpfTableSingeforAll : Window
    {
        /// <summary>
        /// Name of the physical table whose columns are altered, added, renamed and dropped.
        /// cfgleft_Click overwrites it from the selected left-grid row, so a value set through
        /// tbName is replaced once a row is clicked or auto-selected on load.
        /// </summary>
        string _tbName;//要保账的表名
        /// <summary>
        /// Set true after a save that inserted or updated at least one definition row, or after a
        /// successful delete. Reset to false after a save that changed none.
        /// </summary>
        public bool modifybool = false;
        /// <summary>
        /// Set true once a save has written a changed display title to sys_tbSigneMain; nothing in
        /// this window sets it back to false.
        /// </summary>
        public bool ModifyTitlebool = false;
        /// <summary>
        /// Trimmed display title as loaded by loaddataforTbName; tSave_Click compares it with the
        /// current text to decide whether the title update runs.
        /// </summary>
        string beginTitleText;
        /// <summary>
        /// Trimmed title text read at the start of each save and compared with beginTitleText.
        /// </summary>
        string EndTitleText;
        /// <summary>
        /// Holds the working copy of the selected table's definition rows. It is rebuilt from
        /// scratch each time a table is loaded, so unsaved edits are lost when another table is
        /// picked.
        /// </summary>
        private DataSet dstbSigne;
        private DataTable dttbSigne;
        /// <summary>
        /// View over dttbSigne limited to rows added since the last AcceptChanges; tSave_Click
        /// inserts the rows it shows.
        /// </summary>
        private DataView dv_Insert;
        /// <summary>
        /// View limited to rows modified since the last AcceptChanges, showing their current
        /// values; tSave_Click updates these rows and reads their key from the Original version.
        /// </summary>
        private DataView dv_Update;
        /// <summary>
        /// Index of the cfgleft row whose table was last loaded. The total-row summary is written
        /// into that row, so it must still point at the table being edited.
        /// </summary>
        int RowIndex_Main;
        public string tbName
        {
            set { _tbName = value; }
            get { return _tbName; }
        }

        /// <summary>
        /// Before the window is used, makes sure the two relation tables exist: each is created by
        /// a fixed CREATE TABLE when CheckExistsTable reports it missing. Each table name used here
        /// is also passed to DataEdit.InsertDetail with false; for the relation tables this happens
        /// only after their creation step.
        /// </summary>
        public wpfTableSingeforAll()
        {
            InitializeComponent();
            DataEdit D = new DataEdit();
            D.InsertDetail("sys_tbSigneMain", false);
            D.InsertDetail("sys_tbSigneDetail", false);

            if (!D.CheckExistsTable("sys_tbSigneMain_Relation"))
            {
                D.EditData("CREATE TABLE [dbo].[sys_tbSigneMain_Relation]("
                 + "[tbId] [int] IDENTITY(1,1) NOT NULL,"
                 + "[tbName] [varchar](50) NULL,"
                 + "[tbShowText] [varchar](50) NULL,"
                 + "[showTotalRow] [bit] NULL,"
                 + "[TotalList] [varchar](50) NULL,"
                 + "CONSTRAINT [PK_sys_tbSigneMain_Relation] PRIMARY KEY CLUSTERED "
                 + "("
                 + "[tbId] ASC"
                 + ")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]"
                 + ") ON [PRIMARY]", true);
            }
            D.InsertDetail("sys_tbSigneMain_Relation", false);
            // The fourteen columns of this table have the same names and order as the DataTable
            // built in loaddataforTbName, whose index positions the save, move and summary code
            // rely on.
            if (!D.CheckExistsTable("sys_tbSigneDetail_Relation"))
            {
                D.EditData("CREATE TABLE [dbo].[sys_tbSigneDetail_Relation]("
                + "[tbDetailID] [int] IDENTITY(1,1) NOT NULL,"
                + "[tbID] [int] NULL,"
                + "[showXH] [smallint] NULL,"
                + "[fName] [varchar](50) NULL,"
                + "[fShowName] [varchar](50) NULL,"
                + "[fDataType] [varchar](50) NULL,"
                + "[fWS] [smallint] NULL,"
                + "[fJSType] [varchar](50) NULL,"
                + "[fShowBool] [bit] NULL,"
                + "[fAlign] [varchar](50) NULL,"
                + "[fAllowNull] [bit] NULL,"
                + "[fUnique] [bit] NULL,"
                + "[fAllowEdit] [bit] NULL,"
                + "[TotalWay] [varchar](50) NULL,"
                + "CONSTRAINT [PK_sys_tbSigneDetail_Relation] PRIMARY KEY CLUSTERED "
                + "("
                + "[tbDetailID] ASC"
                + ")WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]"
                + ") ON [PRIMARY]", true);
            }
            D.InsertDetail("sys_tbSigneDetail_Relation", false);
        }

        /// <summary>
        /// Runs once the window has loaded. It restores the saved size and position under the key
        /// TableSignforAll, the same key wt_Closing writes. It then sets the toolbar images, fills
        /// the left grid from sys_tbSigneMain and, if that grid has rows, loads the first table.
        /// </summary>
        private void wt_Loaded(object sender, RoutedEventArgs e)
        {
            //加载时修改图标
            Icon = BitmapFrame.Create(new Uri("pack://siteoforigin:,,,/images/lm.ico"));
            //加载设计窗体的大小以及所在的位置
            XmlFileEdit M = new XmlFileEdit();
            M.TableName = "TableSignforAll";
            //读取窗体大小
            M.ReadXmlFormSizeforWPF(this);


            // Toolbar images are read from the images folder at the application's site of origin,
            // not from embedded resources.
            BitmapImage bitmap;
            bitmap = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/FillUpHS.png"));
            imupmove.Source = (ImageSource)bitmap;
            bitmap = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/FillDownHS.png"));
            imdownmove.Source = (ImageSource)bitmap;
            bitmap = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png"));
            imSave.Source = (ImageSource)bitmap;
            bitmap = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png"));
            imdelete.Source = (ImageSource)bitmap;
            bitmap = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png"));
            imdexit.Source = (ImageSource)bitmap;
            DataEdit db = new DataEdit();
            db.loadData(cfgleft, "sys_tbSigneMain", false);
            // Column 0 is centred before TextAlignforWPF runs and again after the loop below, so
            // it ends centred whatever alignment that call assigned.
            cfgleft.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            db.TextAlignforWPF(cfgleft, "sys_tbSigneMain", false);
            // Each column is auto-sized and its header takes the column's current alignment, so
            // headers line up with their cells.
            for (int i = 0; i < cfgleft.Columns.Count; i++)
            {
                cfgleft.AutoSizeColumn(i, 1);
                cfgleft.Columns[i].HeaderHorizontalAlignment = cfgleft.Columns[i].HorizontalAlignment;
            }
            cfgleft.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            // Turns on the right grid's add-new row. Much of the code below treats the last grid
            // row as that placeholder: the Rows.Count - 1 counts and the Rows.Count == 1 checks.
            cfg.AllowAddNew = true;
            // Selecting row 0 and calling the click handler directly loads the first table. The
            // handler never reads its sender or event arguments, so null is passed for both.
            if (cfgleft.Rows.Count > 0)//2015-04-24 添加
            {
                cfgleft.SelectedIndex = 0;
                cfgleft_Click(null, null);
            }
        }
        //根据传过来的表名加载相应的信息
        private void loaddataforTbName()
        {
            //调入主表数据
            DataTable dtmain = getTable("select tbID,tbName,tbShowText from sys_tbSigneMain where tbName=@tbName",
                new System.Data.SqlClient.SqlParameter("@tbName", (object)_tbName ?? DBNull.Value));
            // Only the row with the given tbName is loaded. The combo box's selected value, tbID,
            // is the table id used by loaddtTest and by the title update in tSave_Click.
            toolStripComboBox1.ItemsSource = dtmain.DefaultView;
            toolStripComboBox1.SelectedValuePath = "tbID";
            toolStripComboBox1.DisplayMemberPath = "tbName";
            //数据绑定
            toolStripTextBox1.Text = dtmain.Rows[0][2].ToString();
            // The selection must be made here because loaddtTest, called further down, reads
            // SelectedValue.
            toolStripComboBox1.SelectedIndex = 0;
            beginTitleText = toolStripTextBox1.Text.Trim();
            //调入从表数据
            //删出再产生
            dstbSigne = new DataSet("dstbSigne");
            dttbSigne = new DataTable("dttbSigne");
            dstbSigne.Tables.Add(dttbSigne);
            // Columns are added in the order tbDetailID to TotalWay, indexes 0 to 13. The headers,
            // tSave_Click, the move buttons and the total summary all address them by index, so
            // inserting or reordering a column shifts every one of those.
            DataColumn tbDetailID = new DataColumn("tbDetailID", typeof(int));
            DataColumn tbID = new DataColumn("tbID", typeof(int));
            DataColumn showXH = new DataColumn("showXH", typeof(System.Int16));
            DataColumn fName = new DataColumn("fName", typeof(System.String));
            // A longer fName than 50 characters makes the DataTable throw on assignment, matching
            // the varchar(50) in the relation schema.
            fName.MaxLength = 50;
            fName.AllowDBNull = true;
            DataColumn fShowName = new DataColumn("fShowName", typeof(System.String));
            fShowName.AllowDBNull = true;
            DataColumn fDataType = new DataColumn("fDataType", typeof(System.String));
            fDataType.AllowDBNull = true;
            DataColumn fWS = new DataColumn("fWS", System.Type.GetType("System.Int16"));
            // A new field row starts with display order and length 0; save puts both into its SQL.
            showXH.DefaultValue = 0;
            fWS.DefaultValue = 0;
            DataColumn fJSType = new DataColumn("fJSType", typeof(System.String));
            DataColumn fShowBool = new DataColumn("fShowBool", typeof(System.Boolean));
            fShowBool.AllowDBNull = true;
            DataColumn fAlign = new DataColumn("fAlign", typeof(System.String));
            fAlign.AllowDBNull = true;
            DataColumn fAllowNull = new DataColumn("fAllowNull", typeof(System.Boolean));
            fAllowNull.AllowDBNull = true;
            DataColumn fUnique = new DataColumn("fUnique", typeof(System.Boolean));
            fUnique.AllowDBNull = true;
            DataColumn fAllowEdit = new DataColumn("fAllowEdit", typeof(System.Boolean));
            fAllowEdit.AllowDBNull = true;
            DataColumn TotalWay = new DataColumn("TotalWay", typeof(System.String));
            dttbSigne.Columns.Add(tbDetailID);
            dttbSigne.Columns.Add(tbID);
            dttbSigne.Columns.Add(showXH);
            dttbSigne.Columns.Add(fName);
            dttbSigne.Columns.Add(fShowName);
            dttbSigne.Columns.Add(fDataType);
            dttbSigne.Columns.Add(fWS);
            dttbSigne.Columns.Add(fJSType);
            dttbSigne.Columns.Add(fShowBool);
            dttbSigne.Columns.Add(fAlign);
            dttbSigne.Columns.Add(fAllowNull);
            dttbSigne.Columns.Add(fUnique);
            dttbSigne.Columns.Add(fAllowEdit);
            dttbSigne.Columns.Add(TotalWay);
            // tbDetailID becomes the primary key, which also makes it unique and non-null. A row
            // can therefore only join the table once it has an id, which cfg_CellEditEnding
            // supplies for a new last row. The key also lets tdelete_Click find rows with
            // Rows.Find.
            dttbSigne.PrimaryKey = new DataColumn[] { dttbSigne.Columns[0] };
            // Both views are created before the rows are loaded. Their row-state filters follow
            // each row as its state changes, so they need no refresh before a save.
            dv_Insert = new DataView(dttbSigne);
            dv_Insert.RowStateFilter = DataViewRowState.Added;
            dv_Update = new DataView(dttbSigne);
            dv_Update.RowStateFilter = DataViewRowState.ModifiedCurrent;
            loaddtTest();

            // AcceptChanges marks every loaded row Unchanged. Without it the rows would still be
            // Added, and the next save would insert them again and try to add their columns a
            // second time.
            dttbSigne.AcceptChanges();
            //==============================
            cfg.ItemsSource = dttbSigne.DefaultView;
            // The id and table-id columns are read-only. Ids come from cfg_CellEditEnding for new
            // rows and from the database after a save.
            cfg.Columns[0].IsReadOnly = true;
            cfg.Columns[1].IsReadOnly = true;
            cfg.Columns[0].Header = "序号";
            cfg.Columns[1].Header = "表格ID";
            cfg.Columns[2].Header = "显示顺序";
            cfg.Columns[3].Header = "表格字段";
            cfg.Columns[4].Header = "字段显示内容";
            cfg.Columns[5].Header = "数据类型";
            // The data-type choices are the same CLR type names that tSave_Click and
            // cfg_CellEditEnded map to SQL types, so a name added here also needs a mapping in
            // both places.
            string str = "System.String|System.Byte|System.Int16|System.Int32|System.Int64|System.Single|System.Double|System.Decimal|System.DateTime|System.Boolean|System.Byte[]";
            string[] strArr = null;
            strArr = str.Split('|');
            cfg.Columns[5].ValueConverter = new ColumnValueConverter(strArr, false);
            cfg.Columns[6].Header = "长度或位数";
            cfg.Columns[7].Header = "计算公式";
            cfg.Columns[8].Header = "是否显示";
            cfg.Columns[9].Header = "对齐方式";
            // The alignment and total-method choices are stored as the text shown. The
            // total-method text is copied unchanged into the left grid's summary.
            str = "左对齐|居中|右对齐";
            strArr = str.Split('|');
            cfg.Columns[9].ValueConverter = new ColumnValueConverter(strArr, false);
            cfg.Columns[10].Header = "允许为空";
            cfg.Columns[11].Header = "是否唯一";
            cfg.Columns[12].Header = "允许编辑否";
            cfg.Columns[13].Header = "合计行方法";
            str = "求和|计数|平均值|最大值|最小值";
            string[] strArr2 = str.Split('|');
            cfg.Columns[13].ValueConverter = new ColumnValueConverter(strArr2, false);
            // The fixed 14 equals the number of columns built above.
            for (int i = 0; i < 14; i++)
            {
                cfg.AutoSizeColumn(i, 0);
                cfg.Columns[i].HorizontalAlignment = HorizontalAlignment.Center;
            }
        }
        //取出当前表的数据赋给数据集当前表
        private void loaddtTest()
        {
            // Reads every definition row for the table id selected in the combo box.
            // Convert.ToInt32 turns that id into an integer before it is concatenated, so a
            // non-numeric value throws here.
            DataTable dttemp = getTable("select * from sys_tbSigneDetail where tbID=" + System.Convert.ToInt32(toolStripComboBox1.SelectedValue.ToString()) + "");
            DataRow dr = null;
            // With no stored rows the table stays empty, and the grid shows only the add-new row.
            if (dttemp.Rows.Count > 0)
            {
                for (int i = 0; i < dttemp.Rows.Count; i++)
                {
                    //插入到数据集表
                    dr = dttbSigne.NewRow();
                    // Columns are matched by name, so every column of sys_tbSigneDetail must also
                    // exist in dttbSigne, or the indexer throws. Example: a stored fWS of 10 is
                    // copied as "10" and stored as Int16 10.
                    for (int j = 0; j < dttemp.Columns.Count; j++)
                    {
                        // Every value is copied as a string, and the DataTable converts it to the
                        // column's type. A DBNull becomes "" in text columns and stays DBNull in
                        // the others.
                        dr[dttemp.Columns[j].ColumnName.ToString()] = dttemp.Rows[i].IsNull(j) && dttbSigne.Columns[dttemp.Columns[j].ColumnName.ToString()].DataType != typeof(System.String) ? (object)DBNull.Value : dttemp.Rows[i][dttemp.Columns[j].ColumnName.ToString()].ToString();
                    }
                    // Rows.Add marks each row Added; the AcceptChanges call in loaddataforTbName
                    // clears that afterwards.
                    dttbSigne.Rows.Add(dr);
                }
            }
        }
        //建立数据库连接字符串

        private string myConnString()
        {
            //建立数据库连接字符串
            DataEdit Data = new DataEdit();
            // Every query in this window uses DataEdit's connection string.
            return Data.myConnString();
        }
        //将表名或字段名用方括号括起来
        private static string QuoteName(string name)
        {
            // Example: a]b gives [a]]b], and null gives [], so an unset table name yields an empty
            // identifier.
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }
        //执行SQL语句同时返回一个DataTable类型的结果
        private DataTable getTable(string tabstr, params System.Data.SqlClient.SqlParameter[] parameters)
        {
            // SqlDataAdapter.Fill opens and closes the connection itself. Query errors are not
            // caught here and reach the caller, and only the first result set is returned.
            System.Data.SqlClient.SqlConnection myConn = new System.Data.SqlClient.SqlConnection();
            myConn.ConnectionString = myConnString();
            System.Data.SqlClient.SqlDataAdapter Ds = new System.Data.SqlClient.SqlDataAdapter(tabstr, myConn);
            Ds.SelectCommand.Parameters.AddRange(parameters);
            DataSet myDs = new DataSet();
            Ds.Fill(myDs);
            return myDs.Tables[0];
        }
        //执行数据库修改或删除操作
        private void EditData(string editstr, params System.Data.SqlClient.SqlParameter[] parameters)
        {
            // Unlike getTable, errors are shown in a message box and swallowed, so the caller
            // cannot tell whether the statement ran. The connection is closed in finally either
            // way.
            System.Data.SqlClient.SqlConnection myConn = new System.Data.SqlClient.SqlConnection();
            System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand();

            myConn.ConnectionString = myConnString();
            myCommand.Connection = myConn;
            myCommand.CommandType = CommandType.Text;
            myCommand.Parameters.AddRange(parameters);
            //建立数据库连接
            try
            {
                myConn.Open();
                myCommand.CommandText = editstr;
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                myConn.Close();
                myCommand.Dispose();
            }
        }


        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            // The selected row is remembered so it can be selected again after the grid is moved
            // to row 0 below.
            int irow = cfg.Selection.Row;
            EndTitleText = toolStripTextBox1.Text.Trim();
            if (toolStripComboBox1.Items.Count > 0)
            {

                // The title update runs only when the trimmed text differs from the loaded one. It
                // goes through EditData, outside the transaction below, so it stays written even
                // if the definition save fails.
                if (beginTitleText != EndTitleText)
                {

                    EditData("update sys_tbSigneMain set tbShowText=@tbShowText where tbID=" + System.Convert.ToInt32(toolStripComboBox1.SelectedValue.ToString()) + "",
                        new System.Data.SqlClient.SqlParameter("@tbShowText", toolStripTextBox1.Text.Trim()));
                    ModifyTitlebool = true;
                }

            }

            // With no definition rows, only the title update above takes effect.
            if (dttbSigne.Rows.Count == 0)
            {
            }
            else
            {
                // With the add-new row on, a single grid row means only the placeholder exists, so
                // nothing is saved.
                if (cfg.AllowAddNew)//行数为0持续添加会出错
                {

                    if (cfg.Rows.Count == 1)
                    {
                        return;
                    }
                }
                int ia = 0;
                int ib = 0;
                System.Data.SqlClient.SqlConnection myConn = new System.Data.SqlClient.SqlConnection();
                System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand();

                myConn.ConnectionString = myConnString();
                myCommand.Connection = myConn;
                myCommand.CommandType = CommandType.Text;
                // Pending cell edits are committed to their DataRows first. Until then an edited
                // row keeps its previous state, so it would not appear in dv_Update or dv_Insert
                // and would be left out of the save.
                cfg.FinishEditing();
                dttbSigne.Rows[0].EndEdit();
                cfg.SelectedIndex = 0;
                //建立数据库连接
                try
                {
                    myConn.Open();
                    // All statements below share this one transaction: the definition updates,
                    // ALTER COLUMNs, inserts and ADD COLUMNs either all commit or all roll back.
                    myCommand.Transaction = myConn.BeginTransaction();
                    // For each modified row, builds a SET list over columns 1 to 13; the id is
                    // never updated. Strings become parameters named @p plus the column index,
                    // numbers are written inline, and booleans become 1 or 0. Example: tbID 5,
                    // showXH 3, fName Qty gives tbID=5,showXH=3,fName=@p3,... with @p3 = Qty.
                    foreach (DataRowView rv in dv_Update)
                    {
                        DataRowView rv1 = rv;
                        // Parameters are cleared for each row because the same @p names are
                        // reused.
                        myCommand.Parameters.Clear();
                        string SqlUpdate = "";
                        int icols = 1;
                        // Row values are read through cfg.Columns[icols].ColumnName, so grid
                        // column i must name the same field as dttbSigne column i.
                        for (icols = 1; icols < dttbSigne.Columns.Count; icols++)
                        {
                            // The last column gets no trailing comma; otherwise each branch
                            // matches its twin in the else part.
                            if (icols == dttbSigne.Columns.Count - 1)
                            {
                                if (dttbSigne.Columns[icols].DataType.ToString() == "System.String" || dttbSigne.Columns[icols].DataType.ToString() == "System.DateTime")
                                {
                                    myCommand.Parameters.AddWithValue("@p" + icols, rv.Row[cfg.Columns[icols].ColumnName].ToString());
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=@p" + icols;
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Byte" || dttbSigne.Columns[icols].DataType.ToString() == "System.Int16")
                                {
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=" + rv.Row[cfg.Columns[icols].ColumnName].ToString();
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Int32" || dttbSigne.Columns[icols].DataType.ToString() == "System.Single" || dttbSigne.Columns[icols].DataType.ToString() == "System.Int64")
                                {
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=" + rv.Row[cfg.Columns[icols].ColumnName].ToString();
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Double" || dttbSigne.Columns[icols].DataType.ToString() == "System.Decimal")
                                {
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=" + rv.Row[cfg.Columns[icols].ColumnName].ToString();
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Byte[]")
                                {
                                    byte[] bytes = (byte[])rv.Row[cfg.Columns[icols].ColumnName];
                                    myCommand.Parameters.Add("@bytes", SqlDbType.Binary).Value = bytes;
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=@bytes";
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Boolean")
                                {
                                    // A boolean reads as the text True or False. Anything else,
                                    // including an empty cell whose text is empty, is written as
                                    // 0.
                                    string strBool = rv.Row[cfg.Columns[icols].ColumnName].ToString();
                                    int i = 0;
                                    if (strBool == "True")
                                    {
                                        i = 1;
                                    }
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=" + i;
                                }
                            }
                            else
                            {
                                if (dttbSigne.Columns[icols].DataType.ToString() == "System.String" || dttbSigne.Columns[icols].DataType.ToString() == "System.DateTime")
                                {
                                    myCommand.Parameters.AddWithValue("@p" + icols, rv.Row[cfg.Columns[icols].ColumnName].ToString());
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=@p" + icols + ",";
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Byte" || dttbSigne.Columns[icols].DataType.ToString() == "System.Int16")
                                {
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=" + rv.Row[cfg.Columns[icols].ColumnName].ToString() + ",";
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Int32" || dttbSigne.Columns[icols].DataType.ToString() == "System.Single" || dttbSigne.Columns[icols].DataType.ToString() == "System.Int64")
                                {
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=" + rv.Row[cfg.Columns[icols].ColumnName].ToString() + ",";
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Double" || dttbSigne.Columns[icols].DataType.ToString() == "System.Decimal")
                                {
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=" + rv.Row[cfg.Columns[icols].ColumnName].ToString() + ",";
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Byte[]")
                                {
                                    byte[] bytes = (byte[])rv.Row[cfg.Columns[icols].ColumnName];
                                    myCommand.Parameters.Add("@bytes", SqlDbType.Binary).Value = bytes;
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=@bytes,";
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Boolean")
                                {
                                    string strBool = rv.Row[cfg.Columns[icols].ColumnName].ToString();
                                    int i = 0;
                                    if (strBool == "True")
                                    {
                                        i = 1;
                                    }
                                    SqlUpdate = SqlUpdate + dttbSigne.Columns[icols].ColumnName.ToString() + "=" + i + ",";
                                }
                            }
                        }
                        // The row is matched on its Original tbDetailID, the id it had when last
                        // loaded or saved.
                        myCommand.CommandText = "update sys_tbSigneDetail set " + SqlUpdate + " where " + dttbSigne.Columns[0].ColumnName.ToString() + "=" + rv.Row[dttbSigne.Columns[0].ColumnName.ToString(), DataRowVersion.Original].ToString();
                        // ib counts the definition rows updated.
                        ib = ib + myCommand.ExecuteNonQuery();
                        // Columns 5 and 6 are fDataType and fWS. fWS must hold numeric text: a
                        // DBNull reads as an empty string, Convert.ToInt32 throws on it, and the
                        // whole save rolls back.
                        string dt_col = rv1.Row[5].ToString();
                        int fw = Convert.ToInt32(rv1.Row[6].ToString());
                        string temp = "";
                        // Maps the chosen type name to a SQL column type. String uses fWS as its
                        // length, or varchar(50) when fWS is 0 or less, and Decimal uses fWS as
                        // its scale. Example: String with fWS 20 gives varchar(20) NUll, and
                        // Decimal with fWS 2 gives Decimal(18,2) null.
                        if (dt_col == "System.Int16")
                        {
                            temp = "smallint null";
                        }
                        // Int16 is tested by a separate if, but none of the else-if branches below
                        // match it, so temp keeps smallint. A type name with no mapping leaves
                        // temp empty; the ALTER then has no type, the server rejects it, and the
                        // save rolls back.
                        if (dt_col == "System.String")
                        {
                            if (Convert.ToInt16(rv1.Row[6].ToString()) > 0)
                            {
                                temp = "varchar(" + rv1.Row[6].ToString() + ") NUll";
                            }
                            else
                            {
                                temp = "varchar(50) NUll";
                            }
                        }
                        else if (dt_col == "System.Int32")
                        {
                            temp = "int null";
                        }
                        else if (dt_col == "System.Int64")
                        {
                            temp = "bigint null";
                        }
                        else if (dt_col == "System.Decimal")
                        {
                            temp = "Decimal(18," + fw + ") null";
                        }
                        else if (dt_col == "System.Byte")
                        {
                            temp = "tinyint null";
                        }
                        else if (dt_col == "System.Double")
                        {
                            temp = "float null";
                        }
                        else if (dt_col == "System.Single")
                        {
                            temp = "real null";
                        }
                        else if (dt_col == "System.DateTime")
                        {
                            temp = "DateTime";
                        }
                        else if (dt_col == "System.Boolean")
                        {
                            temp = "bit null";
                        }
                        else if (dt_col == "System.Byte[]")
                        {
                            temp = "image NUll";
                        }
                        // Changes the physical column named by the row's current fName in the
                        // chosen table to the mapped type. Both names are bracket-quoted by
                        // QuoteName.
                        myCommand.CommandText = "ALTER TABLE " + QuoteName(_tbName) + " ALTER column " + QuoteName(rv1.Row[3].ToString()) + " " + temp;
                        myCommand.ExecuteNonQuery();
                    }
                    // newRows[k] and newIds[k] pair each inserted row with the identity value the
                    // database gave it; the ids are written back after the loop.
                    List<DataRow> newRows = new List<DataRow>();
                    List<int> newIds = new List<int>();
                    // Inserts each added row with columns 1 to 13 only, leaving tbDetailID to the
                    // identity column. The column list reads tbID,showXH,fName,...,TotalWay, and
                    // values are encoded as in the update loop.
                    foreach (DataRowView rv in dv_Insert)
                    {
                        DataRowView rv2 = rv;
                        myCommand.Parameters.Clear();
                        string SqlInsertInto = "";
                        string SqlInsertValue = "";
                        int icols = 1;
                        for (icols = 1; icols < dttbSigne.Columns.Count; icols++)
                        {
                            if (icols == dttbSigne.Columns.Count - 1)
                            {
                                SqlInsertInto = SqlInsertInto + dttbSigne.Columns[icols].ColumnName.ToString();
                            }
                            else
                            {
                                SqlInsertInto = SqlInsertInto + dttbSigne.Columns[icols].ColumnName.ToString() + ",";
                            }
                        }
                        for (icols = 1; icols < dttbSigne.Columns.Count; icols++)
                        {
                            if (icols == dttbSigne.Columns.Count - 1)
                            {
                                if (dttbSigne.Columns[icols].DataType.ToString() == "System.String" || dttbSigne.Columns[icols].DataType.ToString() == "System.DateTime")
                                {
                                    myCommand.Parameters.AddWithValue("@p" + icols, rv.Row[cfg.Columns[icols].ColumnName].ToString());
                                    SqlInsertValue = SqlInsertValue + "@p" + icols;
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Byte" || dttbSigne.Columns[icols].DataType.ToString() == "System.Int16")
                                {
                                    SqlInsertValue = SqlInsertValue + rv.Row[cfg.Columns[icols].ColumnName].ToString();
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Int32" || dttbSigne.Columns[icols].DataType.ToString() == "System.Single" || dttbSigne.Columns[icols].DataType.ToString() == "System.Int64")
                                {
                                    SqlInsertValue = SqlInsertValue + rv.Row[cfg.Columns[icols].ColumnName].ToString();
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Double" || dttbSigne.Columns[icols].DataType.ToString() == "System.Decimal")
                                {
                                    SqlInsertValue = SqlInsertValue + rv.Row[cfg.Columns[icols].ColumnName].ToString();
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Byte[]")
                                {
                                    SqlInsertValue = SqlInsertValue + rv.Row[cfg.Columns[icols].ColumnName].ToString();
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Boolean")
                                {
                                    string strBool = rv.Row[cfg.Columns[icols].ColumnName].ToString();
                                    int i = 0;
                                    if (strBool == "True")
                                    {
                                        i = 1;
                                    }
                                    SqlInsertValue = SqlInsertValue + i;
                                }
                            }
                            else
                            {
                                if (dttbSigne.Columns[icols].DataType.ToString() == "System.String" || dttbSigne.Columns[icols].DataType.ToString() == "System.DateTime")
                                {
                                    myCommand.Parameters.AddWithValue("@p" + icols, rv.Row[cfg.Columns[icols].ColumnName].ToString());
                                    SqlInsertValue = SqlInsertValue + "@p" + icols + ",";
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Byte" || dttbSigne.Columns[icols].DataType.ToString() == "System.Int16")
                                {
                                    SqlInsertValue = SqlInsertValue + rv.Row[cfg.Columns[icols].ColumnName].ToString() + ",";
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Int32" || dttbSigne.Columns[icols].DataType.ToString() == "System.Single" || dttbSigne.Columns[icols].DataType.ToString() == "System.Int64")
                                {
                                    SqlInsertValue = SqlInsertValue + rv.Row[cfg.Columns[icols].ColumnName].ToString() + ",";
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Double" || dttbSigne.Columns[icols].DataType.ToString() == "System.Decimal")
                                {
                                    SqlInsertValue = SqlInsertValue + rv.Row[cfg.Columns[icols].ColumnName].ToString() + ",";
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Byte[]")
                                {
                                    byte[] bytes = (byte[])rv.Row[cfg.Columns[icols].ColumnName];
                                    myCommand.Parameters.Add("@bytes", SqlDbType.Binary).Value = bytes;
                                    SqlInsertValue = SqlInsertValue + "=@bytes,";
                                }
                                else if (dttbSigne.Columns[icols].DataType.ToString() == "System.Boolean")
                                {
                                    string strBool = rv.Row[cfg.Columns[icols].ColumnName].ToString();
                                    int i = 0;
                                    if (strBool == "True")
                                    {
                                        i = 1;
                                    }
                                    SqlInsertValue = SqlInsertValue + i + ",";
                                }
                            }
                        }
                        myCommand.CommandText = "insert into sys_tbSigneDetail(" + SqlInsertInto + ") values (" + SqlInsertValue + ")";
                        // ia counts the definition rows inserted.
                        ia = ia + myCommand.ExecuteNonQuery();
                        // @@IDENTITY returns the last identity value generated on this connection,
                        // here the new row's tbDetailID.
                        myCommand.CommandText = "select @@IDENTITY";
                        newRows.Add(rv.Row);
                        newIds.Add(Convert.ToInt32(myCommand.ExecuteScalar()));
                        string dt_col = rv2.Row[5].ToString();
                        int fw = Convert.ToInt32(rv2.Row[6].ToString());
                        string temp = "";
                        if (dt_col == "System.Int16")
                        {
                            temp = "smallint null";
                        }
                        if (dt_col == "System.String")
                        {
                            if (Convert.ToInt16(rv2.Row[6].ToString()) > 0)
                            {
                                temp = "varchar(" + rv2.Row[6].ToString() + ") NUll";
                            }
                            else
                            {
                                temp = "varchar(50) NUll";
                            }
                        }
                        else if (dt_col == "System.Int32")
                        {
                            temp = "int null";
                        }
                        else if (dt_col == "System.Int64")
                        {
                            temp = "bigint null";
                        }
                        else if (dt_col == "System.Decimal")
                        {
                            temp = "Decimal(18," + fw + ") null";
                        }
                        else if (dt_col == "System.Byte")
                        {
                            temp = "tinyint null";
                        }
                        else if (dt_col == "System.Double")
                        {
                            temp = "float null";
                        }
                        else if (dt_col == "System.Single")
                        {
                            temp = "real null";
                        }
                        else if (dt_col == "System.DateTime")
                        {
                            temp = "DateTime";
                        }
                        else if (dt_col == "System.Boolean")
                        {
                            temp = "bit null";
                        }
                        else if (dt_col == "System.Byte[]")
                        {
                            temp = "image NUll";
                        }
                        // Adds the physical column with the mapped type to the chosen table. If a
                        // column by that name already exists this fails, and the save rolls back.
                        myCommand.CommandText = "ALTER TABLE " + QuoteName(_tbName) + " add " + QuoteName(rv2.Row[3].ToString()) + " " + temp;
                        myCommand.ExecuteNonQuery();

                    }


                    // New rows take the ids the database gave them, last row first: those ids lie
                    // above the local ones, so none meets a local id still in use.
                    for (int k = newRows.Count - 1; k >= 0; k--)
                    {
                        newRows[k][0] = newIds[k];
                    }
                    // Commit comes before AcceptChanges, so local rows are marked unchanged only
                    // once the database holds them; a failed commit leaves them pending.
                    myCommand.Transaction.Commit();
                    dttbSigne.AcceptChanges();
                    // Example: two inserts and one update give ia 2 and ib 1, which sets
                    // modifybool and reports both counts.
                    if (ia + ib > 0)
                    {
                        modifybool = true;
                        MessageBox.Show("更新成功！详情为→新增:" + ia.ToString().Trim() + "条记录；修改:" + ib.ToString().Trim() + "条记录", "修改提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        modifybool = false;
                    }

                }
                catch (Exception err)
                {
                    // On any failure the statements that already ran are rolled back, and the
                    // pending grid edits stay for another save.
                    if (myCommand.Transaction != null && myCommand.Transaction.Connection != null)
                    {
                        // Transaction.Connection is null once the transaction has committed or
                        // rolled back, so a failure after the commit skips Rollback.
                        myCommand.Transaction.Rollback();
                    }
                    MessageBox.Show(err.Message.ToString(), "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    myConn.Close();
                    myCommand.Dispose();
                }
                // Everything from here on runs whether or not the save succeeded.
                cfg.SelectedIndex = irow;
                DataEdit db = new DataEdit();
                int cou = 0;
                // cou leaves out the add-new placeholder row when it is on.
                if (cfg.AllowAddNew)
                {
                    cou = cfg.Rows.Count - 1;
                }
                else
                {
                    cou = cfg.Rows.Count;
                }

                // Builds the total-row summary. Starting from a space, each row with a TotalWay in
                // column 13 adds showXH|TotalWay and a comma, then the last character is cut off.
                // Example: rows (2, 求和) and (5, 计数) give " 2|求和,5|计数"; with no such rows the lone
                // space is cut and the result is empty.
                string oo = " ";
                for (int cc = 0; cc < cou; cc++)
                {
                    // If reading a cell's text throws, the catch blanks that cell and the row is
                    // skipped.
                    try
                    {
                        if (cfg[cc, 13].ToString().Length > 0)
                        {
                            oo = oo + cfg[cc, 2].ToString() + "|" + cfg[cc, 13].ToString() + ",";
                        }
                    }
                    catch
                    {
                        cfg[cc, 13] = "";
                    }
                }
                oo = oo.Substring(0, oo.Length - 1);
                // The summary goes into column 4 of the left-grid row at RowIndex_Main, and an
                // empty summary sets column 3 of that row to false.
                cfgleft[RowIndex_Main, 4] = oo;
                if (oo.Trim().Length == 0)
                {
                    cfgleft[RowIndex_Main, 3] = false;
                }
                try
                {
                    // Writes the left grid back to sys_tbSigneMain through DataEdit.SaveData; a
                    // failure is only reported.
                    db.SaveData(cfgleft, "sys_tbSigneMain", true, false, false);
                }
                catch (Exception ere)
                {
                    MessageBox.Show(ere.ToString(), "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                // updateMainTb then builds the same summary and saves the left grid once more.
                updateMainTb(cfg);//更新相应的主方法
            }
        }

        /// <summary>
        /// Recomputes the total-row summary from the given grid: showXH|TotalWay pairs,
        /// comma-separated, with a leading space. It writes the summary into the left-grid row at
        /// RowIndex_Main, sets that row's column 3 to false when the summary is empty, and saves
        /// the left grid to sys_tbSigneMain. The left grid and RowIndex_Main are fields, so the
        /// result lands on the table last picked in cfgleft whatever grid is passed.
        /// </summary>
        private void updateMainTb(C1.WPF.FlexGrid.C1FlexGrid cfg)
        {
            //重新循环统计结果信息attach插入相应的字段中
            DataEdit dbt = new DataEdit();
            int cou = 0;
            if (cfg.AllowAddNew)
            {
                cou = cfg.Rows.Count - 1;
            }
            else
            {
                cou = cfg.Rows.Count;
            }

            string oo = " ";
            for (int cc = 0; cc < cou; cc++)
            {
                try
                {
                    // If reading a cell's text throws, the catch blanks that cell and the row adds
                    // nothing.
                    if (cfg[cc, 13].ToString().Length > 0)
                    {
                        oo = oo + cfg[cc, 2].ToString() + "|" + cfg[cc, 13].ToString() + ",";
                    }
                }
                catch
                {
                    cfg[cc, 13] = "";
                }
            }
            // Cutting the last character drops the trailing comma, or the lone leading space when
            // no row has a total method.
            oo = oo.Substring(0, oo.Length - 1);
            cfgleft[RowIndex_Main, 4] = oo;
            if (oo.Trim().Length == 0)
            {
                cfgleft[RowIndex_Main, 3] = false;
            }
            try
            {
                dbt.SaveData(cfgleft, "sys_tbSigneMain", true, false, false);
            }
            catch (Exception ere)
            {
                MessageBox.Show(ere.ToString(), "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            }

        }

        /// <summary>
        /// Fills in the id and table id of a row being entered as the last real row, before its
        /// edit is committed.
        /// </summary>
        private void cfg_CellEditEnding(object sender, CellEditEventArgs e)
        {
            if (cfg.AllowAddNew)
            {
                // A single row means only the add-new placeholder exists, with no row above to
                // number from.
                if (cfg.Rows.Count == 1)
                {
                    return;
                }
                else
                {
                    // Rows.Count - 2 is the last real row, just above the add-new placeholder. A
                    // row entered there without an id is numbered one past the row above it and
                    // inherits that row's table id; a table's first row gets 1 and the chosen table.
                    if (cfg.Selection.Row == cfg.Rows.Count - 2 && Convert.ToString(cfg[e.Row, 0]) == "" && e.Row > 0)
                    {
                        // Example: the row above has id 7 and table id 5, so the new row gets 8
                        // and 5. These ids are local; on save the database's identity value
                        // replaces 8.
                        cfg[e.Row, 0] = Convert.ToInt32(cfg[e.Row - 1, 0].ToString()) + 1;
                        cfg[e.Row, 1] = cfg[e.Row - 1, 1].ToString();
                    }
                    else if (cfg.Selection.Row == cfg.Rows.Count - 2 && Convert.ToString(cfg[e.Row, 0]) == "")
                    {
                        cfg[e.Row, 0] = 1;
                        cfg[e.Row, 1] = toolStripComboBox1.SelectedValue.ToString();
                    }
                }
            }
            else
            {
                // Without the add-new row, nothing is filled in.
                if (cfg.Rows.Count == 0)
                {
                    return;
                }
            }

        }

        /// <summary>
        /// Deletes the selected field in two parts, its definition row and its physical column,
        /// then rebuilds the summary.
        /// </summary>
        private void tdelete_Click(object sender, RoutedEventArgs e)
        {
            // With the add-new row on, the handler returns when the table holds only one
            // definition row, so the last field cannot be removed here. Without it, an empty table
            // returns.
            if (cfg.AllowAddNew)
            {
                if (dttbSigne.Rows.Count == 1)
                {
                    return;
                }
            }
            else
            {
                if (dttbSigne.Rows.Count == 0)
                {
                    return;
                }
            }
            // A null id marks the placeholder or a row not yet numbered, which has nothing stored
            // to delete.
            if (cfg[cfg.Selection.Row, 0] == null)
            {
                return;
            }
            if (MessageBox.Show("删除之后不能恢复，真的要删除当前数据吗？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                System.Data.SqlClient.SqlConnection myConn = new System.Data.SqlClient.SqlConnection();
                myConn.ConnectionString = myConnString();
                System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand();
                myCommand.Connection = myConn;
                myCommand.CommandType = CommandType.Text;
                try
                {
                    myConn.Open();
                    myCommand.Transaction = myConn.BeginTransaction();
                    // The definition row is deleted first, then the physical column is dropped,
                    // in one transaction, and the local row is removed only after both succeed.
                    myCommand.CommandText = "delete from sys_tbSigneDetail where " + dttbSigne.Columns[0].ColumnName.ToString() + "=" + cfg[cfg.Selection.Row, 0].ToString() + "";
                    myCommand.ExecuteNonQuery();
                    myCommand.CommandText = "ALTER TABLE " + QuoteName(_tbName) + " DROP COLUMN " + QuoteName(cfg[cfg.Selection.Row, 3].ToString()) + "";
                    myCommand.ExecuteNonQuery();
                    myCommand.Transaction.Commit();
                    // Rows.Remove detaches the row rather than marking it Deleted, so it never
                    // appears in dv_Update or dv_Insert. Rebinding the grid refreshes what it
                    // shows.
                    dttbSigne.Rows.Remove(dttbSigne.Rows.Find(cfg[cfg.Selection.Row, 0]));
                    cfg.ItemsSource = dttbSigne.DefaultView;
                    modifybool = true;
                    // The summary is rebuilt without the removed row and the left grid is saved.
                    updateMainTb(cfg);
                }
                catch (Exception err)
                {
                    // Rollback is skipped once the transaction has committed, because its
                    // Connection is then null.
                    if (myCommand.Transaction != null && myCommand.Transaction.Connection != null)
                    {
                        myCommand.Transaction.Rollback();
                    }
                    MessageBox.Show(err.ToString());
                }
                finally
                {
                    myConn.Close();
                    myCommand.Dispose();
                }

            }
        }

        private void tdexit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Swaps the field contents, columns 3 to 13, of the selected row with the row above, then
        /// selects the moved row. Ids, table id and display order in columns 0 to 2 stay in place.
        /// Both rows become modified, so the next save writes the swapped values under the old ids.
        /// The physical columns keep their names and order.
        /// </summary>
        private void upmove_Click(object sender, RoutedEventArgs e)
        {
            if (cfg == null)
            { return; }
            // Only the placeholder exists.
            if (cfg.Rows.Count == 1)
            {
                return;
            }
            // The placeholder row cannot move.
            if (cfg.Selection.Row == cfg.Rows.Count - 1)
            {
                return;
            }
            int i = cfg.Selection.Row;
            // Rows 0 and 1 never move up, so the top two rows can only swap through downmove from
            // row 0.
            if (i == 1 || i == 0)
            {
                return;
            }
            // Every value of the row above is read before any cell is written. Booleans go through
            // Convert.ToBoolean, so an empty or null cell there throws at this point and nothing
            // is swapped.
            string s1 = cfg[i - 1, 3].ToString();
            string s2 = cfg[i - 1, 4].ToString();
            string s3 = cfg[i - 1, 5].ToString();
            string s4 = cfg[i - 1, 6].ToString();
            string s5 = cfg[i - 1, 7].ToString();
            bool s6 = Convert.ToBoolean(cfg[i - 1, 8].ToString());
            string s7 = cfg[i - 1, 9].ToString();
            bool s8 = Convert.ToBoolean(cfg[i - 1, 10].ToString());
            bool s9 = Convert.ToBoolean(cfg[i - 1, 11].ToString());
            bool s10 = Convert.ToBoolean(cfg[i - 1, 12].ToString());
            string s11 = cfg[i - 1, 13].ToString();
            // The selected row's values are copied up: columns 3 to 6 as text, the rest as stored
            // objects.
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
            // The saved values of the upper row go into the selected row.
            cfg[cfg.Selection.Row, 3] = s1;
            cfg[cfg.Selection.Row, 4] = s2;
            cfg[cfg.Selection.Row, 5] = s3;
            cfg[cfg.Selection.Row, 6] = s4;
            cfg[cfg.Selection.Row, 7] = s5;
            cfg[cfg.Selection.Row, 8] = s6;
            cfg[cfg.Selection.Row, 9] = s7;
            cfg[cfg.Selection.Row, 10] = s8;
            cfg[cfg.Selection.Row, 11] = s9;
            cfg[cfg.Selection.Row, 12] = s10;
            cfg[cfg.Selection.Row, 13] = s11;
            cfg.SelectedIndex = i - 1;
        }

        /// <summary>
        /// Mirror of upmove: swaps columns 3 to 13 of the selected row with the row below and
        /// selects that row.
        /// </summary>
        private void downmove_Click(object sender, RoutedEventArgs e)
        {
            if (cfg == null)
            { return; }
            if (cfg.Rows.Count == 1)
            {
                return;
            }
            // The last real row sits just above the placeholder and cannot move down.
            if (cfg.Selection.Row == cfg.Rows.Count - 2)
            {
                return;
            }
            int i = cfg.Selection.Row + 1;
            // i equals Rows.Count when the placeholder itself is selected.
            if (i == cfg.Rows.Count || i == cfg.Rows.Count + 1)
            {
                return;
            }
            // The row below is read in full before any write, with the same boolean conversion and
            // throwing as upmove.
            string s1 = cfg[i, 3].ToString();
            string s2 = cfg[i, 4].ToString();
            string s3 = cfg[i, 5].ToString();
            string s4 = cfg[i, 6].ToString();
            string s5 = cfg[i, 7].ToString();
            bool s6 = Convert.ToBoolean(cfg[i, 8].ToString());
            string s7 = cfg[i, 9].ToString();
            bool s8 = Convert.ToBoolean(cfg[i, 10].ToString());
            bool s9 = Convert.ToBoolean(cfg[i, 11].ToString());
            bool s10 = Convert.ToBoolean(cfg[i, 12].ToString());
            string s11 = cfg[i, 13].ToString();
            // The selected row's values are copied down as stored objects.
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
            cfg[cfg.Selection.Row, 3] = s1;
            cfg[cfg.Selection.Row, 4] = s2;
            cfg[cfg.Selection.Row, 5] = s3;
            cfg[cfg.Selection.Row, 6] = s4;
            cfg[cfg.Selection.Row, 7] = s5;
            cfg[cfg.Selection.Row, 8] = s6;
            cfg[cfg.Selection.Row, 9] = s7;
            cfg[cfg.Selection.Row, 10] = s8;
            cfg[cfg.Selection.Row, 11] = s9;
            cfg[cfg.Selection.Row, 12] = s10;
            cfg[cfg.Selection.Row, 13] = s11;
            cfg.SelectedIndex = i;
        }

        private void wt_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //保存设计窗体的大小
            XmlFileEdit M = new XmlFileEdit();
            // Stores the window size under the same TableSignforAll key that wt_Loaded reads.
            M.TableName = "TableSignforAll";
            //写入窗体大小
            M.SaveXmlFormSizeforWPF(this);
        }

        //单元格编辑完成后触发（用编辑玩的值）
        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {
            try
            {
                // The row data comes from the grid's selected item. A null item throws on the
                // RowState read below, and the empty catch ends the handler.
                DataRowView rv = cfg.SelectedItem as DataRowView;
                // Detached rows are skipped, such as a row still being entered in the add-new row.
                if (rv.Row.RowState.ToString() != "Detached")
                {
                    if (rv != null && rv.ToString().Length > 0)
                    {
                        // Only a field name (column 3) that differs from the name stored in the
                        // definition row triggers the rename and retype below. Rows added since the
                        // last AcceptChanges have no Original version, so reading it throws and the
                        // empty catch skips them. Such columns are created on save instead.
                        string oldName = getTable("select fName from sys_tbSigneDetail where tbDetailID=" + Convert.ToInt32(rv.Row[0, DataRowVersion.Original].ToString())).Rows[0][0].ToString();
                        if (oldName != rv.Row[3].ToString())
                        {
                            // The grid cell already holds the new field name, so the stored name
                            // is the physical column's old name for sp_rename.
                            // Quotes are doubled because both names are embedded as N'...'
                            // literals.
                            string editstr = "EXECUTE sp_rename N'" + ("dbo." + _tbName + "." + oldName).Replace("'", "''") + "', N'" + rv.Row[3].ToString().Replace("'", "''") + "', 'COLUMN'";
                            // Example: table T, stored name Qty and cell text Quantity give
                            // EXECUTE sp_rename N'dbo.T.Qty', N'Quantity', 'COLUMN'. The rename
                            // and the update below run through DataEdit at once, outside any save
                            // transaction.
                            DataEdit db = new DataEdit();
                            db.EditData(editstr, true);
                            // The id comes from the selected grid row and the new name from the
                            // edited row e.Row, so both must be the same row. Updating the stored
                            // fName makes the next comparison use the new name.
                            int tbDetailID = Convert.ToInt32(cfg[cfg.Selection.Row, 0].ToString());
                            editstr = "update sys_tbSigneDetail set fName='" + Convert.ToString(cfg[e.Row, 3]).Replace("'", "''") + "' where tbDetailID=" + tbDetailID + "";
                            db.EditData(editstr, true);
                            //=========================
                            string dt_col = rv.Row[5].ToString();
                            int fw = Convert.ToInt32(rv.Row[6].ToString());
                            string temp = "";
                            if (dt_col == "System.Int16")
                            {
                                temp = "smallint null";
                            }
                            if (dt_col == "System.String")
                            {
                                if (Convert.ToInt16(rv.Row[6].ToString()) > 0)
                                {
                                    temp = "varchar(" + rv.Row[6].ToString() + ") NUll";
                                }
                                else
                                {
                                    temp = "varchar(50) NUll";
                                }
                            }
                            else if (dt_col == "System.Int32")
                            {
                                temp = "int null";
                            }
                            else if (dt_col == "System.Int64")
                            {
                                temp = "bigint null";
                            }
                            else if (dt_col == "System.Decimal")
                            {
                                temp = "Decimal(18," + fw + ") null";
                            }
                            else if (dt_col == "System.Byte")
                            {
                                temp = "tinyint null";
                            }
                            else if (dt_col == "System.Double")
                            {
                                temp = "float null";
                            }
                            else if (dt_col == "System.Single")
                            {
                                temp = "real null";
                            }
                            else if (dt_col == "System.DateTime")
                            {
                                temp = "DateTime";
                            }
                            else if (dt_col == "System.Boolean")
                            {
                                temp = "bit null";
                            }
                            else if (dt_col == "System.Byte[]")
                            {
                                temp = "image NUll";
                            }

                            // When the row's display order in column 2 is 1, the column becomes
                            // the table's primary key. The constraint named PK_ plus the table
                            // name is dropped, the column is made NOT NULL, and the key is
                            // re-created on it.
                            if (rv.Row[cfg.Columns[2].ColumnName].ToString() == "1")
                            {
                                editstr = "alter table " + QuoteName(_tbName) + " drop constraint " + QuoteName("PK_" + _tbName);
                                db.EditData(editstr);
                                // A trailing null, in any case, is cut before NOT NULL is
                                // appended. Example: int null gives int  NOT NULL, and DateTime,
                                // which has no suffix, gives DateTime NOT NULL. An empty type
                                // makes Substring throw, and the empty catch ends the handler
                                // after the rename.
                                if (temp.Substring(temp.Length - 4, 4).ToLower() == "null")
                                {
                                    temp = temp.Substring(0, temp.Length - 4);
                                }
                                editstr = "ALTER TABLE " + QuoteName(_tbName) + " ALTER column " + QuoteName(rv.Row[3].ToString()) + " " + temp + " NOT NULL";
                                db.EditData(editstr);

                                editstr = "ALTER TABLE " + QuoteName(_tbName) + " ADD CONSTRAINT  " + QuoteName("PK_" + _tbName) + " PRIMARY KEY(" + QuoteName(rv.Row[3].ToString()) + ")";
                                db.EditData(editstr);
                            }
                            else
                            {
                                // Otherwise the renamed column only receives its mapped type.
                                editstr = "ALTER TABLE " + QuoteName(_tbName) + " ALTER column " + QuoteName(rv.Row[3].ToString()) + " " + temp;
                                db.EditData(editstr);
                            }
                        }
                    }
                }
            }
            catch
            {
            }


        }

        /// <summary>
        /// Loads the table picked in the left grid. It takes the row's tbName as the table to edit
        /// and reloads the definitions, with the toolbar buttons disabled and a wait cursor shown
        /// while loading.
        /// </summary>
        private void cfgleft_Click(object sender, MouseButtonEventArgs e)
        {
            DataRowView rv = cfgleft.SelectedItem as DataRowView;
            if (rv != null && rv.ToString().Length > 0)
            {
                // RowIndex_Main is set before the load because the summary written after later
                // saves and deletes goes to this row.
                RowIndex_Main = cfgleft.Selection.Row;
                upmove.IsEnabled = false;
                downmove.IsEnabled = false;
                tSave.IsEnabled = false;
                tdelete.IsEnabled = false;
                this.Cursor = Cursors.Wait;
                _tbName = rv["tbName"].ToString();
                loaddataforTbName();
                upmove.IsEnabled = true;
                downmove.IsEnabled = true;
                tSave.IsEnabled = true;
                tdelete.IsEnabled = true;
                this.Cursor = Cursors.Arrow;
            }
        }
    }
}

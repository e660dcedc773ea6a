/*
 * Edits, one database table at a time, the field definitions stored in sys_tbSigneDetail_Relation,
 * and applies each change to that table itself with ALTER TABLE statements. The left grid lists
 * rows of sys_tbSigneMain_Relation. Clicking one stores its tbName in _tbName and rebuilds
 * dttbSigne, the local copy of that table's definition rows, which the right grid cfg edits. Save
 * walks the modified rows and then the added rows through two row-state views inside one
 * transaction, writing definition rows and altering, adding or re-keying columns, then rebuilds a
 * summary for the left row. Delete, the rename on cell edit and the move buttons all act on the
 * same DataTable, so dttbSigne and _tbName must come from the same left-grid click.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using C1.WPF.FlexGrid;

namespace WpfMeltalorNew
{
    /// <summary>
    /// wpfTableSingeforAll_GL.xaml 的交互逻辑
    /// </summary>
    public partial class wpfTableSingeforAll_GL : Window
    {
        /// <summary>
        /// Names the real table whose columns are altered. cfgleft_Click sets it from the selected
        /// left-grid row, and every ALTER TABLE, sp_rename and main-table lookup in this window
        /// uses it.
        /// </summary>
        private string _tbName; public string tbName { get { return _tbName; } set { _tbName = value; } }

        /// <summary>
        /// Set true after a save that wrote at least one definition row or after a delete, and set
        /// false after a save that wrote none.
        /// </summary>
        public bool modifybool = false;
        /// <summary>
        /// Set true once changed title text has been sent to tbShowText; nothing here sets it back
        /// to false.
        /// </summary>
        public bool ModifyTitlebool = false;
        /// <summary>
        /// The title text as loaded, kept so that save can compare it with EndTitleText and skip
        /// the update when they match.
        /// </summary>
        private string beginTitleText = "";
        private string EndTitleText = "";
        /// <summary>
        /// dstbSigne holds only dttbSigne, the in-memory copy of the chosen table's definition rows
        /// that cfg is bound to. Both are rebuilt on each left-grid click.
        /// </summary>
        private DataSet dstbSigne;
        private DataTable dttbSigne;
        /// <summary>
        /// dv_Insert shows only Added rows and dv_Update only modified rows. As live views they
        /// empty when AcceptChanges runs, so the next save does not repeat a save that succeeded.
        /// </summary>
        private DataView dv_Insert;
        private DataView dv_Update;
         /// <summary>
         /// Index of the left-grid row whose fields are shown; save writes its total summary back
         /// into this row.
         /// </summary>
         private int  RowIndex_Main=0;

        public wpfTableSingeforAll_GL()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the window loads. It restores the stored size, sets the icons, fills the left
        /// grid, and loads the fields of the first left row if there is one.
        /// </summary>
        private void wt_Loaded(object sender, RoutedEventArgs e)
        {

            Uri uri = new Uri("pack://siteoforigin:,,,/images/lm.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(uri);

            // The size is read under the key TableSignforAll_GL, the same key wt_Closing saves
            // under, so the window reopens at its last size.
            XmlFileEdit xml = new XmlFileEdit();
            xml.TableName = "TableSignforAll_GL";
            xml.ReadXmlFormSizeforWPF(this);

            BitmapImage bi = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/FillUpHS.png", UriKind.Absolute));
            imupmove.Source = bi;
            bi = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/FillDownHS.png", UriKind.Absolute));
            imdownmove.Source = bi;
            bi = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsSave.Image.png", UriKind.Absolute));
            imSave.Source = bi;
            bi = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsDelete.Image.png", UriKind.Absolute));
            imdelete.Source = bi;
            bi = new BitmapImage(new Uri("pack://siteoforigin:,,,/images/tsExit.Image.png", UriKind.Absolute));
            imdexit.Source = bi;

            DataEdit data1 = new DataEdit();
            // The left grid lists sys_tbSigneMain_Relation rows; the tbName column of the selected
            // row chooses which table the right grid describes.
            data1.loadData(this.cfgleft, "sys_tbSigneMain_Relation", false);
            cfgleft.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            data1.TextAlignforWPF(this.cfgleft, "sys_tbSigneMain_Relation",false);
            // Each header takes the alignment its column has after TextAlignforWPF, so headers
            // line up with their cells.
            for (int i = 0; i < cfgleft.Columns.Count; i++)
            {
                cfgleft.AutoSizeColumn(i, 1);
                cfgleft.Columns[i].HeaderHorizontalAlignment = cfgleft.Columns[i].HorizontalAlignment;
            }
            // Column 0 is centred again after the loop, so its cells end up centred whatever
            // TextAlignforWPF set, while its header keeps the alignment copied in the loop.
            cfgleft.Columns[0].HorizontalAlignment = HorizontalAlignment.Center;
            // With AllowAddNew the right grid shows one extra new-row line. That is why save,
            // delete, the move buttons and CellEditEnding treat a Rows.Count of 1 as empty and
            // Rows.Count - 2 as the last real row.
            this.cfg.AllowAddNew = true;

            // Selecting the first left row and calling the click handler directly loads its
            // fields; the handler does not use its null arguments.
            if (cfgleft.Rows.Count > 0)
            {
                cfgleft.SelectedIndex = 0;
                cfgleft_Click(null,null);
            }
        }

        /// <summary>
        /// Rebuilds the right side for _tbName. It fills the combo box and title from the main
        /// table, then builds a fresh dttbSigne with 14 typed columns and fills it from the detail
        /// table. Unsaved grid edits are dropped, because the old DataTable and its views are
        /// replaced.
        /// </summary>
        private void loaddataforTbName()
        {
            // At least one main row must match _tbName, because Rows[0] below reads the first
            // match. The combo box's selected tbID then picks the detail rows.
            DataTable toolbnametext = getTable("select tbID,tbName,tbShowText from sys_tbSigneMain_Relation where tbName=@tbName", new SqlParameter("@tbName", _tbName));
            toolStripComboBox1.ItemsSource = toolbnametext.DefaultView; 
            toolStripComboBox1.SelectedValuePath = "tbID";
            toolStripComboBox1.DisplayMemberPath = "tbName";
            // Column 2 is tbShowText, the editable title; beginTitleText stores its trimmed value
            // for save's comparison.
            toolStripTextBox1.Text = toolbnametext.Rows[0][2].ToString();
            toolStripComboBox1.SelectedIndex = 0;
            beginTitleText = toolStripTextBox1.Text.Trim();

            dstbSigne = new DataSet("dstbSigne");
            dttbSigne = new DataTable("dttbSigne");

            dstbSigne.Tables.Add(dttbSigne);

            // Column order matters. Save, the move buttons and the headers below address these
            // columns by index: 2 showXH, 3 fName, 5 fDataType, 6 fWS, 8 to 12 the flags, and 13
            // TotalWay.
            DataColumn fID = new DataColumn("tbDetailID", typeof(Int32));
            DataColumn fTableID = new DataColumn("tbID", typeof(Int32));
            DataColumn fWS = new DataColumn("showXH", typeof(Int16));

            DataColumn fName = new DataColumn("fName", typeof(string));
            // MaxLength 50 makes the DataTable reject any longer field name at the moment it is
            // set.
            fName.MaxLength = 50;
            fName.AllowDBNull = true;
            DataColumn ShowName = new DataColumn("fShowName", typeof(string));
            ShowName.AllowDBNull = true;
            DataColumn DataType = new DataColumn("fDataType", typeof(string));
            DataType.AllowDBNull = true;
            // This column, named fWS, holds the length or digit count; save reads it as index 6 to
            // size varchar and decimal columns.
            DataColumn fWS22 = new DataColumn("fWS", Type.GetType("System.Int16"));
            // A new field row starts with display order and length 0; save puts both into its SQL.
            fWS.DefaultValue = 0;
            fWS22.DefaultValue = 0;
            DataColumn fJSType = new DataColumn("fJSType", typeof(string));
            DataColumn fShowBool = new DataColumn("fShowBool", typeof(bool));
            fShowBool.AllowDBNull = true;

            DataColumn fAlign = new DataColumn("fAlign", typeof(string));
            fAlign.AllowDBNull = true;
            DataColumn fAllowNull = new DataColumn("fAllowNull", typeof(bool));
            fAllowNull.AllowDBNull = true;
            DataColumn fUnique = new DataColumn("fUnique", typeof(bool));
            fUnique.AllowDBNull = true;
            DataColumn fAllowEdit = new DataColumn("fAllowEdit", typeof(bool));
            fAllowEdit.AllowDBNull = true;
            DataColumn TotalWay = new DataColumn("TotalWay", typeof(string));


            dttbSigne.Columns.Add(fID);
            dttbSigne.Columns.Add(fTableID);
            dttbSigne.Columns.Add(fWS);
            dttbSigne.Columns.Add(fName);
            dttbSigne.Columns.Add(ShowName);
            dttbSigne.Columns.Add(DataType);
            dttbSigne.Columns.Add(fWS22);
            dttbSigne.Columns.Add(fJSType);
            dttbSigne.Columns.Add(fShowBool);

            dttbSigne.Columns.Add(fAlign);
            dttbSigne.Columns.Add(fAllowNull);
            dttbSigne.Columns.Add(fUnique);
            dttbSigne.Columns.Add(fAllowEdit);
            dttbSigne.Columns.Add(TotalWay);

            // Making tbDetailID the primary key makes it unique and non-null. That is why
            // CellEditEnding fills it for new rows, and why delete can look a row up with
            // Rows.Find.
            dttbSigne.PrimaryKey = new DataColumn[1] { dttbSigne.Columns[0] };

            // The views are created before loading so that they watch this DataTable.
            // AcceptChanges after loaddtTest marks the loaded rows Unchanged, so only later edits
            // appear in the views.
            dv_Insert = new DataView(dttbSigne);
            dv_Insert.RowStateFilter = DataViewRowState.Added;
            dv_Update = new DataView(dttbSigne);
            dv_Update.RowStateFilter = DataViewRowState.ModifiedCurrent;

            loaddtTest();
            dttbSigne.AcceptChanges();
            cfg.ItemsSource = dttbSigne.DefaultView;   
                
            // ID and tbID cannot be typed into; CellEditEnding fills them for new rows.
            cfg.Columns[0].IsReadOnly = true;
            cfg.Columns[1].IsReadOnly = true;
            cfg.Columns[0].Header = "序号";
            cfg.Columns[1].Header = "表格ID";
            cfg.Columns[2].Header = "显示顺序";

            cfg.Columns[3].Header="表格字段";
            cfg.Columns[4].Header = "字段显示内容";

            cfg.Columns[5].Header = "数据类型";
            // The data-type column offers these .NET type names; save maps each one to a SQL
            // column type when it alters the real table.
            string str = "System.String|System.Byte|System.Int16|System.Int32|System.Int64|System.Single|System.Double|System.Decimal|System.DateTime|System.Boolean|System.Byte[]";
            string[] car1 = str.Split('|');
            cfg.Columns[5].ValueConverter = new ColumnValueConverter(car1, false);

            cfg.Columns[6].Header = "长度或位数";
            cfg.Columns[7].Header = "计算公式";
            cfg.Columns[8].Header = "是否显示";
            cfg.Columns[9].Header = "对齐方式";
            string str9 = "左对齐|居中|右对齐";
            string[] car9 = str9.Split('|');
            cfg.Columns[9].ValueConverter = new ColumnValueConverter(car9, false);

            cfg.Columns[10].Header = "允许为空";
            cfg.Columns[11].Header = "是否唯一";
            cfg.Columns[12].Header = "允许编辑否";

            cfg.Columns[13].Header = "合计行方法";
            // The total method chosen here is collected after save into the left row's summary, as
            // showXH|method.
            string str13 = "求和|计数|平均值|最大值|最小值";
            string[] car13 = str13.Split('|');
            cfg.Columns[13].ValueConverter = new ColumnValueConverter(car13, false);

            // The bound of 14 matches the number of columns added to dttbSigne above.
            for (int i = 0; i < 14; i++)
            {
                cfg.AutoSizeColumn(i,0);
                cfg.Columns[i].HorizontalAlignment = HorizontalAlignment.Center;
            }
          
        }

        /// <summary>
        /// Copies every detail row for the selected tbID into dttbSigne, column by column by name,
        /// as text that each typed column converts on assignment. Every column of
        /// sys_tbSigneDetail_Relation must exist in dttbSigne, since setting a row value by an
        /// unknown name throws.
        /// </summary>
        private void loaddtTest()
        {
            // tbID comes from the combo box, so loaddataforTbName must set its SelectedIndex
            // before calling this.
            DataTable dttbCloum = getTable("select * from sys_tbSigneDetail_Relation where tbID=" + Convert.ToInt32(toolStripComboBox1.SelectedValue.ToString()));
            DataRow dramz = null;
            if (dttbCloum.Rows.Count > 0)
            {
                for (int i = 0; i < dttbCloum.Rows.Count; i++)
                {
                    dramz = dttbSigne.NewRow();
                    for (int j = 0; j < dttbCloum.Columns.Count; j++)
                    {
                        dramz[dttbCloum.Columns[j].ColumnName.ToString()] = dttbCloum.Rows[i][dttbCloum.Columns[j].ColumnName.ToString()].ToString();
                    }
                    dttbSigne.Rows.Add(dramz);
                }
            }
        }

        /// <summary>
        /// Each call creates a DataEdit only to read its connection string.
        /// </summary>
        private string myConnString()
        {
            DataEdit dataedit = new DataEdit();
            return dataedit.myConnString();
        }

        /// <summary>
        /// Runs a query and returns the first result table; Fill opens and closes the connection
        /// itself. Parameters are optional, so callers that build the whole SQL string pass none.
        /// </summary>
        private DataTable getTable(string tabstr, params SqlParameter[] parameters)
        {
            SqlConnection myconn = new SqlConnection();
            myconn.ConnectionString = myConnString();
            SqlDataAdapter myda = new SqlDataAdapter(tabstr, myconn);
            myda.SelectCommand.Parameters.AddRange(parameters);
            DataSet myds = new DataSet();
            myda.Fill(myds);
            return myds.Tables[0];
        }

        /// <summary>
        /// Wraps a name in brackets for ALTER TABLE and doubles any closing bracket inside it; for
        /// example a]b becomes [a]]b].
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Runs one statement on its own connection, outside any transaction. An error is shown in
        /// a message box instead of being thrown, so the caller carries on as if the statement had
        /// worked.
        /// </summary>
        private void EditData(string editstr, params SqlParameter[] parameters)
        {
            SqlConnection con = new SqlConnection();
            SqlCommand cmd = new SqlCommand();
            con.ConnectionString = myConnString();
            cmd.Connection = con;
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddRange(parameters);
            try
            {
                con.Open();
                cmd.CommandText = editstr;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                con.Close();
                cmd.Dispose();
            }
        }

   
        /// <summary>
        /// Saves in three stages: the title text; then, in one transaction, every modified and
        /// added definition row with the matching change to the real table; and last, the left
        /// row's total summary. Only the middle stage is inside the transaction.
        /// </summary>
        private void tSave_Click(object sender, RoutedEventArgs e)
        {
            // With the new-row line present, one grid row means there are no real rows to save.
            if (cfgleft.Rows.Count == 0) return;
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1) { return; }
            }
            else {
                if (cfg.Rows.Count == 0) { return; }
            }

            // The selection is kept so it can be restored after save moves it to row 0.
            int rowIndex = cfg.Selection.Row;
            EndTitleText = toolStripTextBox1.Text.Trim();
            if (toolStripComboBox1.Items.Count > 0)
            {
                if (beginTitleText != EndTitleText)
                {

                    // This goes through EditData on its own connection, so it stays even if the
                    // transaction below rolls back.
                    EditData("update sys_tbSigneMain_Relation set tbShowText=@tbShowText where tbID=" + Convert.ToInt32(toolStripComboBox1.SelectedValue.ToString()), new SqlParameter("@tbShowText", toolStripTextBox1.Text.Trim()));
                    ModifyTitlebool = true;
                }
            }

            int jlins = 0;
            int jlupd = 0;
            SqlConnection con = new SqlConnection();
            SqlCommand cmd = new SqlCommand();
            con.ConnectionString = myConnString();
            cmd.Connection = con;
            cmd.CommandType = CommandType.Text;
            // FinishEditing commits the cell still open in the grid, so the last edit reaches its
            // row before the row-state views are read.
            cfg.FinishEditing();
            // Rows[0] exists here, because the checks above returned when only the new-row line
            // was present.
            dttbSigne.Rows[0].EndEdit();
            cfg.SelectedIndex = 0;
            SqlTransaction tran = null;
            try
            {
                con.Open();
                tran = con.BeginTransaction();
                cmd.Transaction = tran;
                // Each modified row gives one UPDATE of its definition row and one ALTER of the
                // real column, both inside the transaction.
                foreach (DataRowView tbr in dv_Update)
                {
                    string tbString = "";
                    // The parameter names, @p plus the column index, repeat for every row, so the
                    // list is cleared first.
                    cmd.Parameters.Clear();
                    // Columns start at 1, so tbDetailID is never set and appears only in the WHERE
                    // clause. Text and dates go in as parameters, numbers are written into the SQL
                    // as text, and booleans become 1 only when the value reads True, otherwise 0.
                    // For example, row 12 with tbID 5, showXH 3 and fWS 10 gives: set
                    // tbID=5,showXH=3,fName=@p3,fShowName=@p4,fDataType=@p5,fWS=10,... where
                    // tbDetailID=12.
                    for (int i = 1; i < dttbSigne.Columns.Count; i++)
                    {
                        // The last column takes no trailing comma; the else branch below does the
                        // same work with a comma.
                        if (i == dttbSigne.Columns.Count - 1)
                        {
                            if (dttbSigne.Columns[i].DataType.ToString() == "System.String" || dttbSigne.Columns[i].DataType.ToString() == "System.DateTime")
                            { tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=@p" + i;
                              // Values are read through the grid column with the same index, so
                              // the grid must keep the DataTable's column order.
                              cmd.Parameters.AddWithValue("@p" + i, tbr.Row[cfg.Columns[i].ColumnName].ToString());
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte" || dttbSigne.Columns[i].DataType.ToString() == "System.Int16")
                            { tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=" + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ""; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Int32" || dttbSigne.Columns[i].DataType.ToString() == "System.Single" || dttbSigne.Columns[i].DataType.ToString() == "System.Int64")
                            { tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=" + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ""; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Double" || dttbSigne.Columns[i].DataType.ToString() == "System.Decimal")
                            { tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=" + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ""; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte[]")
                            { byte[] tbdata = (byte[])tbr.Row[cfg.Columns[i].ColumnName];
                              // A byte array goes in as the single @bytes parameter.
                              cmd.Parameters.Add("@bytes", SqlDbType.Binary).Value = tbdata;
                              tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=@bytes";
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Boolean")
                            { string tbb = tbr.Row[cfg.Columns[i].ColumnName].ToString();
                              int abc = 0;
                              if (tbb == "True") { abc = 1; }
                              tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=" + abc+"";
                            }
                        }
                        else {
                            if (dttbSigne.Columns[i].DataType.ToString() == "System.String" || dttbSigne.Columns[i].DataType.ToString() == "System.DateTime")
                            { tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=@p" + i + ",";
                              cmd.Parameters.AddWithValue("@p" + i, tbr.Row[cfg.Columns[i].ColumnName].ToString());
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte" || dttbSigne.Columns[i].DataType.ToString() == "System.Int16")
                            { tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=" + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ","; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Int32" || dttbSigne.Columns[i].DataType.ToString() == "System.Single" || dttbSigne.Columns[i].DataType.ToString() == "System.Int64")
                            { tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=" + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ","; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Double" || dttbSigne.Columns[i].DataType.ToString() == "System.Decimal")
                            { tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=" + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ","; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte[]")
                            {  byte[] tbdata = (byte[])tbr.Row[cfg.Columns[i].ColumnName];
                               cmd.Parameters.Add("@bytes", SqlDbType.Binary).Value = tbdata;
                               tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=@bytes,";
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Boolean")
                            { string tbb = tbr.Row[cfg.Columns[i].ColumnName].ToString();
                              int abc = 0;
                              if (tbb=="True") { abc = 1; }
                              tbString += dttbSigne.Columns[i].ColumnName.ToString() + "=" + abc+",";
                            }
                        }
                    }

                    // The key is read from the Original row version, the value it had when it was
                    // loaded or last accepted.
                    cmd.CommandText = "update " + "sys_tbSigneDetail_Relation" + " set " + tbString + " where " + dttbSigne.Columns[0].ColumnName.ToString() + "=" + tbr.Row[dttbSigne.Columns[0].ColumnName.ToString(), System.Data.DataRowVersion.Original].ToString();
                    jlupd = jlupd + cmd.ExecuteNonQuery();

                    // Index 5 is fDataType and index 6 is fWS. fWS must hold an integer, because
                    // an empty value throws here and the catch below rolls the save back.
                    string tbs3 = tbr.Row[5].ToString();
                    int tbs4 = Convert.ToInt32(tbr.Row[6].ToString());

                    string tbsa = "";
                    // The .NET type chooses the SQL column type. Int16 is tested on its own but
                    // matches no later branch, so it keeps smallint. Strings use fWS as the
                    // varchar length, or 50 when fWS is 0 or less, so fWS 20 gives varchar(20)
                    // NUll. Decimal uses fWS as its scale, so fWS 2 gives Decimal(18,2) null. An
                    // unlisted type leaves tbsa empty.
                    if (tbs3=="System.Int16") {tbsa="smallint null";}
                    if (tbs3 == "System.String")
                    {
                        if (Convert.ToInt16(tbr.Row[6].ToString()) > 0)
                        { tbsa ="varchar(" + tbr.Row[6].ToString() + ") NUll"; }
                        else { tbsa = "varchar(50) NUll"; }
                    }
                    else if (tbs3 == "System.Int32") { tbsa = "int null"; }
                    else if (tbs3 == "System.Int64") { tbsa ="bigint null"; }
                    else if (tbs3 == "System.Decimal") { tbsa ="Decimal(18,"+tbs4+") null"; }
                    else if(tbs3 == "System.Byte") { tbsa = "tinyint null"; }
                    else if(tbs3 == "System.Double") { tbsa ="float null"; }
                    else if(tbs3 == "System.Single") { tbsa = "real null";}
                    else if(tbs3 == "System.DateTime") { tbsa ="DateTime"; }
                    else if(tbs3 == "System.Boolean") { tbsa = "bit null"; }
                    else if(tbs3 == "System.Byte[]") { tbsa = "image NUll"; }

                    // A row whose display order (showXH) is 1 makes its field the table's primary
                    // key. The constraint named PK_ plus the table name is dropped, the column is
                    // made NOT NULL, and the key is re-created on it. If the table has no such
                    // constraint, the drop throws and the whole save rolls back.
                    if (tbr.Row[cfg.Columns[2].ColumnName].ToString() == "1")
                    {
                        cmd.CommandText = "alter table " + QuoteIdentifier(_tbName) + " drop constraint " + QuoteIdentifier("PK_" + _tbName);
                        cmd.ExecuteNonQuery();
                        // A trailing null is cut so that NOT NULL can be appended: int null
                        // becomes int NOT NULL. DateTime ends in Time, so it is kept whole and
                        // gets NOT NULL directly. An empty tbsa makes Substring throw, and the
                        // save rolls back.
                        if (tbsa.Substring(tbsa.Length - 4, 4).ToLower() == "null")
                        { 
                            tbsa= tbsa.Substring(0, tbsa.Length-4);
                        }
                        cmd.CommandText = "ALTER TABLE " + QuoteIdentifier(_tbName) + " ALTER column " + QuoteIdentifier(tbr.Row[3].ToString()) + " " + tbsa+" NOT NULL";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "ALTER TABLE " + QuoteIdentifier(_tbName) + " ADD CONSTRAINT  " + QuoteIdentifier("PK_" + _tbName) + " PRIMARY KEY(" + QuoteIdentifier(tbr.Row[3].ToString()) + ")";
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        // Other rows only re-type the existing column. The column's name is
                        // already current, because CellEditEnded renames it as soon as fName is
                        // edited.
                        cmd.CommandText = "ALTER TABLE " + QuoteIdentifier(_tbName) + " ALTER column " + QuoteIdentifier(tbr.Row[3].ToString()) + " " + tbsa;
                        cmd.ExecuteNonQuery();
                    }
                  tbString = "";
                }
                List<DataRow> newRows = new List<DataRow>();
                List<int> newIds = new List<int>();
                // Each added row gets an INSERT, reads back its new identity, and adds a new
                // column to the real table.
                foreach (DataRowView tbr in dv_Insert)
                {
                    string tbString1 = "";
                    string tbString2 = "";
                    cmd.Parameters.Clear();
                    // The column list skips tbDetailID, so the database assigns that id; the
                    // values follow the same type rules as the update above.
                    for (int i = 1; i < dttbSigne.Columns.Count; i++)
                    {
                        if (i == dttbSigne.Columns.Count - 1)
                        { tbString1 = tbString1 + dttbSigne.Columns[i].ColumnName.ToString(); }
                        else { tbString1 = tbString1 + dttbSigne.Columns[i].ColumnName.ToString() + ","; }
                    }
                    for (int i = 1; i < dttbSigne.Columns.Count; i++)
                    {
                        if (i == dttbSigne.Columns.Count - 1)
                        {
                            if (dttbSigne.Columns[i].DataType.ToString() == "System.String" || dttbSigne.Columns[i].DataType.ToString() == "System.DateTime")
                            { tbString2 = tbString2 + "@p" + i;
                              cmd.Parameters.AddWithValue("@p" + i, tbr.Row[cfg.Columns[i].ColumnName].ToString());
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte" || dttbSigne.Columns[i].DataType.ToString() == "System.Int16")
                            { tbString2 = tbString2 + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ""; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Int32" || dttbSigne.Columns[i].DataType.ToString() == "System.Single" || dttbSigne.Columns[i].DataType.ToString() == "System.Int64")
                            { tbString2 = tbString2 + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ""; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Double" || dttbSigne.Columns[i].DataType.ToString() == "System.Decimal")
                            { tbString2 = tbString2 + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ""; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte[]")
                            { tbString2 = tbString2 + tbr.Row[cfg.Columns[i].ColumnName].ToString(); }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Boolean")
                            { string tbb = tbr.Row[cfg.Columns[i].ColumnName].ToString();
                              int abc = 0;
                              if (tbb=="True") { abc = 1; }
                              tbString2 = tbString2 + "" + abc+"";
                            }
                        }
                        else
                        {
                            if (dttbSigne.Columns[i].DataType.ToString() == "System.String" || dttbSigne.Columns[i].DataType.ToString() == "System.DateTime")
                            { tbString2 = tbString2 + "@p" + i + ",";
                              cmd.Parameters.AddWithValue("@p" + i, tbr.Row[cfg.Columns[i].ColumnName].ToString());
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte" || dttbSigne.Columns[i].DataType.ToString() == "System.Int16")
                            { tbString2 = tbString2 + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ","; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Int32" || dttbSigne.Columns[i].DataType.ToString() == "System.Single" || dttbSigne.Columns[i].DataType.ToString() == "System.Int64")
                            { tbString2 = tbString2 + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ","; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Double" || dttbSigne.Columns[i].DataType.ToString() == "System.Decimal")
                            { tbString2 = tbString2 + tbr.Row[cfg.Columns[i].ColumnName].ToString() + ","; }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Byte[]")
                            {  byte[] tbdata = (byte[])tbr.Row[cfg.Columns[i].ColumnName];
                               cmd.Parameters.Add("@bytes", SqlDbType.Binary).Value = tbdata;
                               tbString2 = tbString2 + "=@bytes,";
                            }
                            else if (dttbSigne.Columns[i].DataType.ToString() == "System.Boolean")
                            { string tbb = tbr.Row[cfg.Columns[i].ColumnName].ToString();
                              int abc = 0;
                              if (tbb=="True") { abc = 1; }
                              tbString2 = tbString2 + "" + abc+",";
                            }
                        }
                    }
                    cmd.CommandText = "insert into " + "sys_tbSigneDetail_Relation" + "(" + tbString1 + ") values (" + tbString2 + ")";

                    jlins = jlins + cmd.ExecuteNonQuery();
                    // @@IDENTITY is read on the same connection right after the insert, before the
                    // next insert changes it.
                    cmd.CommandText = "select @@IDENTITY";
                    newRows.Add(tbr.Row);
                    newIds.Add(Convert.ToInt32(cmd.ExecuteScalar()));


                    string tbs3 = tbr.Row[5].ToString();
                    int tbs4 = Convert.ToInt32(tbr.Row[6].ToString());

                    string tbsa = "";
                    if (tbs3 == "System.Int16") { tbsa = "smallint null"; }
                    if (tbs3 == "System.String")
                    {
                        if (Convert.ToInt16(tbr.Row[6].ToString()) > 0)
                        { tbsa = "varchar(" + tbr.Row[6].ToString() + ") NUll"; }
                        else { tbsa = "varchar(50) NUll"; }
                    }
                    else if (tbs3 == "System.Int32") { tbsa = "int null"; }
                    else if (tbs3 == "System.Int64") { tbsa = "bigint null"; }
                    else if (tbs3 == "System.Decimal") { tbsa = "Decimal(18," + tbs4 + ") null"; }
                    else if (tbs3 == "System.Byte") { tbsa = "tinyint null"; }
                    else if (tbs3 == "System.Double") { tbsa = "float null"; }
                    else if (tbs3 == "System.Single") { tbsa = "real null"; }
                    else if (tbs3 == "System.DateTime") { tbsa = "DateTime"; }
                    else if (tbs3 == "System.Boolean") { tbsa = "bit null"; }
                    else if (tbs3 == "System.Byte[]") { tbsa = "image NUll"; }

                    // Adds the field to the real table with the SQL type chosen above. Added rows
                    // never take the primary-key path, which only the update loop has.
                    cmd.CommandText = "ALTER TABLE " + QuoteIdentifier(_tbName) + " add " + QuoteIdentifier(tbr.Row[3].ToString()) + " " + tbsa;
                    cmd.ExecuteNonQuery();
                }
                // New rows take the ids the database gave them, last row first: those ids lie
                // above the local ones, so none meets a local id still in use.
                for (int k = newRows.Count - 1; k >= 0; k--)
                {
                    newRows[k][0] = newIds[k];
                }
                // The commit comes only after every statement has succeeded. The ids above are
                // also written only then, so a failed save leaves new rows with their local ids.
                // AcceptChanges marks every row Unchanged, so both views empty.
                tran.Commit();
                dttbSigne.AcceptChanges();
                // jlins and jlupd count definition rows written; the ALTER statements are not
                // counted.
                if (jlins + jlupd > 0)
                { modifybool = true; MessageBox.Show("更新成功！详情为→新增:" + jlins.ToString() + "条记录；修改:" + jlupd.ToString() + "条记录", "修改提示", MessageBoxButton.OK, MessageBoxImage.Asterisk); }
                else { modifybool = false; }
            }
            catch (Exception ex)
            {
                // The statements that already ran are rolled back, and the grid edits stay
                // pending for another save.
                if (tran != null && tran.Connection != null) { tran.Rollback(); }
                // Only the exception message is shown here, not the full stack text that other
                // handlers in this window show.
                MessageBox.Show(ex.Message.ToString(), "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                con.Close();
                cmd.Dispose();
            }
            // Everything from here runs whether or not the transaction succeeded.
            cfg.SelectedIndex = rowIndex;
            DataEdit d1 = new DataEdit();
            int rowscount = 0;
            // The count of real rows leaves out the new-row line.
            if (cfg.AllowAddNew)
            {
                rowscount = cfg.Rows.Count - 1;
            }else{ rowscount = cfg.Rows.Count; }

            // Builds the summary as showXH|method pairs for each row that has a total method,
            // starting from a space. Rows 3 with 求和 and 5 with 计数 give " 3|求和,5|计数,", and the last
            // character is then cut. With no such rows, the lone space is cut and the summary is
            // empty.
            string titleText = " ";
            for (int i = 0; i < rowscount; i++)
            {
                // A cell holding null makes ToString throw, and the empty catch skips that row.
                try
                {
                    if (cfg[i, 13].ToString().Length > 0)
                    {
                        titleText += cfg[i, 2].ToString()+ "|" + cfg[i, 13].ToString() + ",";
                    }
                }
                catch { }

            }
            titleText = titleText.Substring(0, titleText.Length - 1);
            // The summary goes into column 4 of the left row recorded by RowIndex_Main, and an
            // empty summary also sets column 3 of that row to false.
            cfgleft[RowIndex_Main, 4] = titleText;
            if (titleText.Trim().Length == 0) { cfgleft[RowIndex_Main,3] = false; }
            try
            {
                // Saves the left grid, including the summary just written, even when the detail
                // save above failed.
                d1.SaveData(cfgleft, "sys_tbSigneMain_Relation", true, false, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Gives the row just above the last grid line, while it has no ID, an ID one higher than
        /// the row before it, plus the same tbID. For example, if the previous row is 41, this row
        /// gets 42; a table's first row gets 1 and the chosen table's tbID. This
        /// satisfies the primary key so the row can be committed. It relies on rows being in key
        /// order.
        /// </summary>
        private void cfg_CellEditEnding(object sender, CellEditEventArgs e)
        {
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1) { return; }
                // Testing column 0 for empty means an ID is assigned only once, so later edits to
                // the same row leave it alone.
                if (cfg.Selection.Row == cfg.Rows.Count - 2 && Convert.ToString(cfg[e.Row, 0]) == "" && e.Row > 0)
                {
                    cfg[e.Row, 0] = Convert.ToInt32(cfg[e.Row - 1, 0].ToString()) + 1;
                    cfg[e.Row, 1] = cfg[e.Row - 1, 1].ToString();
                }
                else if (cfg.Selection.Row == cfg.Rows.Count - 2 && Convert.ToString(cfg[e.Row, 0]) == "")
                {
                    cfg[e.Row, 0] = 1;
                    cfg[e.Row, 1] = toolStripComboBox1.SelectedValue.ToString();
                }
            }
            else {
                if (cfg.Rows.Count == 0) { return; }
            }
        }
        /// <summary>
        /// Deletes the selected field. Its definition row and the real column are removed in one
        /// transaction, so both stay if either statement fails.
        /// </summary>
        private void tdelete_Click(object sender, RoutedEventArgs e)
        {
            if (cfg.AllowAddNew)
            {
                if (cfg.Rows.Count == 1) { return; }
            }
            else {
                if (cfg.Rows.Count == 0) { return; }
            }
            if (cfg.Rows.Count == 0) { return; }
            // Confirmation is asked because DROP COLUMN discards the column's data along with it.
            if (MessageBox.Show("删除之后不能恢复，真的要删除当前数据吗？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                SqlConnection con = new SqlConnection();
                con.ConnectionString = myConnString();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.CommandType = CommandType.Text;
                SqlTransaction tran = null;
                try
                {
                    con.Open();
                    tran = con.BeginTransaction();
                    cmd.Transaction = tran;
                    // Both statements read the selected grid row: column 0 is tbDetailID and
                    // column 3 the field name.
                    cmd.CommandText = "delete from " + "sys_tbSigneDetail_Relation" + " where " + dttbSigne.Columns[0].ColumnName.ToString() + "=" + cfg[cfg.Selection.Row, 0].ToString();
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "ALTER TABLE " + QuoteIdentifier(_tbName) + " DROP COLUMN " + QuoteIdentifier(cfg[cfg.Selection.Row, 3].ToString()) + "";
                    cmd.ExecuteNonQuery();
                    tran.Commit();

                    // Remove takes the row, found by its key, out of the DataTable entirely, not
                    // marking it Deleted, so no later save sees it, however the grid is sorted.
                    dttbSigne.Rows.Remove(dttbSigne.Rows.Find(cfg[cfg.Selection.Row, 0]));
                    cfg.ItemsSource = dttbSigne.DefaultView;
                    modifybool = true;
                }
                catch (Exception ex)
                {
                    // The rollback runs only if a transaction was begun and is still live. On
                    // failure the DataTable row is not removed, so the grid and the database still
                    // agree.
                    if (tran != null && tran.Connection != null) { tran.Rollback(); }
                    MessageBox.Show(ex.ToString());
                }
                finally
                {
                    con.Close();
                    cmd.Dispose();
                }
            }
        }

        private void tdexit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Swaps the selected row with the one above in columns 3 to 13 only; tbDetailID, tbID and
        /// showXH stay with their grid line. Both rows become modified, so the next save re-types
        /// both real columns, and a field that lands on showXH 1 becomes the primary key.
        /// </summary>
        private void upmove_Click(object sender, RoutedEventArgs e)
        {
            if (cfg == null) { return; }
            if (this.cfg.Rows.Count == 1) { return; }
            if (cfg.Selection.Row == this.cfg.Rows.Count - 1) { return; }
            int tbRow = cfg.Selection.Row;
            if (tbRow == 1 || tbRow == 0) { return; }
            string tb_c0 = cfg[tbRow - 1, 3].ToString();
            string tb_c1 = cfg[tbRow - 1, 4].ToString();
            string tb_c2 = cfg[tbRow - 1, 5].ToString();
            string tb_c3 = cfg[tbRow - 1, 6].ToString();
            string tb_c4 = cfg[tbRow - 1, 7].ToString();
            // The flag cells are read as text and parsed. An empty cell gives an empty string,
            // which Convert.ToBoolean rejects with an exception before anything is swapped.
            bool tb_c5 = Convert.ToBoolean(cfg[tbRow - 1, 8].ToString());
            string tb_c6 = cfg[tbRow - 1, 9].ToString();
            bool tb_c7 = Convert.ToBoolean(cfg[tbRow - 1, 10].ToString());
            bool tb_c8 = Convert.ToBoolean(cfg[tbRow - 1, 11].ToString());
            bool tb_c9 = Convert.ToBoolean(cfg[tbRow - 1, 12].ToString());
            string tb_c10 = cfg[tbRow - 1, 13].ToString();

            // The row above takes the selected row's values first; the values saved from the row
            // above then go into the selected row.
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
            cfg[cfg.Selection.Row, 3] = tb_c0;
            cfg[cfg.Selection.Row, 4] = tb_c1;
            cfg[cfg.Selection.Row, 5] = tb_c2;
            cfg[cfg.Selection.Row, 6] = tb_c3;
            cfg[cfg.Selection.Row, 7] = tb_c4;
            cfg[cfg.Selection.Row, 8] = tb_c5;
            cfg[cfg.Selection.Row, 9] = tb_c6;

            cfg[cfg.Selection.Row, 10] = tb_c7;
            cfg[cfg.Selection.Row, 11] = tb_c8;
            cfg[cfg.Selection.Row, 12] = tb_c9;
            cfg[cfg.Selection.Row, 13] = tb_c10;
            // The selection follows the moved values up one line.
            cfg.SelectedIndex = tbRow - 1;
        }

        /// <summary>
        /// Mirror of upmove for the row below: it swaps the same columns 3 to 13 and leaves the IDs
        /// and showXH in place.
        /// </summary>
        private void downmove_Click(object sender, RoutedEventArgs e)
        {
            if (cfg == null) { return; }
            if (this.cfg.Rows.Count == 1) { return; }
            // The last real row has only the new-row line beneath it, so it does not move down.
            if (cfg.Selection.Row == this.cfg.Rows.Count - 2) { return; }

            int tbRow = cfg.Selection.Row + 1;
            // This catches the new-row line itself, whose next index equals Rows.Count.
            if (tbRow == cfg.Rows.Count || tbRow == cfg.Rows.Count + 1) { return; }
            string tb_c0 = cfg[tbRow, 3].ToString();
            string tb_c1 = cfg[tbRow, 4].ToString();
            string tb_c2 = cfg[tbRow, 5].ToString();
            string tb_c3 = cfg[tbRow, 6].ToString();
            string tb_c4 = cfg[tbRow, 7].ToString();
            bool tb_c5 = Convert.ToBoolean(cfg[tbRow, 8].ToString());
            string tb_c6 = cfg[tbRow, 9].ToString();
            bool tb_c7 = Convert.ToBoolean(cfg[tbRow, 10].ToString());
            bool tb_c8 = Convert.ToBoolean(cfg[tbRow, 11].ToString());
            bool tb_c9 = Convert.ToBoolean(cfg[tbRow, 12].ToString());
            string tb_c10 = cfg[tbRow, 13].ToString();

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

            cfg[cfg.Selection.Row, 3] = tb_c0;
            cfg[cfg.Selection.Row, 4] = tb_c1;
            cfg[cfg.Selection.Row, 5] = tb_c2;
            cfg[cfg.Selection.Row, 6] = tb_c3;
            cfg[cfg.Selection.Row, 7] = tb_c4;
            cfg[cfg.Selection.Row, 8] = tb_c5;
            cfg[cfg.Selection.Row, 9] = tb_c6;
            cfg[cfg.Selection.Row, 10] = tb_c7;
            cfg[cfg.Selection.Row, 11] = tb_c8;
            cfg[cfg.Selection.Row, 12] = tb_c9;
            cfg[cfg.Selection.Row, 13] = tb_c10;
            cfg.SelectedIndex = tbRow;
        }

        /// <summary>
        /// Saves the window size under the same key that wt_Loaded reads.
        /// </summary>
        private void wt_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XmlFileEdit xml = new XmlFileEdit();
            xml.TableName = "TableSignforAll_GL";
            xml.SaveXmlFormSizeforWPF(this);
        }

        /// <summary>
        /// Renames a field in the real table as soon as its name cell is edited, outside any
        /// transaction. Save's later ALTER then finds the column under its new name.
        /// </summary>
        private void cfg_CellEditEnded(object sender, CellEditEventArgs e)
        {
            try
            {
                System.Data.DataRowView Drv = cfg.SelectedItem as DataRowView;
                // A row not yet added to the table has no stored definition to compare with.
                if (Drv.Row.RowState.ToString() != "Detached")
                {
                    if (Drv != null && Drv.ToString().Length > 0)
                    {
                        // Compares the name stored in the definition row with the current one. A
                        // newly added row has no Original version, so reading its key throws, and
                        // new fields are left for save to add.
                        int key11 = Convert.ToInt32(Drv.Row[dttbSigne.Columns[0].ColumnName.ToString(), System.Data.DataRowVersion.Original].ToString());
                        // The stored fName, not the row's Original value, serves as the old name.
                        // After a rename the stored value already matches, so editing another cell
                        // of the row does not rename again.
                        string oldName = getTable("select fName from sys_tbSigneDetail_Relation where tbDetailID=" + key11).Rows[0][0].ToString();
                        if (oldName != Drv.Row[3].ToString())
                        {
                            // sp_rename takes the object as dbo.table.column and the new name
                            // alone; for table T with field a renamed to b, it gets dbo.T.a and b.
                            string zf1 = "EXECUTE sp_rename @objname, @newname, 'COLUMN'";
                            EditData(zf1,
                                new SqlParameter("@objname", "dbo." + _tbName + "." + oldName),
                                new SqlParameter("@newname", Drv.Row[3].ToString()));
                            // The definition row's fName is written straight away to match the
                            // renamed column.
                            zf1 = "update sys_tbSigneDetail_Relation set fName=@fName where tbDetailID=" + key11;
                            EditData(zf1, new SqlParameter("@fName", Convert.ToString(cfg[e.Row, 3])));
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Loads the fields of the clicked left row. The buttons are disabled and a wait cursor is
        /// shown while loaddataforTbName runs, and both come back only if loading returns without
        /// throwing.
        /// </summary>
        private void cfgleft_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataRowView Drv = cfgleft.SelectedItem as DataRowView;
            if (Drv != null && Drv.ToString().Length > 0)
            {
                // Records which left row save will write the summary into.
                RowIndex_Main = cfgleft.Selection.Row;
                this.upmove.IsEnabled = false;
                this.downmove.IsEnabled = false;
                this.tSave.IsEnabled = false;
                this.tdelete.IsEnabled = false;
                this.Cursor = System.Windows.Input.Cursors.Wait;
                _tbName = Drv["tbName"].ToString();
                loaddataforTbName();
                this.upmove.IsEnabled = true;
                this.downmove.IsEnabled = true;
                this.tSave.IsEnabled = true;
                this.tdelete.IsEnabled = true;
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }
    }
}

/*
 * Wraps the database, settings, report and grid work of the WPF windows. Run opens a short-lived
 * command for each call and backs getTable, GetAllInfo, ExecuteSql and EditData, while WriteRows
 * keeps one connection and transaction for a whole save batch. Rows of the sys_tbSigne* settings
 * tables decide how loadData orders columns, how grids are titled, aligned, totalled and computed,
 * and which values CheckSaveRows refuses before SaveData writes. The report members build a
 * default StiReport from per-report SQL sources, save it as data\<name>.mrt, and store its bytes
 * and SQL in sys_ReportData and sys_ReportData1. Grid filters become a WHERE clause or a caption,
 * and small parsers give pinyin initials, column totals and per-row formula values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using C1.WPF.FlexGrid;
using Stimulsoft.Base.Drawing;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;

namespace WpfMeltalorNew
{
    /// <summary>
    /// Data and settings layer: SQL, table settings, permissions, company and report files, and
    /// the grid members that move table rows between SQL Server and a C1FlexGrid. Every call
    /// opens its own connection and closes it in finally, as sqlDataBase does.
    /// Errors are told in a MessageBox, except by EditData(sql), which lets them reach the caller.
    /// The trailing bool of the settings members (ynglbool) selects the sys_tbSigneMain_Relation /
    /// sys_tbSigneDetail_Relation pair instead of sys_tbSigneMain / sys_tbSigneDetail.
    /// </summary>
    public class DataEdit
    {
        /// <summary>
        /// Guards orderNumberSeq. It is static, so every DataEdit instance and every thread in the
        /// process steps the same counter under this one lock.
        /// </summary>
        private static readonly object orderNumberLock = new object();
        /// <summary>
        /// Random.Next(10000) gives a start from 0 to 9999, so the first number of a process
        /// carries an unpredictable 4-digit suffix.
        /// </summary>
        private static int orderNumberSeq = new Random().Next(10000);

        #region SQL

        /// <summary>
        /// 业务数据库的连接字符串；第一段是服务器部分（sqlDataBase.MyConnString(true) 只保留它）
        /// </summary>
        public string myConnString()
        {
            // Run, WriteRows and the StiSqlDatabase placed in each generated report all read this
            // same setting, so changing it moves reads, saves and printed reports together.
            return Properties.Settings.Default.slhynewConnectionString;
        }

        /// <summary>
        /// 执行SQL语句；出错时把异常交给调用者
        /// </summary>
        public void EditData(string sql)
        {
            // Passing false means this overload never shows a MessageBox. A failed statement
            // reaches the caller as the exception thrown inside Run, because no return value could
            // report it.
            EditData(sql, false);
        }

        /// <summary>
        /// 执行SQL语句；ynShowError为真时出错只提示，为假时把异常交给调用者
        /// </summary>
        public void EditData(string sql, bool ynShowError)
        {
            // An empty array is passed because AddRange needs an array. The row count that
            // ExecuteNonQuery returns is thrown away, so zero affected rows is not an error here.
            Run(sql, new SqlParameter[0], ynShowError, comm => comm.ExecuteNonQuery());
        }

        /// <summary>
        /// 查询数据（可带参数），返回第一个结果集；出错时提示并返回空表
        /// </summary>
        public DataTable getTable(string sql, params SqlParameter[] ps)
        {
            // On failure Run returns default(DataTable), which is null, and the ?? swaps in an
            // empty table. Callers can therefore test Rows.Count without checking for null.
            return Run(sql, ps, true, comm =>
            {
                DataTable dt = new DataTable();
                // The adapter uses the connection Run already opened. Fill leaves an open
                // connection open, and Run's finally closes it.
                using (SqlDataAdapter adapter = new SqlDataAdapter(comm))
                {
                    adapter.Fill(dt);
                }
                return dt;
            }) ?? new DataTable();
        }

        /// <summary>
        /// 返回第一行第一列的文本（可带参数），没有数据、NULL或出错时返回""
        /// </summary>
        public string GetAllInfo(string sql, params SqlParameter[] ps)
        {
            return Run(sql, ps, true, comm =>
            {
                object value = comm.ExecuteScalar();
                // Results come back as ToString text. A bit column gives "True" or "False", which
                // is why callers such as ynShowTotalbool and ynFaBubool can pass the text straight
                // to Convert.ToBoolean.
                return value == null || value == DBNull.Value ? "" : value.ToString();
            }) ?? "";
        }

        /// <summary>
        /// 判断数据表是否存在
        /// </summary>
        public bool CheckExistsTable(string tbName)
        {
            // The name is matched in any schema, and the TABLE_TYPE test leaves out views. The
            // count comes back as text, such as "0" or "1".
            string n = GetAllInfo("select count(*) from INFORMATION_SCHEMA.TABLES where TABLE_NAME=@tb and TABLE_TYPE='BASE TABLE'", SqlArg("@tb", tbName));
            // n is "" only when the query failed and its error was already shown. The length test
            // keeps Convert.ToInt32 from ever seeing an empty string.
            return n.Length > 0 && Convert.ToInt32(n) > 0;
        }

        /// <summary>
        /// 打印用数据：表tbName按where（带" where "开头，可为空）筛选，DataSet里的表名就是tbName。
        /// 设了下拉输入(sys_ComboxInput)的列另加一列显示文本，列名见GetComboxInputColumnName。
        /// ynglbool是关联表设置的开关，不改变取出的数据。
        /// </summary>
        public DataSet ds(string tbName, string where, bool ynglbool = false)
        {
            DataSet set = new DataSet();
            // where is appended as given, so it must start with a space and "where". A null where
            // counts as "".
            DataTable dt = getTable("select * from " + BracketName(tbName) + (where ?? ""));
            dt.TableName = tbName;
            // Each sys_ComboxInput row for this table can add at most one string column to dt.
            // That column is what GetComboxInputColumnName names for the report designer.
            DataTable combos = getTable("select ComboxFieldName,SelectedValuePath,DisplayMemberPath,SelectedTableName from sys_ComboxInput where tbName=@tb", SqlArg("@tb", tbName));
            foreach (DataRow r in combos.Rows)
            {
                string field = r[0].ToString().Trim();
                string valuePath = r[1].ToString().Trim();
                string displayPath = r[2].ToString().Trim();
                string table = r[3].ToString().Trim();
                // For example, field jxsID with display path jxsName gives the alias
                // "jxsID_jxsName". The alias is "" when any of the four settings is blank.
                string alias = ComboxColumnAlias(field, valuePath, displayPath, table);
                // A row is skipped when its lookup is incomplete, when the field is not in the
                // result, or when the alias already exists. The last case also stops a second
                // settings row for the same field and display path from adding the column twice.
                if (alias.Length == 0 || !dt.Columns.Contains(field) || dt.Columns.Contains(alias))
                {
                    continue;
                }
                // The lookup table is read once and its display text is matched by value text.
                Dictionary<string, string> lookup = new Dictionary<string, string>();
                // The whole lookup table is read without a filter. Its first column is the stored
                // value and its second is the text to show.
                DataTable lt = getTable("select " + BracketName(valuePath) + "," + BracketName(displayPath) + " from " + BracketName(table));
                foreach (DataRow lr in lt.Rows)
                {
                    string key = lr[0].ToString();
                    // When the lookup table repeats a value, its first row's text wins and later
                    // duplicates are ignored.
                    if (!lookup.ContainsKey(key))
                    {
                        lookup.Add(key, lr[1].ToString());
                    }
                }
                dt.Columns.Add(alias, typeof(string));
                foreach (DataRow dr in dt.Rows)
                {
                    string text;
                    // Values are matched as text, so an int 5 in dt finds the lookup key "5". A
                    // DBNull field gives the key "", and a value with no match shows "".
                    dr[alias] = lookup.TryGetValue(dr[field].ToString(), out text) ? text : "";
                }
            }
            // Fill leaves rows Unchanged, but filling the alias column marks them Modified.
            // AcceptChanges puts them back to Unchanged, so the printed data carries no pending
            // edits.
            dt.AcceptChanges();
            set.Tables.Add(dt);
            return set;
        }

        /// <summary>
        /// 打印用数据：整张表tbName
        /// </summary>
        public DataSet dstbName(string tbName, bool ynglbool = false)
        {
            // An empty where clause selects every row of the table.
            return ds(tbName, "", ynglbool);
        }

        /// <summary>
        /// Runs parameterised SQL; an error is told in a MessageBox and gives false.
        /// </summary>
        internal bool ExecuteSql(string sql, params SqlParameter[] ps)
        {
            // The lambda returns true only after ExecuteNonQuery succeeds. On an error Run gives
            // default(bool), so false always means the message has already been shown.
            return Run(sql, ps, true, comm =>
            {
                comm.ExecuteNonQuery();
                return true;
            });
        }

        // Runs work on the command of sql and its parameters, over a connection of its own that
        // is closed in finally. An error is told and gives the default value when ynShowError is
        // set; otherwise it reaches the caller.
        private T Run<T>(string sql, SqlParameter[] ps, bool ynShowError, Func<SqlCommand, T> work)
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = new SqlConnection(myConnString());
                conn.Open();
                comm = new SqlCommand(sql, conn);
                // The caller's own SqlParameter objects are added. A parameter can belong to only
                // one command's collection at a time, which is why finally clears the collection
                // before disposing.
                comm.Parameters.AddRange(ps);
                return work(comm);
            }
            catch (Exception ex)
            {
                // With ynShowError false, the bare throw passes the original exception and stack
                // trace to the caller unchanged.
                if (!ynShowError)
                {
                    throw;
                }
                TellUser(ex.Message);
                // default(T) is null for DataTable and string and false for bool. The public
                // wrappers turn these into an empty table, "" or false.
                return default(T);
            }
            finally
            {
                // comm or conn is still null here when an earlier step threw, for example a
                // malformed connection string, so each cleanup step checks first.
                if (comm != null)
                {
                    // Clearing detaches the caller's parameters, so the same SqlParameter objects
                    // could be added to another command afterwards.
                    comm.Parameters.Clear();
                    comm.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        // A parameter whose null value is sent as NULL.
        private static SqlParameter SqlArg(string name, object value)
        {
            // A parameter whose Value is null is sent without a value and the statement fails,
            // while DBNull.Value sends a SQL NULL. The parameter's type is inferred from the
            // value.
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        // A table or column name in brackets, with ']' doubled.
        private static string BracketName(string name)
        {
            // For example, "a]b" gives "[a]]b]" and null gives "[]". A closing bracket inside a
            // name therefore cannot end the quoted identifier early.
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }

        #endregion

        #region 密码与单据编号

        /// <summary>
        /// 密码的MD5值：16字节摘要按GBK(936)转成的文本，与sys_Manager.ManagePwd里存的形式相同，不超过16个字符
        /// </summary>
        public string MD5Pwd(string pwd)
        {
            // Code page 936 turns the password into bytes and also turns the digest back into
            // text. Using the same encoding both ways keeps the result in the form the ManagePwd
            // column holds.
            Encoding gbk = Encoding.GetEncoding(936);
            using (MD5 md5 = MD5.Create())
            {
                // A null password is hashed as the empty string rather than throwing.
                byte[] hash = md5.ComputeHash(gbk.GetBytes(pwd ?? ""));
                // The 16 digest bytes are decoded as GBK text, not written as hex. A byte pair
                // that forms one double-byte character becomes a single char, so the result can be
                // shorter than 16.
                return gbk.GetString(hash);
            }
        }

        /// <summary>
        /// 新单据编号：yyyyMMddHHmmssfff加4位序号，共21位数字
        /// </summary>
        public static string GenerateOrderNumber()
        {
            int seq;
            lock (orderNumberLock)
            {
                // The sequence starts at a random value, so two machines rarely meet, and it
                // steps on every call, so one process never repeats a number within a millisecond.
                orderNumberSeq = (orderNumberSeq + 1) % 10000;
                // The value is copied while the lock is still held. The formatted number is then
                // the one this call produced, even if another thread steps the counter right
                // afterwards.
                seq = orderNumberSeq;
            }
            // DateTime.Now is local time. A counter of 7 gives the suffix "0007", and after 9999
            // the counter wraps to 0 and gives "0000".
            return DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + seq.ToString("0000", CultureInfo.InvariantCulture);
        }

        #endregion

        #region 权限

        /// <summary>
        /// 权限判断：ManageType 8、9不受限，其他用户按sys_User_qxSetup；没有权限时提示并返回false。
        /// 删除前在"显示提示信息"打开时询问是否删除。
        /// </summary>
        public bool diagsult(string key)
        {
            // Any ManageType of 8 or more skips the check. Because && short-circuits, yn_qx_bool
            // is called only for lower types.
            if (StartValue.ManageType < 8 && !StartValue.yn_qx_bool(key, StartValue.UserID))
            {
                MessageBox.Show("您没有此项操作权限，请联系管理员！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
            // Only the exact key "Delete" asks for confirmation, and only while ynShowMessboxbool
            // is set. With the setting off, a permitted delete goes ahead without asking.
            if (key == "Delete" && Properties.Settings.Default.ynShowMessboxbool)
            {
                // Answering No returns false, the same result a missing permission gives, so
                // callers stop either way.
                return MessageBox.Show("删除之后不能恢复，真的要删除当前数据吗？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
            return true;
        }

        /// <summary>
        /// 在权限列表sys_User_qxList中登记窗体（只登记一次）
        /// </summary>
        public void InsertIntoQxlist(string name, string title)
        {
            // qxid is not an identity column: the next one is max+1, as in the seed rows.
            ExecuteSql("if not exists (select 1 from sys_User_qxList where xmName=@name) " +
                "insert into sys_User_qxList(qxid,UserID,xmName,xmShowName,ynbool) " +
                "select isnull(max(qxid),0)+1,1,@name,@title,0 from sys_User_qxList",
                SqlArg("@name", name), SqlArg("@title", title));
        }

        /// <summary>
        /// 在资料清空列表sys_DataClear中登记表（只登记一次）；ynGl为真表示"主表_明细表"一组
        /// </summary>
        public void InsertIntoDataClear(string name, string title, bool ynGl)
        {
            // The existence test and the insert run as one batch, so a name is registered once.
            // DataClearID is max+1 worked out inside the statement, and an empty table gives 1.
            ExecuteSql("if not exists (select 1 from sys_DataClear where tbName=@name) " +
                "insert into sys_DataClear(DataClearID,tbName,ShowText,ynGlTable) " +
                "select isnull(max(DataClearID),0)+1,@name,@title,@gl from sys_DataClear",
                SqlArg("@name", name), SqlArg("@title", title), SqlArg("@gl", ynGl));
        }

        #endregion

        #region 表格设置

        /// <summary>
        /// Every settings query in this class takes its main table name from this method, so
        /// ynglbool switches all of them together.
        /// </summary>
        private static string SigneMainName(bool ynglbool)
        {
            return ynglbool ? "sys_tbSigneMain_Relation" : "sys_tbSigneMain";
        }

        private static string SigneDetailName(bool ynglbool)
        {
            return ynglbool ? "sys_tbSigneDetail_Relation" : "sys_tbSigneDetail";
        }

        /// <summary>
        /// 插入表格设置：没有主记录时增加，表中有而设置里没有的列按列顺序增加明细记录
        /// </summary>
        public void InsertDetail(string tbName, bool ynglbool = false)
        {
            // The main and detail names come from the same ynglbool, so the detail rows below
            // always hang off the main row created here.
            string main = SigneMainName(ynglbool);
            string detail = SigneDetailName(ynglbool);
            // A new main row shows the table name as its caption, with no total row and an empty
            // TotalList. An existing row is left as it is.
            ExecuteSql("if not exists (select 1 from " + main + " where tbName=@tb) " +
                "insert into " + main + "(tbName,tbShowText,showTotalRow,TotalList) values (@tb,@tb,0,'')",
                SqlArg("@tb", tbName));
            // The id is read back after the insert. It is 0 when the insert failed, its error
            // already shown, and nothing more is done.
            int tbID = gettbSigne_MainID(tbName, ynglbool);
            if (tbID == 0)
            {
                return;
            }
            // Columns come in ORDINAL_POSITION order, so new detail rows follow the table's column
            // order. The COLUMNPROPERTY call gives 1 for identity columns.
            DataTable cols = getTable("select COLUMN_NAME,DATA_TYPE,CHARACTER_MAXIMUM_LENGTH,NUMERIC_SCALE,IS_NULLABLE," +
                "COLUMNPROPERTY(OBJECT_ID(QUOTENAME(TABLE_SCHEMA)+'.'+QUOTENAME(TABLE_NAME)),COLUMN_NAME,'IsIdentity') " +
                "from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME=@tb order by ORDINAL_POSITION", SqlArg("@tb", tbName));
            // An unknown table has no columns here, so no detail rows are added, even though the
            // main row may already exist.
            if (cols.Rows.Count == 0)
            {
                return;
            }
            // The existing detail rows give the names already configured and the highest showXH so
            // far.
            DataTable have = getTable("select fName,showXH from " + detail + " where tbID=@id", SqlArg("@id", tbID));
            List<string> names = new List<string>();
            int showXH = 0;
            foreach (DataRow r in have.Rows)
            {
                // Names are lowercased so that the test below ignores case. A column already set
                // up as "XSID" is not added again as "xsID".
                names.Add(r[0].ToString().ToLowerInvariant());
                // A NULL showXH is ignored. If the rows have showXH 1 to 5, the first new column
                // gets 6.
                if (r[1] != DBNull.Value && Convert.ToInt32(r[1]) > showXH)
                {
                    showXH = Convert.ToInt32(r[1]);
                }
            }
            foreach (DataRow c in cols.Rows)
            {
                string fName = c[0].ToString();
                // Only columns missing from the settings are added. Existing settings stay
                // untouched, and rows for columns dropped from the table are not removed.
                if (names.Contains(fName.ToLowerInvariant()))
                {
                    continue;
                }
                string sqlType = c[1].ToString().ToLowerInvariant();
                string fDataType = NetTypeName(sqlType);
                int fWS = 0;
                if (fDataType == "System.String" && c[2] != DBNull.Value)
                {
                    // Length of varchar(n); MAX and text types keep 0 (fWS is a smallint).
                    long len = Convert.ToInt64(c[2]);
                    // For example, nvarchar(50) gives 50. nvarchar(max) reports -1 and text
                    // reports 2147483647, and both fall outside 1 to 8000, so they give 0.
                    fWS = len > 0 && len <= 8000 ? (int)len : 0;
                }
                else if (fDataType == "System.Decimal" && c[3] != DBNull.Value)
                {
                    // For decimal(18,2) the NUMERIC_SCALE is 2, so the column shows two decimal
                    // places. This is the same fWS that TextAlignforWPF and FormulaValue read.
                    fWS = Convert.ToInt32(c[3]);
                }
                // These three alignment words are the exact values that TextAlignforWPF later
                // switches on, so they must not be reworded.
                string fAlign = "左对齐";
                if (fDataType == "System.DateTime" || fDataType == "System.Boolean")
                {
                    fAlign = "居中";
                }
                else if (fDataType != "System.String" && fDataType != "System.Byte[]")
                {
                    // Every other numeric type is right-aligned, while text and binary columns
                    // stay left-aligned.
                    fAlign = "右对齐";
                }
                // INFORMATION_SCHEMA gives IS_NULLABLE as "YES" or "NO".
                bool allowNull = c[4].ToString().ToUpperInvariant() == "YES";
                // An identity column gets fAllowEdit false, which makes
                // getShowChinesAndAutoColWith mark its grid column read-only.
                bool identity = c[5] != DBNull.Value && Convert.ToInt32(c[5]) == 1;
                // The number is raised before the insert, so the first new column takes the old
                // maximum plus one.
                showXH++;
                // fShowName starts as the field name, and the column starts shown, not unique,
                // with no formula and no total. Each column is its own ExecuteSql call, so a
                // failed insert is reported and the loop moves on to the next column.
                ExecuteSql("insert into " + detail + "(tbID,showXH,fName,fShowName,fDataType,fWS,fJSType,fShowBool,fAlign,fAllowNull,fUnique,fAllowEdit,TotalWay) " +
                    "values (@id,@xh,@name,@name,@type,@ws,'',1,@align,@null,0,@edit,'')",
                    SqlArg("@id", tbID), SqlArg("@xh", showXH), SqlArg("@name", fName), SqlArg("@type", fDataType),
                    SqlArg("@ws", fWS), SqlArg("@align", fAlign), SqlArg("@null", allowNull), SqlArg("@edit", !identity));
            }
        }

        // The .NET type name the table designer stores in fDataType for a SQL type.
        private static string NetTypeName(string sqlType)
        {
            // The caller lowercases the type name before the switch. Any type not listed, such as
            // nvarchar, char, xml or uniqueidentifier, falls through to System.String.
            switch (sqlType)
            {
                case "int": return "System.Int32";
                case "smallint": return "System.Int16";
                case "tinyint": return "System.Byte";
                case "bigint": return "System.Int64";
                case "decimal":
                case "numeric":
                case "money":
                case "smallmoney": return "System.Decimal";
                case "float": return "System.Double";
                case "real": return "System.Single";
                case "datetime":
                case "smalldatetime":
                case "datetime2":
                case "date": return "System.DateTime";
                case "bit": return "System.Boolean";
                case "image":
                case "binary":
                case "varbinary":
                case "timestamp": return "System.Byte[]";
                default: return "System.String";
            }
        }

        /// <summary>
        /// 确保tbName有sys_Setup_0打印参数记录（从'Public'记录复制）；ReportPrint和系统设置窗口读这条记录
        /// </summary>
        public void sysStupValue(string tbName)
        {
            // Every print setting except tableName is copied from the 'Public' row. The list has
            // to match sys_Setup_0's columns, because the same text is used in the insert and in
            // the select.
            const string cols = "pageHeaderText,pageHeaderVisible,PageHeaderHeight,pageHeaderAlign,pageHeaderFont,pageFooterText,pageFooterVisible,pageFooterHeight,pageFooterAlign,pageFooterFont,showPrintTimebool,showAddUninNamebool,showPageNumberbool,custTitlebool,custTitleText,curUser,modifyTime,showQZRowbool,showTableHeaderbool,showTableHeaderText,pageHeaderColor,PageFooterColor,titleFont,titleFontColor,titleHeight,CustQZRowText,pageAlign";
            // If there is no 'Public' row, the select returns nothing and no row is inserted. top
            // 1 keeps a single row even when several 'Public' rows exist.
            ExecuteSql("if not exists (select 1 from sys_Setup_0 where tableName=@tb) " +
                "insert into sys_Setup_0(tableName," + cols + ") select top 1 @tb," + cols + " from sys_Setup_0 where tableName='Public'",
                SqlArg("@tb", tbName));
        }

        /// <summary>
        /// 表格设置主表里tbName的tbID，没有时为0
        /// </summary>
        public int gettbSigne_MainID(string tbName, bool ynglbool = false)
        {
            string id = GetAllInfo("select tbID from " + SigneMainName(ynglbool) + " where tbName=@tb", SqlArg("@tb", tbName));
            // No main row gives "" and therefore 0, which InsertDetail and WriteReportFiel both
            // treat as "not set up".
            return id.Length == 0 ? 0 : Convert.ToInt32(id);
        }

        /// <summary>
        /// 表的关键字段：设置里显示顺序为1的字段（先关联表设置，后主表设置），否则是表的主键
        /// </summary>
        public string getTableFieldName(string tbName)
        {
            string key = "";
            // The relation settings are tried first and the plain settings second. A table set up
            // in both takes its key from the relation settings.
            foreach (bool rel in new bool[] { true, false })
            {
                // The first shown column (showXH 1) counts as the key. That is why SaveData,
                // KeyColumn and DeleteSelectedRow update and delete by this column.
                key = GetAllInfo("select top 1 d.fName from " + SigneDetailName(rel) + " d inner join " + SigneMainName(rel) +
                    " m on d.tbID=m.tbID where m.tbName=@tb and d.showXH=1", SqlArg("@tb", tbName)).Trim();
                if (key.Length > 0)
                {
                    return key;
                }
            }
            // A composite primary key gives only its first column by ORDINAL_POSITION. With no
            // settings and no primary key the result is "".
            return GetAllInfo("select top 1 k.COLUMN_NAME from INFORMATION_SCHEMA.TABLE_CONSTRAINTS t inner join INFORMATION_SCHEMA.KEY_COLUMN_USAGE k " +
                "on t.CONSTRAINT_NAME=k.CONSTRAINT_NAME and t.TABLE_NAME=k.TABLE_NAME " +
                "where t.TABLE_NAME=@tb and t.CONSTRAINT_TYPE='PRIMARY KEY' order by k.ORDINAL_POSITION", SqlArg("@tb", tbName));
        }

        /// <summary>
        /// 主从表对照列：sys_MainAndDetail.glList里的"主表列-从表列"各项
        /// </summary>
        public ArrayList getGlList(string tbMain, string tbDetail)
        {
            string list = GetAllInfo("select glList from sys_MainAndDetail where glMainName=@m and glDetailName=@d",
                SqlArg("@m", tbMain), SqlArg("@d", tbDetail));
            // For example, a glList of "a-b,c-d" gives the two items "a-b" and "c-d". A missing
            // row gives "" and an empty list.
            return SettingItems(list);
        }

        /// <summary>
        /// 合计列：TotalList里的"显示顺序|合计方法"各项（如"2|求和"）
        /// </summary>
        public ArrayList getTotalList(string tbName, bool ynglbool)
        {
            // The items are pairs such as "2|求和,5|计数". LoadTotalRow splits each one on '|' and
            // matches the number against showXH.
            string list = GetAllInfo("select TotalList from " + SigneMainName(ynglbool) + " where tbName=@tb", SqlArg("@tb", tbName));
            return SettingItems(list);
        }

        // The non-blank items of a comma-separated list, trimmed.
        private static ArrayList SettingItems(string list)
        {
            ArrayList items = new ArrayList();
            // Splitting "" gives one empty item, which is dropped, so an empty setting gives an
            // empty list. ", a ,,b" gives "a" and "b".
            foreach (string s in list.Split(','))
            {
                if (s.Trim().Length > 0)
                {
                    items.Add(s.Trim());
                }
            }
            return items;
        }

        /// <summary>
        /// 是否显示合计行（showTotalRow）
        /// </summary>
        public bool ynShowTotalbool(string tbName, bool ynglbool)
        {
            string v = GetAllInfo("select showTotalRow from " + SigneMainName(ynglbool) + " where tbName=@tb", SqlArg("@tb", tbName));
            // No main row, or a failed query, gives false, so no total row is shown.
            return v.Length > 0 && Convert.ToBoolean(v);
        }

        /// <summary>
        /// 列是否允许为空（fAllowNull）；没有设置时为允许
        /// </summary>
        public bool ynAllowNullbool(string col, string tbName, bool ynglbool)
        {
            string v = GetAllInfo("select d.fAllowNull from " + SigneDetailName(ynglbool) + " d inner join " + SigneMainName(ynglbool) +
                " m on d.tbID=m.tbID where m.tbName=@tb and d.fName=@col", SqlArg("@tb", tbName), SqlArg("@col", col));
            // A column with no settings row counts as nullable, the opposite default from
            // ynShowTotalbool.
            return v.Length == 0 || Convert.ToBoolean(v);
        }

        /// <summary>
        /// 表中是否有设置了计算公式(fJSType)的列
        /// </summary>
        public bool ynDetailTb_jsgs(string tbName, bool ynglbool = false)
        {
            // Both NULL and blank fJSType count as no formula, so ltrim/rtrim and isnull keep
            // whitespace-only formulas out of the count.
            string n = GetAllInfo("select count(*) from " + SigneDetailName(ynglbool) + " d inner join " + SigneMainName(ynglbool) +
                " m on d.tbID=m.tbID where m.tbName=@tb and ltrim(rtrim(isnull(d.fJSType,'')))<>''", SqlArg("@tb", tbName));
            return n.Length > 0 && Convert.ToInt32(n) > 0;
        }

        /// <summary>
        /// 是否使用系统报表（ynDefaultReport）；没有设置时为系统报表
        /// </summary>
        public bool ynDefaultReportbool(string tbName, bool ynglbool)
        {
            string v = GetAllInfo("select ynDefaultReport from " + SigneMainName(ynglbool) + " where tbName=@tb", SqlArg("@tb", tbName));
            // A NULL ynDefaultReport gives "" and so true, as does a missing row.
            return v.Length == 0 || Convert.ToBoolean(v);
        }

        /// <summary>
        /// 保存使用系统报表(true)还是用户自定报表(false)
        /// </summary>
        public void UpdateDefaultReportStyle(string tbName, bool ynglbool, bool ynSystem)
        {
            // When tbName has no main row, the update touches nothing and no message is shown.
            ExecuteSql("update " + SigneMainName(ynglbool) + " set ynDefaultReport=@v where tbName=@tb",
                SqlArg("@v", ynSystem), SqlArg("@tb", tbName));
        }

        /// <summary>
        /// 下拉输入列打印时用的显示列名（ds加的那一列），没有设置时为""
        /// </summary>
        public string GetComboxInputColumnName(string tbName, string col)
        {
            DataTable dt = getTable("select SelectedValuePath,DisplayMemberPath,SelectedTableName from sys_ComboxInput where tbName=@tb and ComboxFieldName=@col",
                SqlArg("@tb", tbName), SqlArg("@col", col));
            if (dt.Rows.Count == 0)
            {
                return "";
            }
            // Only the first settings row for the column is used. The name is built by
            // ComboxColumnAlias, the same method ds uses, so the two always agree.
            return ComboxColumnAlias(col, dt.Rows[0][0].ToString().Trim(), dt.Rows[0][1].ToString().Trim(), dt.Rows[0][2].ToString().Trim());
        }

        // The name of the display column ds adds for a lookup column: "column_DisplayMemberPath";
        // "" when the lookup is not fully set.
        private static string ComboxColumnAlias(string col, string valuePath, string displayPath, string table)
        {
            // Only col is trimmed here. The other three values arrive already trimmed from
            // ToString().Trim() in both callers.
            if ((col ?? "").Trim().Length == 0 || valuePath.Length == 0 || displayPath.Length == 0 || table.Length == 0)
            {
                return "";
            }
            // The result is the trimmed column name plus "_" plus the display path, for example
            // "jxsID_jxsName".
            return col.Trim() + "_" + displayPath;
        }

        /// <summary>
        /// 默认单位信息（sys_CompanyInfo中ynDefaultbool=1的记录）的字段值
        /// </summary>
        public string ReadCompanyInfo(string field)
        {
            // The field name is bracketed, not passed as a parameter. An unknown field is reported
            // by GetAllInfo and gives "", as does having no default company row.
            return GetAllInfo("select top 1 " + BracketName(field) + " from sys_CompanyInfo where ynDefaultbool=1");
        }

        #endregion

        #region 报表文件

        /// <summary>
        /// sys_ReportData中是否有此报表
        /// </summary>
        public bool ynReportNamebool(string rep)
        {
            string n = GetAllInfo("select count(*) from sys_ReportData where ReportName=@rep", SqlArg("@rep", rep));
            // An error gives "" and so false, the same result as a missing report.
            return n.Length > 0 && Convert.ToInt32(n) > 0;
        }

        /// <summary>
        /// 报表是否已发布（ynFabubool）
        /// </summary>
        public bool ynFaBubool(string rep)
        {
            string v = GetAllInfo("select ynFabubool from sys_ReportData where ReportName=@rep", SqlArg("@rep", rep));
            // A NULL ynFabubool gives "" and counts as not published.
            return v.Length > 0 && Convert.ToBoolean(v);
        }

        /// <summary>
        /// 生成报表的默认样式文件并登记到sys_ReportData（内置报表同时写入sys_ReportData1的SQL）。
        /// 参数：报表保存路径，是否发布，数据表名，报表名称，报表标题，制表人；tbID为0时取表格设置的tbID，自定义报表为999
        /// </summary>
        public void WriteReportFiel(string path, bool ynFabu, string tbName, string repName, string title, string maker, int tbID = 0)
        {
            // The list is built once, so the layout saved to the file and the SQL rows written to
            // sys_ReportData1 come from the same sources.
            List<DefaultReportSource> sources = DefaultReportSources(repName, tbName);
            byte[] file;
            try
            {
                // CreateDirectory does nothing when the folder already exists. It is needed the
                // first time data\ is used.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                BuildReportTemplate(repName, title, maker, sources).Save(path);
                // The bytes are read back from the saved file, so the database holds exactly what
                // was written to disk.
                file = File.ReadAllBytes(path);
            }
            catch (Exception ex)
            {
                // A file error stops the method before anything is written to sys_ReportData.
                TellUser(ex.Message);
                return;
            }
            bool ynRelation = false;
            // Custom reports pass 999, so the lookup is skipped and ynRelation stays false. With
            // 0, a relation settings id wins and marks the report as a relation-table report, and
            // the plain id is tried only when there is none.
            if (tbID == 0)
            {
                tbID = gettbSigne_MainID(tbName, true);
                ynRelation = tbID > 0;
                if (!ynRelation)
                {
                    tbID = gettbSigne_MainID(tbName, false);
                }
            }
            // One timestamp serves as UpdateTime, as DjDateTime on insert, and for every
            // sys_ReportData1 row, so all rows of one run match.
            DateTime now = DateTime.Now;
            // This is an upsert by ReportName. An update keeps the first registration's DjDateTime
            // and refreshes everything else. The file goes as an Image parameter so its bytes are
            // stored whole.
            ExecuteSql("if exists (select 1 from sys_ReportData where ReportName=@rep) " +
                "update sys_ReportData set ynRelationTablebool=@rel,tbID=@tbID,TbName=@tb,RepShowText=@title,ynFabubool=@fabu,RepFile=@file,UpdateTime=@now,UserName=@maker where ReportName=@rep " +
                "else insert into sys_ReportData(ynRelationTablebool,tbID,TbName,ReportName,RepShowText,ynFabubool,RepFile,UpdateTime,UserName,DjDateTime) " +
                "values (@rel,@tbID,@tb,@rep,@title,@fabu,@file,@now,@maker,@now)",
                SqlArg("@rep", repName), SqlArg("@rel", ynRelation), SqlArg("@tbID", tbID), SqlArg("@tb", tbName), SqlArg("@title", title),
                SqlArg("@fabu", ynFabu), new SqlParameter("@file", SqlDbType.Image) { Value = file }, SqlArg("@now", now), SqlArg("@maker", maker));

            // The statistics windows read their SQL from sys_ReportData1 by SqlcommandNo.
            bool withSqlRows = false;
            // Only the statistics reports set StoreSql, so the bill reports and custom reports
            // stop after the sys_ReportData write.
            foreach (DefaultReportSource s in sources)
            {
                withSqlRows = withSqlRows || s.StoreSql;
            }
            if (!withSqlRows)
            {
                return;
            }
            // repID is read after the upsert, so the id is the same whether the row was inserted
            // or updated.
            string repID = GetAllInfo("select repID from sys_ReportData where ReportName=@rep", SqlArg("@rep", repName));
            if (repID.Length == 0)
            {
                return;
            }
            // Old rows are removed first, so rows with SqlcommandNo values left by an earlier,
            // longer source list do not remain.
            ExecuteSql("delete from sys_ReportData1 where repID=@id", SqlArg("@id", Convert.ToInt32(repID)));
            // SqlcommandNo is the source's position. XS_PQCount, for example, writes 0, 1 and 2
            // for its region, dealer and product sources.
            for (int i = 0; i < sources.Count; i++)
            {
                // repDetailID is max+1, worked out inside each insert. Each row is a separate
                // ExecuteSql call outside any transaction.
                ExecuteSql("insert into sys_ReportData1(repDetailID,repID,SqlcommandNo,SqlCommand,GroupByText,OrderByText,UpdateTime,UserName,DjDateTime) " +
                    "select isnull(max(repDetailID),0)+1,@id,@no,@sql,@group,@order,@now,@maker,@now from sys_ReportData1",
                    SqlArg("@id", Convert.ToInt32(repID)), SqlArg("@no", i), SqlArg("@sql", sources[i].Command), SqlArg("@group", sources[i].GroupBy),
                    SqlArg("@order", sources[i].OrderBy), SqlArg("@now", now), SqlArg("@maker", maker));
            }
        }

        /// <summary>
        /// 根据报表名到数据库(sys_ReportData.RepFile)读出文件，重新生成data\报表名.mrt
        /// </summary>
        public void ReadAndCrearReportFile(string rep)
        {
            // The path is data\<rep>.mrt under the program's base directory, whatever the current
            // directory is.
            string path = ReportFilePath(rep);
            DataTable dt = getTable("select RepFile,TbName,RepShowText from sys_ReportData where ReportName=@rep", SqlArg("@rep", rep));
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Stored bytes overwrite any local file of the same name, so a published layout
                // replaces a local one.
                if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
                {
                    File.WriteAllBytes(path, (byte[])dt.Rows[0][0]);
                }
                else
                {
                    // No stored file: the default layout is written, so the caller's Load finds one.
                    string tbName = dt.Rows.Count > 0 ? dt.Rows[0][1].ToString() : rep;
                    // With no sys_ReportData row, the report name also serves as the table name
                    // and the title.
                    string title = dt.Rows.Count > 0 ? dt.Rows[0][2].ToString() : rep;
                    // The default layout is built from the report name, with the current user's
                    // TrueName as maker. It is only written to disk, not registered in the
                    // database.
                    BuildReportTemplate(rep, title, StartValue.TrueName, DefaultReportSources(rep, tbName)).Save(path);
                }
            }
            catch (Exception ex)
            {
                TellUser(ex.Message);
            }
        }

        /// <summary>
        /// 发布报表：把data\报表名.mrt存入sys_ReportData.RepFile，更新时间并设为已发布
        /// </summary>
        public void updateReportFile(string rep)
        {
            byte[] file;
            try
            {
                // A missing or locked file is reported and the database is left unchanged.
                file = File.ReadAllBytes(ReportFilePath(rep));
            }
            catch (Exception ex)
            {
                TellUser(ex.Message);
                return;
            }
            // Publishing needs an existing sys_ReportData row; with none, nothing is updated.
            // UpdateTime is local time.
            ExecuteSql("update sys_ReportData set RepFile=@file,UpdateTime=@now,ynFabubool=1 where ReportName=@rep",
                new SqlParameter("@file", SqlDbType.Image) { Value = file }, SqlArg("@now", DateTime.Now), SqlArg("@rep", rep));
        }

        /// <summary>
        /// 初始化默认报表：重新生成并登记全部内置报表
        /// </summary>
        public void BeginDefaultReportData()
        {
            // Each pair is a report name and its title. The name also serves as tbName and as the
            // file name.
            string[,] reports = {
                { "ProductXS", "产品销售" },
                { "priceModify", "价格调整" },
                { "zgModify", "折扣信息录入" },
                { "XS_Count", "销售统计" },
                { "XS_Detail", "销售明细" },
                { "XS_PQCount", "片区销售统计" },
                { "XS_CPTypeCount", "产品类型销售统计" },
                { "XS_CPXlCount", "产品系列销售统计" },
                { "XS_XSYCount", "销售员销售统计" } };
            for (int i = 0; i < reports.GetLength(0); i++)
            {
                // Each report is written to its own file and registered as published. Errors are
                // shown per report and the loop goes on.
                WriteReportFiel(ReportFilePath(reports[i, 0]), true, reports[i, 0], reports[i, 0], reports[i, 1], StartValue.TrueName);
            }
            // WriteReportFiel returns nothing, so this message appears even when one of the
            // reports failed along the way.
            MessageBox.Show("默认报表已初始化！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        // data\<rep>.mrt beside the program, where the windows look for it.
        private static string ReportFilePath(string rep)
        {
            // For example, ProductXS gives <base directory>\data\ProductXS.mrt.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", rep + ".mrt");
        }

        // One data source of a default report: its SQL (the filter of the statistics windows is
        // put between Command and GroupBy/OrderBy) and the fields shown as "field|caption".
        private class DefaultReportSource
        {
            /// <summary>
            /// Name is both the report data source's name and the prefix of the {Name.field}
            /// expressions in its data band.
            /// </summary>
            public string Name;
            public string Command;
            public string GroupBy = "";
            public string OrderBy = "";
            /// <summary>
            /// Marks sources whose SQL is copied into sys_ReportData1 for the statistics windows.
            /// </summary>
            public bool StoreSql;
            /// <summary>
            /// Each entry is "field|caption", split on '|'. An empty array gives a data source with
            /// no bands.
            /// </summary>
            public string[] Fields;
        }

        private static DefaultReportSource ReportSource(string name, string command, string groupBy, string orderBy, bool storeSql, params string[] fields)
        {
            DefaultReportSource s = new DefaultReportSource();
            s.Name = name;
            s.Command = command;
            s.GroupBy = groupBy;
            s.OrderBy = orderBy;
            s.StoreSql = storeSql;
            s.Fields = fields;
            return s;
        }

        // The data sources of the built-in reports. The statistics windows append " and ..."
        // filters on a (ProductXS), b (ProductXSDetail), c/f (base_jxsinfo: c.pqID, f.pqID) and
        // e (base_cpinfo: e.typeID, e.xlID), so each command ends inside its WHERE clause. The
        // bill reports take the bill number from the report variable @xsID/@priceID/@zgID.
        private List<DefaultReportSource> DefaultReportSources(string repName, string tbName)
        {
            // The inner join keeps only bills with at least one line. Every statistics query
            // starts from these a and b aliases, which the appended filters rely on.
            const string xs = " from ProductXS a inner join ProductXSDetail b on a.xsID=b.xsID";
            const string sums = "sum(b.cpsl) as cpsl,sum(b.cpjs) as cpjs,sum(b.ssAmount) as ssAmount";
            // The three summed fields are appended after each grouping's own columns through
            // JoinFields.
            string[] sumFields = { "cpsl|数量", "cpjs|件数", "ssAmount|金额" };
            List<DefaultReportSource> list = new List<DefaultReportSource>();
            switch (repName)
            {
                case "ProductXS":
                    // The left join keeps a bill without a dealer, and its jxsName is then NULL.
                    list.Add(ReportSource("ProductXS", "select a.*,c.jxsName from ProductXS a left join base_jxsinfo c on a.jxsID=c.jxsID where a.xsID=@xsID", "", "", false,
                        "xsID|单据编号", "DjDateTime|日期", "jxsName|经销商", "xsWay|销售方式", "UserName|制单人"));
                    list.Add(ReportSource("ProductXSDetail", "select b.* from ProductXSDetail b where b.xsID=@xsID", "", "", false,
                        "cpID|产品编号", "cpName|产品名称", "cpsl|数量", "cpjs|件数", "cpPrice|单价", "ssAmount|金额"));
                    break;
                case "priceModify":
                    list.Add(ReportSource("priceModify", "select * from priceModify where priceID=@priceID", "", "", false,
                        "priceID|单据编号", "DjDateTime|日期", "priceName|负责人", "priceText|说明"));
                    list.Add(ReportSource("priceModifyDetail", "select * from priceModifyDetail where priceID=@priceID", "", "", false,
                        "cpID|产品编号", "cpName|产品名称", "lsPrice|零售价", "pfPrice|批发价", "hyPrice|会员价"));
                    break;
                case "zgModify":
                    list.Add(ReportSource("zgModify", "select * from zgModify where zgID=@zgID", "", "", false,
                        "zgID|单据编号", "DjDateTime|日期", "zgName|负责人", "zgText|说明"));
                    list.Add(ReportSource("zgModifyDetail", "select b.*,c.jxsName from zgModifyDetail b left join base_jxsinfo c on b.jxsID=c.jxsID where b.zgID=@zgID", "", "", false,
                        "jxsName|经销商", "cpID|产品编号", "cpName|产品名称", "cpzg|折扣", "yfzg|运费折扣", "monthzg|月折扣", "yearzg|年折扣"));
                    break;
                case "XS_Count":
                    // 0: the sold lines, ordered; 1: totals per product, grouped.
                    list.Add(ReportSource("XS_Count", "select a.xsID,a.DjDateTime,c.jxsName,b.cpID,b.cpName,b.cpsl,b.cpjs,b.ssAmount" + xs +
                        " left join base_jxsinfo c on a.jxsID=c.jxsID where 1=1", "", "order by a.DjDateTime,a.xsID", true,
                        "xsID|单据编号", "DjDateTime|日期", "jxsName|经销商", "cpName|产品名称", "cpsl|数量", "cpjs|件数", "ssAmount|金额"));
                    // JoinFields puts cpID and cpName first and the three sums after them, so the
                    // columns print in that order.
                    list.Add(ReportSource("XS_CountTotal", "select b.cpID,b.cpName," + sums + xs +
                        " left join base_jxsinfo c on a.jxsID=c.jxsID where 1=1", "group by b.cpID,b.cpName", "", true,
                        JoinFields(new string[] { "cpID|产品编号", "cpName|产品名称" }, sumFields)));
                    break;
                case "XS_Detail":
                    // 0: the bills, 1: their lines (ordered; related by xsID).
                    list.Add(ReportSource("XS_Detail", "select distinct a.xsID,a.DjDateTime,c.jxsName,a.xsWay,a.UserName" + xs +
                        " left join base_jxsinfo c on a.jxsID=c.jxsID where 1=1", "", "order by a.DjDateTime,a.xsID", true,
                        "xsID|单据编号", "DjDateTime|日期", "jxsName|经销商", "xsWay|销售方式", "UserName|制单人"));
                    // Both sources of XS_Detail carry xsID, the field the existing comment names
                    // as their link.
                    list.Add(ReportSource("XS_DetailLines", "select a.xsID,b.cpID,b.cpName,b.cpsl,b.cpjs,b.cpPrice,b.ssAmount" + xs +
                        " left join base_jxsinfo c on a.jxsID=c.jxsID where 1=1", "", "order by a.xsID,b.cpID", true,
                        "xsID|单据编号", "cpID|产品编号", "cpName|产品名称", "cpsl|数量", "cpjs|件数", "cpPrice|单价", "ssAmount|金额"));
                    break;
                case "XS_PQCount":
                    {
                        // Here the dealer table is joined as f, so f.pqID filters apply, and g
                        // supplies the region's name.
                        string pq = xs + " left join base_jxsinfo f on a.jxsID=f.jxsID left join base_pqinfo g on f.pqID=g.pqID where 1=1";
                        // 0: per region, 1: per region and dealer, 2: per region and product.
                        list.Add(ReportSource("XS_PQCount", "select f.pqID,g.pqName," + sums + pq, "group by f.pqID,g.pqName", "order by f.pqID", true,
                            JoinFields(new string[] { "pqName|片区" }, sumFields)));
                        // The dealer name comes from f, the same alias the region filters use.
                        list.Add(ReportSource("XS_PQCountJxs", "select f.pqID,a.jxsID,f.jxsName," + sums + pq, "group by f.pqID,a.jxsID,f.jxsName", "order by f.pqID,a.jxsID", true,
                            JoinFields(new string[] { "jxsName|经销商" }, sumFields)));
                        list.Add(ReportSource("XS_PQCountCp", "select f.pqID,g.pqName,b.cpID,b.cpName," + sums + pq, "group by f.pqID,g.pqName,b.cpID,b.cpName", "order by f.pqID,b.cpID", true,
                            JoinFields(new string[] { "pqName|片区", "cpName|产品名称" }, sumFields)));
                    }
                    break;
                case "XS_CPTypeCount":
                    {
                        // e brings in the product's typeID, and f is also joined so dealer-region
                        // filters work here. t only supplies the type name.
                        string tp = xs + " left join base_cpinfo e on b.cpID=e.cpID left join base_jxsinfo f on a.jxsID=f.jxsID left join base_cptype t on e.typeID=t.typeID where 1=1";
                        list.Add(ReportSource("XS_CPTypeCount", "select e.typeID,t.typeName," + sums + tp, "group by e.typeID,t.typeName", "order by e.typeID", true,
                            JoinFields(new string[] { "typeName|产品类型" }, sumFields)));
                        list.Add(ReportSource("XS_CPTypeCountCp", "select e.typeID,b.cpID,b.cpName," + sums + tp, "group by e.typeID,b.cpID,b.cpName", "order by e.typeID,b.cpID", true,
                            JoinFields(new string[] { "cpName|产品名称" }, sumFields)));
                    }
                    break;
                case "XS_CPXlCount":
                    {
                        // This has the same shape as the product-type query, with x giving the
                        // product series name.
                        string xl = xs + " left join base_cpinfo e on b.cpID=e.cpID left join base_jxsinfo f on a.jxsID=f.jxsID left join base_cpxl x on e.xlID=x.xlID where 1=1";
                        list.Add(ReportSource("XS_CPXlCount", "select e.xlID,x.xlName," + sums + xl, "group by e.xlID,x.xlName", "order by e.xlID", true,
                            JoinFields(new string[] { "xlName|产品系列" }, sumFields)));
                        list.Add(ReportSource("XS_CPXlCountCp", "select e.xlID,b.cpID,b.cpName," + sums + xl, "group by e.xlID,b.cpID,b.cpName", "order by e.xlID,b.cpID", true,
                            JoinFields(new string[] { "cpName|产品名称" }, sumFields)));
                    }
                    break;
                case "XS_XSYCount":
                    {
                        // s supplies the salesperson's name by a.xsyID, and f keeps region filters
                        // usable.
                        string xsy = xs + " left join base_jxsinfo f on a.jxsID=f.jxsID left join base_xsyinfo s on a.xsyID=s.xsyID where 1=1";
                        list.Add(ReportSource("XS_XSYCount", "select a.xsyID,s.xsyName," + sums + xsy, "group by a.xsyID,s.xsyName", "order by a.xsyID", true,
                            JoinFields(new string[] { "xsyName|销售员" }, sumFields)));
                        list.Add(ReportSource("XS_XSYCountCp", "select a.xsyID,s.xsyName,b.cpID,b.cpName," + sums + xsy, "group by a.xsyID,s.xsyName,b.cpID,b.cpName", "order by a.xsyID,b.cpID", true,
                            JoinFields(new string[] { "xsyName|销售员", "cpName|产品名称" }, sumFields)));
                    }
                    break;
                default:
                    // Custom reports (tbID 999) and other names: one source; a real table gives its
                    // rows as a start, and wpfMyReport's 查询 sets the 报表SQL row as its query.
                    list.Add(ReportSource("DataSource1", CheckExistsTable(tbName) ? "select * from " + BracketName(tbName) : "", "", "", false));
                    break;
            }
            return list;
        }

        /// <summary>
        /// 自定义报表的SQL：报表SQL(sys_ReportData1)里这张报表SqlcommandNo为0的一行，连同分组和排序；没有时为null
        /// </summary>
        internal string CustomReportSql(string repName)
        {
            // Only row 0 is read, the row WriteReportFiel stores first.
            DataTable sql = getTable("select d.SqlCommand,d.GroupByText,d.OrderByText from sys_ReportData1 d inner join sys_ReportData r on d.repID=r.repID " +
                "where r.ReportName=@rep and d.SqlcommandNo=0", SqlArg("@rep", repName));
            // The pieces are joined with spaces and trimmed. A row with GroupBy and OrderBy empty
            // gives just its command. null means no row, while an empty stored command gives "".
            return sql.Rows.Count == 0 ? null : (sql.Rows[0][0] + " " + sql.Rows[0][1] + " " + sql.Rows[0][2]).Trim();
        }

        /// <summary>
        /// Returns a new array with first's items, then second's, leaving both inputs unchanged.
        /// </summary>
        private static string[] JoinFields(string[] first, string[] second)
        {
            string[] all = new string[first.Length + second.Length];
            first.CopyTo(all, 0);
            second.CopyTo(all, first.Length);
            return all;
        }

        // The default layout: Page1 with PageHeaderBand1 (txtTitle, txtFind), one header and data
        // band per data source, the maker in the page footer; one SQL database in the dictionary
        // and the bill variables.
        private StiReport BuildReportTemplate(string repName, string title, string maker, List<DefaultReportSource> sources)
        {
            StiReport rep = new StiReport();
            // A new report has its one page already; the windows find it as "Page1".
            StiPage page = rep.Pages[0];
            // The renamed existing page is used, not a new one, so the report has exactly one
            // page.
            page.Name = "Page1";

            StiPageHeaderBand header = new StiPageHeaderBand();
            header.Name = "PageHeaderBand1";
            // A height of 2 report units holds txtTitle at 0 to 1 and txtFind at 1.2 to 1.8.
            header.Height = 2;
            page.Components.Add(header);
            // The title spans the full page width and is centred.
            StiText txtTitle = new StiText(new RectangleD(0, 0, page.Width, 1));
            txtTitle.Name = "txtTitle";
            txtTitle.Text = title ?? "";
            txtTitle.HorAlignment = StiTextHorAlignment.Center;
            header.Components.Add(txtTitle);
            StiText txtFind = new StiText(new RectangleD(0, 1.2, page.Width, 0.6));
            txtFind.Name = "txtFind";
            txtFind.Text = "";
            header.Components.Add(txtFind);

            StiSqlDatabase db = new StiSqlDatabase();
            db.Name = "slhynew";
            // The connection string is stored inside the saved layout, so the .mrt file carries
            // the connection that was current when it was built.
            db.ConnectionString = myConnString();
            rep.Dictionary.Databases.Add(db);

            for (int i = 0; i < sources.Count; i++)
            {
                DefaultReportSource s = sources[i];
                StiSqlSource source = new StiSqlSource();
                source.Name = s.Name;
                // NameInSource ties each SQL source to the database added just above, by its name.
                source.NameInSource = db.Name;
                // Trim drops the trailing spaces left when GroupBy or OrderBy is empty, e.g.
                // "select ... where 1=1" rather than "select ... where 1=1  ".
                source.SqlCommand = (s.Command + " " + s.GroupBy + " " + s.OrderBy).Trim();
                rep.Dictionary.DataSources.Add(source);

                // A source without fields stays in the dictionary for the designer but gets no
                // header or data band.
                if (s.Fields.Length == 0)
                {
                    continue;
                }
                // Columns share the width equally. Five fields each get page.Width / 5, placed at
                // j * w.
                double w = page.Width / s.Fields.Length;
                StiHeaderBand headerBand = new StiHeaderBand();
                // Bands are numbered by source position plus one, so a source skipped for having
                // no fields leaves a gap in the numbering.
                headerBand.Name = "HeaderBand" + (i + 1);
                headerBand.Height = 0.6;
                StiDataBand dataBand = new StiDataBand();
                dataBand.Name = "DataBand" + (i + 1);
                dataBand.Height = 0.6;
                dataBand.DataSourceName = s.Name;
                for (int j = 0; j < s.Fields.Length; j++)
                {
                    // f[1] assumes every entry has a '|'. Each field list in DefaultReportSources
                    // is written that way.
                    string[] f = s.Fields[j].Split('|');
                    StiText caption = new StiText(new RectangleD(j * w, 0, w, 0.6));
                    caption.Name = "Header" + (i + 1) + "_" + f[0];
                    caption.Text = f[1];
                    headerBand.Components.Add(caption);
                    StiText value = new StiText(new RectangleD(j * w, 0, w, 0.6));
                    value.Name = "Data" + (i + 1) + "_" + f[0];
                    // For example, "{XS_Count.cpsl}" prints that field of the current row of the
                    // XS_Count source.
                    value.Text = "{" + s.Name + "." + f[0] + "}";
                    dataBand.Components.Add(value);
                }
                // Each header band is added right before its data band, in source order, after the
                // page header and before the footer.
                page.Components.Add(headerBand);
                page.Components.Add(dataBand);
            }

            StiPageFooterBand footer = new StiPageFooterBand();
            footer.Name = "PageFooterBand1";
            footer.Height = 0.6;
            StiText txtMaker = new StiText(new RectangleD(0, 0, page.Width, 0.6));
            txtMaker.Name = "txtMaker";
            txtMaker.Text = "制表人:" + (maker ?? "");
            footer.Components.Add(txtMaker);
            page.Components.Add(footer);

            // Only the three bill reports get a variable, empty at first, matching the @xsID,
            // @priceID or @zgID their SQL refers to.
            if (repName == "ProductXS")
            {
                rep["@xsID"] = "";
            }
            else if (repName == "priceModify")
            {
                rep["@priceID"] = "";
            }
            else if (repName == "zgModify")
            {
                rep["@zgID"] = "";
            }
            return rep;
        }

        #endregion

        #region 装载数据

        /// <summary>
        /// 装载整张表tbName到表格（表格设置的显示顺序）
        /// </summary>
        public void loadData(C1FlexGrid cfg, string tbName)
        {
            // No filter and the plain settings are used.
            loadData(cfg, tbName, "", false);
        }

        /// <summary>
        /// 装载整张表tbName到表格；ynglbool为真时按关联表设置排列列
        /// </summary>
        public void loadData(C1FlexGrid cfg, string tbName, bool ynglbool)
        {
            // Loads the whole table with no filter, ordering columns by whichever settings pair
            // ynglbool selects.
            loadData(cfg, tbName, "", ynglbool);
        }

        /// <summary>
        /// 按where（带" where "开头）装载tbName到表格
        /// </summary>
        public void loadData(C1FlexGrid cfg, string tbName, string where)
        {
            // Uses the plain settings pair.
            loadData(cfg, tbName, where, false);
        }

        /// <summary>
        /// 按where（带" where "开头，可为空）装载tbName到表格：列按表格设置的显示顺序(showXH)，
        /// 设置里没有的列排在后面；表格的数据源是一张新DataTable的DataView
        /// </summary>
        public void loadData(C1FlexGrid cfg, string tbName, string where, bool ynglbool)
        {
            // The left join keeps columns with no settings and sorts them last, in table order.
            // min(showXH) copes with a field listed twice. With settings a:2 and b:1 and an unset
            // column c, the order is b, a, c.
            DataTable cols = getTable("select c.COLUMN_NAME from INFORMATION_SCHEMA.COLUMNS c left join " +
                "(select d.fName,min(d.showXH) xh from " + SigneDetailName(ynglbool) + " d inner join " + SigneMainName(ynglbool) +
                " m on d.tbID=m.tbID where m.tbName=@tb group by d.fName) s on s.fName=c.COLUMN_NAME " +
                "where c.TABLE_NAME=@tb order by case when s.xh is null then 1 else 0 end,s.xh,c.ORDINAL_POSITION",
                SqlArg("@tb", tbName));
            List<string> names = new List<string>();
            foreach (DataRow r in cols.Rows)
            {
                names.Add(BracketName(r[0].ToString()));
            }
            // When INFORMATION_SCHEMA gives no columns, for example for an unknown table, the
            // query falls back to select *.
            string list = names.Count == 0 ? "*" : string.Join(",", names.ToArray());
            DataTable dt = getTable("select " + list + " from " + BracketName(tbName) + (where ?? ""));
            // The table name matters later, since SaveData takes the table from the bound view,
            // not from this name.
            dt.TableName = tbName;
            foreach (DataColumn dc in dt.Columns)
            {
                // A new row's check box starts unticked, as the windows read it as a bool.
                if (dc.DataType == typeof(bool))
                {
                    dc.DefaultValue = false;
                }
            }
            // Binding the DefaultView is what lets EndGridEdit and SaveData find the rows through
            // ItemsSource. Loading again replaces the table, and edits not yet saved in the old
            // one are lost.
            cfg.ItemsSource = dt.DefaultView;
        }

        #endregion

        #region 保存和删除

        /// <summary>
        /// 保存表格的新增和修改行（同SaveData(cfg, tbName, false, false, false)）
        /// </summary>
        public void SaveData(C1FlexGrid cfg, string tbName)
        {
            // Both checks are skipped because ynAllowNull and ynAllowRepeat are passed as true,
            // the values that switch them off, and no message follows the save.
            SaveData(cfg, tbName, false, false, false);
        }

        /// <summary>
        /// 保存表格的新增行(insert)和修改行(update)，按表的关键字段(getTableFieldName)定位。
        /// ynAllowNull为假时检查设置里不允许为空(fAllowNull)的列，ynAllowRepeat为假时检查设置里唯一(fUnique)的列，
        /// ynShowMessage为真时保存后提示。整批在一个事务里写入，出错时不保存并提示。
        /// </summary>
        public void SaveData(C1FlexGrid cfg, string tbName, bool ynAllowNull, bool ynAllowRepeat, bool ynShowMessage)
        {
            // A grid not bound to a DataView gives null, and nothing is saved or shown.
            DataView view = EndGridEdit(cfg);
            if (view == null)
            {
                return;
            }
            DataTable dt = view.Table;
            // The key comes from the settings or the primary key, and falls back to the first
            // column.
            string key = KeyColumn(tbName, dt);
            HashSet<string> identity = IdentityColumns(tbName);
            // A missing integer key that is not an identity column gets max + 1, as the seed rows
            // of the sys_ tables do (the windows never fill comID, fastID and the like).
            bool generateKey = key.Length > 0 && !identity.Contains(key) && IsIntegerType(dt.Columns[key].DataType);
            // CheckSaveRows runs only when at least one check is wanted. Its flags are the negated
            // allow flags, so ynAllowNull false turns the null check on.
            if ((!ynAllowNull || !ynAllowRepeat) && !CheckSaveRows(cfg, tbName, dt, key, generateKey, identity, !ynAllowNull, !ynAllowRepeat))
            {
                return;
            }
            // A failure is reported inside WriteRows, so only success needs a message here.
            if (WriteRows(tbName, dt, key, identity, generateKey, false) && ynShowMessage)
            {
                TellUser("数据保存成功！");
            }
        }

        /// <summary>
        /// 保存新单据的主表记录：单行主表格第0行的各列插入tbMain。
        /// 设了下拉输入(sys_ComboxInput)的列若填的是显示文本，存入对应的值。
        /// </summary>
        public void SaveDataMainAdd(C1FlexGrid cfgMain, string tbMain)
        {
            // Pending edits are committed first so the value typed into row 0 is in the cell. The
            // guard tests the grid's rows, because the insert reads cells, not the view.
            DataView view = EndGridEdit(cfgMain);
            if (cfgMain.Rows.Count == 0)
            {
                return;
            }
            // Identity columns are left out so the server fills them.
            HashSet<string> identity = IdentityColumns(tbMain);
            // The lookup settings are read once for all columns and passed to ComboValue.
            DataTable combos = getTable("select ComboxFieldName,SelectedValuePath,DisplayMemberPath,SelectedTableName from sys_ComboxInput where tbName=@tb",
                SqlArg("@tb", tbMain));
            List<string> names = new List<string>();
            List<string> marks = new List<string>();
            List<SqlParameter> ps = new List<SqlParameter>();
            // Only the grid's columns are written, in grid order, and an unbound column with no
            // ColumnName is skipped.
            for (int i = 0; i < cfgMain.Columns.Count; i++)
            {
                Column c = cfgMain.Columns[i];
                if (string.IsNullOrEmpty(c.ColumnName) || identity.Contains(c.ColumnName))
                {
                    continue;
                }
                object v = cfgMain[0, i];
                string text = v as string;
                // Non-blank text passes through ComboValue. If the column has a lookup and the
                // text matches a shown value, the stored value replaces it; otherwise the text
                // goes in unchanged.
                if (text != null && text.Trim().Length > 0)
                {
                    v = ComboValue(combos, c.ColumnName, text);
                }
                else if (text != null && c.DataType != typeof(string))
                {
                    // An empty text in a field that is not text is stored as NULL.
                    v = null;
                }
                names.Add(BracketName(c.ColumnName));
                marks.Add("@p" + ps.Count);
                // Parameters are named @p0, @p1 and so on, in step with the names list. FieldParam
                // turns a null into DBNull.
                ps.Add(FieldParam("@p" + ps.Count, v, c.DataType));
            }
            if (names.Count == 0)
            {
                return;
            }
            // The row goes in with its own ExecuteSql call, and a failure is reported there.
            // AcceptChanges below runs only after a successful insert into a view that has a row.
            if (ExecuteSql("insert into " + BracketName(tbMain) + "(" + string.Join(",", names.ToArray()) + ") values (" + string.Join(",", marks.ToArray()) + ")", ps.ToArray())
                && view != null && view.Count > 0)
            {
                // The row is in the table now, so a later SaveData does not insert it again.
                view[0].Row.AcceptChanges();
            }
        }

        /// <summary>
        /// 保存新单据的明细：明细表格的每一行都作为新记录插入tbDetail（标识列不插入，非标识的整数关键字段取新值）
        /// </summary>
        public void SaveDataMainDetailAdd(C1FlexGrid cfgDetail, string tbDetail)
        {
            // Pending edits are committed first, so a row still being typed becomes an Added row
            // and is inserted too.
            DataView view = EndGridEdit(cfgDetail);
            if (view == null)
            {
                return;
            }
            DataTable dt = view.Table;
            string key = KeyColumn(tbDetail, dt);
            HashSet<string> identity = IdentityColumns(tbDetail);
            // allNew is true, so Unchanged and Modified rows are inserted as well. An integer key
            // that is not an identity column gets a new value on every row.
            WriteRows(tbDetail, dt, key, identity, key.Length > 0 && !identity.Contains(key) && IsIntegerType(dt.Columns[key].DataType), true);
        }

        // Writes the rows of dt in one transaction. With allNew every row that is not deleted is
        // inserted, each under a new key when generateKey is set (the rows may be copies of
        // another bill's rows); otherwise added rows are inserted (a missing key gets a new one)
        // and changed rows updated. An error is told, nothing is written and false is given.
        private bool WriteRows(string tbName, DataTable dt, string key, HashSet<string> identity, bool generateKey, bool allNew)
        {
            SqlConnection conn = null;
            SqlTransaction tran = null;
            try
            {
                conn = new SqlConnection(myConnString());
                conn.Open();
                // Every insert and update below uses this one connection and transaction, so a
                // single failing row leaves the table as it was.
                tran = conn.BeginTransaction();
                // 0 means not fetched yet. The maximum is read once, at the first row needing a
                // key, and then counted up in memory. With a table maximum of 40 and dt keys up to
                // 42, the new keys are 43, 44 and so on.
                long nextKey = 0;
                foreach (DataRow row in dt.Rows)
                {
                    // Added rows are always inserted. In allNew mode Unchanged and Modified rows
                    // are inserted too, and deleted rows never are.
                    if (row.RowState == DataRowState.Added || (allNew && row.RowState != DataRowState.Deleted))
                    {
                        // In allNew mode every key is replaced, even a filled one. Otherwise only
                        // an empty (DBNull) key gets a new value.
                        if (generateKey && (allNew || row[key] == DBNull.Value))
                        {
                            if (nextKey == 0)
                            {
                                // In allNew mode dt's keys are about to be replaced, so null keeps
                                // them out of the maximum.
                                nextKey = NextKeyValue(conn, tran, tbName, allNew ? null : dt, key);
                            }
                            // The long is converted to the column's type, such as Int32. A value
                            // too large for it throws, and the batch rolls back.
                            row[key] = Convert.ChangeType(nextKey, dt.Columns[key].DataType, CultureInfo.InvariantCulture);
                            nextKey++;
                        }
                        // For an identity key, InsertRow writes the server's new value back into
                        // the row.
                        InsertRow(conn, tran, tbName, row, identity, key);
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        // A Modified row is updated by the original value of its key.
                        UpdateRow(conn, tran, tbName, row, identity, key);
                    }
                }
                // The commit happens before AcceptChanges, so a failure leaves the rows in their
                // Added and Modified states for another try. Setting tran to null keeps the catch
                // from rolling back a committed transaction.
                tran.Commit();
                tran = null;
                dt.AcceptChanges();
                return true;
            }
            catch (Exception ex)
            {
                // Keys already given to rows in this batch stay in dt after the rollback.
                RollBack(tran);
                TellUser(ex.Message);
                return false;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 删除表格选中行（数据库记录和表格行），再刷新合计行
        /// </summary>
        public void DeleteDate(C1FlexGrid cfg, string tbName)
        {
            // After a successful delete the totals are recomputed with the plain settings.
            if (DeleteSelectedRow(cfg, tbName, "", null))
            {
                LoadTotalRow(cfg, tbName, false);
            }
        }

        /// <summary>
        /// 删除表格选中行；s1、s2在各处都是""，不起作用
        /// </summary>
        public void DeleteDate(C1FlexGrid cfg, string tbName, string s1, string s2)
        {
            // s1 and s2 are not passed on.
            DeleteDate(cfg, tbName);
        }

        /// <summary>
        /// 删除单据明细表格的选中行；数据库里只删属于主表格第0行单据(主表第一列)的记录。
        /// 合计行和主表记录由调用者随后更新。
        /// </summary>
        public void DeleteDateWithMain(C1FlexGrid cfgDetail, C1FlexGrid cfgMain, string tbDetail)
        {
            string mainKey = "";
            object mainValue = null;
            if (cfgMain.Columns.Count > 0 && cfgMain.Rows.Count > 0)
            {
                // The main bill is read from the main grid's first column and its row 0.
                mainKey = cfgMain.Columns[0].ColumnName;
                mainValue = cfgMain[0, 0];
            }
            // DeleteSelectedRow adds the main-key condition only when the detail table has that
            // column and it is not the detail key itself. With xsID, the statement becomes "delete
            // ... where [key]=@key and [xsID]=@main".
            DeleteSelectedRow(cfgDetail, tbDetail, mainKey, mainValue);
        }

        #endregion

        #region 表格设置

        /// <summary>
        /// 按设置的对齐方式(fAlign：左对齐/居中/右对齐)设置各列对齐，第0列除外（各窗口自己设）；
        /// 小数列按设置的位数(fWS)显示
        /// </summary>
        public void TextAlignforWPF(C1FlexGrid cfg, string tbName, bool ynglbool = false)
        {
            // Settings rows are matched by name, ignoring case, and the first row of a name wins.
            Dictionary<string, DataRow> set = SettingsByName(GridSettings(tbName, ynglbool));
            for (int i = 1; i < cfg.Columns.Count; i++)
            {
                Column c = cfg.Columns[i];
                DataRow s;
                // Unbound columns, and columns with no settings row, keep their current alignment
                // and format.
                if (c.ColumnName == null || !set.TryGetValue(c.ColumnName, out s))
                {
                    continue;
                }
                // These are the three words InsertDetail stores. Any other value leaves the
                // alignment unchanged.
                switch (s["fAlign"].ToString().Trim())
                {
                    case "左对齐":
                        c.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    case "居中":
                        c.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                    case "右对齐":
                        c.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                }
                int ws = IntOf(s["fWS"]);
                // Only decimal, double and float columns get a format. Integer columns ignore fWS.
                if (ws > 0 && (c.DataType == typeof(decimal) || c.DataType == typeof(double) || c.DataType == typeof(float)))
                {
                    // With fWS 2 the format is "N2", which shows two decimal places and group
                    // separators.
                    c.Format = "N" + ws.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// 列标题用设置的显示名称(fShowName)，按fShowBool显示或隐藏，按fAllowEdit设只读，再按内容调整列宽
        /// </summary>
        public void getShowChinesAndAutoColWith(string tbName, C1FlexGrid cfg, bool ynglbool = false)
        {
            Dictionary<string, DataRow> set = SettingsByName(GridSettings(tbName, ynglbool));
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                Column c = cfg.Columns[i];
                DataRow s;
                if (c.ColumnName != null && set.TryGetValue(c.ColumnName, out s))
                {
                    // A blank fShowName keeps the grid's current header.
                    string header = s["fShowName"].ToString().Trim();
                    if (header.Length > 0)
                    {
                        c.Header = header;
                    }
                    // A NULL fShowBool shows the column and a NULL fAllowEdit leaves it editable,
                    // since BoolOf's default is true for both.
                    c.Visible = BoolOf(s["fShowBool"], true);
                    c.IsReadOnly = !BoolOf(s["fAllowEdit"], true);
                }
                // Every column is resized, including columns without settings, after its header
                // text is set.
                cfg.AutoSizeColumn(i, 1);
            }
        }

        /// <summary>
        /// 合计行：设置里显示合计行(showTotalRow)时，按TotalList的"显示顺序|方法"（求和、计数、平均值、最大值、最小值）
        /// 对显示的行计算，写入表格的列脚行；否则清空列脚行
        /// </summary>
        public void LoadTotalRow(C1FlexGrid cfg, string tbName, bool ynglbool = false)
        {
            // The grid needs at least one column footer row, because the first one is used.
            Row footer = cfg.ColumnFooterRows[0];
            // The footer is cleared before anything else, so turning totals off or removing an
            // item leaves no old value behind.
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                footer[i] = null;
            }
            if (!ynShowTotalbool(tbName, ynglbool))
            {
                return;
            }
            // With the total row on but no TotalList items, the footer simply stays empty.
            ArrayList items = getTotalList(tbName, ynglbool);
            if (items.Count == 0)
            {
                return;
            }
            DataTable set = GridSettings(tbName, ynglbool);
            foreach (string item in items)
            {
                // "2|求和" splits into "2" and "求和". An item without '|' is skipped.
                string[] parts = item.Split('|');
                if (parts.Length < 2)
                {
                    continue;
                }
                foreach (DataRow s in set.Rows)
                {
                    // showXH is compared as text, so the item's number has to match the stored
                    // number exactly.
                    if (s["showXH"].ToString() != parts[0].Trim())
                    {
                        continue;
                    }
                    // The grid column is found by field name. A column not in the grid ends the
                    // search for this item.
                    Column c = cfg.Columns[s["fName"].ToString().Trim()];
                    if (c == null)
                    {
                        break;
                    }
                    int col = cfg.Columns.IndexOf(c);
                    List<object> values = new List<object>();
                    // Only visible rows count, so rows hidden by a filter are left out of the
                    // total.
                    foreach (Row r in cfg.Rows)
                    {
                        if (r.Visible)
                        {
                            values.Add(r[col]);
                        }
                    }
                    // fWS sets how many decimals an average is rounded to. Sums, counts, maxima
                    // and minima are not rounded.
                    footer[col] = ColumnTotal(parts[1].Trim(), values, IntOf(s["fWS"]));
                    break;
                }
            }
        }

        /// <summary>
        /// 下拉输入：sys_ComboxInput里为tbName设置的列，下拉列表为对应表的显示字段(DisplayMemberPath)的值
        /// </summary>
        public void ShowSelectInputText(C1FlexGrid cfg, string tbName)
        {
            // Only the display path and table are read, because the grid shows and picks display
            // texts, not stored values.
            DataTable combos = getTable("select ComboxFieldName,DisplayMemberPath,SelectedTableName from sys_ComboxInput where tbName=@tb",
                SqlArg("@tb", tbName));
            foreach (DataRow r in combos.Rows)
            {
                Column c = cfg.Columns[r[0].ToString().Trim()];
                string display = r[1].ToString().Trim();
                string table = r[2].ToString().Trim();
                if (c == null || display.Length == 0 || table.Length == 0)
                {
                    continue;
                }
                // NULL display values are left out. Repeated texts are dropped below, keeping the
                // order they come in.
                DataTable dt = getTable("select " + BracketName(display) + " from " + BracketName(table) + " where " + BracketName(display) + " is not null");
                List<string> values = new List<string>();
                foreach (DataRow v in dt.Rows)
                {
                    string text = v[0].ToString();
                    if (!values.Contains(text))
                    {
                        values.Add(text);
                    }
                }
                // The column's cells keep the shown text. SaveDataMainAdd turns such text back
                // into the stored value through ComboValue.
                c.ValueConverter = new ColumnValueConverter(values.ToArray(), false);
            }
        }

        /// <summary>
        /// 拼音简码：按sys_FastInput的设置，用当前行的来源列(getPymColName)的汉字拼音首字母填写简码列(PymColName)
        /// </summary>
        public void SetupChinesPy(C1FlexGrid cfg, string tbName)
        {
            // Only the selected row is updated, and nothing happens when no row is selected.
            int row = cfg.Selection.Row;
            if (row < 0 || row >= cfg.Rows.Count)
            {
                return;
            }
            DataTable fast = getTable("select getPymColName,PymColName from sys_FastInput where tbName=@tb", SqlArg("@tb", tbName));
            foreach (DataRow r in fast.Rows)
            {
                Column source = cfg.Columns[r[0].ToString().Trim()];
                Column target = cfg.Columns[r[1].ToString().Trim()];
                if (source == null || target == null)
                {
                    continue;
                }
                // The source cell's value is read from the selected row. A null or DBNull source
                // leaves the target unchanged.
                object text = cfg[row, cfg.Columns.IndexOf(source)];
                if (text == null || text is DBNull)
                {
                    continue;
                }
                // For example, "Ab-1" gives "AB1": letters are upper-cased, digits kept, and the
                // '-' is dropped.
                string py = PinyinInitials(text.ToString());
                int col = cfg.Columns.IndexOf(target);
                // The cell is written only when the initials differ from what it already holds.
                if (!py.Equals(cfg[row, col]))
                {
                    cfg[row, col] = py;
                }
            }
        }

        /// <summary>
        /// 计算公式：设置了fJSType的列，在每一行按公式（其它列的字段名或显示名，+ - * / 和括号）重新计算
        /// </summary>
        public void Begin_jsgs(string tbName, C1FlexGrid cfg, bool ynglbool = false)
        {
            // The settings come in showXH order, which is the order the formulas are applied in
            // below.
            DataTable set = GridSettings(tbName, ynglbool);
            // Formula names are the field names (fName) and, failing those, the shown names.
            Dictionary<string, int> cols = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            // Field names go in first, so a field name wins over another column's shown name of
            // the same text. Matching ignores case.
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                if (!string.IsNullOrEmpty(cfg.Columns[i].ColumnName) && !cols.ContainsKey(cfg.Columns[i].ColumnName))
                {
                    cols.Add(cfg.Columns[i].ColumnName, i);
                }
            }
            List<DataRow> formulas = new List<DataRow>();
            foreach (DataRow s in set.Rows)
            {
                int i;
                string shown = s["fShowName"].ToString().Trim();
                if (cols.TryGetValue(s["fName"].ToString().Trim(), out i))
                {
                    // A shown name is added only when it is free, so formulas can use either name
                    // without one overwriting the other.
                    if (shown.Length > 0 && !cols.ContainsKey(shown))
                    {
                        cols.Add(shown, i);
                    }
                    // Only formulas whose column is in the grid are kept.
                    if (s["fJSType"].ToString().Trim().Length > 0)
                    {
                        formulas.Add(s);
                    }
                }
            }
            if (formulas.Count == 0)
            {
                return;
            }
            // Every grid row is visited, and the new-row line is skipped by the empty test.
            for (int r = 0; r < cfg.Rows.Count; r++)
            {
                if (RowIsEmpty(cfg, r))
                {
                    // The new-row line (and a row nothing was typed into) is left alone.
                    continue;
                }
                // The lambda captures this copy of the row index, and it is called at once within
                // this iteration.
                int row = r;
                foreach (DataRow f in formulas)
                {
                    decimal result;
                    // An empty or non-numeric cell counts as 0. An unknown name, or a formula that
                    // cannot be read, skips that formula for this row.
                    if (!TryEvaluate(f["fJSType"].ToString(), name =>
                        {
                            int i;
                            return cols.TryGetValue(name, out i) ? (decimal?)CellNumber(cfg[row, i]) : null;
                        }, out result))
                    {
                        continue;
                    }
                    // Formulas run in showXH order and each writes its cell before the next reads
                    // it. So je = sl*dj at showXH 5 can feed hj = je+yf at showXH 6 in the same
                    // row.
                    int col = cols[f["fName"].ToString().Trim()];
                    // A column type FormulaValue does not handle, such as DateTime, gives null and
                    // is not written.
                    object v = FormulaValue(result, cfg.Columns[col].DataType, IntOf(f["fWS"]));
                    // The cell is written only on a change, so an unchanged result does not set
                    // the cell again.
                    if (v != null && !v.Equals(cfg[row, col]))
                    {
                        cfg[row, col] = v;
                    }
                }
            }
        }

        /// <summary>
        /// 提交表格正在编辑的单元格和行，使新增行成为表格数据里的新行（保存前用）
        /// </summary>
        public void getFirtRowUpdate(C1FlexGrid cfg)
        {
            // Edits are committed only; the returned view is not needed here.
            EndGridEdit(cfg);
        }

        #endregion

        #region 过滤条件

        /// <summary>
        /// 表格过滤器的有效条件转成SQL条件，以" where "开头；没有条件时返回""
        /// </summary>
        public string GetFilterSQLText(C1FlexGrid cfg)
        {
            List<string> parts = FilterParts(cfg, true);
            // For example, " where ([cpsl]>=10 and [cpsl]<=20) and [cpName] like N'%a%'". It can
            // be passed straight to loadData or ds as their where argument.
            return parts.Count == 0 ? "" : " where " + string.Join(" and ", parts.ToArray());
        }

        /// <summary>
        /// 表格过滤器的有效条件的文字说明（用列标题），打印表头用；没有条件时返回""
        /// </summary>
        public string GetFilterFindText(C1FlexGrid cfg)
        {
            // Parts are joined by a full-width semicolon, and no filter gives "".
            return string.Join("；", FilterParts(cfg, false).ToArray());
        }

        // The active conditions of the grid's filter, a column's two joined by and / or: as SQL
        // (FilterSql) or as words with the column header (FilterText).
        private static List<string> FilterParts(C1FlexGrid cfg, bool sql)
        {
            List<string> parts = new List<string>();
            // A grid without a filter service gives no conditions.
            C1FlexGridFilter filter = C1FlexGridFilterService.GetFlexGridFilter(cfg);
            if (filter == null)
            {
                return parts;
            }
            foreach (ColumnFilter cf in filter.ColumnFilters)
            {
                // Only active column filters that belong to a column are used.
                if (!cf.IsActive || cf.Column == null)
                {
                    continue;
                }
                Column c = cf.Column;
                // The text form falls back to the field name when the column has no header.
                string header = string.IsNullOrEmpty(c.Header) ? c.ColumnName : c.Header;
                // Each of the two conditions is turned into text on its own, and either can be
                // null when inactive or unusable.
                string c1 = sql ? FilterSql(c.ColumnName, c.DataType, cf.ConditionFilter.Condition1) : FilterText(header, c.DataType, cf.ConditionFilter.Condition1);
                string c2 = sql ? FilterSql(c.ColumnName, c.DataType, cf.ConditionFilter.Condition2) : FilterText(header, c.DataType, cf.ConditionFilter.Condition2);
                string join = cf.ConditionFilter.AndConditions ? (sql ? " and " : " 并且 ") : (sql ? " or " : " 或者 ");
                // A column whose conditions both turned out null adds nothing.
                string part = JoinConditions(c1, c2, join, sql);
                if (part != null)
                {
                    parts.Add(part);
                }
            }
            return parts;
        }

        #endregion

        #region 内部处理

        // The settings rows of tbName in showXH order, from the _Relation pair when ynglbool is set.
        private DataTable GridSettings(string tbName, bool ynglbool)
        {
            // This one query feeds every settings-driven grid member here, and its column list is
            // what they read by name.
            return getTable("select d.showXH,d.fName,d.fShowName,d.fDataType,d.fWS,d.fJSType,d.fShowBool,d.fAlign,d.fAllowNull,d.fUnique,d.fAllowEdit,d.TotalWay from " +
                SigneDetailName(ynglbool) + " d inner join " + SigneMainName(ynglbool) + " m on d.tbID=m.tbID where m.tbName=@tb order by d.showXH",
                SqlArg("@tb", tbName));
        }

        // The settings rows by field name (the first row of a name wins).
        private static Dictionary<string, DataRow> SettingsByName(DataTable set)
        {
            // Names are compared ignoring case, so "XSID" in the settings matches grid column
            // "xsID".
            Dictionary<string, DataRow> byName = new Dictionary<string, DataRow>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow s in set.Rows)
            {
                string name = s["fName"].ToString().Trim();
                if (name.Length > 0 && !byName.ContainsKey(name))
                {
                    byName.Add(name, s);
                }
            }
            return byName;
        }

        // Commits the grid's pending cell and row edits; the bound DataView, or null.
        private static DataView EndGridEdit(C1FlexGrid cfg)
        {
            // This commits the cell editor's value to the row before the rows are ended.
            cfg.FinishEditing();
            DataView view = cfg.ItemsSource as DataView;
            if (view != null)
            {
                // The rows are copied to a list first, so the loop does not walk the view while
                // EndEdit changes it.
                List<DataRowView> rows = new List<DataRowView>();
                foreach (DataRowView drv in view)
                {
                    rows.Add(drv);
                }
                foreach (DataRowView drv in rows)
                {
                    // IsNew is the row being added through the grid. EndEdit makes it an Added row
                    // of the table, and IsEdit rows become Modified.
                    if (drv.IsNew || drv.IsEdit)
                    {
                        drv.EndEdit();
                    }
                }
            }
            return view;
        }

        // The key column of tbName as named in dt; the first column when the key is not there.
        private string KeyColumn(string tbName, DataTable dt)
        {
            // The key is taken from the settings or the primary key, then looked up in dt.
            string key = getTableFieldName(tbName).Trim();
            if (key.Length > 0 && dt.Columns.Contains(key))
            {
                // DataColumnCollection.Contains ignores case, so the name is returned with dt's
                // own casing. "XSID" in the settings gives "xsID".
                return dt.Columns[key].ColumnName;
            }
            // With no usable key the first column serves as the key, and only an empty table gives
            // "".
            return dt.Columns.Count > 0 ? dt.Columns[0].ColumnName : "";
        }

        // The identity columns of tbName; they are never inserted or updated.
        private HashSet<string> IdentityColumns(string tbName)
        {
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // QUOTENAME(@tb) resolves the name in the default schema. A table with no identity
            // column gives an empty set.
            DataTable dt = getTable("select name from sys.columns where object_id=OBJECT_ID(QUOTENAME(@tb)) and is_identity=1", SqlArg("@tb", tbName));
            foreach (DataRow r in dt.Rows)
            {
                names.Add(r[0].ToString());
            }
            return names;
        }

        private static bool IsIntegerType(Type t)
        {
            // Only these four types count as integer keys. Decimal keys are never generated.
            return t == typeof(int) || t == typeof(long) || t == typeof(short) || t == typeof(byte);
        }

        // The next free value of an integer key: above the table's maximum and, when given, above
        // the keys already in dt.
        private static long NextKeyValue(SqlConnection conn, SqlTransaction tran, string tbName, DataTable dt, string key)
        {
            long max = 0;
            // The maximum is read inside the save's transaction. An empty table gives 0, so the
            // first key is 1.
            using (SqlCommand comm = new SqlCommand("select isnull(max(" + BracketName(key) + "),0) from " + BracketName(tbName), conn, tran))
            {
                max = Convert.ToInt64(comm.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
            // The keys of dt's rows not yet saved also count. With a table maximum of 10 and an
            // Added row keyed 12, the next key is 13.
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (row.RowState != DataRowState.Deleted && row[key] != DBNull.Value)
                    {
                        max = Math.Max(max, Convert.ToInt64(row[key], CultureInfo.InvariantCulture));
                    }
                }
            }
            // For example, a maximum of 40 gives 41.
            return max + 1;
        }

        // Inserts one row, all fields but the identity ones; an identity key gets its new value.
        private static void InsertRow(SqlConnection conn, SqlTransaction tran, string tbName, DataRow row, HashSet<string> identity, string key)
        {
            List<string> names = new List<string>();
            List<string> marks = new List<string>();
            using (SqlCommand comm = new SqlCommand("", conn, tran))
            {
                foreach (DataColumn dc in row.Table.Columns)
                {
                    if (identity.Contains(dc.ColumnName))
                    {
                        continue;
                    }
                    // Parameter names follow the count, @p0, @p1 and so on, in step with the
                    // column list.
                    string mark = "@p" + comm.Parameters.Count;
                    names.Add(BracketName(dc.ColumnName));
                    marks.Add(mark);
                    comm.Parameters.Add(FieldParam(mark, row[dc], dc.DataType));
                }
                // A table whose only column is the identity column is inserted with default
                // values.
                string sql = names.Count == 0 ? "insert into " + BracketName(tbName) + " default values"
                    : "insert into " + BracketName(tbName) + "(" + string.Join(",", names.ToArray()) + ") values (" + string.Join(",", marks.ToArray()) + ")";
                // For an identity key, SCOPE_IDENTITY in the same batch gives the value this
                // insert created.
                if (key.Length > 0 && identity.Contains(key))
                {
                    comm.CommandText = sql + ";select SCOPE_IDENTITY()";
                    object id = comm.ExecuteScalar();
                    if (id != null && id != DBNull.Value)
                    {
                        // SCOPE_IDENTITY is numeric, so it is converted to the key column's type.
                        // The grid row then shows its new key, and later updates find the record.
                        row[key] = Convert.ChangeType(id, row.Table.Columns[key].DataType, CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    comm.CommandText = sql;
                    comm.ExecuteNonQuery();
                }
            }
        }

        // Updates one row by the original value of its key; identity fields are not set.
        private static void UpdateRow(SqlConnection conn, SqlTransaction tran, string tbName, DataRow row, HashSet<string> identity, string key)
        {
            // Every non-identity column is written, changed or not.
            List<string> sets = new List<string>();
            using (SqlCommand comm = new SqlCommand("", conn, tran))
            {
                foreach (DataColumn dc in row.Table.Columns)
                {
                    if (identity.Contains(dc.ColumnName))
                    {
                        continue;
                    }
                    string mark = "@p" + comm.Parameters.Count;
                    sets.Add(BracketName(dc.ColumnName) + "=" + mark);
                    comm.Parameters.Add(FieldParam(mark, row[dc], dc.DataType));
                }
                // Without a key, no update is sent and the row's edits are not written.
                if (sets.Count == 0 || key.Length == 0)
                {
                    return;
                }
                // The original key finds the stored record even when the key was edited. A key
                // changed from 5 to 6 gives "set [id]=6 ... where [id]=5".
                comm.Parameters.Add(FieldParam("@key", row[key, DataRowVersion.Original], row.Table.Columns[key].DataType));
                comm.CommandText = "update " + BracketName(tbName) + " set " + string.Join(",", sets.ToArray()) + " where " + BracketName(key) + "=@key";
                comm.ExecuteNonQuery();
            }
        }

        // Undoes a failed batch; a transaction the server has already ended is left as it is.
        private static void RollBack(SqlTransaction tran)
        {
            if (tran == null)
            {
                return;
            }
            try
            {
                // A rollback is attempted only when a transaction was started.
                tran.Rollback();
            }
            catch (InvalidOperationException)
            {
            }
        }

        // A field value as a parameter; a binary field keeps its type when the value is NULL.
        private static SqlParameter FieldParam(string name, object value, Type type)
        {
            SqlParameter p = new SqlParameter(name, value ?? DBNull.Value);
            if (type == typeof(byte[]))
            {
                p.SqlDbType = SqlDbType.VarBinary;
                // Size -1 makes the parameter varbinary(max), so a NULL image still goes to the
                // server as a binary type.
                p.Size = -1;
            }
            return p;
        }

        // The fAllowNull and fUnique checks of SaveData over the added and changed rows; the first
        // failure is told and gives false.
        private bool CheckSaveRows(C1FlexGrid cfg, string tbName, DataTable dt, string key, bool generateKey, HashSet<string> identity, bool checkNull, bool checkUnique)
        {
            // SaveData has no ynglbool: the relation settings are used when the table has them,
            // as getTableFieldName does.
            DataTable set = GridSettings(tbName, true);
            // SaveData has no ynglbool, so it uses the plain settings when the table has no
            // relation settings.
            if (set.Rows.Count == 0)
            {
                set = GridSettings(tbName, false);
            }
            foreach (DataRow s in set.Rows)
            {
                string name = s["fName"].ToString().Trim();
                // Settings for columns the grid data does not have, and for identity columns, are
                // skipped.
                if (!dt.Columns.Contains(name) || identity.Contains(name))
                {
                    continue;
                }
                Column gc = cfg.Columns[dt.Columns[name].ColumnName];
                // Messages name the column by its grid header when there is one, and by the field
                // name otherwise.
                string header = gc != null && !string.IsNullOrEmpty(gc.Header) ? gc.Header : name;
                // A key that WriteRows will fill may be empty now, so the null check leaves it
                // alone.
                bool keyFilledOnSave = generateKey && string.Equals(name, key, StringComparison.OrdinalIgnoreCase);
                if (checkNull && !BoolOf(s["fAllowNull"], true) && !keyFilledOnSave)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Only Added and Modified rows are checked. DBNull and whitespace count as
                        // empty, while Unchanged rows with blanks pass.
                        if ((row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified) && row[name].ToString().Trim().Length == 0)
                        {
                            TellUser("【" + header + "】不允许为空，请录入后继续！");
                            return false;
                        }
                    }
                }
                if (checkUnique && BoolOf(s["fUnique"], false))
                {
                    // The first pass looks within the grid, over every row not deleted. Case is
                    // ignored, so "a01" and "A01" clash.
                    HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (DataRow row in dt.Rows)
                    {
                        if (row.RowState == DataRowState.Deleted)
                        {
                            continue;
                        }
                        string v = row[name].ToString().Trim();
                        if (v.Length > 0 && !seen.Add(v))
                        {
                            TellUser("【" + header + "】的内容“" + v + "”重复，请修改后继续！");
                            return false;
                        }
                    }
                    // The second pass asks the database, but only for Added rows and for Modified
                    // rows whose value changed. This covers records the grid did not load.
                    foreach (DataRow row in dt.Rows)
                    {
                        bool added = row.RowState == DataRowState.Added;
                        if (!added && !(row.RowState == DataRowState.Modified && !row[name].Equals(row[name, DataRowVersion.Original])))
                        {
                            continue;
                        }
                        if (row[name].ToString().Trim().Length == 0)
                        {
                            continue;
                        }
                        // Rows of the table that this grid did not load.
                        string sql = "select count(*) from " + BracketName(tbName) + " where " + BracketName(name) + "=@v";
                        List<SqlParameter> ps = new List<SqlParameter>();
                        ps.Add(FieldParam("@v", row[name], dt.Columns[name].DataType));
                        // A Modified row leaves out its own stored record by its original key. An
                        // Added row has no stored record yet.
                        if (!added && key.Length > 0)
                        {
                            sql += " and " + BracketName(key) + "<>@key";
                            ps.Add(FieldParam("@key", row[key, DataRowVersion.Original], dt.Columns[key].DataType));
                        }
                        DataTable n = getTable(sql, ps.ToArray());
                        if (n.Rows.Count > 0 && Convert.ToInt32(n.Rows[0][0], CultureInfo.InvariantCulture) > 0)
                        {
                            TellUser("【" + header + "】的内容“" + row[name] + "”已经存在，不能重复，请修改后继续！");
                            // The first clash stops the save, and nothing is written.
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        // The stored value for a lookup column's shown text (sys_ComboxInput); the text itself when
        // the column has no lookup or the text is not found.
        private object ComboValue(DataTable combos, string column, string text)
        {
            foreach (DataRow r in combos.Rows)
            {
                string valuePath = r[1].ToString().Trim();
                string displayPath = r[2].ToString().Trim();
                string table = r[3].ToString().Trim();
                // Settings rows for other columns, and rows with an incomplete lookup, are passed
                // over.
                if (!string.Equals(r[0].ToString().Trim(), column, StringComparison.OrdinalIgnoreCase)
                    || valuePath.Length == 0 || displayPath.Length == 0 || table.Length == 0)
                {
                    continue;
                }
                // top 1 takes one value when several rows share the same display text.
                DataTable dt = getTable("select top 1 " + BracketName(valuePath) + " from " + BracketName(table) + " where " + BracketName(displayPath) + "=@t",
                    SqlArg("@t", text));
                if (dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value)
                {
                    return dt.Rows[0][0];
                }
            }
            // If no lookup row matches, the text is stored as typed.
            return text;
        }

        // Deletes the selected grid row from the database (limited to mainKey = mainValue when the
        // table has that column) and from the grid; a row not yet saved is only taken off the grid.
        private bool DeleteSelectedRow(C1FlexGrid cfg, string tbName, string mainKey, object mainValue)
        {
            DataView view = EndGridEdit(cfg);
            // The grid's row index is used as the view index, so the two must line up, with no
            // extra rows above the data.
            int r = cfg.Selection.Row;
            if (view == null || r < 0 || r >= view.Count)
            {
                return false;
            }
            DataRow row = view[r].Row;
            // A row never saved (Added) has no record to delete and is only removed from the grid.
            if (row.RowState != DataRowState.Added)
            {
                string key = KeyColumn(tbName, row.Table);
                if (key.Length == 0)
                {
                    return false;
                }
                List<SqlParameter> ps = new List<SqlParameter>();
                string sql = "delete from " + BracketName(tbName) + " where " + BracketName(key) + "=@key";
                // The original key is used, so an edited key still finds the stored record.
                ps.Add(FieldParam("@key", row[key, DataRowVersion.Original], row.Table.Columns[key].DataType));
                // The main-bill condition is added only when the detail table has that column and
                // it is not the key itself.
                if (mainKey.Length > 0 && mainValue != null && row.Table.Columns.Contains(mainKey)
                    && !string.Equals(mainKey, key, StringComparison.OrdinalIgnoreCase))
                {
                    sql += " and " + BracketName(mainKey) + "=@main";
                    ps.Add(SqlArg("@main", mainValue));
                }
                // If the delete fails, the row stays in the grid and false is returned, so no
                // totals are recomputed.
                if (!ExecuteSql(sql, ps.ToArray()))
                {
                    return false;
                }
            }
            // Delete removes an Added row outright. For a saved row it marks it Deleted, and
            // AcceptChanges then removes it, so a later SaveData does not touch it again.
            row.Delete();
            if (row.RowState == DataRowState.Deleted)
            {
                row.AcceptChanges();
            }
            return true;
        }

        private static void TellUser(string text)
        {
            MessageBox.Show(text, "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private static int IntOf(object v)
        {
            int n;
            // Only integer text counts. "2.0" gives 0, as do null and DBNull.
            return v != null && v != DBNull.Value && int.TryParse(v.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
        }

        private static bool BoolOf(object v, bool empty)
        {
            // Booleans and "True"/"False" text convert directly. A null or DBNull value gives the
            // caller's default.
            return v == null || v == DBNull.Value ? empty : Convert.ToBoolean(v, CultureInfo.InvariantCulture);
        }

        private static bool RowIsEmpty(C1FlexGrid cfg, int row)
        {
            for (int i = 0; i < cfg.Columns.Count; i++)
            {
                object v = cfg[row, i];
                // A cell holding false or 0 counts as filled, since its text is not empty.
                if (v != null && v.ToString().Length > 0)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region 计算规则

        // Pinyin initials of a text: a GB2312 level-1 character (sorted by pinyin) gives the upper
        // case letter of its code range; ASCII letters and digits are kept (letters in upper case);
        // anything else is left out. "张三abc1" gives "ZSABC1".
        internal static string PinyinInitials(string text)
        {
            // First codes (high byte * 256 + low byte) of the initials A..Z; I, U and V start no
            // syllable and share the next start.
            int[] starts = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 48119, 49062, 49324, 49896,
                50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52698, 52698, 52980, 53689, 54481 };
            // This is the upper bound of the code range. A higher code gives no letter.
            const int end = 55289;
            Encoding gb = Encoding.GetEncoding("GB2312");
            StringBuilder sb = new StringBuilder();
            foreach (char ch in text)
            {
                // ASCII is handled without the encoding. Punctuation and spaces are dropped.
                if (ch < 128)
                {
                    if (char.IsLetterOrDigit(ch))
                    {
                        sb.Append(char.ToUpperInvariant(ch));
                    }
                    continue;
                }
                byte[] b = gb.GetBytes(ch.ToString());
                // A character GB2312 cannot encode comes out as a single replacement byte and is
                // skipped.
                if (b.Length != 2)
                {
                    continue;
                }
                // The two bytes become one number, high byte times 256 plus low byte, to compare
                // with starts.
                int code = b[0] * 256 + b[1];
                if (code < starts[0] || code > end)
                {
                    continue;
                }
                for (int i = starts.Length - 1; i >= 0; i--)
                {
                    if (code >= starts[i])
                    {
                        sb.Append((char)('A' + i));
                        break;
                    }
                }
            }
            return sb.ToString();
        }

        // The total of a column's shown values by its TotalWay: 求和 (sum), 计数 (count of filled
        // cells), 平均值 (average, rounded to digits or 2), 最大值, 最小值; null for another way or
        // when no value is a number.
        internal static object ColumnTotal(string way, List<object> values, int digits)
        {
            // A count counts every non-blank cell, numeric or not, and it is checked before any
            // parsing.
            if (way == "计数")
            {
                int count = 0;
                foreach (object v in values)
                {
                    if (v != null && v.ToString().Trim().Length > 0)
                    {
                        count++;
                    }
                }
                return count;
            }
            List<decimal> numbers = new List<decimal>();
            foreach (object v in values)
            {
                decimal d;
                if (TryNumber(v, out d))
                {
                    numbers.Add(d);
                }
            }
            // A sum with no numbers gives 0, not null, because this test comes before the empty
            // check.
            if (way == "求和")
            {
                decimal sum = 0;
                foreach (decimal d in numbers)
                {
                    sum += d;
                }
                return sum;
            }
            if (numbers.Count == 0)
            {
                return null;
            }
            switch (way)
            {
                case "平均值":
                    decimal all = 0;
                    foreach (decimal d in numbers)
                    {
                        all += d;
                    }
                    // For example, 1, 2 and 2 with fWS 0 give 5/3 rounded to 2 places, 1.67.
                    // Midpoints round away from zero.
                    return Math.Round(all / numbers.Count, digits > 0 ? digits : 2, MidpointRounding.AwayFromZero);
                case "最大值":
                    return numbers.Max();
                case "最小值":
                    return numbers.Min();
                default:
                    return null;
            }
        }

        // A cell value as a number: numeric values, and texts in the current or the invariant culture.
        private static bool TryNumber(object v, out decimal d)
        {
            d = 0;
            // bool and DateTime are IConvertible, but they are excluded so a check box or a date
            // never counts as a number.
            if (v == null || v == DBNull.Value || v is bool || v is DateTime)
            {
                return false;
            }
            string s = v as string;
            if (s == null)
            {
                IConvertible c = v as IConvertible;
                if (c == null)
                {
                    return false;
                }
                try
                {
                    // Other numeric types convert directly. A value that cannot convert counts as
                    // no number.
                    d = c.ToDecimal(CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // The current culture comes first, so "1,5" reads as 1.5 where a comma is the decimal
            // mark. Invariant parsing still accepts "1.5". NumberStyles.Number allows group
            // separators and a sign.
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out d)
                || decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d);
        }

        // A cell as a formula operand: an empty cell or a text that is not a number counts as 0.
        private static decimal CellNumber(object v)
        {
            decimal d;
            // This is why an empty cell in a formula gives 0 rather than skipping it.
            return TryNumber(v, out d) ? d : 0;
        }

        // A formula result as a value of the column's type: decimals rounded to fWS places, floating
        // types to fWS places when it is set, integers to whole numbers; null for other types.
        private static object FormulaValue(decimal v, Type type, int ws)
        {
            if (type == typeof(decimal))
            {
                // The places are held between 0 and 28, decimal's limit. For example, 2.345 with
                // fWS 2 gives 2.35.
                return Math.Round(v, Math.Max(0, Math.Min(ws, 28)), MidpointRounding.AwayFromZero);
            }
            if (type == typeof(double) || type == typeof(float))
            {
                if (ws > 0)
                {
                    v = Math.Round(v, Math.Min(ws, 28), MidpointRounding.AwayFromZero);
                }
                // double and float are rounded only when fWS is set, then cast.
                return type == typeof(double) ? (object)(double)v : (object)(float)v;
            }
            if (IsIntegerType(type))
            {
                // Integers round half away from zero, so 2.5 gives 3. A value out of the type's
                // range makes ChangeType throw.
                return Convert.ChangeType(Math.Round(v, 0, MidpointRounding.AwayFromZero), type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(string))
            {
                // A text column gets the invariant number text, such as "12.5".
                return v.ToString(CultureInfo.InvariantCulture);
            }
            return null;
        }

        // Evaluates a formula such as "cpsl*cpPrice", "=[数量]*(单价-折扣)/100": numbers, names
        // (plain or in [ ]), + - * /, unary signs and parentheses; full-width signs and brackets
        // are read as their ASCII forms. value gives a name's number, or null for an unknown name.
        // Division by zero gives 0. False when the formula cannot be read.
        internal static bool TryEvaluate(string formula, Func<string, decimal?> value, out decimal result)
        {
            result = 0;
            // Full-width brackets and signs are turned into ASCII first, so the parser only deals
            // with ASCII operators.
            string f = (formula ?? "").Trim()
                .Replace('（', '(').Replace('）', ')').Replace('＋', '+').Replace('－', '-')
                .Replace('×', '*').Replace('＊', '*').Replace('÷', '/').Replace('／', '/')
                .Replace('【', '[').Replace('】', ']');
            // A leading '=' is allowed, as in spreadsheet formulas.
            if (f.StartsWith("=", StringComparison.Ordinal))
            {
                f = f.Substring(1);
            }
            int pos = 0;
            try
            {
                decimal v;
                if (!ParseSum(f, ref pos, value, out v))
                {
                    return false;
                }
                SkipSpaces(f, ref pos);
                // Text left after a full expression makes the formula unreadable. "a b" stops
                // after "a" and fails.
                if (pos != f.Length)
                {
                    return false;
                }
                result = v;
                return true;
            }
            catch (OverflowException)
            {
                // decimal arithmetic throws OverflowException past its range, and such a formula
                // counts as unreadable.
                return false;
            }
        }

        /// <summary>
        /// Sums are the lowest level, over products, so "2+3*4" gives 14. The loop applies
        /// operators left to right, so "10-2-3" gives 5.
        /// </summary>
        private static bool ParseSum(string f, ref int pos, Func<string, decimal?> value, out decimal v)
        {
            if (!ParseProduct(f, ref pos, value, out v))
            {
                return false;
            }
            while (true)
            {
                SkipSpaces(f, ref pos);
                if (pos >= f.Length || (f[pos] != '+' && f[pos] != '-'))
                {
                    return true;
                }
                char op = f[pos++];
                decimal r;
                if (!ParseProduct(f, ref pos, value, out r))
                {
                    return false;
                }
                v = op == '+' ? v + r : v - r;
            }
        }

        /// <summary>
        /// Products are parsed above factors and left to right, so "8/4/2" gives 1.
        /// </summary>
        private static bool ParseProduct(string f, ref int pos, Func<string, decimal?> value, out decimal v)
        {
            if (!ParseFactor(f, ref pos, value, out v))
            {
                return false;
            }
            while (true)
            {
                SkipSpaces(f, ref pos);
                if (pos >= f.Length || (f[pos] != '*' && f[pos] != '/'))
                {
                    return true;
                }
                char op = f[pos++];
                decimal r;
                if (!ParseFactor(f, ref pos, value, out r))
                {
                    return false;
                }
                // A zero divisor gives 0 instead of throwing. "je/sl" with sl 0 gives 0.
                v = op == '*' ? v * r : (r == 0 ? 0 : v / r);
            }
        }

        private static bool ParseFactor(string f, ref int pos, Func<string, decimal?> value, out decimal v)
        {
            v = 0;
            SkipSpaces(f, ref pos);
            if (pos >= f.Length)
            {
                return false;
            }
            char ch = f[pos];
            // Unary signs nest, so "--2" gives 2 and "-(a+b)" negates the sum.
            if (ch == '+' || ch == '-')
            {
                pos++;
                if (!ParseFactor(f, ref pos, value, out v))
                {
                    return false;
                }
                v = ch == '-' ? -v : v;
                return true;
            }
            if (ch == '(')
            {
                pos++;
                // A parenthesised part starts again from the sum level, so it can hold any
                // expression.
                if (!ParseSum(f, ref pos, value, out v))
                {
                    return false;
                }
                SkipSpaces(f, ref pos);
                if (pos >= f.Length || f[pos] != ')')
                {
                    return false;
                }
                pos++;
                return true;
            }
            if (char.IsDigit(ch) || ch == '.')
            {
                int start = pos;
                while (pos < f.Length && (char.IsDigit(f[pos]) || f[pos] == '.'))
                {
                    pos++;
                }
                // A run of digits and dots is parsed whole, so "1.2.3" fails rather than
                // splitting.
                return decimal.TryParse(f.Substring(start, pos - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out v);
            }
            string name;
            if (ch == '[')
            {
                int close = f.IndexOf(']', pos + 1);
                if (close < 0)
                {
                    return false;
                }
                // Bracketed names may contain spaces and operators and are trimmed, as in "[单 价]".
                name = f.Substring(pos + 1, close - pos - 1).Trim();
                pos = close + 1;
            }
            else if (char.IsLetter(ch) || ch == '_')
            {
                int start = pos;
                while (pos < f.Length && (char.IsLetterOrDigit(f[pos]) || f[pos] == '_'))
                {
                    pos++;
                }
                name = f.Substring(start, pos - start);
            }
            else
            {
                return false;
            }
            // The caller maps the name to a number. null ends the parse with false.
            decimal? n = value(name);
            if (n == null)
            {
                return false;
            }
            v = n.Value;
            return true;
        }

        private static void SkipSpaces(string f, ref int pos)
        {
            while (pos < f.Length && char.IsWhiteSpace(f[pos]))
            {
                pos++;
            }
        }

        // One filter condition as SQL over the column, or null when it is not active or its value
        // does not fit the column's type (the grid leaves such a condition out as well).
        internal static string FilterSql(string column, Type type, Condition c)
        {
            if (c == null || !c.IsActive)
            {
                return null;
            }
            // A column that is not text or char is converted to nvarchar before LIKE, so Contains
            // works on numbers and dates too.
            string name = BracketName(column);
            TypeCode code = Type.GetTypeCode(type ?? typeof(string));
            if (c.Operator == ConditionOperator.Contains)
            {
                StringBuilder pattern = new StringBuilder();
                foreach (char ch in c.Parameter.ToString())
                {
                    // Wildcards and '[' are wrapped in brackets so they match themselves. "50%"
                    // gives like N'%50[%]%'. Quotes are doubled.
                    if (ch == '[' || ch == '%' || ch == '_')
                    {
                        pattern.Append('[').Append(ch).Append(']');
                    }
                    else if (ch == '\'')
                    {
                        pattern.Append("''");
                    }
                    else
                    {
                        pattern.Append(ch);
                    }
                }
                if (code != TypeCode.String && code != TypeCode.Char)
                {
                    name = "convert(nvarchar(4000)," + name + ")";
                }
                return name + " like N'%" + pattern + "%'";
            }
            // Other operators first convert the parameter to the column's type. If it cannot be
            // converted, the condition is dropped.
            object v = FilterValue(c.Parameter, type);
            if (v == null)
            {
                return null;
            }
            string literal;
            switch (code)
            {
                case TypeCode.DateTime:
                    // Dates use a fixed "yyyy-MM-dd HH:mm:ss" format, whatever the user's culture.
                    literal = "'" + ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
                    break;
                case TypeCode.Boolean:
                    literal = (bool)v ? "1" : "0";
                    break;
                case TypeCode.String:
                case TypeCode.Char:
                case TypeCode.Object:
                    // Text is quoted with N and quotes doubled. An Object-typed column is compared
                    // as nvarchar.
                    literal = "N'" + v.ToString().Replace("'", "''") + "'";
                    if (code == TypeCode.Object)
                    {
                        name = "convert(nvarchar(4000)," + name + ")";
                    }
                    break;
                default:
                    // Numbers use invariant text, and double and float use "R" so the literal
                    // round-trips. A decimal 12.5 gives "[cpPrice]>=12.5".
                    literal = ((IFormattable)v).ToString(v is double || v is float ? "R" : null, CultureInfo.InvariantCulture);
                    break;
            }
            // Index 0 of OperatorText is the SQL form.
            return name + OperatorText(c.Operator)[0] + literal;
        }

        // One filter condition as text for the print header, e.g. "单价大于等于12.5"; null as FilterSql.
        private static string FilterText(string header, Type type, Condition c)
        {
            if (c == null || !c.IsActive)
            {
                return null;
            }
            if (c.Operator == ConditionOperator.Contains)
            {
                // Contains shows the raw parameter in quotation marks, such as 名称包含“a”.
                return header + "包含“" + c.Parameter + "”";
            }
            object v = FilterValue(c.Parameter, type);
            if (v == null)
            {
                return null;
            }
            string text;
            if (v is DateTime)
            {
                text = ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            else if (v is bool)
            {
                // Booleans read 是 or 否, and other values use the current culture.
                text = (bool)v ? "是" : "否";
            }
            else
            {
                text = Convert.ToString(v, CultureInfo.CurrentCulture);
            }
            // Index 1 of OperatorText is the word form, e.g. "单价大于等于12.5".
            return header + OperatorText(c.Operator)[1] + text;
        }

        // A filter parameter as a value of the column's type (a text is read in the current
        // culture, as the grid reads it); null when it does not fit.
        private static object FilterValue(object p, Type type)
        {
            string text = p as string;
            try
            {
                // A parameter that is text is read in the current culture, and other values in the
                // invariant culture.
                switch (Type.GetTypeCode(type ?? typeof(string)))
                {
                    case TypeCode.String:
                    case TypeCode.Char:
                    case TypeCode.Object:
                        return Convert.ToString(p, CultureInfo.CurrentCulture);
                    case TypeCode.DateTime:
                        return text != null ? DateTime.Parse(text, CultureInfo.CurrentCulture) : Convert.ToDateTime(p, CultureInfo.InvariantCulture);
                    case TypeCode.Boolean:
                        // Booleans accept "True" or "false" in any case, after trimming.
                        return text != null ? bool.Parse(text.Trim()) : Convert.ToBoolean(p, CultureInfo.InvariantCulture);
                    default:
                        // Numeric types go through ChangeType. "abc" for an int column throws
                        // FormatException and gives null.
                        return Convert.ChangeType(p, type, text != null ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }

        // A comparison as SQL and in words; Equals (and any other) is "=", 等于.
        private static string[] OperatorText(ConditionOperator op)
        {
            // Each pair holds the SQL form first and the word form second.
            switch (op)
            {
                case ConditionOperator.NotEquals:
                    return new string[] { "<>", "不等于" };
                case ConditionOperator.GreaterThan:
                    return new string[] { ">", "大于" };
                case ConditionOperator.GreaterThanOrEqualTo:
                    return new string[] { ">=", "大于等于" };
                case ConditionOperator.LessThan:
                    return new string[] { "<", "小于" };
                case ConditionOperator.LessThanOrEqualTo:
                    return new string[] { "<=", "小于等于" };
                default:
                    return new string[] { "=", "等于" };
            }
        }

        // The two conditions of a column joined by and / or (in parentheses for SQL); one alone
        // stands as it is; null when neither is set.
        private static string JoinConditions(string c1, string c2, string join, bool brackets)
        {
            if (c1 != null && c2 != null)
            {
                // SQL gets parentheses so an "or" pair stays grouped when parts are joined with "
                // and ".
                return brackets ? "(" + c1 + join + c2 + ")" : c1 + join + c2;
            }
            // When only one condition is set, it stands alone; when neither is, the result is
            // null.
            return c1 ?? c2;
        }

        #endregion
    }
}

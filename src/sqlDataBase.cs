/*
 * Wraps SQL Server administration tasks for the database named in public fields: running a
 * statement, attaching and detaching, backing up and restoring, listing servers, checking
 * existence and creating a database. Callers set ConnectionString, DataBaseName and the file or
 * path fields before calling. Each command method opens its own connection, shows failures in a
 * message box instead of throwing, and closes in a finally block. Conn and Comm are fields that
 * each call overwrites. MyConnString builds the connection strings from DataEdit and application
 * settings.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Windows.Forms;

namespace WpfMeltalorNew
{
    public class sqlDataBase
    {
        /// <summary>
        /// Used by every method that talks to the server except CreateDataBase, which connects
        /// through MyConnString(true).
        /// </summary>
        public string ConnectionString;
        /// <summary>
        /// SQL text run exactly as given by DataBaseAndTableControl.
        /// </summary>
        public string StrSQL;
        /// <summary>
        /// Replaced on every call and closed in that call's finally block; they hold no state from
        /// one call to the next.
        /// </summary>
        private SqlConnection Conn;
        private SqlCommand Comm;
        public string DataBaseName;
        public string DataBase_MDF;
        public string DataBase_LDF;
        public string DataBaseOfBackupName;
        public string DataBaseOfBackupPath;

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        public void DataBaseAndTableControl()
        {
            // Runs StrSQL with ExecuteNonQuery; no row count or result is returned and errors are
            // only shown.
            try
            {
                Conn = new SqlConnection(ConnectionString);
                Conn.Open();
                Comm = new SqlCommand();
                Comm.Connection = Conn;
                Comm.CommandText = StrSQL;
                Comm.CommandType = CommandType.Text;
                Comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                if (Comm != null) Comm.Dispose();
                if (Conn != null) Conn.Close();
            }
        }

        /// <summary>
        /// 附加数据库
        /// </summary>
        public void AddDataBase()
        {
            try
            {
                Conn = new SqlConnection(ConnectionString);
                Conn.Open();
                Comm = new SqlCommand();
                Comm.Connection = Conn;
                // sp_attach_db takes the database name and the .mdf and .ldf paths, which are
                // resolved on the server machine.
                Comm.CommandText = "sp_attach_db";
                Comm.Parameters.Add(new SqlParameter("dbname", SqlDbType.NVarChar));
                Comm.Parameters["dbname"].Value = DataBaseName;
                Comm.Parameters.Add(new SqlParameter("filename1", SqlDbType.NVarChar));
                Comm.Parameters["filename1"].Value = DataBase_MDF;
                Comm.Parameters.Add(new SqlParameter("filename2", SqlDbType.NVarChar));
                Comm.Parameters["filename2"].Value = DataBase_LDF;
                Comm.CommandType = CommandType.StoredProcedure;
                Comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                if (Comm != null) Comm.Dispose();
                if (Conn != null) Conn.Close();
            }
        }

        /// <summary>
        /// 分离数据库
        /// </summary>
        public void DeleteDataBase()
        {
            try
            {
                Conn = new SqlConnection(ConnectionString);
                Conn.Open();
                Comm = new SqlCommand();
                Comm.Connection = Conn;
                // sp_detach_db removes the named database from the server but leaves its files in
                // place.
                Comm.CommandText = "sp_detach_db";
                Comm.Parameters.Add(new SqlParameter("dbname", SqlDbType.NVarChar));
                Comm.Parameters["dbname"].Value = DataBaseName;
                Comm.CommandType = CommandType.StoredProcedure;
                Comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                if (Comm != null) Comm.Dispose();
                if (Conn != null) Conn.Close();
            }
        }

        /// <summary>
        /// 备份数据库
        /// </summary>
        public void BackupDataBase()
        {
            try
            {
                Conn = new SqlConnection(ConnectionString);
                Conn.Open();
                Comm = new SqlCommand();
                Comm.Connection = Conn;
                // Switches to master before backing up; the success message appears only after
                // ExecuteNonQuery returns, and the disk path is on the server machine.
                Comm.CommandText = "use master;backup database @dbname to disk = @backupname;";
                Comm.Parameters.Add(new SqlParameter("dbname", SqlDbType.NVarChar));
                Comm.Parameters["dbname"].Value = DataBaseName;
                Comm.Parameters.Add(new SqlParameter("backupname", SqlDbType.NVarChar));
                Comm.Parameters["backupname"].Value = DataBaseOfBackupPath;
                Comm.CommandType = CommandType.Text;
                Comm.ExecuteNonQuery();
                MessageBox.Show("备份数据库成功", "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                if (Comm != null) Comm.Dispose();
                if (Conn != null) Conn.Close();
            }
        }

        /// <summary>
        /// 还原数据库
        /// </summary>
        public void ReplaceDataBase()
        {
            try
            {
                string backupFile = DataBaseOfBackupPath;
                Conn = new SqlConnection(ConnectionString);
                Conn.Open();
                Comm = new SqlCommand();
                Comm.Connection = Conn;
                // WITH REPLACE overwrites an existing database of that name; SQL Server still
                // refuses while other sessions are using it.
                Comm.CommandText = "use master;restore database @DataBaseName From disk = @BackupFile with replace;";
                Comm.Parameters.Add(new SqlParameter("DataBaseName", SqlDbType.NVarChar));
                Comm.Parameters["DataBaseName"].Value = DataBaseName;
                Comm.Parameters.Add(new SqlParameter("BackupFile", SqlDbType.NVarChar));
                Comm.Parameters["BackupFile"].Value = backupFile;
                Comm.CommandType = CommandType.Text;
                Comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                if (Comm != null) Comm.Dispose();
                if (Conn != null) Conn.Close();
            }
        }

        /// <summary>
        /// 备份数据库(SQL2008)
        /// </summary>
        public void BackupDataBase2008()
        {
            try
            {
                Conn = new SqlConnection(ConnectionString);
                Conn.Open();
                Comm = new SqlCommand();
                Comm.Connection = Conn;
                Comm.Parameters.Add(new SqlParameter("dbname", SqlDbType.NVarChar));
                Comm.Parameters["dbname"].Value = DataBaseName;
                Comm.Parameters.Add(new SqlParameter("backupname", SqlDbType.NVarChar));
                Comm.Parameters["backupname"].Value = DataBaseOfBackupPath;
                // Same backup as BackupDataBase, but without switching to master first.
                Comm.CommandText = "backup database @dbname to disk = @backupname";
                Comm.CommandType = CommandType.Text;
                Comm.ExecuteNonQuery();
                MessageBox.Show("备份数据库成功", "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                if (Comm != null) Comm.Dispose();
                if (Conn != null) Conn.Close();
            }
        }

        /// <summary>
        /// 断开数据库的连接后还原数据库
        /// </summary>
        public void DataBaseRestore8()
        {
            // Frees the database by killing every session attached to it, then restores on the
            // same connection. Opening, the session query and the KILL commands sit outside the
            // try, so their errors propagate.
            SqlConnection myConn = new SqlConnection(ConnectionString);
            myConn.Open();
            SqlCommand myComm = new SqlCommand("SELECT spid FROM sysprocesses,sysdatabases WHERE sysprocesses.dbid=sysdatabases.dbid AND sysdatabases.Name=@DataBaseName", myConn);
            myComm.Parameters.Add(new SqlParameter("DataBaseName", SqlDbType.NVarChar)).Value = DataBaseName ?? "";
            SqlDataReader myReader = myComm.ExecuteReader();
            ArrayList spidList = new ArrayList();
            while (myReader.Read())
            {
                // spid is read as a 16-bit integer, so the KILL text below is built only from
                // numbers.
                spidList.Add(myReader.GetInt16(0));
            }
            myReader.Close();
            for (int i = 0; i < spidList.Count; i++)
            {
                myComm = new SqlCommand(string.Format("KILL {0}", spidList[i]), myConn);
                myComm.ExecuteNonQuery();
            }
            SqlCommand restoreComm = new SqlCommand();
            restoreComm.CommandType = CommandType.Text;
            restoreComm.Connection = myConn;
            restoreComm.Parameters.Add(new SqlParameter("DataBaseName", SqlDbType.NVarChar));
            restoreComm.Parameters["DataBaseName"].Value = DataBaseName;
            restoreComm.Parameters.Add(new SqlParameter("BackupFile", SqlDbType.NVarChar));
            restoreComm.Parameters["BackupFile"].Value = DataBaseOfBackupPath ?? "";
            // No WITH REPLACE here, unlike ReplaceDataBase.
            restoreComm.CommandText = "restore database @DataBaseName from disk=@BackupFile";
            try
            {
                restoreComm.ExecuteNonQuery();
                MessageBox.Show("还原数据库成功！");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// 判断SQL Server服务是否在运行
        /// </summary>
        public bool SQL2000Server()
        {
            // Looks only at processes on this machine, so a server running elsewhere is never
            // detected; returns true at the first process named sqlservr.
            bool flag = false;
            Process[] myProcesses = Process.GetProcesses();
            foreach (Process myProcess in myProcesses)
            {
                if (myProcess.ProcessName.ToString().ToLower() == "sqlservr")
                {
                    flag = true;
                    break;
                }
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 判断数据库是否存在
        /// </summary>
        public bool ynDataBaseName(string DataBaseName)
        {
            // The parameter hides the DataBaseName field; SqlDataAdapter.Fill opens and closes the
            // connection itself, and query errors propagate.
            SqlConnection myConn = new SqlConnection();
            myConn.ConnectionString = ConnectionString;
            SqlDataAdapter myAdapter = new SqlDataAdapter("select name from sysdatabases where name =@name", myConn);
            myAdapter.SelectCommand.Parameters.Add(new SqlParameter("name", SqlDbType.NVarChar)).Value = DataBaseName ?? "";
            DataSet myDataSet = new DataSet();
            myAdapter.Fill(myDataSet);
            if (myDataSet.Tables[0].Rows.Count >= 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 判断当前数据库是否存在
        /// </summary>
        public bool ynDataBaseFileBool()
        {
            // Same check as ynDataBaseName, but for the DataBaseName field.
            SqlConnection myConn = new SqlConnection(ConnectionString);
            SqlDataAdapter myAdapter = new SqlDataAdapter("SELECT Name FROM sysdatabases WHERE sysdatabases.Name=@name", myConn);
            myAdapter.SelectCommand.Parameters.Add(new SqlParameter("name", SqlDbType.NVarChar)).Value = DataBaseName ?? "";
            DataSet myDataSet = new DataSet();
            myAdapter.Fill(myDataSet);
            if (myDataSet.Tables[0].Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 取得连接字符串，adminbool为真时连接master库
        /// </summary>
        public string MyConnString(bool adminbool)
        {
            DataEdit myedit = new DataEdit();
            string connString = "";
            if (adminbool)
            {
                // Keeps only the text before the first ';' of DataEdit's string, so the server key
                // must come first: "Data Source=X;Initial Catalog=Y;…" becomes "Data
                // Source=X;Initial Catalog=master;" followed by the ManagerConnstring setting.
                string ss = myedit.myConnString();
                ss = ss.Split(new char[] { ';' })[0].ToString();
                ss = ss + ";Initial Catalog=master;" + WpfMeltalorNew.Properties.Settings.Default.ManagerConnstring;
                connString = ss;
            }
            else
            {
                connString = myedit.myConnString();
            }
            return connString;
        }

        /// <summary>
        /// 取得网络中的SQL Server服务器名称
        /// </summary>
        public ArrayList GetSQLServerName()
        {
            // Rows carry ServerName and InstanceName; a default instance is listed as the bare
            // server name and a named one as server\instance. The list is empty when nothing
            // answers.
            DataTable myTable = SqlClientFactory.Instance.CreateDataSourceEnumerator().GetDataSources();
            string serverName = "";
            string instanceName = "";
            string fullName = "";
            ArrayList serverList = new ArrayList();
            if (myTable.Rows.Count > 0)
            {
                for (int i = 0; i < myTable.Rows.Count; i++)
                {
                    serverName = myTable.Rows[i]["ServerName"].ToString();
                    instanceName = myTable.Rows[i]["InstanceName"].ToString();
                    if (instanceName.Trim().Length == 0)
                    {
                        fullName = serverName;
                    }
                    else
                    {
                        fullName = serverName + "\\" + instanceName;
                    }
                    serverList.Add(fullName);
                }
            }
            return serverList;
        }

        /// <summary>
        /// 创建数据库
        /// </summary>
        public void CreateDataBase(string dbname, string dbpath)
        {
            // Connects to master; opening errors propagate, and only a SqlException from the
            // CREATE statement is shown.
            SqlConnection myConn = new SqlConnection(MyConnString(true));
            if (myConn.State != ConnectionState.Open) myConn.Open();
            // dbpath and dbname are joined directly, so dbpath must end with a separator:
            // "D:\Data\" and "shop" give "D:\Data\shop.mdf" and "D:\Data\shop_log.ldf". Single
            // quotes are doubled because the path sits inside a quoted literal.
            string filePath = ((dbpath ?? "") + (dbname ?? "")).Replace("'", "''");
            string strSql = "CREATE DATABASE " + QuoteName(dbname) + " ON PRIMARY(name=" + QuoteName(dbname) + ",filename = '" + filePath + ".mdf',SIZE = 3072KB , MAXSIZE = UNLIMITED, FILEGROWTH = 1024KB)log on(name=" + QuoteName(dbname + "_log") + ",filename='" + filePath + "_log.ldf',SIZE = 1024KB , MAXSIZE = 2048GB , FILEGROWTH = 10%)";
            Comm = new SqlCommand(strSql, myConn);
            try
            {
                Comm.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message.ToString());
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// 数据库名称加上方括号
        /// </summary>
        private static string QuoteName(string name)
        {
            // Wraps the name in brackets and doubles any ']' inside it, so "a]b" becomes "[a]]b]";
            // null gives "[]".
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }
    }
}

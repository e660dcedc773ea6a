/*
 * Builds monthly and yearly sales summaries from the sale records in ProductXS and
 * ProductXSDetail, using a chain of tables where each level is summed from the one below.
 * BeginCountMonthData fills MonthMainDetail per year, month, jxsID and cpID, rolls that up into
 * MonthMain per year, month and jxsID, and then into MonthCount per year and month.
 * BeginCountYearData sums MonthMainDetail into YearMainDetail, then YearMain, then YearCount, so
 * the month chain must run first for new sales to reach the yearly figures. The class keeps no
 * fields and shares state only through these tables. Rows whose ynOK flag is set count as
 * confirmed, and the AutoOK methods set that flag.
 */
using System;
using System.Collections;
using System.Linq;
using Excel = WpfMeltalorNew;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using ColorFont;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Management;
using C1.WPF;
using C1.WPF.FlexGrid;
namespace WpfMeltalorNew
{
    /// <summary>
    /// Every method creates its own DataEdit and builds its SQL text by concatenation, so calls
    /// share nothing in memory and can run in any order the caller chooses, provided month data is
    /// built before year data.
    /// </summary>
    class YearMothCount
    {

        #region 计算年度数据

        /// <summary>
        /// Sums quantity and amount from MonthMainDetail per Year, jxsID, cpID and cpName into
        /// YearMainDetail, then refreshes YearMain and YearCount from the result. It reads only
        /// MonthMainDetail, never the raw sales, so BeginCountMonthData has to run first for recent
        /// sales to appear.
        /// </summary>
        public void BeginCountYearData()
        {
            //判断明细表是否为空
            DataEdit mydata = new DataEdit();
            string sqlstr;
            // GetAllInfo returns the single count as a string. The two branches below differ only
            // in whether each key is checked for an existing row before it is written.
            sqlstr = mydata.GetAllInfo("select count(*) as 行数 from YearMainDetail");
            if (Convert.ToInt32(sqlstr) == 0)
            {
                //如果年度明细数据为空
                DataTable dt = mydata.getTable("select Year,jxsID,cpID,cpName,sum(sl) as msl,sum(Amount) as mAmount from MonthMainDetail group by Year,jxsID,cpID,cpName");
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Columns are read by position, so the select list order (Year, jxsID,
                        // cpID, cpName, msl, mAmount) must match these indexes.
                        int year=Convert.ToInt32(dt.Rows[i][0]);
                        int jxsid=Convert.ToInt32(dt.Rows[i][1]);
                        int cpid=Convert.ToInt32(dt.Rows[i][2].ToString());
                        string cpName=dt.Rows[i][3].ToString();
                        double sl=Convert.ToDouble(dt.Rows[i][4].ToString());
                        decimal amount=Convert.ToDecimal(dt.Rows[i][5].ToString());
                        // Looks up the yearly rate for this dealer and product. A blank result,
                        // meaning no matching base_jxsZGinfo row, is treated as rate 0.
                        string zgstr = mydata.GetAllInfo("select yearzg from base_jxsZGinfo where jxsID=" + jxsid +" and cpID=" + cpid);
                        double zgbl = zgstr.Trim().Length == 0 ? 0 : Convert.ToDouble(zgstr);
                        // zgAmount is rate times quantity, not times Amount. For example, rate 0.5
                        // and sl 120 give zgAmount 60, whatever the money amount is.
                        decimal zgAmount = Convert.ToDecimal(zgbl * sl);
                        // Single quotes in cpName are doubled, so a name like A'B is written as
                        // 'A''B' inside the literal. The numbers are concatenated as their default
                        // string forms.
                        mydata.EditData("insert into YearMainDetail(Year,jxsID,cpID,cpName,sl,Amount,zgbl,zgAmount) values(" + year + "," + jxsid + "," + cpid + ",'" +cpName.Replace("'", "''")+"'," + sl + "," + amount + "," + zgbl + "," + zgAmount+")");
                    }
                }
            }
            else if (Convert.ToInt32(sqlstr) > 0)
            {
                //如果年度明细数据不为空
                DataTable dt = mydata.getTable("select Year,jxsID,cpID,cpName,sum(sl) as msl,sum(Amount) as mAmount from MonthMainDetail group by Year,jxsID,cpID,cpName");
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        int year = Convert.ToInt32(dt.Rows[i][0]);
                        int jxsid = Convert.ToInt32(dt.Rows[i][1]);
                        int cpid = Convert.ToInt32(dt.Rows[i][2].ToString());
                        string cpName = dt.Rows[i][3].ToString();
                        double sl = Convert.ToDouble(dt.Rows[i][4].ToString());
                        decimal amount = Convert.ToDecimal(dt.Rows[i][5].ToString());
                        string zgstr = mydata.GetAllInfo("select yearzg from base_jxsZGinfo where jxsID=" + jxsid + " and cpID=" + cpid);
                        double zgbl = zgstr.Trim().Length == 0 ? 0 : Convert.ToDouble(zgstr);
                        decimal zgAmount = Convert.ToDecimal(zgbl * sl);
                        // Per-key existence check. Keys already in YearMainDetail are overwritten
                        // with the fresh totals. Keys no longer produced by MonthMainDetail keep
                        // their old rows.
                        sqlstr = mydata.GetAllInfo("select count(*) as 行数 from YearMainDetail where Year=" + year + " and jxsID=" + jxsid + " and cpID=" + cpid);
                        if (Convert.ToInt32(sqlstr) == 0)
                        {
                            mydata.EditData("insert into YearMainDetail(Year,jxsID,cpID,cpName,sl,Amount,zgbl,zgAmount) values(" + year + "," + jxsid + "," + cpid + ",'" + cpName.Replace("'", "''") + "'," + sl + "," + amount + "," + zgbl + "," + zgAmount + ")");
                        }
                        else if(Convert.ToInt32(sqlstr)>0)
                        {
                            // The update rewrites the figures and the rate but leaves the stored
                            // cpName unchanged.
                            mydata.EditData("update YearMainDetail set sl=" + sl + ",Amount=" + amount + ",zgbl=" + zgbl + ",zgAmount=" + zgAmount + " where Year=" + year + " and jxsID=" + jxsid + " and cpID=" + cpid);
                        }
                    }
                }
            }
            // The order is required: BeginCountYearMain reads YearMainDetail just written above,
            // and SumYearData reads the YearMain rows that BeginCountYearMain writes.
            BeginCountYearMain();
            SumYearData();         
        }

        /// <summary>
        /// 计算年度总账表
        /// </summary>
        private void BeginCountYearMain()
        {
            // Collects a "Year|jxsID" key for every YearMainDetail row without grouping. A dealer
            // with three products in one year therefore yields three identical keys. The first
            // occurrence inserts the YearMain row and the next two rewrite it with the same
            // totals.
            ArrayList yearjxIsN = new ArrayList();
            DataEdit mydata = new DataEdit();
            DataTable dt = mydata.getTable("select Year,jxsID from YearMainDetail order by Year,jxsID");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    yearjxIsN.Add(dt.Rows[i][0].ToString() + "|" + dt.Rows[i][1].ToString());
                }
            }
            if (yearjxIsN.Count > 0)
            {
                for (int i = 0; i < yearjxIsN.Count;i++ )
                {
                    // Each key is split back into its year and jxsID parts, which is why '|' must
                    // not occur in either value.
                    int year= Convert.ToInt32((yearjxIsN[i].ToString().Split('|'))[0]);
                    int jxsid=Convert.ToInt32((yearjxIsN[i].ToString().Split('|'))[1]);
                    double yearsl;
                    double Amount;
                    double totalzgAmount;
                    dt = new DataTable();
                    // The filter fixes both grouping columns, so this returns at most one row and
                    // the inner loop runs at most once per key.
                    dt = mydata.getTable("select Year,jxsID,sum(sl) as gsl,sum(Amount) as gamount,sum(zgAmount) as ggzamount from YearMainDetail where Year=" + year +" and jxsID=" + jxsid +" group by Year,jxsID");
                    if (dt.Rows.Count > 0)
                    {
                        for (int j = 0; j < dt.Rows.Count;j++ )
                        {
                            // Indexes 2 to 4 are gsl, gamount and ggzamount. Columns 0 and 1
                            // repeat the key and are not read.
                            yearsl=Convert.ToDouble(dt.Rows[j][2].ToString());
                            Amount = Convert.ToDouble(dt.Rows[j][3].ToString());
                            totalzgAmount = Convert.ToDouble(dt.Rows[j][4].ToString());
                            // Chooses between update and insert according to whether YearMain
                            // already holds this year and dealer.
                            if (ynJxsInfo(year,jxsid)==true)
                            {
                                mydata.EditData("update YearMain set Yearsl=" + yearsl + ",YearAmount=" + Amount + ",TotalZgAmount=" + totalzgAmount+" where Year=" + year +" and jxsID="+jxsid);
                            }
                            else
                            {
                                mydata.EditData("insert into YearMain(Year,jxsID,Yearsl,YearAmount,TotalZgAmount) values (" + year + "," + jxsid + "," + yearsl + "," + Amount + "," + totalzgAmount + ")");
                            }
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when GetAllInfo gives a non-blank value for the matching YearMain row. A
        /// blank string is taken to mean the row does not exist.
        /// </summary>
        private bool ynJxsInfo(int year,int jxsid)
        {
            DataEdit querydata = new DataEdit();
            string sqlstr;
            sqlstr = querydata.GetAllInfo("select Year from YearMain where Year=" + year +" and jxsID="+jxsid);
            if (sqlstr.Trim().Length == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 汇总年度数据
        /// </summary>
        public void SumYearData()
        {
            //判断统计汇总表是否为空
            DataEdit mydata = new DataEdit();
            string sqlstr;
            // YearCount holds one row per Year. If the table is empty, every year in YearMain is
            // inserted. Otherwise each year is updated if present and inserted if not. Unlike
            // SumMonthData, this does not skip years already confirmed with ynOK=1, so their sums
            // are rewritten too.
            sqlstr = mydata.GetAllInfo("select count(*) as 条数 from YearCount");
            if (Convert.ToInt32(sqlstr) == 0)
            {
                //统计为空
                DataTable dt = mydata.getTable("select Year,Sum(Yearsl) as yearsl,Sum(YearAmount) as yearAmount,Sum(TotalZgAmount) as totalzgAmount from YearMain group by Year");
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count;i++)
                    {
                        // New rows start unconfirmed (ynOK 0) with an empty YearSay. UpdateTime
                        // and DjDateTime both get the current local time as text, and UserName
                        // gets StartValue.TrueName with quotes doubled.
                        mydata.EditData("INSERT INTO YearCount(Year,Sumsl,SumAmount,SumZgAmount,ynOK,YearSay,UpdateTime,UserName,DjDateTime)VALUES(" + dt.Rows[i][0]+","+dt.Rows[i][1]+","+dt.Rows[i][2]+","+dt.Rows[i][3]+",0,'','"+System.DateTime.Now.ToString()+"','"+StartValue.TrueName.Replace("'", "''")+"','"+System.DateTime.Now.ToString()+"')");
                    }
                }
            }
            else if (Convert.ToInt32(sqlstr) > 0)
            {
                DataTable dt = mydata.getTable("select Year,Sum(Yearsl) as yearsl,Sum(YearAmount) as yearAmount,Sum(TotalZgAmount) as totalzgAmount from YearMain group by Year");
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count;i++)
                    {
                        // The per-year count decides the branch below. Year is unique in the
                        // grouped result, so each year is either updated or inserted once.
                        sqlstr = mydata.GetAllInfo("select count(*) as 条数 from YearCount where Year=" + dt.Rows[i][0]);
                        if (Convert.ToInt32(sqlstr) > 0)
                        {
                            // The update changes only the sums, UpdateTime and UserName, so ynOK,
                            // YearSay and the original DjDateTime are kept.
                            mydata.EditData("update YearCount set Sumsl="+dt.Rows[i][1]+",SumAmount="+dt.Rows[i][2]+",SumZgAmount="+dt.Rows[i][3]+",UpdateTime='"+System.DateTime.Now.ToString()+"',UserName='"+StartValue.TrueName.Replace("'", "''")+"' where Year="+dt.Rows[i][0]);
                        }
                        else if (Convert.ToInt32(sqlstr) == 0)
                        {
                            mydata.EditData("INSERT INTO YearCount(Year,Sumsl,SumAmount,SumZgAmount,ynOK,YearSay,UpdateTime,UserName,DjDateTime)VALUES(" + dt.Rows[i][0] + "," + dt.Rows[i][1] + "," + dt.Rows[i][2] + "," + dt.Rows[i][3] + ",0,'','" + System.DateTime.Now.ToString() + "','" + StartValue.TrueName.Replace("'", "''") + "','" + System.DateTime.Now.ToString() + "')");
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// 自动确定年度考核
        /// </summary>
        public void AutoOKYearZGData()
        {
            DataEdit mydata = new DataEdit();
            string sqlstr;
            // Reads the auto-confirm flag from the sys_SetupPublic row with sysStupID 1.
            // Convert.ToBoolean parses text such as "True" or "False". A blank result makes it
            // throw a FormatException.
            sqlstr = mydata.GetAllInfo("select YNAutoYearOK from sys_SetupPublic where sysStupID=1");
            if (Convert.ToBoolean(sqlstr))
            {
                int year = System.DateTime.Now.Year;
                DataTable year_dt = new DataTable();
                // Selects unconfirmed years other than the current calendar year. Because the
                // filter is <> rather than <, a future year present in YearCount is also selected.
                year_dt = mydata.getTable("select Year from YearCount where ynOK=0 and Year<>" + year);
                if (year_dt.Rows.Count > 0)
                {
                    // Both chains are recalculated once before confirming, month first because the
                    // year chain reads MonthMainDetail. The figures locked below therefore include
                    // the latest sales. year_dt was queried before this step, so a year that first
                    // enters YearCount during the recalculation is only confirmed on a later call.
                    BeginCountMonthData();
                    BeginCountYearData();
                    for (int j = 0; j < year_dt.Rows.Count; j++)
                    {
                        // Marks each selected year as confirmed and stamps the time and user, one
                        // update per year.
                        mydata.EditData("update YearCount set ynOK=1,UpdateTime='" + System.DateTime.Now.ToString() + "',UserName='" + StartValue.TrueName.Replace("'", "''") + "' where Year=" + year_dt.Rows[j][0]);
                    }
                }
            }
        }

        #endregion

        #region 计算月度数据

        /// <summary>
        /// 增加月数据
        /// </summary>
        private void AddMonthDetailData()
        {
            // Used only when MonthMainDetail is empty, so it inserts without checking for existing
            // rows and ignores month confirmation. It first collects one "year|month|jxsID" key
            // per distinct sale month and dealer. For each key it then sums detail lines per
            // product within that calendar month.
            ArrayList yearMothjxsid = new ArrayList();
            DataEdit mydata = new DataEdit();
            // YEAR and Month are applied to DjDateTime in SQL, so each key covers the sales a
            // dealer made in one calendar month.
            DataTable dt = mydata.getTable("select YEAR(DjDateTime) as 年度,Month(DjDateTime) as 月份,jxsID from ProductXS group by YEAR(DjDateTime),Month(DjDateTime),jxsID");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    yearMothjxsid.Add(dt.Rows[i][0].ToString() + "|" + dt.Rows[i][1].ToString() + "|" + dt.Rows[i][2].ToString());
                }
            }
            if (yearMothjxsid.Count > 0)
            {
                for (int i = 0; i < yearMothjxsid.Count; i++)
                {
                    int year=Convert.ToInt32((yearMothjxsid[i].ToString().Split('|'))[0]);
                    int mothid=Convert.ToInt32((yearMothjxsid[i].ToString().Split('|'))[1]);
                    int jxsid=Convert.ToInt32((yearMothjxsid[i].ToString().Split('|'))[2]);
                    // The returned value is used as the day number of the upper bound. For
                    // example, year 2024, month 2 and a value of 29 give the range 2024-02-01
                    // 00:00:00 to 2024-02-29 23:59:59.
                    int daysInMoth = DateTimeManger.GetDaysInMonth(year,mothid);
                    dt = new DataTable();
                    // Joins sale headers to their detail lines through xsID and sums cpsl and
                    // ssAmount per product. The date bounds are built by parsing the text into
                    // DateTime and concatenating that DateTime back into the SQL.
                    dt = mydata.getTable("select cpID,cpName,sum(cpsl) as getsl, sum(ssAmount) as getAmount from ProductXS,ProductXSDetail where ProductXS.jxsID=" + jxsid + " and  (ProductXS.DjDateTime>='" + Convert.ToDateTime(year+"-"+mothid+"-01 00:00:00") +"' and ProductXS.DjDateTime<='" + Convert.ToDateTime(year + "-" + mothid + "-" +daysInMoth+" 23:59:59") + "') and ProductXS.xsID=ProductXSDetail.xsID group by cpID,cpName");
                    if (dt.Rows.Count > 0)
                    {
                        for (int j = 0; j < dt.Rows.Count;j++ )
                        {
                            int cpid = Convert.ToInt32(dt.Rows[j][0].ToString());
                            string cpname=dt.Rows[j][1].ToString();
                            double sl = Convert.ToDouble(dt.Rows[j][2].ToString());
                            decimal amount = Convert.ToDecimal(dt.Rows[j][3].ToString());
                            // Uses the monthly rate (mothzg) here, where the year chain uses
                            // yearzg. A missing rate again gives 0.
                            string zgstr = mydata.GetAllInfo("select mothzg from base_jxsZGinfo where jxsID=" + jxsid + " and cpID=" + cpid);
                            double zgbl = zgstr.Trim().Length == 0 ? 0 : Convert.ToDouble(zgstr);
                            decimal zgamount = Convert.ToDecimal(zgbl * sl);
                            mydata.EditData("insert into MonthMainDetail(Year,Moth,jxsID,cpID,cpName,sl,Amount,zgbl,zgAmount) values(" + year + "," + mothid + "," + jxsid + "," + cpid + ",'" + cpname.Replace("'", "''") + "'," + sl + "," + amount + "," + zgbl + "," + zgamount + ")");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新月数据
        /// </summary>
        private void UpdateMonthDetailData()
        {
            // Same per-month product totals as AddMonthDetailData, but months already confirmed in
            // MonthCount are skipped, so their detail rows keep the figures they had when
            // confirmed. The confirmation check covers a whole year and month, not a single
            // dealer. Products with no remaining sales in a month keep their old detail rows.
            ArrayList yearMothjxsid = new ArrayList();
            DataEdit mydata = new DataEdit();
            DataTable dt = mydata.getTable("select YEAR(DjDateTime) as 年度,Month(DjDateTime) as 月份,jxsID from ProductXS group by YEAR(DjDateTime),Month(DjDateTime),jxsID");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // getMonthOKbool runs one query per grouped row, so a month with many dealers
                    // is checked once for each dealer.
                    if (getMonthOKbool(Convert.ToInt32(dt.Rows[i][0].ToString()), Convert.ToInt32(dt.Rows[i][1].ToString())) == false)
                    {
                        yearMothjxsid.Add(dt.Rows[i][0].ToString() + "|" + dt.Rows[i][1].ToString() + "|" + dt.Rows[i][2].ToString());
                    }                   
                }
            }
            if (yearMothjxsid.Count > 0)
            {
                for (int i = 0; i < yearMothjxsid.Count; i++)
                {
                    int year = Convert.ToInt32((yearMothjxsid[i].ToString().Split('|'))[0]);
                    int mothid = Convert.ToInt32((yearMothjxsid[i].ToString().Split('|'))[1]);
                    int jxsid = Convert.ToInt32((yearMothjxsid[i].ToString().Split('|'))[2]);
                    int daysInMoth = DateTimeManger.GetDaysInMonth(year, mothid);
                    dt = new DataTable();
                    dt = mydata.getTable("select cpID,cpName,sum(cpsl) as getsl, sum(ssAmount) as getAmount from ProductXS,ProductXSDetail where ProductXS.jxsID=" + jxsid + " and  (ProductXS.DjDateTime>='" + Convert.ToDateTime(year + "-" + mothid + "-01 00:00:00") + "' and ProductXS.DjDateTime<='" + Convert.ToDateTime(year + "-" + mothid + "-" + daysInMoth + " 23:59:59") + "') and ProductXS.xsID=ProductXSDetail.xsID group by cpID,cpName");
                    if (dt.Rows.Count > 0)
                    {
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            int cpid = Convert.ToInt32(dt.Rows[j][0].ToString());
                            string cpname = dt.Rows[j][1].ToString();
                            double sl = Convert.ToDouble(dt.Rows[j][2].ToString());
                            decimal amount = Convert.ToDecimal(dt.Rows[j][3].ToString());
                            string zgstr = mydata.GetAllInfo("select mothzg from base_jxsZGinfo where jxsID=" + jxsid + " and cpID=" + cpid);
                            double zgbl = zgstr.Trim().Length == 0 ? 0 : Convert.ToDouble(zgstr);
                            decimal zgamount = Convert.ToDecimal(zgbl * sl);
                            // ynCpinfoDetail selects the branch. An existing product row is
                            // overwritten and its cpName left as stored, while a new one is
                            // inserted with the current name.
                            if (ynCpinfoDetail(year,mothid,jxsid,cpid)==true)
                            {
                                mydata.EditData("update MonthMainDetail set sl=" + sl + ",Amount=" + amount + ",zgbl=" + zgbl + ",zgAmount=" + zgamount + " where Year=" + year +" and Moth=" + mothid +" and jxsID="+jxsid +" and cpID=" + cpid);
                            }
                            else
                            {
                                mydata.EditData("insert into MonthMainDetail(Year,Moth,jxsID,cpID,cpName,sl,Amount,zgbl,zgAmount) values(" + year + "," + mothid + "," + jxsid + "," + cpid + ",'" + cpname.Replace("'", "''") + "'," + sl + "," + amount + "," + zgbl + "," + zgamount + ")");
                            }
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 增加月统计总表
        /// </summary>
        private void AddMonthMainData()
        {
            // Used only when MonthMain is empty. It rolls MonthMainDetail up per Year, Moth and
            // jxsID and inserts each total. The summed zgAmount goes into the TotalAmount column,
            // which SumMonthData later reads as the zg total.
            DataEdit mydata = new DataEdit();
            DataTable dt = mydata.getTable("select Year,Moth,jxsID,sum(sl) as gsl,sum(Amount) as gamount,sum(zgAmount) as ggzamount from MonthMainDetail group by Year,Moth,jxsID");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count;i++)
                {
                    int year = Convert.ToInt32(dt.Rows[i][0].ToString());
                    int moth=Convert.ToInt32(dt.Rows[i][1].ToString());
                    int jxsid=Convert.ToInt32(dt.Rows[i][2].ToString());
                    double sl = Convert.ToDouble(dt.Rows[i][3].ToString());
                    double amount = Convert.ToDouble(dt.Rows[i][4].ToString());
                    double zgamount = Convert.ToDouble(dt.Rows[i][5].ToString());
                    mydata.EditData("insert into MonthMain(Year,Moth,jxsID,Mothsl,MothAmount,TotalAmount) values (" + year + "," + moth + "," + jxsid + "," + sl + "," + amount + "," + zgamount + ")");
                }
            }
        }

        /// <summary>
        /// 更新月统计总表
        /// </summary>
        private void UpdateMonthMainData()
        {
            // Same roll-up as AddMonthMainData, upserting through ynJxsInfoDetail. It is not
            // filtered by confirmation, but confirmed months keep unchanged detail rows, so their
            // MonthMain totals come out the same.
            DataEdit mydata = new DataEdit();
            DataTable dt = mydata.getTable("select Year,Moth,jxsID,sum(sl) as gsl,sum(Amount) as gamount,sum(zgAmount) as ggzamount from MonthMainDetail group by Year,Moth,jxsID");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    int year = Convert.ToInt32(dt.Rows[i][0].ToString());
                    int moth = Convert.ToInt32(dt.Rows[i][1].ToString());
                    int jxsid = Convert.ToInt32(dt.Rows[i][2].ToString());
                    double sl = Convert.ToDouble(dt.Rows[i][3].ToString());
                    double amount = Convert.ToDouble(dt.Rows[i][4].ToString());
                    double zgamount = Convert.ToDouble(dt.Rows[i][5].ToString());
                    if (ynJxsInfoDetail(year,moth,jxsid))
                    {
                        mydata.EditData("update MonthMain set Mothsl=" + sl + ",MothAmount=" + amount + ",TotalAmount=" + zgamount + " where Year="+year +" and Moth=" +  moth +" and jxsID=" + jxsid);
                    }
                    else
                    {
                        mydata.EditData("insert into MonthMain(Year,Moth,jxsID,Mothsl,MothAmount,TotalAmount) values (" + year + "," + moth + "," + jxsid + "," + sl + "," + amount + "," + zgamount + ")");
                    }
                    
                    
                }
            }
        }

        /// <summary>
        /// 一键统计月度数据
        /// </summary>
        public void BeginCountMonthData()
        {
            //判断月度明细表是否为空
            DataEdit mydata = new DataEdit();
            // Runs three stages in a fixed order: detail from sales, MonthMain from detail, then
            // MonthCount through SumMonthData. Each stage reads what the previous one wrote.
            string sqlstr;
            sqlstr = mydata.GetAllInfo("select count(*) as 条数 from MonthMainDetail");
            // An empty detail table takes the insert-only path, which also fills months already
            // marked confirmed in MonthCount. A non-empty table takes the update path, which skips
            // them.
            if (Convert.ToInt32(sqlstr) == 0)
            {
                //如果月度明细表为空
                AddMonthDetailData();
            }
            else if (Convert.ToInt32(sqlstr) > 0)
            {
                //如果月度明细表不为空
                UpdateMonthDetailData();
            }

            //判断月度统计总表是否为空
            sqlstr = mydata.GetAllInfo("select count(*) as 条数 from MonthMain");
            // MonthMain is counted after the detail step, so the add or update choice here
            // reflects its state at this point.
            if (Convert.ToInt32(sqlstr) == 0)
            {
                AddMonthMainData();
            }
            else if (Convert.ToInt32(sqlstr) > 0)
            {
                UpdateMonthMainData();
            }

            SumMonthData();
        }


        #endregion

        #region 辅助代码

        /// <summary>
        /// Returns true when MonthMainDetail has a row for this year, month, dealer and product. A
        /// blank result from GetAllInfo means no row. The cpID condition appears twice in the query
        /// and filters the same way both times.
        /// </summary>
        private bool ynCpinfoDetail(int year,int moth,int jxsid,int cpid)
        {
            DataEdit querydata = new DataEdit();
            string sqlstr;
            sqlstr = querydata.GetAllInfo("select cpID from MonthMainDetail where cpID=" + cpid +" and Moth=" + moth +" and jxsID=" + jxsid + " and Year=" + year +" and cpID="+cpid);
            if (sqlstr.Trim().Length == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 判断年度加经销商的月统计是否存在，存在返回true,否则为false
        /// </summary>
        private bool ynJxsInfoDetail(int year, int moth, int jxsid)
        {
            DataEdit querydata = new DataEdit();
            string sqlstr;
            sqlstr = querydata.GetAllInfo("select Year from MonthMain where Year=" + year + " and Moth=" + moth + " and jxsID=" + jxsid);
            if (sqlstr.Trim().Length == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 返回月度的考核状况，true为已确定，false为未确定
        /// </summary>
        /// <param name="year">年度</param>
        /// <param name="month">月份</param>
        private bool getMonthOKbool(int year,int month)
        {
            DataEdit querydata=new DataEdit();
            string sqlstr;
            // MonthCount names the column Month, while MonthMain and MonthMainDetail use Moth.
            sqlstr = querydata.GetAllInfo("select ynOK from MonthCount where Year=" + year + " and Month="+month);
            // A missing MonthCount row is reported as false, so a month that has never been
            // summarized counts as unconfirmed. Otherwise the stored ynOK text is parsed, for
            // example "True" gives true.
            if (sqlstr.Trim().Length == 0)
                return false;
            else
                return Convert.ToBoolean(sqlstr);
        }

        /// <summary>
        /// 汇总月度数据
        /// </summary>
        public void SumMonthData()
        {
            //判断统计汇总表是否为空
            DataEdit mydata = new DataEdit();
            string sqlstr;
            // With an empty MonthCount, every year and month in MonthMain is inserted as
            // unconfirmed. Otherwise only unconfirmed months are refreshed, so sums of confirmed
            // months stay frozen. This is the difference from SumYearData.
            sqlstr = mydata.GetAllInfo("select count(*) as 条数 from MonthCount");
            if (Convert.ToInt32(sqlstr) == 0)
            {
                DataTable dt = mydata.getTable("select Year,Moth,Sum(Mothsl) as monthsl,Sum(MothAmount) as monthAmount,Sum(TotalAmount) as totalzgAmount from MonthMain group by Year,Moth");
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count;i++)
                    {
                        // The sums are read by position. Index 4 is Sum(TotalAmount), which holds
                        // the zg totals written by the MonthMain steps.
                        mydata.EditData("INSERT INTO MonthCount(Year,Month,Sumsl,SumAmount,SumZgAmount,ynOK,MothSay,UpdateTime,UserName,DjDateTime) VALUES ("+dt.Rows[i][0]+","+dt.Rows[i][1]+","+dt.Rows[i][2]+","+dt.Rows[i][3]+","+dt.Rows[i][4]+",0,'','"+System.DateTime.Now.ToString()+"','"+StartValue.TrueName.Replace("'", "''")+"','"+System.DateTime.Now.ToString()+"')");
                    }
                }
            }
            else if (Convert.ToInt32(sqlstr) > 0)
            {
                DataTable dt = mydata.getTable("select Year,Moth from MonthMain group by Year,Moth");
                ArrayList yearmoth = new ArrayList();
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Collects "year|month" keys for months not yet confirmed. Months missing
                        // from MonthCount count as unconfirmed and are included, so new months get
                        // inserted below.
                        if (getMonthOKbool(Convert.ToInt32(dt.Rows[i][0].ToString()), Convert.ToInt32(dt.Rows[i][1].ToString())) == false)
                        {
                            yearmoth.Add(dt.Rows[i][0].ToString() + "|" + dt.Rows[i][1].ToString());
                        }
                    }
                    if (yearmoth.Count > 0)
                    {
                        for (int i = 0; i < yearmoth.Count; i++)
                        {
                            int year = Convert.ToInt32((yearmoth[i].ToString().Split('|'))[0].ToString());
                            int month = Convert.ToInt32((yearmoth[i].ToString().Split('|'))[1].ToString());
                            // The existence count is read once per month before the loop. The
                            // query filters both grouping columns, so it returns at most one row
                            // and the insert can happen only once.
                            sqlstr = mydata.GetAllInfo("select count(*) as 条数 from MonthCount where Year=" + year + " and Month=" + month);
                            // dt is reassigned only after the outer loop over it has finished, so
                            // the reuse does not affect the collected keys.
                            dt = mydata.getTable("select Year,Moth,Sum(Mothsl) as monthsl,Sum(MothAmount) as monthAmount,Sum(TotalAmount) as totalzgAmount from MonthMain where Year=" + year + " and Moth=" + month + " group by Year,Moth");
                            if (dt.Rows.Count > 0)
                            {
                                for (int j = 0; j < dt.Rows.Count;j++)
                                {
                                    if (Convert.ToInt32(sqlstr) == 0)
                                    {
                                        mydata.EditData("INSERT INTO MonthCount(Year,Month,Sumsl,SumAmount,SumZgAmount,ynOK,MothSay,UpdateTime,UserName,DjDateTime) VALUES (" + dt.Rows[j][0] + "," + dt.Rows[j][1] + "," + dt.Rows[j][2] + "," + dt.Rows[j][3] + "," + dt.Rows[j][4] + ",0,'','" + System.DateTime.Now.ToString() + "','" + StartValue.TrueName.Replace("'", "''") + "','" + System.DateTime.Now.ToString() + "')");

                                    }
                                    else if (Convert.ToInt32(sqlstr) > 0)
                                    {
                                        // The update changes only sums, UpdateTime and UserName,
                                        // keeping ynOK, MothSay and the original DjDateTime.
                                        mydata.EditData("update MonthCount set Sumsl=" + dt.Rows[j][2] + ",SumAmount=" + dt.Rows[j][3] + ",SumZgAmount=" + dt.Rows[j][4] + ",UpdateTime='" + System.DateTime.Now.ToString() + "',UserName='" + StartValue.TrueName.Replace("'", "''") + "' where Year=" + dt.Rows[j][0] + " and Month=" + dt.Rows[j][1]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 自动确定月度考核
        /// </summary>
        public void AutoOKMonthZGData()
        {
            DataEdit mydata = new DataEdit();
            string sqlstr;
            // The same flag pattern as the yearly version, read from the YNAutoMonthOK column. A
            // non-boolean string makes Convert.ToBoolean throw a FormatException. Unlike
            // AutoOKYearZGData, no recalculation runs before confirming.
            sqlstr = mydata.GetAllInfo("select YNAutoMonthOK from sys_SetupPublic where sysStupID=1");
            if (Convert.ToBoolean(sqlstr))
            {
                int year = System.DateTime.Now.Year;
                int month=System.DateTime.Now.Month;
                DataTable year_dt = new DataTable();
                // DateTime.Month is 1 to 12, so exactly one branch runs. In January, every
                // unconfirmed month whose year differs from the current one is confirmed. In later
                // months, only months of the current year other than the current month are
                // confirmed. For example, a run in March 2024 confirms January and February 2024
                // but leaves unconfirmed months of 2023 untouched.
                if (month == 1)
                {
                    year_dt = mydata.getTable("select Year,Month from MonthCount where ynOK=0 and Year<>" + year);
                }
                else if (month > 1)
                {
                    year_dt = mydata.getTable("select Year,Month from MonthCount where ynOK=0 and (Year=" + year +" and Month<>" + month + ")");
                }
                if (year_dt.Rows.Count > 0)
                {
                    for (int j = 0; j < year_dt.Rows.Count; j++)
                    {
                        // Confirms each selected month by its Year and Month pair and stamps the
                        // time and user. SumMonthData then leaves that month's sums alone.
                        mydata.EditData("update MonthCount set ynOK=1,UpdateTime='" + System.DateTime.Now.ToString() + "',UserName='" + StartValue.TrueName.Replace("'", "''") + "' where Year="+year_dt.Rows[j][0] +" and Month=" + year_dt.Rows[j][1]);
                    }
                }
            }
        }



        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using C1.WPF.FlexGrid;
using Xunit;

namespace WpfMeltalorNew.Tests
{
    // The rules under DataEdit's grid members (SetupChinesPy, LoadTotalRow, Begin_jsgs,
    // GetFilterSQLText); the members themselves need a grid window and SQL Server.
    public class DataEditRuleTests
    {
        [Fact]
        public void PinyinInitials_KeepsLettersAndDigitsAndTakesInitialsOfChinese()
        {
            Assert.Equal("ZSABC1", DataEdit.PinyinInitials("张三abc1"));
            Assert.Equal("CPXX", DataEdit.PinyinInitials("产品-信息"));
        }

        [Fact]
        public void ColumnTotal_FollowsTheTotalWay()
        {
            List<object> values = new List<object> { "1.5", 2, DBNull.Value, "" };
            Assert.Equal(3.5m, DataEdit.ColumnTotal("求和", values, 2));
            Assert.Equal(2, DataEdit.ColumnTotal("计数", values, 2));
            Assert.Equal(1.75m, DataEdit.ColumnTotal("平均值", values, 2));
            Assert.Equal(2m, DataEdit.ColumnTotal("最大值", values, 2));
            Assert.Null(DataEdit.ColumnTotal("平均值", new List<object> { DBNull.Value }, 2));
        }

        [Fact]
        public void TryEvaluate_ComputesFormulasOverColumns()
        {
            Func<string, decimal?> value = name => name == "数量" ? 4m : name == "单价" ? 12.5m : name == "折扣" ? 2.5m : (decimal?)null;
            decimal result;
            Assert.True(DataEdit.TryEvaluate("=[数量]*（单价-折扣）/100", value, out result));
            Assert.Equal(0.4m, result);
            Assert.True(DataEdit.TryEvaluate("单价/0", value, out result));
            Assert.Equal(0m, result);
            Assert.False(DataEdit.TryEvaluate("数量*金额", value, out result));
            Assert.False(DataEdit.TryEvaluate("数量+", value, out result));
        }

        [Fact]
        public void SeededBillFormulas_GiveAmountRebateAndNetInShowOrder()
        {
            // The ProductXSDetail formulas shipped in data\slhynew.sql, run in showXH order as
            // Begin_jsgs runs them, on a line of 10 at 12.5 with a rebate rate of 0.5.
            Dictionary<string, decimal> line = new Dictionary<string, decimal> { { "cpsl", 10m }, { "cpPrice", 12.5m }, { "zgbl", 0.5m } };
            string sql = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "slhynew.sql"));
            foreach (Match m in Regex.Matches(sql, @"select tbId,(\d+),'(\w+)','[^']*','[^']*',\d+,'([^']+)',.* where tbName='ProductXSDetail'").Cast<Match>().OrderBy(x => int.Parse(x.Groups[1].Value)))
            {
                decimal v;
                Assert.True(DataEdit.TryEvaluate(m.Groups[3].Value, n => line.ContainsKey(n) ? line[n] : (decimal?)null, out v));
                line[m.Groups[2].Value] = v;
            }
            Assert.Equal(125m, line["Amount"]);
            Assert.Equal(5m, line["zgAmount"]);
            Assert.Equal(120m, line["ssAmount"]);
        }

        [Fact]
        public void FilterSql_QuotesValuesByColumnType()
        {
            Condition contains = new Condition { Operator = ConditionOperator.Contains, Parameter = "50%'s" };
            Assert.Equal("[cpName] like N'%50[%]''s%'", DataEdit.FilterSql("cpName", typeof(string), contains));

            Condition from = new Condition { Operator = ConditionOperator.GreaterThanOrEqualTo, Parameter = new DateTime(2026, 12, 1) };
            Assert.Equal("[DjDateTime]>='2026-12-01 00:00:00'", DataEdit.FilterSql("DjDateTime", typeof(DateTime), from));

            Condition notNumber = new Condition { Operator = ConditionOperator.Equals, Parameter = "abc" };
            Assert.Null(DataEdit.FilterSql("cpID", typeof(int), notNumber));
            Assert.Null(DataEdit.FilterSql("cpID", typeof(int), new Condition()));
        }
    }
}

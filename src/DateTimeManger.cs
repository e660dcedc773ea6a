using System;

namespace WpfMeltalorNew
{
    /// <summary>
    /// 日期差的单位
    /// </summary>
    public enum DateInterval
    {
        Day
    }

    /// <summary>
    /// 日期处理
    /// </summary>
    public static class DateTimeManger
    {
        /// <summary>
        /// 本月第一天，供 DatePicker.Text 使用
        /// </summary>
        public static string GetMonthFirstDay()
        {
            DateTime now = DateTime.Now;
            return new DateTime(now.Year, now.Month, 1).ToShortDateString();
        }

        /// <summary>
        /// 某年某月的天数
        /// </summary>
        public static int GetDaysInMonth(int year, int month)
        {
            return DateTime.DaysInMonth(year, month);
        }

        /// <summary>
        /// 两个日期相差的日历天数（d2 - d1）
        /// </summary>
        public static long DateDiff(DateInterval interval, DateTime d1, DateTime d2)
        {
            return (long)(d2.Date - d1.Date).TotalDays;
        }
    }
}

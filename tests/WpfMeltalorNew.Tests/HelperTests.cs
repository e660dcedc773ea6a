using System;
using System.Globalization;
using Xunit;

namespace WpfMeltalorNew.Tests
{
    public class HelperTests
    {
        [Fact]
        public void IsNumber_TakesDigitsOnly()
        {
            IsNumberOrDate check = new IsNumberOrDate();
            Assert.True(check.IsNumber("0210"));
            Assert.False(check.IsNumber("12.5"));
            Assert.False(check.IsNumber("-3"));
            Assert.False(check.IsNumber(""));
        }

        [Fact]
        public void IsABC_TakesLatinLettersOnly()
        {
            IsNumberOrDate check = new IsNumberOrDate();
            Assert.True(check.IsABC("xsPym"));
            Assert.False(check.IsABC("ab1"));
            Assert.False(check.IsABC("饲料"));
            Assert.False(check.IsABC(""));
        }

        [Fact]
        public void IsDate_RefusesDaysThatDoNotExist()
        {
            IsNumberOrDate check = new IsNumberOrDate();
            Assert.True(check.IsDate("2024-02-29"));
            Assert.False(check.IsDate("2023-02-29"));
            Assert.False(check.IsDate("abc"));
        }

        [Fact]
        public void GetDaysInMonth_FollowsTheCalendar()
        {
            Assert.Equal(29, DateTimeManger.GetDaysInMonth(2024, 2));
            Assert.Equal(28, DateTimeManger.GetDaysInMonth(2023, 2));
            Assert.Equal(30, DateTimeManger.GetDaysInMonth(2023, 4));
            Assert.Equal(31, DateTimeManger.GetDaysInMonth(2023, 12));
        }

        [Fact]
        public void GetMonthFirstDay_IsDayOneOfThisMonth()
        {
            DateTime first = DateTime.Parse(DateTimeManger.GetMonthFirstDay(), CultureInfo.CurrentCulture);
            Assert.Equal(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1), first);
        }

        [Fact]
        public void DateDiff_CountsCalendarDays()
        {
            DateTime start = new DateTime(2024, 2, 27);
            Assert.Equal(3, DateTimeManger.DateDiff(DateInterval.Day, start, new DateTime(2024, 3, 1, 18, 30, 0)));
            Assert.Equal(-3, DateTimeManger.DateDiff(DateInterval.Day, new DateTime(2024, 3, 1, 18, 30, 0), start));
        }
    }
}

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
    }
}

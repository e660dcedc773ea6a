using System;
using System.Globalization;
using System.Linq;
using System.Text;
using WpfMeltalorNew;
using Xunit;

namespace WpfMeltalorNew.Tests
{
    public class DataEditTests
    {
        [Fact]
        public void MD5Pwd_IsTheDigestOfTheGbkBytesAsGbkText()
        {
            // MD5 of the GBK bytes of "密码1" is 4377af4706557b8b10ba9f5ebdfbdcaf; the stored form is
            // those 16 bytes decoded as GBK text, so it fits varchar(50).
            byte[] digest = { 0x43, 0x77, 0xaf, 0x47, 0x06, 0x55, 0x7b, 0x8b, 0x10, 0xba, 0x9f, 0x5e, 0xbd, 0xfb, 0xdc, 0xaf };
            string hash = new DataEdit().MD5Pwd("密码1");
            Assert.Equal(Encoding.GetEncoding(936).GetString(digest), hash);
            Assert.InRange(hash.Length, 1, 16);
        }

        [Fact]
        public void GenerateOrderNumber_IsAtMost21DigitsAndNew()
        {
            string first = DataEdit.GenerateOrderNumber();
            string second = DataEdit.GenerateOrderNumber();
            Assert.InRange(first.Length, 1, 21);
            Assert.True(first.All(char.IsDigit));
            Assert.True(second.All(char.IsDigit));
            Assert.NotEqual(first, second);
            // It starts with a timestamp, so numbers sort by time.
            DateTime.ParseExact(first.Substring(0, 17), "yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void MyConnString_AdminKeepsTheServerPartAndUsesMaster()
        {
            string main = new DataEdit().myConnString();
            string server = main.Split(';')[0];
            Assert.StartsWith("Data Source=", server);
            Assert.Contains("Initial Catalog=slhynew", main);

            sqlDataBase sd = new sqlDataBase();
            Assert.Equal(main, sd.MyConnString(false));
            string admin = sd.MyConnString(true);
            Assert.StartsWith(server + ";Initial Catalog=master;", admin);
            Assert.DoesNotContain("slhynew", admin);
            // With the shipped defaults the admin string is exactly this.
            Assert.Equal("Data Source=.;Initial Catalog=master;Integrated Security=True", admin);
        }
    }
}

using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using WpfMeltalorNew;
using Xunit;

namespace WpfMeltalorNew.Tests
{
    public class DataEditTests
    {
        [Fact]
        public void MD5Pwd_IsTheDigestAsGbkText()
        {
            // The stored form: the 16-byte MD5 digest of the GBK bytes, decoded as GBK text, so it
            // has at most 16 characters and fits varchar(50).
            Encoding gbk = Encoding.GetEncoding(936);
            string expected;
            using (MD5 md5 = MD5.Create())
            {
                expected = gbk.GetString(md5.ComputeHash(gbk.GetBytes("abc123")));
            }
            string hash = new DataEdit().MD5Pwd("abc123");
            Assert.Equal(expected, hash);
            Assert.InRange(hash.Length, 1, 16);
            Assert.NotEqual("abc123", hash);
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

using System;
using System.IO;
using System.Linq;
using Xunit;

namespace WpfMeltalorNew.Tests
{
    // The registration record is written where SoftReg keeps it (the system directory); each test
    // uses a record name of its own and removes it afterwards.
    public class SoftRegTests
    {
        private static SoftReg NewReg()
        {
            return new SoftReg { RegFileName = "WpfMeltalorNewTest" + Guid.NewGuid().ToString("N") };
        }

        private static void Remove(SoftReg reg)
        {
            File.Delete(Environment.SystemDirectory + "\\" + reg.RegFileName + ".bin");
        }

        [Fact]
        public void FirstStart_GivesThirtyTrialDaysThatCountDown()
        {
            SoftReg reg = NewReg();
            try
            {
                // As MainWindow does on the first start: a new machine code, no registration code.
                reg.WriteRegInfo(reg.GetHardId(), "");
                Assert.Equal(30, reg.ReadDateDay());
                Assert.False(reg.RegOKBool());

                // A trial that started ten days ago has twenty days left.
                string started = new string(DateTime.Now.AddDays(-10).ToString("yyyyMMdd").Reverse().ToArray());
                reg.WriteRegInfo("1234567890-1234567890-1234567890-" + started + "*TY2015KJ", "");
                Assert.Equal(20, reg.ReadDateDay());
            }
            finally
            {
                Remove(reg);
            }
        }

        [Fact]
        public void WrongRegistrationCode_IsRefused()
        {
            SoftReg reg = NewReg();
            try
            {
                string machine = reg.GetHardId();
                Assert.False(reg.MyRegStringBool(machine, "1234-5678-9012"));
                reg.WriteRegInfo(machine, "1234-5678-9012");
                Assert.False(reg.RegOKBool());
                // A record with a code is no longer a trial.
                Assert.Equal(0, reg.ReadDateDay());
            }
            finally
            {
                Remove(reg);
            }
        }
    }
}

/*
 * Stores and checks a registration record bound to this machine. A host code is built from three
 * padded random numbers, the registration date written backwards and the first physical-media
 * serial number reported by WMI. A registration text is valid when it equals a number derived from
 * digits of that code. WriteRegInfo serializes a three-item ArrayList (host code, registration
 * text or "Null", result marker) to a .bin file in the system directory, and the reading methods
 * deserialize that same file through a binder that admits only ArrayList. RegFileName must be set
 * before any file method runs, since every path is built from it.
 */
using System;
using System.Management;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace WpfMeltalorNew
{
    class SoftReg
    {
        /// <summary>
        /// 文件的保存文件
        /// </summary>
        string mySysFold = System.Environment.SystemDirectory;

        /// <summary>
        /// 软件认证的文件名
        /// </summary>
        private string _RegFileName;
        /// <summary>
        /// Base name of the record file, with no folder or extension; a null value makes the path
        /// end in a bare ".bin".
        /// </summary>
        public string RegFileName
        {

            get { return _RegFileName; }
            set { _RegFileName = value; }

        }

        /// <summary>
        /// 只允许读取认证文件中的列表
        /// </summary>
        private sealed class RegInfoBinder : SerializationBinder
        {
            /// <summary>
            /// Only ArrayList's full type name is accepted; any other name throws
            /// SerializationException, which the reading methods either catch (returning "" or
            /// false) or pass on to their caller.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(ArrayList).FullName)
                {
                    return typeof(ArrayList);
                }
                throw new SerializationException("不允许的类型: " + typeName);
            }
        }

        /// <summary>
        /// 获取相应的硬盘唯一号
        /// </summary>
        /// <returns></returns>
        public string GetHardNumberId()
        {
            string S = "";
            // Falls back to a fixed string whenever the WMI query fails or the first instance has
            // no SerialNumber, since calling ToString on a null property value throws.
            try
            {

                ManagementClass mc = new ManagementClass("Win32_PhysicalMedia");//获取PhysicalMedia对象
                ManagementObjectCollection moc = mc.GetInstances();//返回一个MamagementObjectCollection集合对象
                foreach (ManagementObject mo in moc)
                {
                    S = mo["SerialNumber"].ToString().Trim();//获取实例的属性的值
                    // Only the first instance reported is used; with no instances at all the
                    // result stays "".
                    break;
                }
            }
            catch
            {
                S = "TY2015KJ";
            }
            return S;
        }
        /// <summary>
        /// 序列化对象写入到文件中
        ///第一个是硬盘ID,第二是序列化ID
        /// </summary>
        public void WriteRegInfo(string MyHardId, string TextReg)
        {
           
                // Record layout that every reader depends on: index 0 is the trimmed host code,
                // index 1 the trimmed registration text or "Null", and index 2 the marker for the
                // check made at write time.
                ArrayList RegStringList = new ArrayList();
                Stream fStream;
                BinaryFormatter bFormat = new BinaryFormatter();
                try
                {

                    RegStringList.Add(MyHardId.Trim());

                    // A blank text is stored as "Null", which ReadRegInfo turns back into "" and
                    // ReadDateDay uses to decide whether to count days.
                    if (TextReg.Trim() == "")
                    {
                        RegStringList.Add("Null");
                    }
                    else
                    {
                        RegStringList.Add(TextReg.Trim());
                    }
                    // The result of the check is stored as a marker, but RegOKBool runs the check
                    // again on the stored values rather than relying on the marker alone.
                    if (MyRegStringBool(MyHardId, TextReg))
                    {
                        RegStringList.Add("成功");
                    }
                    else
                    {
                        RegStringList.Add("失败");
                    }



                    // FileMode.Create replaces any existing record, so each call leaves exactly
                    // one record.
                    fStream = new FileStream(mySysFold + "\\" + _RegFileName + ".bin", FileMode.Create);
                    bFormat.Serialize(fStream, RegStringList);
                    fStream.Close();
                }
                catch (Exception ex)
                {
                    // Failures are shown in a message box and not rethrown, so the caller gets no
                    // signal that nothing was written.
                    MessageBox.Show(ex.ToString(), "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                }
            
        }
        /// <summary>
        /// 从文件中读取序列化对象内容
        /// 从中取得序列化ID
        /// </summary>
        public string ReadRegInfo()
        {
            // Returns the stored registration text (index 1); a missing or unreadable file, a
            // rejected type or a list shorter than two items all yield "".
            ArrayList RegStringList = new ArrayList();
            string MyTextRead = "";

            BinaryFormatter bFormat1 = new BinaryFormatter();
            bFormat1.Binder = new RegInfoBinder();
            try
            {
                FileStream fStreamRead1 = new FileStream(mySysFold + "\\" + _RegFileName + ".bin", FileMode.Open);
                RegStringList = (ArrayList)bFormat1.Deserialize(fStreamRead1);
                MyTextRead = RegStringList[1].ToString();
                fStreamRead1.Close();
                if (MyTextRead.Trim() == "Null")
                {
                    return "";
                }
                else
                {
                    return MyTextRead;
                }

            }
            catch
            {
                return "";
            }
        }
         /// <summary>
         /// 返回真则认证成功
         /// </summary>
         /// <returns></returns>
         public bool RegOKBool()
         {
             // Returns true only when the stored marker is "成功" and the stored host code and text
             // still pass MyRegStringBool; any read or parse failure gives false.
             ArrayList RegStringList = new ArrayList();
             string MyTextRead = "";

             BinaryFormatter bFormat1 = new BinaryFormatter();
             bFormat1.Binder = new RegInfoBinder();
             try
             {
                 FileStream fStreamRead1 = new FileStream(mySysFold + "\\" + _RegFileName + ".bin", FileMode.Open);
                 RegStringList = (ArrayList)bFormat1.Deserialize(fStreamRead1);
                 MyTextRead = RegStringList[2].ToString();
                 string storedHardId = RegStringList[0].ToString();
                 string storedRegText = RegStringList[1].ToString();
                 fStreamRead1.Close();
                 if (MyTextRead.Trim() == "成功" && MyRegStringBool(storedHardId, storedRegText))
                 {
                     return true;
                 }
                 else
                 {
                     return false;
                 }

             }
             catch
             {
                 return false;
             }
         }
        /// <summary>
        /// 感觉注册值的正确性
        /// </summary>
         public bool MyRegStringBool(string MyHardId,string TextReg)
         {
             try
             {
                 // Checks a registration text against a host code. The part before the first '*'
                 // is split on '-', and from each of the first three groups every other character
                 // is taken: characters at odd positions for an even-length group, at even
                 // positions for an odd-length one. For example "123456" gives "246" and "12345"
                 // gives "135".
                 string[] MyRegString = new string[2];
                
                 string MyArithmetic1 = "";
                 string MyArithmetic2 = "";
                 string MyArithmetic3 = "";
                 char[] SplitString = new char[] { '*' };
                 MyRegString = MyHardId.Split(SplitString);
                 char[] MySplitArithmetic = new char[] { '-' };
                 string[] ArithmeticList = new string[4];
                 // Fewer than three groups makes the indexing below throw, which the catch turns
                 // into a message box and false.
                 ArithmeticList = MyRegString[0].ToString().Split(MySplitArithmetic);

                 // Groups made by GetMainchNum are 9 or 10 characters long, and both branches take
                 // 5 characters from them: positions 0,2,4,6,8 for 9 and 1,3,5,7,9 for 10.
                 if (ArithmeticList[0].ToString().Length % 2 == 0)
                 {
                     for (int i = 0; i <= ArithmeticList[0].ToString().Length - 1; i = i + 2)
                     {
                         MyArithmetic1 += ArithmeticList[0].ToString().Substring(i + 1, 1);
                     }
                 }
                 else
                 {
                     for (int i = 0; i <= ArithmeticList[0].ToString().Length - 1; i = i + 2)
                     {
                         MyArithmetic1 += ArithmeticList[0].ToString().Substring(i, 1);
                     }
                 }

                 if (ArithmeticList[1].ToString().Length % 2 == 0)
                 {
                     for (int i = 0; i <= ArithmeticList[1].ToString().Length - 1; i = i + 2)
                     {
                         MyArithmetic2 += ArithmeticList[1].ToString().Substring(i + 1, 1);
                     }
                 }
                 else
                 {
                     for (int i = 0; i <= ArithmeticList[1].ToString().Length - 1; i = i + 2)
                     {
                         MyArithmetic2 += ArithmeticList[1].ToString().Substring(i, 1);
                     }
                 }

                 if (ArithmeticList[2].ToString().Length % 2 == 0)
                 {
                     for (int i = 0; i <= ArithmeticList[2].ToString().Length - 1; i = i + 2)
                     {
                         MyArithmetic3 += ArithmeticList[2].ToString().Substring(i + 1, 1);
                     }
                 }
                 else
                 {
                     for (int i = 0; i <= ArithmeticList[2].ToString().Length - 1; i = i + 2)
                     {
                         MyArithmetic3 += ArithmeticList[2].ToString().Substring(i, 1);
                     }
                 }

                 // Three 5-digit pieces give at most 15 digits, well inside the Int64 range; any
                 // non-digit character makes ToInt64 throw instead.
                 string MyID1 = MyArithmetic1 + MyArithmetic2 + MyArithmetic3;
                 long MyIDValue = System.Convert.ToInt64(MyID1);
                 // A fixed constant is subtracted and Abs keeps the expected value non-negative
                 // whichever side of the constant it falls.
                 long c = MyIDValue - 66615808398138;
                 c = System.Math.Abs(c);

                 // This is a plain string comparison, so only outer spaces in TextReg are
                 // forgiven; leading zeros or inner spaces fail.
                 if (TextReg.Trim() == c.ToString())
                 {
                     return true;
                 }
                 else
                 {
                     return false;
                 }
             }
             catch(Exception ex)
             {
                 MessageBox.Show(ex.ToString());
                 return false;
             }
         }
         /// <summary>
         /// 从文件中读取的软件主机码
         /// </summary>
         /// <returns></returns>
         public string ReadMainchNum()
         {
             // Returns the whole stored host code (index 0), date and disk serial included, or ""
             // on any failure, which GetHardId reads as "no record".
             ArrayList RegStringList = new ArrayList();
             string MyTextRead = "";

             BinaryFormatter bFormat1 = new BinaryFormatter();
             bFormat1.Binder = new RegInfoBinder();
             try
             {
                 FileStream fStreamRead1 = new FileStream(mySysFold + "\\" + _RegFileName + ".bin", FileMode.Open);
                 RegStringList = (ArrayList)bFormat1.Deserialize(fStreamRead1);
                 MyTextRead = RegStringList[0].ToString();
                 fStreamRead1.Close();
                 return MyTextRead;
             }
             catch
             {
                 return "";
             }
         }
         /// <summary>
         /// 从文件中取得天数
         /// </summary>
         /// <returns></returns>
         public long ReadDateDay()
         {
             // Unlike the other readers there is no catch: a missing file or a bad record throws
             // to the caller. A count is computed only while the stored text is "Null"; otherwise
             // the result is 0.
             ArrayList RegStringList = new ArrayList();
             string MyTextRead = "";

             BinaryFormatter bFormat1 = new BinaryFormatter();
             bFormat1.Binder = new RegInfoBinder();

             string mignchi = "";
             FileStream fStreamRead1 = new FileStream(mySysFold + "\\" + _RegFileName + ".bin", FileMode.Open);
             RegStringList = (ArrayList)bFormat1.Deserialize(fStreamRead1);
             mignchi = RegStringList[0].ToString();
             MyTextRead = RegStringList[1].ToString();
             fStreamRead1.Close();
             if (MyTextRead.Trim() == "Null")
             {
                 string[] mysplit = new string[4];
                 char[] mychar = new char[1];
                 mychar[0] = '-';
                 // The fourth '-' group holds the backwards date followed by '*' and the disk
                 // serial; splitting it on '*' keeps just the date.
                 mysplit = mignchi.Split(mychar);
                 string mydate1 = mysplit[3].ToString();
                 char[] mychar2 = new char[1];
                 mychar2[0] = '*';
                 mydate1 = mydate1.Split(mychar2)[0].ToString();

                 string bb = "";
                 // The date was stored as yyyyMMdd written backwards, so reversing it again
                 // restores yyyyMMdd, and the substrings at 0, 4 and 6 give year, month and day.
                 for (int i = mydate1.Length - 1; i >= 0; i--)
                 {
                     bb += mydate1.Substring(i, 1);
                 }
                 mydate1 = bb;

                 // Fewer than eight characters, or digits that do not form a real date, make this
                 // line throw.
                 DateTime mydate = System.Convert.ToDateTime(mydate1.Substring(0, 4).Trim() + "-" + mydate1.Substring(4, 2).Trim() + "-" + mydate1.Substring(6, 2).Trim());
                 // The result is 30 minus the value DateTimeManger.DateDiff returns for the Day
                 // interval between the stored date and now.
                 return 30 - DateTimeManger.DateDiff(DateInterval.Day, mydate, System.DateTime.Now);
             }
             else
             {
                 return 0;
             }

         }
         /// <summary>
         /// 从文件中读取硬盘ID
         /// </summary>
         /// <returns></returns>
         public string ReadHardNumberId()
         {
             // Returns the text between the first and second '*' of the stored host code, which is
             // the disk serial as it was at registration; a code with no '*' throws
             // IndexOutOfRangeException, and file errors are not caught.
             ArrayList RegStringList = new ArrayList();
             string MyTextRead = "";

             BinaryFormatter bFormat1 = new BinaryFormatter();
             bFormat1.Binder = new RegInfoBinder();

             string mignchi = "";
             FileStream fStreamRead1 = new FileStream(mySysFold + "\\" + _RegFileName + ".bin", FileMode.Open);
             RegStringList = (ArrayList)bFormat1.Deserialize(fStreamRead1);
             mignchi = RegStringList[0].ToString();
             fStreamRead1.Close();
             char[] mychar2 = new char[1];
             mychar2[0] = '*';
             string[] mysplit2 = new string[2];
             mysplit2 = mignchi.Split(mychar2);
             MyTextRead = mysplit2[1].ToString();
             return MyTextRead;
         }
        /// <summary>
        /// 获取认证当天时间
        /// </summary>
        /// <returns></returns>
         private string GetRegDate()
         {
             // Builds yyyyMMdd with zero-padded month and day, so the result has eight characters
             // for a four-digit year.
             string NowYear;
             string NowMonth;
             string NowDay;
             NowYear = System.DateTime.Now.Year.ToString();
             NowMonth = System.DateTime.Now.Month.ToString();
             if (NowMonth.Length == 1)
             {
                 NowMonth = "0" + NowMonth;
             }
             NowDay = System.DateTime.Now.Day.ToString();
             if (NowDay.Length == 1)
             {
                 NowDay = "0" + NowDay;
             }
             string mydate = NowYear + NowMonth + NowDay;
             string bb = "";
             // The string is then reversed character by character; ReadDateDay relies on this
             // exact reversal to recover the date.
             for (int i = mydate.Length - 1; i >= 0; i--)
             {
                 bb += mydate.Substring(i, 1);
             }
             mydate = bb;
             return mydate;
         }
         /// <summary>
         /// 产生硬盘机唯一ID
         /// 三组随机数加上倒序的认证日期和硬盘号
         /// </summary>
         /// <returns></returns>
         private string GetMainchNum()
         {
             // Builds a new host code of the form n1-n2-n3-backwardsDate*diskSerial. Each n is a
             // Random.Next value of 1 to 10 digits.
             Random MyRandom = new Random();
             string MyString = "";
             for (int i = 1; i <= 3; i++)
             {
                 MyString = MyString + MyRandom.Next() + "-";
             }
             // Dropping the trailing '-' leaves exactly three parts after the split.
             MyString = MyString.Substring(0, MyString.Length - 1);
             string[] mysplit = new string[3];
             char[] mychar = new char[1];
             mychar[0] = '-';
             mysplit = MyString.Split(mychar);
             string mynum1 = mysplit[0].ToString();
             string mynum2 = mysplit[1].ToString();
             string mynum3 = mysplit[2].ToString();
             string myspace1;
             // Short numbers are padded on the right, not the left, up to 9 digits, so 1234567
             // becomes 123456700; numbers already 9 or 10 digits long are kept.
             if (mynum1.Length < 9)
             {
                 myspace1 = "";
                 for (int i = 0; i <= 9 - mynum1.Length-1; i++)
                 {
                     myspace1 += "0";
                 }
                 mynum1 = mynum1 + myspace1;
             }
             else if (mynum1.Length > 10)
             {
                 mynum1 = mynum1.Substring(0, 10);
             }
             if (mynum2.Length < 9)
             {
                 myspace1 = "";
                 for (int i = 0; i <= 9 - mynum2.Length-1; i++)
                 {
                     myspace1 += "0";
                 }
                 mynum2 = mynum2 + myspace1;
             }
             else if (mynum2.Length > 10)
             {
                 mynum2 = mynum2.Substring(0, 10);
             }
             if (mynum3.Length < 9)
             {
                 myspace1 = "";
                 for (int i = 0; i <= 9 - mynum3.Length-1; i++)
                 {
                     myspace1 += "0";
                 }
                 mynum3 = mynum3 + myspace1;
             }
             else if (mynum3.Length > 10)
             {
                 mynum3 = mynum3.Substring(0, 10);
             }

             // GetHardNumberId may contribute its fixed fallback string when no serial could be
             // read.
             MyString = mynum1 + "-" + mynum2 + "-" + mynum3 + "-" + GetRegDate()+"*"+GetHardNumberId();
             return MyString;
         }
        /// <summary>
        /// 读取已保存的主机码，没有则产生新的主机码
        /// </summary>
        /// <returns></returns>
         public string GetHardId()
         {
             // Reuses a readable stored host code, else makes a new one; the new code is not saved
             // here and reaches the file only when passed to WriteRegInfo.
             if (ReadMainchNum().Trim() != "")
             {
                 return ReadMainchNum();
             }
             else
             {
                 return GetMainchNum();
             }


         }
    }
}

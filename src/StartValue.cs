/*
 * Holds static values shared across the process: the database name, fields for the logged-in user
 * and the registration file name. It also offers helpers for the current year and month as one
 * integer and for a per-user permission lookup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace WpfMeltalorNew
{
    class StartValue
    {
        public static string myDataBaseName = "slhynew";

        public static int ValueCompanyID;
        public static int UserID;
        public static string UserName;
        public static string TrueName;
        public static string UserPwd;
        public static int ManageType;

        public static string softRegName = "WpfPublic";

        /// <summary>
        /// 取当前年月
        /// </summary>
        /// <returns></returns>
        public static int get_cur_yearmoth()
        {
            // The month is padded to two digits so year and month join into a six-digit number
            // that sorts in time order.
            string mymoth = System.DateTime.Now.Month.ToString();
            if (mymoth.Length == 1)
            {
                mymoth = "0" + mymoth;
            }
            return Convert.ToInt32(System.DateTime.Now.Year.ToString() + mymoth);
        }
        /// <summary>
        /// 权限判断
        /// </summary>
        /// <param name="flname"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        public static bool yn_qx_bool(string flname, int userid)
        {
            // Looks up the ynbool column for this user and item through DataEdit.GetAllInfo;
            // single quotes in the item name are doubled before it is joined into the SQL text.
            DataEdit myedit = new DataEdit();
            bool flag;
            string ss = myedit.GetAllInfo("select ynbool from sys_User_qxSetup where UserID=" + userid + " and xmName='" + (flname ?? "").Replace("'", "''") + "'");
            // A null or blank result means no permission row, so access is refused.
            if (ss==null || ss.Trim().Length == 0)
            {
                flag = false;
            }
            else
            {
                // Convert.ToBoolean accepts only "True" or "False" text (any case) and throws on
                // anything else.
                flag = Convert.ToBoolean(ss.Trim());
            }
            return flag;
        }
    }
}

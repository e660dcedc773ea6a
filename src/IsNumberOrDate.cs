/*
 * Stateless input checks; null or empty text fails the digit and letter tests.
 */
using System;
using System.Linq;

namespace WpfMeltalorNew
{
    /// <summary>
    /// 输入验证：数字、字母（拼音简码）、日期
    /// </summary>
    public class IsNumberOrDate
    {
        /// <summary>
        /// 只含数字 0-9
        /// </summary>
        public bool IsNumber(string s)
        {
            // Only ASCII 0-9 pass, so "-1", "1.5" and full-width digits give false.
            return !string.IsNullOrEmpty(s) && s.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// 只含英文字母
        /// </summary>
        public bool IsABC(string s)
        {
            return !string.IsNullOrEmpty(s) && s.All(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'));
        }

        /// <summary>
        /// 是正确的日期
        /// </summary>
        public bool IsDate(string s)
        {
            DateTime d;
            // Parsed with the current culture; null gives false.
            return DateTime.TryParse(s, out d);
        }
    }
}

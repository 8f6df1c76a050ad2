/*
 * Conversion and text helpers that turn strings into bool, double, int and DateTime values, and
 * never throw. Parse failures come back as a caller-supplied default or as false. Each method
 * stands alone, with no state shared between them. Number parsing goes through Convert, so it
 * follows the current culture. GetStr extracts the text between two markers and reports where the
 * match ended, so a caller can pass that position back in to scan repeated occurrences.
 */
using System;
namespace quadaDex
{
    #region 字符串处理
    public class clsString
    {
        public clsString()
        {
        }

        /// <summary>
        /// 字符串转布尔型。
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public bool StrToBool(string Str, bool defValue)
        {
            try
            {
                // "1" and "true" in any case give true, and every other string gives false. A null
                // string skips the first test and throws at ToLower, which returns defValue.
                if (Str == "1" || Str.ToLower() == "true")
                {
                    return (true);
                }
                return (false);
            }
            catch
            {
                return (defValue);
            }
        }

        /// <summary>
        /// 字符串转浮点型。
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public double StrToDouble(string Str, double defValue)
        {
            try
            {
                // A null string converts to 0 rather than throwing, so null gives 0, not defValue.
                return (Convert.ToDouble(Str));
            }
            catch
            {
                return (defValue);
            }
        }

        /// <summary>
        /// 字符串转整型。
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public int StrToInt(string Str, int defValue)
        {
            try
            {
                return (Convert.ToInt32(Str));
            }
            catch
            {
                return (defValue);
            }
        }

        /// <summary>
        /// 字符串转整型。
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public int StrToInt(string Str, int minValue, int maxValue, int defValue)
        {
            try
            {
                int tempResult = (Convert.ToInt32(Str));
                // Both bounds are inclusive. With min 1 and max 10, "10" gives 10, "11" gives
                // defValue, and text that doesn't parse also gives defValue.
                if (tempResult < minValue || tempResult > maxValue)
                {
                    return defValue;
                }
                return tempResult;
            }
            catch
            {
                return (defValue);
            }
        }

        /// <summary>
        /// 布尔型字符串转整型。
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public int BoolToInt(bool sValue)
        {
            try
            {
                if (sValue == true)
                {
                    return (1);
                }
                return (0);
            }
            catch
            {
                return (0);
            }
        }


        public bool IsBool(string sValue)
        {
            try
            {
                // Convert.ToBoolean accepts only "True" or "False" in any case, so "1" gives
                // false. A null string converts to false without throwing, so null gives true
                // here.
                Convert.ToBoolean(sValue);
                return (true);
            }
            catch
            {
                return (false);
            }
        }


        public bool IsDouble(string sValue)
        {
            try
            {
                // A null string converts to 0 without throwing, so null counts as a double.
                Convert.ToDouble(sValue);
                return (true);
            }
            catch
            {
                return (false);
            }
        }

        public bool IsInt(string sValue)
        {
            try
            {
                // Checks against the long range, so "3000000000" passes even though it exceeds
                // int. A null string converts without error but then throws at IndexOf, which
                // gives false.
                Convert.ToInt64(sValue);
                if (sValue.IndexOf(".") >= 0)
                {
                    return false;
                }
                return (true);
            }
            catch
            {
                return (false);
            }
        }


        /// <summary>
        /// 生成一个标准日期对象。
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public DateTime toDate(int year, int month, int day)
        {
            try
            {
                // The parts are joined as year-month-day and parsed. An impossible date such as
                // 2020, 2, 30 throws and falls back to 1900-01-01.
                return (Convert.ToDateTime(year.ToString() + "-" + month.ToString() + "-" + day.ToString()));
            }
            catch
            {
                return (Convert.ToDateTime("1900-1-1"));
            }
        }


        /// <summary>
        /// 把源字符串和要添加的字符串株合成新的字符串。
        /// </summary>
        /// <param name="str">源字符串</param>
        /// <param name="addstr">要添加的字符串</param>
        /// <returns></returns>
        public string AppendStr(string str, string addstr)
        {
            // Joins with a comma and skips empty sides. "a" and "b" give "a,b", while "" and "b"
            // give "b". A null str is not caught by these checks and concatenates as empty, so it
            // gives ",b".
            if (str == "")
            {
                return addstr;
            }
            if (addstr == "")
            {
                return str;
            }
            return str + "," + addstr;
        }

        /// <summary>
        /// 从指定的源字符串 str中 从iPos1开头的指定匹配字符串point1到第二个匹配点point2的内容。
        /// </summary>
        /// <param name="str"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="iPos1"></param>
        /// <param name="endPos"></param>
        /// <param name="defValue"></param>
        /// <returns></returns>
        public string GetStr(string str, string point1, string point2, int iPos1, out int endPos, string defValue)
        {
            int iPos = 0;
            endPos = 0;
            // An empty point1 keeps iPos at 0, which ignores iPos1 and starts the result at the
            // beginning of the string.
            if (point1 != "")
            {
                iPos = str.IndexOf(point1, iPos1);//iPos1表示从第几个字符开始匹配
            }
            if (iPos == -1)
            {
                // A missing point1 returns "" rather than defValue, and endPos stays 0.
                return "";
            }
            int iPos2;
            if (point2 == "")
            {
                iPos2 = str.Length;
            }
            else
            {
                // The search for point2 starts just after point1, so point2 must follow it. If
                // point2 is missing, iPos2 is -1 and defValue is returned.
                iPos2 = str.IndexOf(point2, iPos + point1.Length);//匹配point2的第一个字符的位置
            }
            string result;
            if ((iPos < iPos2) && (iPos >= 0))
            {
                // Example: str "k=[abc];" with point1 "[", point2 "]" and iPos1 0. Then iPos is 2
                // and iPos2 is 6, so the result is Substring(3, 3), which is "abc", and endPos
                // becomes 7, just past "]".
                result = str.Substring(iPos + point1.Length, iPos2 - iPos - point1.Length);
                endPos = iPos2 + point2.Length;
            }
            else
            {
                return defValue;
            }
            return result;
        }

    }
    #endregion
}

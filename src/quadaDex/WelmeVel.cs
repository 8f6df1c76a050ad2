/*
 * Reads an executable's product version, compares version strings and checks whether the process
 * runs as an administrator. The string CompareVer strips a leading "v", falls back to GetVer to
 * extract a version from surrounding text, and compares dot- or underscore-separated parts
 * numerically. GetVerByVerStr and the numeric CompareVer form a separate path that works on two
 * doubles per version.
 */
using System;
using System.Security.Principal;
using System.Windows.Forms;

namespace quadaDex
{
    public class WelmeVel
    {
        public static string VersionStr
        {
            get { return GetVersionStr(Application.ExecutablePath); }
        }

        ///  <summary>
        /// 获取exe程序的版本号
        /// </summary>
        /// <param name="exe_path"></param>
        /// <returns></returns>
        public static string GetVersionStr(string exe_path)
        {

            try
            {
                // Any failure, such as a missing file, gives an empty string rather than an
                // exception.
                return System.Diagnostics.FileVersionInfo.GetVersionInfo(exe_path).ProductVersion;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Splits "a.b.c.d" into a soft version a.b and a revision c.d, both as doubles, with b
        /// read as two digits so that minor 10 is above minor 9; "1.2.3" gives 1.02 and 3. Other
        /// part counts leave both at 0, and parts that fail to parse become 0.
        /// </summary>
        public static void GetVerByVerStr(string ver, out double _softVer, out double _reVer)
        {

            _softVer = 0;
            _reVer = 0;
            string[] tmps = ver.Split('.');

            switch (tmps.Length)
            {
                case 1:
                    _softVer = tmps[0].ToDouble(0);
                    break;
                case 2:
                    _softVer = (tmps[0] + "." + tmps[1].PadLeft(2, '0')).ToDouble(0);
                    break;
                case 3:
                    _softVer = (tmps[0] + "." + tmps[1].PadLeft(2, '0')).ToDouble(0);
                    _reVer = tmps[2].ToDouble(0);
                    break;
                case 4:
                    _softVer = (tmps[0] + "." + tmps[1].PadLeft(2, '0')).ToDouble(0);
                    _reVer = (tmps[2] + "." + tmps[3]).ToDouble(0);
                    break;
            }
        }


        /// <summary>
        /// 比较新旧版本(返回：1新版本较新，-1新版本较旧，0一样新,-1000版本错误格式)
        /// </summary>
        public static int CompareVer(string oldVer, string newVer)
        {
            // Only exactly equal strings short-circuit to 0; "v1.2" against "1.2" goes through the
            // parsing below.
            if (oldVer == newVer)
            {
                return 0;
            }

            string old_v = oldVer;
            string new_v = newVer;

            if (old_v.StartsWith("v", StringComparison.OrdinalIgnoreCase))
            {
                old_v = old_v.Substring(1);
            }
            if (new_v.StartsWith("v", StringComparison.OrdinalIgnoreCase))
            {
                new_v = new_v.Substring(1);
            }

            bool hasErr = false;
            // Text that still fails IsInt after removing dots and underscores is reduced to the
            // version GetVer finds in it, and hasErr then stops an equal result from being
            // reported as 0.
            if (!(old_v.Replace(".", "").Replace("_", "")).IsInt())
            {
                old_v = GetVer(old_v);
                hasErr = true;
                if (old_v.Length == 0)
                {
                    return -1000;
                }
            }
            if (!(new_v.Replace(".", "").Replace("_", "")).IsInt())
            {
                new_v = GetVer(new_v);
                hasErr = true;
                if (new_v.Length == 0)
                {
                    return -1000;
                }
            }

            string[] oldVs = old_v.Split("._".ToCharArray());
            string[] newVs = new_v.Split("._".ToCharArray());

            // Missing parts count as 0, so "1.2" and "1.2.0" compare equal, and "1.9" against
            // "1.10" gives 1 because 10 is above 9.
            for (int i = 0; i < Math.Max(newVs.Length, oldVs.Length); i++)
            {

                int newV = 0;
                if (newVs.Length > i)
                {
                    newV = newVs[i].ToInt();
                }
                int oldV = 0;
                if (oldVs.Length > i)
                {
                    oldV = oldVs[i].ToInt();
                }
                if (newV > oldV)
                    return 1;
                else if (newV < oldV)
                    return -1;
            }
            if (hasErr)
            {
                return -1000;
            }

            return 0;
        }


        /// <summary>
        /// Returns the version number found in a free-text title, or an empty string when the text
        /// holds no digit or dot.
        /// </summary>
        public static string GetVer(string _VerStr)
        {
            bool found = false;
            // Three fixed phrases are removed before scanning.
            string verStr = _VerStr.Replace("最新破解版", "").Replace("中文版", "").Replace("完美直装版", "");

            int start = verStr.Length;

            // This scan walks back from the end over trailing characters that are "." or pass
            // IsInt; the loop leaves start at the first character of that run.
            for (; start >= 1; start--)
            {
                string ch = verStr.Substring(start - 1, 1);
                if (ch != "." && !ch.IsInt())
                {
                    break;
                }
                found = true;
            }

            if (found)
            {
                string v_str = verStr.Substring(start);
                // A trailing run of digits alone is treated as a build number: for "App 1.2 build
                // 7" the run "7" is set aside, the prefix yields "1.2", and that is returned.
                if (v_str.IsInt())
                {
                    string p_vstr = GetVer(verStr.Substring(0, start));
                    if (p_vstr.Length > 0)
                    {
                        return p_vstr;
                    }
                }
                return v_str;
            }
            else
            {
                // With no trailing run, the last run of digits and dots anywhere in the text is
                // taken instead, so "Tool 3.1 beta" gives "3.1".
                start = verStr.Length;
                int end = -1;
                for (; start >= 1; start--)
                {
                    string ch = verStr.Substring(start - 1, 1);
                    if (ch == "." || ch.IsInt())
                    {
                        if (end == -1)
                        {
                            end = start - 1;
                        }
                        found = true;
                    }
                    else if (end != -1)
                    {
                        break;
                    }
                }

                if (found)
                {
                    // The inner loop stops just before the first non-digit after the run, so
                    // start is the start index and end the end index of the run.
                    return verStr.Substring(start, end - start + 1);
                }
                else
                {
                    return "";
                }
            }
        }


        /// <summary>
        /// 比较新旧版本(返回：1新版本较新，-1新版本较旧，0一样)
        /// </summary>
        public static int CompareVer(double _old_softVer, double _old_reVer, double _new_softVer, double _new_reVer)
        {
            if (_old_softVer < _new_softVer)
            {
                return 1;
            }
            else if (_old_softVer == _new_softVer)
            {
                if (_old_reVer < _new_reVer)
                {
                    return 1;
                }
                else if (_old_reVer == _new_reVer)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }


        public static bool IsAdministrator()
        {
            // The check uses the current process token, so a process that has not been elevated
            // usually reports false even for an administrator account.
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}

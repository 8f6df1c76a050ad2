/*
 * Wraps a Windows INI file whose path is fixed at construction, reading and writing it through the
 * kernel32 private-profile functions. String reads go through a 255-character buffer, and the
 * typed reads are layered on top. The int read parses the string read, the ranged int read checks
 * the int read against bounds, and the bool read reads "Yes"/"No" text. Each typed read returns
 * the caller's default on a missing, unparsable or out-of-range value. Deletes reuse the write
 * function with null arguments.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace quadaDex
{
    public class IniFile
    {
        /// <summary>
        /// INI file path passed unchanged to every API call; every read and write goes to this one
        /// file.
        /// </summary>
        string sPath;
        //声明写INI文件的API函数 
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        //声明读INI文件的API函数 
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="path">INI文件路径</param>
        public IniFile(string path)
        {
            sPath = path;
        }

        /// <summary>
        /// 写INI文件
        /// </summary>
        /// <param name="section">项目名称(如 [TypeName] )</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public void WriteIni(string section, string key, string value)
        {
            WritePrivateProfileString(section, key, value, this.sPath);
        }

        /// <summary>
        /// 写INI文件
        /// </summary>
        /// <param name="section">项目名称(如 [TypeName] )</param>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public void WriteIni(string section, string key, bool value)
        {
            // Booleans are stored as the words "Yes"/"No", which the bool ReadValue recognises on
            // the way back.
            if (value)
                WritePrivateProfileString(section, key, "Yes", this.sPath);
            else
                WritePrivateProfileString(section, key, "No", this.sPath);
        }

        /// <summary>
        /// 读出INI文件
        /// </summary>
        /// <param name="section">项目名称(如 [TypeName] )</param>
        /// <param name="key">键</param>
        public string ReadValue(string section, string key)
        {
            // The buffer capacity of 255 caps what can be returned, so a longer stored value comes
            // back cut short.
            StringBuilder retVal = new StringBuilder(255);
            // A missing key yields an empty string here, so the caller cannot tell it apart from a
            // key stored with an empty value.
            GetPrivateProfileString(section, key, "", retVal, retVal.Capacity, sPath);
            return retVal.ToString();
        }
        /// <summary>
        /// 读出INI文件
        /// </summary>
        /// <param name="section">项目名称(如 [TypeName] )</param>
        /// <param name="key">键</param>
        public string ReadValue(string section, string key, string defValue)
        {
            StringBuilder retVal = new StringBuilder(255);
            // When the key is absent, the API copies defValue into the buffer, so the default
            // comes back as ordinary text.
            GetPrivateProfileString(section, key, defValue, retVal, retVal.Capacity, sPath);
            return retVal.ToString();
        }

        public int ReadValue(string section, string key, int defValue)
        {
            try
            {
                // The default is passed as text so that a missing key parses back to itself. Text
                // such as "abc", an empty value, or a number beyond Int32 makes Convert throw, and
                // the catch returns defValue instead.
                return Convert.ToInt32(ReadValue(section, key, defValue.ToString()));
            }
            catch
            {
                return defValue;
            }
        }

        public int ReadValue(string section, string key, int min, int max, int defValue)
        {
            try
            {
                int num = ReadValue(section, key, defValue);
                // Bounds are inclusive; for example, a stored 42 with min 0 and max 10 falls back
                // to defValue.
                if (num >= min && num <= max)
                    return num;
                else
                    return defValue;
            }
            catch
            {
                return defValue;
            }
        }

        public bool ReadValue(string section, string key, bool defValue)
        {
            try
            {
                // A missing key returns defValue.ToString(), which is "True" or "False". "False"
                // matches the no branch, and "True" matches neither branch and falls through to
                // defValue, so both still return the default.
                string str = ReadValue(section, key, defValue.ToString());
                // The yes/no test ignores case, so "YES" or "yes" also count, but "true"/"1" do
                // not and yield defValue.
                if ((str.ToLower() == "yes") || (str == "Yes"))
                    return true;
                else
                {
                    if ((str.ToLower() == "no") || (str == "No") || (str == "False"))
                        return false;
                    else
                        return defValue;
                }
            }
            catch
            {
                return defValue;
            }
        }

        /// <summary>
        /// 删除指定段落下的键
        /// </summary>
        public void DelKey(string section, string key)
        {
            // A null value makes WritePrivateProfileString remove the key.
            WritePrivateProfileString(section, key, null, this.sPath);
        }
        /// <summary>
        /// 删除指定段落及其下所有键
        /// </summary>
        public void DelSection(string section)
        {
            // A null key makes WritePrivateProfileString remove the whole section with its keys.
            WritePrivateProfileString(section, null, null, this.sPath);
        }
    }
}

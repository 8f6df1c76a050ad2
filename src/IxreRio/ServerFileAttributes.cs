/*
 * Holds one file or folder entry's name, kind, address and modified time.
 */
using System;

namespace IxreRio
{
    /// <summary>
    /// 服务器文件属性.
    /// </summary>
    public struct ServerFileAttributes
    {
        public String Name;
        public Boolean IsFolder;
        public String Url;
        public DateTime LastModified;
    }
}

/*
 * Wraps a WebDAV server whose base URL and credentials are fixed in the constructor, sending each
 * operation as a single HTTP request with those credentials. Delete, upload and directory creation
 * join the base URL and a relative path with "/", while Download takes its path as a complete URI.
 * These operations report success or failure through integer codes and an optional error message
 * rather than exceptions. GetContents sends a PROPFIND, parses the multistatus XML and returns the
 * children keyed by their href, letting exceptions propagate.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

namespace IxreRio
{
    /// <summary>
    /// No call depends on another having run first; each method builds its own request from the
    /// three stored strings.
    /// </summary>
    public class WebDav
    {
        private string _UserName = "";
        private string _Password = "";
        private string _WebDavUrl = "";
        public WebDav(string _WebDavUrl, string _UserName, string _Password)
        {
            this._UserName = _UserName;
            this._Password = _Password;
            this._WebDavUrl = _WebDavUrl;
        }

        /// <summary>
        /// Returns 1 when the DELETE gets a response and 0 on any exception, including an HTTP
        /// error status, which GetResponse raises as a WebException.
        /// </summary>
        public int DelFile(string _WebFilePath)
        {
            try
            {
                HttpWebRequest myHttp = (HttpWebRequest)WebRequest.Create(new Uri(_WebDavUrl + "/" + _WebFilePath));
                myHttp.Credentials = new NetworkCredential(_UserName, _Password);
                myHttp.PreAuthenticate = true;
                myHttp.Method = "DELETE";
                myHttp.GetResponse().Close();
                return 1;
            }
            catch 
            {
                return 0;
            }
        }

        public int Download(string _WebFilePath, string _SavePath)
        {
            string error;
            return Download(_WebFilePath, _SavePath, out error);
        }

        /// <summary>
        /// Unlike the other operations, the path is parsed as an absolute URI and not joined to the
        /// base URL. Returns 1 on success and -1 on failure, with the exception message in error.
        /// </summary>
        public int Download(string _WebFilePath, string _SavePath, out string error)
        {
            error = "";
            try
            {
                WebRequest myFile = WebRequest.Create(new Uri(_WebFilePath));
                myFile.Credentials = new NetworkCredential(_UserName, _Password);
                myFile.Method = "GET";
                // -1 means no timeout, so a large or slow download is not cut off.
                myFile.Timeout = -1;
                using (Stream Out = myFile.GetResponse().GetResponseStream())
                using (FileStream OutFile = new FileStream(_SavePath, FileMode.Create))
                {
                    byte[] br = new byte[4096];
                    int bytes = Out.Read(br, 0, br.Length);
                    while (bytes > 0)
                    {
                        OutFile.Write(br, 0, bytes);
                        bytes = Out.Read(br, 0, br.Length);
                    }
                    OutFile.Close();
                    Out.Close();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return -1;
            }
            return 1;
        }

        public int Upload(string _WebFilePath, string _LocalFile)
        {
            string error;
            return Upload(_WebFilePath, _LocalFile, out error);
        }

        /// <summary>
        /// Streams the local file in 4096-byte chunks into the PUT body. Returns 1 on success and 0
        /// on failure, with the message in error.
        /// </summary>
        public int Upload(string _WebFilePath, string _LocalFile, out string error)
        {
            error = "";
            try
            {
                HttpWebRequest myHttp = (HttpWebRequest)WebRequest.Create(new Uri(_WebDavUrl + "/" + _WebFilePath));
                myHttp.Credentials = new NetworkCredential(_UserName, _Password);
                myHttp.PreAuthenticate = true;
                myHttp.Method = "PUT";
                // With buffering on, the body is held in memory until it is sent, so the content
                // length does not have to be set in advance.
                myHttp.AllowWriteStreamBuffering = true;
                Stream write = myHttp.GetRequestStream();
                FileStream uploadFile = new FileStream(_LocalFile, FileMode.Open, FileAccess.Read);
                byte[] bt = new byte[4096];
                int bytes = uploadFile.Read(bt, 0, bt.Length);
                while (bytes > 0)
                {
                    write.Write(bt, 0, bytes);
                    bytes= uploadFile.Read(bt, 0, bt.Length);
                }
                uploadFile.Close();
                write.Close();
                // The request is only sent and its status checked here; a server error surfaces as
                // an exception and yields 0.
                myHttp.GetResponse().Close();
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return 0;
            }
            return 1;
        }

        public int CreateDir(string Path)
        {
            string error;
            return CreateDir(Path, out error);
        }

        /// <summary>
        /// Builds the path one segment at a time. Empty segments from leading, doubled or trailing
        /// slashes are skipped, so "a//b/" issues MKCOL for "a" and then "a/b".
        /// </summary>
        public int CreateDir(string Path, out string error)
        {
            error = "";
            string[] p = Path.Split('/');
            string _p = "";
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i].Length != 0)
                {
                    if (_p.Length > 0)
                    {
                        _p = _p + "/";
                    }
                    _p = _p + p[i];
                    string err2;
                    // Each parent level is created before its child, because MKCOL fails when the
                    // parent is missing. A failure on a level that already exists does not stop
                    // the loop; only the last level's result is kept.
                    _createdir(_p, out err2);
                    error = err2;
                }
            }
            // Returns 1 when the last level was created, otherwise 0.
            if (error.Length == 0)
            {
                return 1;
            }
            return 0;
        }
 
        /// <summary>
        /// Issues one MKCOL for the given path relative to the base URL, returning 1 on success or
        /// 0 with the exception message.
        /// </summary>
        private int _createdir(string Path, out string error)
        {
            error = "";
            try
            {
                HttpWebRequest myHttp = (HttpWebRequest)WebRequest.Create(new Uri(_WebDavUrl + "/" + Path));
                myHttp.Credentials = new NetworkCredential(_UserName, _Password);
                myHttp.Method = "MKCOL";
                HttpWebResponse re = (HttpWebResponse)myHttp.GetResponse();
                re.Close();
                return 1;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Lists the entries under Path, recursively when deep is true, or only the immediate
        /// children otherwise. Network, XML or conversion errors are thrown to the caller.
        /// </summary>
        public SortedList<string, ServerFileAttributes> GetContents(string Path, bool deep)
        {
            Uri http = new Uri(_WebDavUrl + "/" + Path);
            HttpWebRequest myHttp = (HttpWebRequest)WebRequest.Create(http);
            myHttp.Headers.Add("Translate: f");
            myHttp.Credentials = new NetworkCredential(_UserName, _Password);
            // Asks only for the display name, collection flag and last-modified date of each
            // resource.
            string propfind = "<?xml version=\"1.0\" encoding=\"utf-8\"?><a:propfind xmlns:a=\"DAV:\"><a:prop><a:displayname/><a:iscollection/><a:getlastmodified/></a:prop></a:propfind>";

            myHttp.Method = "PROPFIND";
            if (deep)
            {
                myHttp.Headers.Add("Depth: infinity");
            }
            else
            {
                myHttp.Headers.Add("Depth: 1");
            }
            myHttp.ContentLength = propfind.Length;
            myHttp.ContentType = "text/xml";
            Stream stream = myHttp.GetRequestStream();
            stream.Write(Encoding.UTF8.GetBytes(propfind), 0, Encoding.ASCII.GetBytes(propfind).Length);
            stream.Close();
            StreamReader streamReader = new StreamReader(myHttp.GetResponse().GetResponseStream());
            StringBuilder stringBuilder = new StringBuilder();
            char[] array = new char[1024];
            int chars = streamReader.Read(array, 0, array.Length);
            while (chars > 0)
            {
                stringBuilder.Append(array, 0, chars);
                chars = streamReader.Read(array, 0, array.Length);
            }
            streamReader.Close();
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced in the response are not
            // fetched while loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(stringBuilder.ToString());
            XmlNamespaceManager xmlN = new XmlNamespaceManager(xmlDoc.NameTable);
            xmlN.AddNamespace("a", "DAV:");
            // The four node lists are matched by position, which assumes every response element
            // carries one of each property in the same order.
            XmlNodeList xmlDisplayname = xmlDoc.SelectNodes("//a:prop/a:displayname", xmlN);
            XmlNodeList xmlIsCollection = xmlDoc.SelectNodes("//a:prop/a:iscollection", xmlN);
            XmlNodeList xmlLastModified = xmlDoc.SelectNodes("//a:prop/a:getlastmodified", xmlN);
            XmlNodeList xmlHREF = xmlDoc.SelectNodes("//a:href", xmlN);
            SortedList<string, ServerFileAttributes> sortedList = new SortedList<string, ServerFileAttributes>();
            for (int i = 0; i < xmlDisplayname.Count; i++)
            {
                if (xmlHREF[i].InnerText.ToLower(new CultureInfo("en-US")).TrimEnd('/') != http.AbsoluteUri.ToLower(new CultureInfo("en-US")).TrimEnd('/'))
                {
                    ServerFileAttributes serverFileAttributes = default(ServerFileAttributes);
                    serverFileAttributes.Name = xmlDisplayname[i].InnerText;
                    // The flag text goes through an integer, so "1" gives true and "0" gives
                    // false; any non-numeric text throws.
                    serverFileAttributes.IsFolder = Convert.ToBoolean(Convert.ToInt32(xmlIsCollection[i].InnerText));
                    serverFileAttributes.Url = xmlHREF[i].InnerText;
                    serverFileAttributes.LastModified = Convert.ToDateTime(xmlLastModified[i].InnerText);
                    // Add throws if two entries have the same href; the list sorts by href with
                    // the default string comparer.
                    sortedList.Add(serverFileAttributes.Url, serverFileAttributes);
                }
            }
            return sortedList;
        }
    }
}

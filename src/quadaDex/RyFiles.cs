using System;
using System.IO;
using System.Text;

namespace quadaDex
{
    /// <summary>
    /// File helpers that take paths with the "&lt;sys&gt;" and "&lt;sys_x86&gt;" folder tokens
    /// and report failures the way their callers expect.
    /// </summary>
    public static class RyFiles
    {
        /// <summary>
        /// Expands "&lt;sys&gt;" to the system folder and "&lt;sys_x86&gt;" to the 32-bit system
        /// folder.
        /// </summary>
        public static string GetRealPath(string path)
        {
            return path.Replace("<sys>", Environment.GetFolderPath(Environment.SpecialFolder.System))
                .Replace("<sys_x86>", Environment.GetFolderPath(Environment.SpecialFolder.SystemX86));
        }

        /// <summary>
        /// Gives "" when the file cannot be read.
        /// </summary>
        public static string ReadAllText(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Throws when the file cannot be written.
        /// </summary>
        public static void WriteAllText(string path, string text, Encoding encoding)
        {
            File.WriteAllText(path, text, encoding);
        }

        /// <summary>
        /// Returns 0 when the file was deleted and -1 when it could not be.
        /// </summary>
        public static int DeleteFile(string path)
        {
            try
            {
                File.Delete(path);
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Creates the folder and its parents; an empty path or a failure is ignored, so the
        /// caller checks Directory.Exists itself.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            try
            {
                if (path.Length > 0)
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch
            {
            }
        }

        public static long GetFileSize(string path)
        {
            return new FileInfo(path).Length;
        }
    }
}

/*
 * Copies single files in 2 MiB chunks, and copies folder trees by calling that file copy for each
 * file they contain. It also counts files, sums folder sizes and copies an item into a folder
 * under a name that does not collide with an existing entry. Progress and cancellation go through
 * the two static events, so every instance shares the same subscribers. A handler that sets Cancel
 * stops the current walk or copy. CopyFolderByProgress counts the tree before copying so that the
 * reported percent can be a fraction, while CopyFolder reports -1 as the percent.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace quadaDex
{
    public class BigFileOp
    {
        /// <summary>
        /// Receives the bytes or files done so far, the total, and a 0–1 fraction; folder copies
        /// pass -1 as the fraction when no total was counted.
        /// </summary>
        public delegate void TranProgressHandler(long curValue, long totalValue, double percent);
        public static event TranProgressHandler OnProgress;
        public static event CancelEventHandler OnCanel;

        public bool CopyBigFile(string soucrePath, string targetPath)
        {
            try
            {
                // 2 MiB chunk: a 5 MiB file is read as 2, 2 and 1 MiB, and a fourth read returning
                // 0 ends the loop.
                int bigbufferLen = 2 * 1024 * 1024;
                using (var streamSource = new FileStream(soucrePath, FileMode.Open, FileAccess.Read))
                {
                    if (File.Exists(targetPath))
                    {
                        // An existing target is deleted first; a nonzero result from the delete
                        // aborts with false before anything is written.
                        if (RyFiles.DeleteFile(targetPath) != 0)
                        {
                            return false;
                        }
                    }
                    RyFiles.CreateDirectory(Path.GetDirectoryName(targetPath));

                    OnProgress?.Invoke(0, streamSource.Length, 0);

                    long lenTotal = streamSource.Length;
                    using (var streamTarget = new FileStream(targetPath, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        var buffer = new byte[bigbufferLen];
                        long iCurLen = 0;
                        // One args object serves the whole loop, so once a handler sets Cancel it
                        // stays set for this call.
                        CancelEventArgs e = new CancelEventArgs();
                        for (; ; )
                        {
                            if (OnCanel != null)
                            {
                                OnCanel?.Invoke(this, e);
                                if (e.Cancel)
                                {
                                    // The target stream is closed before the partial file is
                                    // deleted, and after the break the existence check below turns
                                    // the cancel into false.
                                    streamTarget.Close();
                                    RyFiles.DeleteFile(targetPath);
                                    break;
                                }
                            }
                            int cur_len = streamSource.Read(buffer, 0, buffer.Length);
                            if (cur_len == 0)
                            {
                                break;
                            }
                            iCurLen += cur_len;
                            // Percent is a 0–1 fraction, as in the final report.
                            OnProgress?.Invoke(iCurLen, lenTotal, lenTotal == 0 ? 0 : (double)iCurLen / lenTotal);
                            streamTarget.Write(buffer, 0, cur_len);
                        }
                        streamTarget.Close();
                    }
                    // Only a cancelled copy reaches here without a target, because the cancel path
                    // deleted it.
                    if (!File.Exists(targetPath))
                    {
                        return false;
                    }
                    // The closing report always carries 1, even for an empty source whose in-loop
                    // fraction was 0.
                    OnProgress?.Invoke(lenTotal, lenTotal, 1);

                }
                return true;
            }
            catch
            {
                // Any exception, such as a missing source or a denied open, is reported only as
                // false.
                return false;
            }
        }

        /// <summary>
        /// Copies without counting first, so TotalCount is -1 and every progress report carries -1
        /// as its percent. The result is 0 on full success, 1 if the source folder is missing, or
        /// minus the number of failures.
        /// </summary>
        public int CopyFolder(string fromDir, string ToDir)
        {
            Int32 nTmpCount;
            return CopyFolder(fromDir, ToDir, 0, -1, out nTmpCount);
        }

        /// <summary>
        /// 0 means copied, 1 means the path is neither file nor folder, and -1 means the file copy
        /// failed; folders return CopyFolder's code.
        /// </summary>
        public int CopyFileOrFolder(string fromPath, string ToPath)
        {
            if (File.Exists(fromPath))
            {
                if (!CopyBigFile(fromPath, ToPath))
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            else if (Directory.Exists(fromPath))
            {
                return CopyFolder(fromPath, ToPath);
            }
            else
            {
                return 1;
            }
        }

        public int CopyFolderByProgress(string fromDir, string ToDir)
        {
            // Walks the tree once to count files, then again to copy. A cancelled count yields -1,
            // which makes every progress percent -1.
            Int32 totalCount = GetFilesCount(fromDir);
            Int32 ncount;
            return CopyFolder(fromDir, ToDir, 0, totalCount, out ncount);
        }

        /// <summary>
        /// StartCount carries the running file number into the recursion, and Count hands it back
        /// so the caller's numbering continues.
        /// </summary>
        private int CopyFolder(string fromDir, string ToDir, Int32 StartCount, Int32 TotalCount, out Int32 Count)
        {
            Count = StartCount;
            // Trailing backslashes are trimmed so that joining with "\" does not double them.
            string _fromDir = fromDir.TrimEnd('\\');
            string _ToDir = ToDir.TrimEnd('\\');

            if (!Directory.Exists(_fromDir))
            {
                return 1;
            }

            string[] fileListName = Directory.GetFiles(fromDir);
            Int32 iErrorCount = 0;
            // The same args object is reused, so after one cancel every later check in this call
            // also sees Cancel set.
            CancelEventArgs e = new CancelEventArgs();
            foreach (string s in fileListName)
            {
                if (OnCanel != null)
                {
                    OnCanel?.Invoke(this, e);
                    if (e.Cancel)
                    {
                        break;
                    }
                }
                if (!CopyBigFile(s, _ToDir + @"\" + Path.GetFileName(s)))
                {
                    iErrorCount++;
                }
                // Count grows even when a copy fails, so progress tracks files attempted rather
                // than files copied.
                Count++;
                double percent = 0;
                // With a known total the percent is a fraction (3 of 12 gives 0.25); a counted
                // total of 0 leaves it 0, and -1 marks an uncounted copy.
                if (TotalCount > 0)
                {
                    percent = (double)Count / TotalCount;
                }
                else if (TotalCount == -1)
                {
                    percent = -1;
                }

                OnProgress?.Invoke(Count, TotalCount, percent);
            }
            string[] subDirList = Directory.GetDirectories(_fromDir);
            foreach (string subdir in subDirList)
            {
                // A subfolder starts numbering where this one stopped: after 4 files here, its
                // first file reports 5.
                Int32 ret = CopyFolder(subdir, _ToDir + @"\" + Path.GetFileName(subdir), Count, TotalCount, out Int32 nTmpCount);
                Count = nTmpCount;
                if (OnCanel != null)
                {
                    OnCanel?.Invoke(this, e);
                    if (e.Cancel)
                    {
                        break;
                    }
                }
                // A missing subfolder (result 1) counts as one error, and a negative result adds
                // its magnitude, so 2 failures here plus -3 from below give -5.
                if (ret > 0)
                {
                    iErrorCount++;
                }
                else if (ret < 0)
                {
                    iErrorCount -= ret;
                }
            }
            return -iErrorCount;
        }

        /// <summary>
        /// Returns the recursive file count, 0 for a missing folder, or -1 once cancelled. Cancel
        /// is checked before each subfolder and not between files, and a nested -1 is passed up
        /// unchanged.
        /// </summary>
        public Int32 GetFilesCount(string Dir)
        {
            string _Dir = Dir.TrimEnd('\\');
            if (!Directory.Exists(_Dir))
            {
                return 0;
            }

            string[] fileListName = Directory.GetFiles(_Dir);
            Int32 nCount = 0;
            CancelEventArgs e = new CancelEventArgs();
            nCount = nCount + fileListName.Length;
            string[] subDirList = Directory.GetDirectories(_Dir);
            foreach (string subdir in subDirList)
            {
                if (OnCanel != null)
                {
                    OnCanel?.Invoke(this, e);
                    if (e.Cancel)
                    {
                        nCount = -1;
                        break;
                    }
                }
                Int32 ret = GetFilesCount(subdir);
                if (ret == -1)
                {
                    nCount = -1;
                    break;
                }

                nCount = nCount + ret;
            }
            return nCount;
        }

        /// <summary>
        /// Sums file sizes in bytes recursively through RyFiles.GetFileSize. Cancel is checked at
        /// files 0, 5, 10 and so on of each folder and before each subfolder, and -1 from any level
        /// is passed up as the result.
        /// </summary>
        public long GetFolderSize(string Dir)
        {
            string _Dir = Dir.TrimEnd('\\');

            if (!Directory.Exists(_Dir))
            {
                return 0;
            }

            string[] fileListName = Directory.GetFiles(_Dir);
            long nCount = 0;
            CancelEventArgs e = new CancelEventArgs();
            for (int i = 0; i < fileListName.Length; i++)
            {
                if ((OnCanel != null) && ((i % 5) == 0))
                {
                    OnCanel?.Invoke(this, e);
                    if (e.Cancel)
                    {
                        nCount = -1;
                        break;
                    }
                }
                nCount = nCount + RyFiles.GetFileSize(fileListName[i]);
            }
            string[] subDirList = Directory.GetDirectories(_Dir);
            foreach (string subdir in subDirList)
            {
                if (OnCanel != null)
                {
                    OnCanel?.Invoke(this, e);
                    if (e.Cancel)
                    {
                        nCount = -1;
                        break;
                    }
                }
                long ret = GetFolderSize(subdir);
                if (ret == -1)
                {
                    nCount = -1;
                    break;
                }

                nCount = nCount + ret;
            }
            return nCount;
        }


        public string AddFileToFolder(string filepath, string toFolder, bool RenameByTime, out bool OK)
        {
            //返回保存后的文件名
            OK = false;
            string _toFolder = toFolder.TrimEnd('\\');

            RyFiles.CreateDirectory(_toFolder);
            // Creation is attempted first, and the existence check then turns a failed create into
            // an empty result.
            if (!Directory.Exists(_toFolder))
            {
                return "";
            }
            // The source may be a file or a folder, and CopyFileOrFolder handles either.
            if (!File.Exists(filepath) && !Directory.Exists(filepath))
            {
                return "";
            }
            string savename = Path.GetFileName(filepath);
            if (RenameByTime)
            {
                // The name becomes a 14-digit timestamp that keeps the source's extension.
                savename = DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(filepath);
            }
            if (!File.Exists(_toFolder + "\\" + savename) && !Directory.Exists(_toFolder+"\\"+ savename))
            {
                // When the first candidate name is free, a failed copy returns at once without
                // trying suffixed names.
                if (CopyFileOrFolder(filepath, _toFolder + "\\" + savename) == 0)
                {
                    OK = true;
                    return _toFolder + "\\" + savename;
                }
                else
                {
                    return "";
                }
            }

            int i = 0;
            string savefilename;
            if (RenameByTime)
                savefilename = DateTime.Now.ToString("yyyyMMddHHmmss");
            else
                savefilename = Path.GetFileNameWithoutExtension(filepath);

            string ext = Path.GetExtension(filepath);
            CancelEventArgs e = new CancelEventArgs();
            // On a clash, up to 20 names of the form base_NNNN plus extension are tried, with NNNN
            // from 1000 to 9998; a cancel ends the tries.
            for (; i < 20; i++)
            {
                if (OnCanel != null)
                {
                    OnCanel?.Invoke(this, e);
                    if (e.Cancel)
                    {
                        break;
                    }
                }
                // Each try seeds a new Random from a fresh Guid hash, so tries within the same
                // clock tick still draw different suffixes.
                Random randomKeys = new Random(Guid.NewGuid().GetHashCode());
                if (RenameByTime)
                    savefilename = DateTime.Now.ToString("yyyyMMddHHmmss");
                string chkfile = _toFolder + "\\" + savefilename + "_" + randomKeys.Next(1000, 9999).ToString() + ext;
                if (!File.Exists(chkfile) && !Directory.Exists(chkfile))
                {
                    if (CopyFileOrFolder(filepath, chkfile) == 0)
                    {
                        OK = true;
                        return chkfile;
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            // Reached after 20 taken candidates or a cancel.
            return "";
        }

    }
}

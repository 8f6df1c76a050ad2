using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Xunit;

namespace quadaDex.Tests
{
    public class BigFileOpTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly BigFileOp op = new BigFileOp();
        private readonly List<double[]> progress = new List<double[]>();
        private int cancelAfter = int.MaxValue;

        public BigFileOpTests()
        {
            Directory.CreateDirectory(dir);
            BigFileOp.OnProgress += Progress;
            BigFileOp.OnCanel += Cancel;
        }

        public void Dispose()
        {
            BigFileOp.OnProgress -= Progress;
            BigFileOp.OnCanel -= Cancel;
            Directory.Delete(dir, true);
        }

        private void Progress(long cur, long total, double percent)
        {
            progress.Add(new[] { cur, total, percent });
        }

        private void Cancel(object sender, CancelEventArgs e)
        {
            e.Cancel = cancelAfter-- <= 0;
        }

        private string Make(string relative, int size)
        {
            string path = Path.Combine(dir, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            return path;
        }

        [Fact]
        public void CopiesABigFileInChunksWithProgress()
        {
            string source = Make("big.bin", 5 * 1024 * 1024);
            string target = Path.Combine(dir, "out", "big.bin");
            Make("out/big.bin", 6 * 1024 * 1024);

            Assert.True(op.CopyBigFile(source, target));
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(target));
            double total = 5 * 1024 * 1024;
            Assert.Equal(new[] { 0, 0.4, 0.8, 1, 1 }, progress.Select(p => p[2]));
            Assert.Equal(new[] { 0, 2 * 1024 * 1024, 4 * 1024 * 1024, total, total }, progress.Select(p => p[0]));
        }

        [Fact]
        public void CancelDeletesThePartialTarget()
        {
            string source = Make("big.bin", 3 * 1024 * 1024);
            string target = Path.Combine(dir, "copy.bin");
            cancelAfter = 1;
            Assert.False(op.CopyBigFile(source, target));
            Assert.False(File.Exists(target));
        }

        [Fact]
        public void CopiesFoldersAndCountsFiles()
        {
            string from = Path.Combine(dir, "from");
            Make("from/a.txt", 10);
            Make("from/sub/b.txt", 20);
            Make("from/sub/deeper/c.txt", 30);

            Assert.Equal(3, op.GetFilesCount(from));
            Assert.Equal(60, op.GetFolderSize(from));
            Assert.Equal(0, op.GetFilesCount(Path.Combine(dir, "none")));

            Assert.Equal(0, op.CopyFolder(from, Path.Combine(dir, "to1")));
            Assert.Equal(30, new FileInfo(Path.Combine(dir, "to1", "sub", "deeper", "c.txt")).Length);
            Assert.Contains(progress, p => p[1] == -1 && p[2] == -1);

            progress.Clear();
            Assert.Equal(0, op.CopyFolderByProgress(from, Path.Combine(dir, "to2")));
            Assert.Equal(new double[] { 1, 2, 3 }, progress.Where(p => p[1] == 3).Select(p => p[0]));
            Assert.Equal(1.0, progress.Last(p => p[1] == 3)[2]);
            Assert.Equal(60, op.GetFolderSize(Path.Combine(dir, "to2")));

            Assert.Equal(0, op.CopyFileOrFolder(Path.Combine(from, "a.txt"), Path.Combine(dir, "one.txt")));
            Assert.Equal(0, op.CopyFileOrFolder(from, Path.Combine(dir, "to3")));
            Assert.Equal(1, op.CopyFileOrFolder(Path.Combine(dir, "none"), Path.Combine(dir, "to4")));
            Assert.Equal(1, op.CopyFolder(Path.Combine(dir, "none"), Path.Combine(dir, "to4")));

            cancelAfter = 0;
            Assert.Equal(-1, op.GetFilesCount(from));
            Assert.Equal(-1, op.GetFolderSize(from));
        }

        [Fact]
        public void AddFileToFolderRenamesOnAClash()
        {
            string source = Make("note.txt", 5);
            string folder = Path.Combine(dir, "inbox");
            bool ok;
            Assert.Equal(folder + "\\note.txt", op.AddFileToFolder(source, folder, false, out ok));
            Assert.True(ok);

            string second = op.AddFileToFolder(source, folder, false, out ok);
            Assert.True(ok);
            Assert.Matches(@"\\note_\d{4}\.txt$", second);
            Assert.Equal(2, Directory.GetFiles(folder).Length);

            Assert.Equal("", op.AddFileToFolder(Path.Combine(dir, "none.txt"), folder, false, out ok));
            Assert.False(ok);
        }
    }
}

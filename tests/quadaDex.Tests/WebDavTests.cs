/*
 * Runs each test against a fresh WebDavServer.Server on a loopback port, serving dir/root with
 * fixed credentials, plus a WebDav client pointed at it. xUnit builds a new instance per test, so
 * the constructor and Dispose bracket every test. Files written by Local sit in dir, outside the
 * served root, so checks on dir/root see only what went over the wire. Calls report 1 for success,
 * and 0 or -1 with a message naming the HTTP status on failure.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using IxreRio;
using Xunit;

namespace quadaDex.Tests
{
    /// <summary>
    /// Runs IxreRio.WebDav against the WebDAV stand-in server, started in-process on loopback.
    /// </summary>
    public class WebDavTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string url;
        private readonly WebDavServer.Server server;
        private readonly WebDav dav;

        /// <summary>
        /// Binding port 0 lets the operating system pick a free port; the probe is stopped so the
        /// server can bind that port next.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public WebDavTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "root"));
            url = "http://127.0.0.1:" + FreePort() + "/dav";
            // The server gets the URL with a trailing slash, while the client gets the bare URL.
            server = new WebDavServer.Server(url + "/", Path.Combine(dir, "root"), "me", "secret");
            server.Start();
            dav = new WebDav(url, "me", "secret");
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(dir, true);
        }

        private string Local(string name, byte[] data)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        [Fact]
        public void UploadedFileDownloadsWithTheSameBytes()
        {
            // Ten thousand bytes of i*7 wrap through the byte range, so a truncated or reordered
            // copy would not match.
            byte[] data = Enumerable.Range(0, 10000).Select(i => (byte)(i * 7)).ToArray();
            string error;
            Assert.Equal(1, dav.Upload("up.bin", Local("up.bin", data), out error));
            Assert.Equal("", error);
            string back = Path.Combine(dir, "back.bin");
            // Download takes the full URL, while Upload takes a path relative to the client's URL.
            Assert.Equal(1, dav.Download(url + "/up.bin", back, out error));
            Assert.Equal(data, File.ReadAllBytes(back));

            // A file that another reader holds open still uploads.
            using (new FileStream(back, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Equal(1, dav.Upload("again.bin", back, out error));
            }
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "root", "again.bin")));
        }

        [Fact]
        public void CreatesListsAndDeletes()
        {
            // The doubled and outer slashes are tolerated, and both levels are created in one
            // call.
            Assert.Equal(1, dav.CreateDir("/a//b/"));
            Assert.True(Directory.Exists(Path.Combine(dir, "root", "a", "b")));
            dav.Upload("a/f.txt", Local("f.txt", new byte[] { 1 }));
            dav.Upload("a/b/g.txt", Local("g.txt", new byte[] { 2 }));

            // GetContents maps each entry's URL to an item with Name and IsFolder; with false only
            // the direct children of a are listed, with true nested files such as g.txt appear
            // too.
            var children = dav.GetContents("a", false).Values.ToList();
            Assert.Equal(new[] { "b", "f.txt" }, children.Select(c => c.Name).OrderBy(n => n));
            Assert.True(children.Single(c => c.Name == "b").IsFolder);
            Assert.False(children.Single(c => c.Name == "f.txt").IsFolder);
            Assert.Contains(url + "/a/b/g.txt", dav.GetContents("a", true).Keys);

            Assert.Equal(1, dav.DelFile("a/f.txt"));
            Assert.False(File.Exists(Path.Combine(dir, "root", "a", "f.txt")));
            // Only folder b remains once f.txt is gone.
            Assert.Single(dav.GetContents("a", false));
        }

        [Fact]
        public void FailuresComeBackWithTheirMessage()
        {
            string error;
            // A missing file gives -1 from Download, while the failed upload and the second
            // CreateDir below give 0.
            Assert.Equal(-1, dav.Download(url + "/missing.txt", Path.Combine(dir, "x"), out error));
            Assert.Contains("404", error);
            Assert.Equal(0, new WebDav(url, "me", "wrong").Upload("w.txt", Local("w.txt", new byte[1]), out error));
            Assert.Contains("401", error);
            Assert.False(File.Exists(Path.Combine(dir, "root", "w.txt")));
            dav.CreateDir("a");
            // Creating a folder that already exists fails with the server's 405.
            Assert.Equal(0, dav.CreateDir("a", out error));
            Assert.Contains("405", error);
        }

        [Fact]
        public async Task ManyCallsInARowAllFinish()
        {
            string file = Local("r.txt", new byte[] { 3 });
            // The calls run on a worker task so a hung call cannot block the test; racing it
            // against a 60-second delay turns a hang into a failure.
            Task run = Task.Run(() =>
            {
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal(1, dav.Upload("r.txt", file));
                    Assert.Equal(1, dav.DelFile("r.txt"));
                    // Once r.txt is deleted the root's listing is empty, so the listed folder
                    // itself is not counted as an entry.
                    Assert.Empty(dav.GetContents("", false));
                }
            });
            Assert.True(await Task.WhenAny(run, Task.Delay(TimeSpan.FromSeconds(60))) == run, "a call to the server never finished");
            // Awaiting run again rethrows any assertion that failed inside the task.
            await run;
        }

        [Fact]
        public void LoadPicReadsAnImageOverHttp()
        {
            string root = Path.Combine(dir, "open");
            Directory.CreateDirectory(root);
            ImageTests.Filled(12, 8, Color.Red).Save(Path.Combine(root, "p.png"));
            string openUrl = "http://127.0.0.1:" + FreePort() + "/pics/";
            // A second server with empty credentials serves the open folder under /pics/.
            using (WebDavServer.Server open = new WebDavServer.Server(openUrl, root, "", ""))
            {
                open.Start();
                using (Image image = RyImage.LoadPic(openUrl + "p.png"))
                {
                    Assert.Equal(new Size(12, 8), image.Size);
                }
            }
            // Once that server is disposed, the same URL gives null from LoadPic rather than an
            // exception.
            Assert.Null(RyImage.LoadPic(openUrl + "p.png"));
        }
    }
}

/*
 * Runs the Hosts parser and editor against a real file at /drivers/etc/hosts. The constructor
 * creates its folder and Dispose deletes /drivers with everything in it. GetHosts parses the given
 * text, or reads the file when called with no argument. AddHosts merges entries or applies "!"
 * delete markers and returns the number of entries changed, or -1 when the file cannot be written.
 * DelHosts removes an entry by IP and domain, or by domain alone. Each test then compares the
 * rewritten, tab-separated file line by line.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace quadaDex.Tests
{
    /// <summary>
    /// The hosts file is "&lt;sys&gt;\drivers\etc\hosts"; Mono's system folder is "", so under
    /// MONO_IOMAP=all that is /drivers/etc/hosts, which each test makes and removes.
    /// </summary>
    public class HostsTests : IDisposable
    {
        private const string HostsFile = "/drivers/etc/hosts";

        public HostsTests()
        {
            // Fails rather than take over a folder the test did not create, because Dispose
            // deletes /drivers recursively.
            Assert.False(Directory.Exists("/drivers"), "/drivers exists already");
            Directory.CreateDirectory("/drivers/etc");
        }

        public void Dispose()
        {
            Directory.Delete("/drivers", true);
        }

        private static string[] Lines()
        {
            // Carriage returns are stripped before splitting, so the checks hold for either line
            // ending. Split would leave an empty last item after a trailing line break, and the
            // expected arrays have none.
            return File.ReadAllText(HostsFile).Replace("\r", "").Split('\n');
        }

        [Fact]
        public void ParsesCommentsPairsAndDeleteMarkers()
        {
            var hosts = Hosts.GetHosts("# top\r\n127.0.0.1\tlocalhost\nnoise\n!gone.com\n!1.2.3.4  pair.com\n");
            Assert.Equal("# top", hosts[0].Comment);
            Assert.Equal(new[] { "127.0.0.1", "", "1.2.3.4" }, hosts.Skip(1).Select(h => h.IP));
            Assert.Equal(new[] { "localhost", "gone.com", "pair.com" }, hosts.Skip(1).Select(h => h.Domain));
            Assert.Equal(new[] { false, true, true }, hosts.Skip(1).Select(h => h.IsDel));

            File.WriteAllText(HostsFile, "1.1.1.1 a.com\n");
            Assert.Equal("a.com", Hosts.GetHosts().Single().Domain);
        }

        [Fact]
        public void AddHostsMergesIntoTheFile()
        {
            File.WriteAllText(HostsFile, "# keep\n127.0.0.1 localhost\n1.1.1.1 a.com\n1.1.1.9 A.com\n");
            Assert.Equal(1, Hosts.AddHosts("2.2.2.2 a.com\n3.3.3.3 b.com"));
            Assert.Equal(new[] { "# keep", "127.0.0.1\tlocalhost", "2.2.2.2\ta.com", "3.3.3.3\tb.com" }, Lines());
            // Adding a pair that already exists, with the domain in a different case, changes
            // nothing and returns 0.
            Assert.Equal(0, Hosts.AddHosts("3.3.3.3", "B.com"));

            // write=false reports the change but leaves the file as it is.
            Assert.Equal(1, Hosts.AddHosts("4.4.4.4 c.com", false));
            Assert.Equal(4, Lines().Length);
        }

        [Fact]
        public void DeleteMarkersRemoveEntries()
        {
            File.WriteAllText(HostsFile, "1.1.1.1 a.com\n1.1.1.2 b.com\n1.1.1.3 c.com\n");
            // A marker with a domain only removes that domain whatever its IP. A marker with a
            // pair removes the entry only when both IP and domain match.
            Assert.Equal(1, Hosts.AddHosts("!a.com"));
            Assert.Equal(new[] { "1.1.1.2\tb.com", "1.1.1.3\tc.com" }, Lines());
            Assert.Equal(1, Hosts.AddHosts("!1.1.1.2 b.com"));
            Assert.Equal(new[] { "1.1.1.3\tc.com" }, Lines());

            // A marker for an entry that is not there, or for a pair that the file maps to
            // another IP, changes nothing.
            Assert.Equal(0, Hosts.AddHosts("!x.com\n!9.9.9.9 c.com"));
            Assert.Equal(new[] { "1.1.1.3\tc.com" }, Lines());
        }

        [Fact]
        public void DelHostsByPairOrByDomain()
        {
            File.WriteAllText(HostsFile, "1.1.1.1 a.com\n1.1.1.2 a.com\n2.2.2.2 b.com\n");
            Assert.Equal(1, Hosts.DelHosts("1.1.1.2", "A.com"));
            Assert.Equal(new[] { "1.1.1.1\ta.com", "2.2.2.2\tb.com" }, Lines());
            Assert.Equal(0, Hosts.DelHosts("9.9.9.9", "b.com"));
            // A HostInfo with no IP deletes by domain alone.
            Assert.Equal(1, Hosts.DelHosts(new HostInfo { Domain = "b.com" }));
            Assert.Equal(new[] { "1.1.1.1\ta.com" }, Lines());
        }

        [Fact]
        public void AnUnwritableFileGivesMinusOne()
        {
            // A folder in the file's place makes the write fail, which AddHosts reports as -1.
            Directory.CreateDirectory(HostsFile);
            Assert.Equal(-1, Hosts.AddHosts("1.1.1.1 a.com"));
        }
    }
}

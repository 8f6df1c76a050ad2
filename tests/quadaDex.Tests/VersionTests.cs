/*
 * Exercises WelmeVel's version helpers: comparing version strings, pulling the number out of a
 * label with GetVer, splitting a version into soft and revision numbers, reading a file's version
 * and the administrator check. CompareVer returns 1 when the second argument is newer, -1 when the
 * first is, 0 on a tie and -1000 for a format error.
 */
using System;
using System.IO;
using Xunit;

namespace quadaDex.Tests
{
    public class VersionTests
    {
        [Fact]
        public void ComparesVersionStrings()
        {
            Assert.Equal(0, WelmeVel.CompareVer("1.2", "1.2"));
            // Parts compare as whole numbers, not as decimals, so 10 beats 2.
            Assert.Equal(1, WelmeVel.CompareVer("1.2", "1.10"));
            // A leading v or V is ignored in either argument.
            Assert.Equal(-1, WelmeVel.CompareVer("V2.0", "v1.9.9"));
            Assert.Equal(0, WelmeVel.CompareVer("1_2_3", "1.2.3"));
            // A version with an extra part counts as newer than its prefix.
            Assert.Equal(1, WelmeVel.CompareVer("1.2", "1.2.1"));
            Assert.Equal(-1, WelmeVel.CompareVer("1.2.1", "1.2"));
        }

        [Fact]
        public void LabelsGoThroughGetVer()
        {
            Assert.Equal("1.2", WelmeVel.GetVer("app1.2"));
            Assert.Equal("1.5", WelmeVel.GetVer("v1.5build7"));
            Assert.Equal("3.4", WelmeVel.GetVer("x3.4-beta"));
            Assert.Equal("", WelmeVel.GetVer("beta"));
            Assert.Equal(1, WelmeVel.CompareVer("app1.2", "app1.3"));
            Assert.Equal(-1, WelmeVel.CompareVer("1.3", "app1.2"));
            // A tie found only through GetVer, or a label without digits, is a format error.
            Assert.Equal(-1000, WelmeVel.CompareVer("app1.2", "tool1.2"));
            Assert.Equal(-1000, WelmeVel.CompareVer("1.0", "beta"));
        }

        [Fact]
        public void SplitsIntoSoftAndRevisionParts()
        {
            double soft, re;
            WelmeVel.GetVerByVerStr("7", out soft, out re);
            Assert.Equal(new[] { 7.0, 0 }, new[] { soft, re });
            WelmeVel.GetVerByVerStr("1.10", out soft, out re);
            // With two parts the text reads as one decimal, so "1.10" gives 1.1.
            Assert.Equal(new[] { 1.1, 0 }, new[] { soft, re });
            WelmeVel.GetVerByVerStr("1.2.3", out soft, out re);
            // With three parts the minor number is padded to two places (2 gives 1.02) and the
            // third part becomes the revision, which keeps 1.9.3 below 1.10.3 further down.
            Assert.Equal(new[] { 1.02, 3 }, new[] { soft, re });
            double soft9, re9;
            WelmeVel.GetVerByVerStr("1.9.3", out soft9, out re9);
            WelmeVel.GetVerByVerStr("1.10.3", out soft, out re);
            Assert.Equal(1, WelmeVel.CompareVer(soft9, re9, soft, re));
            WelmeVel.GetVerByVerStr("14.32.31332.5", out soft, out re);
            // A fourth part becomes the revision's fraction; five parts give 0 for both values.
            Assert.Equal(new[] { 14.32, 31332.5 }, new[] { soft, re });
            WelmeVel.GetVerByVerStr("1.2.3.4.5", out soft, out re);
            Assert.Equal(new[] { 0.0, 0 }, new[] { soft, re });

            Assert.Equal(1, WelmeVel.CompareVer(14.16, 27024, 14.32, 31332));
            // Equal soft values fall through to the revision, where 30709 beats 30708.
            Assert.Equal(1, WelmeVel.CompareVer(14.30, 30708, 14.30, 30709));
            Assert.Equal(0, WelmeVel.CompareVer(14.30, 30708, 14.30, 30708));
            // The soft number decides first: 14.30 beats 14.22 even though 40000 is the larger
            // revision.
            Assert.Equal(-1, WelmeVel.CompareVer(14.30, 30708, 14.22, 40000));
        }

        [Fact]
        public void ReadsFileVersionsAndRights()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Writes a DLL carrying the given four-part version into the temporary folder, so
                // GetVersionStr has a real file to read.
                RedistCheckTests.MakeVersionedDll(dir, "app.dll", "2.3.4.5");
                Assert.Equal("2.3.4.5", WelmeVel.GetVersionStr(Path.Combine(dir, "app.dll")));
                Assert.Equal("", WelmeVel.GetVersionStr(Path.Combine(dir, "missing.dll")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
            // The test expects IsAdministrator to be true exactly when the current user is root.
            Assert.Equal(Environment.UserName == "root", WelmeVel.IsAdministrator());
        }
    }
}

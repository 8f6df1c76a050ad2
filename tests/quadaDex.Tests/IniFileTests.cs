/*
 * Checks IniFile against a GUID-named .ini in the temp folder, which Dispose deletes. Values are
 * written with WriteIni and read back with typed ReadValue overloads. Their last argument is the
 * default, returned when the key is missing or its text does not parse or fit. Section and key
 * names match without case, as the upper-case lookups show.
 */
using System;
using System.IO;
using Xunit;

namespace quadaDex.Tests
{
    public class IniFileTests : IDisposable
    {
        /// <summary>
        /// The GUID gives each test instance its own file, so tests never share stored keys.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
        private readonly IniFile ini;

        public IniFileTests()
        {
            ini = new IniFile(path);
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void WritesAndReadsEachType()
        {
            ini.WriteIni("Main", "name", "hello world");
            ini.WriteIni("Main", "on", true);
            ini.WriteIni("Main", "off", false);
            ini.WriteIni("Other", "n", "42");

            Assert.Equal("hello world", ini.ReadValue("MAIN", "Name"));
            Assert.True(ini.ReadValue("Main", "on", false));
            Assert.False(ini.ReadValue("Main", "off", true));
            Assert.Equal(42, ini.ReadValue("Other", "n", 0));
            Assert.Equal("", ini.ReadValue("Main", "missing"));
            Assert.Equal("def", ini.ReadValue("Nowhere", "name", "def"));
            // "hello world" is not a number, so the int overload returns -1.
            Assert.Equal(-1, ini.ReadValue("Main", "name", -1));

            ini.WriteIni("Main", "name", "again");
            // A fresh IniFile on the same path sees the overwrite, so writes go through to the
            // file and are not only held in memory.
            Assert.Equal("again", new IniFile(path).ReadValue("Main", "name"));
            Assert.Contains("[Other]", File.ReadAllText(path));
        }

        [Fact]
        public void IntRangeIsInclusive()
        {
            ini.WriteIni("R", "ten", "10");
            ini.WriteIni("R", "eleven", "11");
            ini.WriteIni("R", "zero", "0");
            // The bounds 1 and 10 are inclusive: 10 is returned, while 11, 0 and a missing key all
            // give the default.
            Assert.Equal(10, ini.ReadValue("R", "ten", 1, 10, -1));
            Assert.Equal(-1, ini.ReadValue("R", "eleven", 1, 10, -1));
            Assert.Equal(-1, ini.ReadValue("R", "zero", 1, 10, -1));
            Assert.Equal(-1, ini.ReadValue("R", "missing", 1, 10, -1));
        }

        [Fact]
        public void BoolsReadYesNoAndFalse()
        {
            ini.WriteIni("B", "upper", "YES");
            ini.WriteIni("B", "no", "no");
            ini.WriteIni("B", "false", "False");
            ini.WriteIni("B", "true", "True");
            ini.WriteIni("B", "other", "maybe");
            // "YES" reads as true, so the words match without case.
            Assert.True(ini.ReadValue("B", "upper", false));
            Assert.False(ini.ReadValue("B", "no", true));
            Assert.False(ini.ReadValue("B", "false", true));
            // "True" is not one of the words, so the default stands.
            Assert.False(ini.ReadValue("B", "true", false));
            // Text that is not a recognised word keeps whichever default was passed.
            Assert.True(ini.ReadValue("B", "other", true));
            Assert.True(ini.ReadValue("B", "missing", true));
            Assert.False(ini.ReadValue("B", "missing", false));
        }

        [Fact]
        public void DeletesKeysAndSections()
        {
            ini.WriteIni("A", "k1", "1");
            ini.WriteIni("A", "k2", "2");
            ini.WriteIni("B", "k1", "3");
            ini.DelKey("A", "k1");
            Assert.Equal("gone", ini.ReadValue("A", "k1", "gone"));
            Assert.Equal("2", ini.ReadValue("A", "k2"));

            // Deleting section "a" removes [A], so DelSection also ignores case, and section B is
            // untouched.
            ini.DelSection("a");
            Assert.Equal("gone", ini.ReadValue("A", "k2", "gone"));
            Assert.Equal("3", ini.ReadValue("B", "k1"));
            Assert.DoesNotContain("[A]", File.ReadAllText(path));
        }
    }
}

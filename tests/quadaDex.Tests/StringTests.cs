/*
 * Checks clsString's text helpers against literal inputs: parsing to bool, double and int with a
 * fallback value, the inclusive range form of StrToInt, type tests, comma joining and the marker
 * scanner GetStr.
 */
using System;
using Xunit;

namespace quadaDex.Tests
{
    public class StringTests
    {
        private readonly clsString str = new clsString();

        [Fact]
        public void ConvertsTextToValues()
        {
            Assert.True(str.StrToBool("TRUE", false));
            Assert.True(str.StrToBool("1", false));
            // Unrecognised text gives false even when the fallback is true; the fallback shows up
            // only for null, as the next line expects.
            Assert.False(str.StrToBool("yes", true));
            Assert.True(str.StrToBool(null, true));
            Assert.Equal(2.5, str.StrToDouble("2.5", 0));
            Assert.Equal(-1, str.StrToDouble("x", -1));
            Assert.Equal(42, str.StrToInt("42", 0));
            Assert.Equal(-1, str.StrToInt("4.2", -1));
            Assert.Equal(1, str.BoolToInt(true));
            Assert.Equal(0, str.BoolToInt(false));
            Assert.Equal(new DateTime(2024, 2, 29), str.toDate(2024, 2, 29));
            // February 30 is not a real date, so toDate gives 1 January 1900 instead of throwing,
            // while the valid leap day above passes through.
            Assert.Equal(new DateTime(1900, 1, 1), str.toDate(2023, 2, 30));
        }

        [Fact]
        public void IntRangeIsInclusive()
        {
            Assert.Equal(10, str.StrToInt("10", 1, 10, -1));
            Assert.Equal(1, str.StrToInt("1", 1, 10, -1));
            // Both bounds are accepted (1 and 10 above), while 11, 0 and null all give the
            // fallback -1.
            Assert.Equal(-1, str.StrToInt("11", 1, 10, -1));
            Assert.Equal(-1, str.StrToInt("0", 1, 10, -1));
            Assert.Equal(-1, str.StrToInt(null, 1, 10, -1));
        }

        [Fact]
        public void ChecksTheKindOfText()
        {
            Assert.True(str.IsBool("False"));
            // IsBool is stricter than StrToBool: "1" converts to true yet is not counted as bool
            // text.
            Assert.False(str.IsBool("1"));
            Assert.True(str.IsDouble("1.5"));
            Assert.False(str.IsDouble("1.5x"));
            Assert.True(str.IsInt("-12"));
            Assert.False(str.IsInt("1.5"));
            Assert.False(str.IsInt(""));
        }

        [Fact]
        public void AppendsWithACommaSkippingEmptySides()
        {
            Assert.Equal("a,b", str.AppendStr("a", "b"));
            Assert.Equal("a", str.AppendStr("a", ""));
            Assert.Equal("b", str.AppendStr("", "b"));
        }

        [Fact]
        public void GetStrWalksPairsOfMarkers()
        {
            int end;
            Assert.Equal("x", str.GetStr("a[x]b[y]", "[", "]", 0, out end, "d"));
            // end is the index just past the closing marker: "]" sits at index 3 of "a[x]b[y]",
            // giving 4, and passing it back finds the next pair, ending at 8.
            Assert.Equal(4, end);
            Assert.Equal("y", str.GetStr("a[x]b[y]", "[", "]", end, out end, "d"));
            Assert.Equal(8, end);
            // No point1 gives "", no point2 gives the default, an empty point2 reads to the end.
            Assert.Equal("", str.GetStr("a[x]", "{", "]", 0, out end, "d"));
            Assert.Equal("d", str.GetStr("a[x", "[", "]", 0, out end, "d"));
            Assert.Equal("x]b", str.GetStr("a[x]b", "[", "", 0, out end, "d"));
            // An empty point1 reads from the start of the string, while the search for "]" begins
            // at start 3, where it is found.
            Assert.Equal("a[x", str.GetStr("a[x]b", "", "]", 3, out end, "d"));
        }
    }
}

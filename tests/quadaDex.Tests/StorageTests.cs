/*
 * Checks clsStorage, an XML store of row elements under an sss root with a current row. The select
 * and add calls set that row, and the attribute, move and delete calls then act on it. Most calls
 * return 1 on success and 0 on failure. The typed GetAttrValue overloads return their default
 * argument when an attribute is missing or cannot be parsed. clsAuthority keeps name and value
 * permissions in such a store and round-trips them as text.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using quadaDex.Pram;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace quadaDex.Tests
{
    public class StorageTests
    {
        private static string Ids(clsStorage stor)
        {
            // Joins the id attribute of each row in document order, for example "a,b".
            return string.Join(",", stor.GetList().Cast<XmlElement>().Select(e => e.GetAttribute("id")));
        }

        [Fact]
        public void RowsAndTypedAttributesRoundTripThroughText()
        {
            clsStorage stor = new clsStorage();
            // AddNode2 makes the new row current, so the SetAttrValue calls that follow land on
            // row a.
            stor.AddNode2("id", "a");
            stor.SetAttrValue("s", "text");
            stor.SetAttrValue("n", 5);
            stor.SetAttrValue("on", true);
            stor.SetAttrValue("off", false);
            stor.SetAttrValue("m", 2.5m);
            stor.SetAttrValue("d", 0.25);
            stor.SetAttrValue("t", new DateTime(2020, 3, 4, 5, 6, 7));
            stor.AddNode("id", "b");

            // A store built from another store's XML text holds the same rows and attributes.
            clsStorage copy = new clsStorage(stor.GetXMLText());
            Assert.Equal(1, copy.HaveNode("id", "b"));
            Assert.Equal(0, copy.HaveNode("id", "zz"));
            Assert.Equal(2, copy.GetNodeCount());
            Assert.Equal(1, copy.SelectNode("id", "a"));
            Assert.Equal("text", copy.GetAttrValue("s"));
            Assert.Equal(5, copy.GetAttrValue("n", 0));
            // A number written once reads back under other numeric types, such as 5 as int or as
            // long.
            Assert.Equal(5L, copy.GetAttrValue("n", 0L));
            Assert.True(copy.GetAttrValue("on", false));
            Assert.False(copy.GetAttrValue("off", true));
            Assert.Equal(2.5m, copy.GetAttrValue("m", 0m));
            Assert.Equal(0.25, copy.GetAttrValue("d", 0.0));
            Assert.Equal(new DateTime(2020, 3, 4, 5, 6, 7), copy.GetAttrValue("t", DateTime.MinValue));
            // GetAttrNames lists the current row's attributes in the order they were written,
            // starting with id.
            Assert.Equal(new[] { "id", "s", "n", "on", "off", "m", "d", "t" }, copy.GetAttrNames());
            Assert.Equal("a,b", Ids(copy));
            Assert.Equal(1, copy.GetList("//row[@id='b']").Count);
        }

        [Fact]
        public void MissingOrUnreadableAttributesGiveTheDefault()
        {
            clsStorage stor = new clsStorage("<sss><row id='a' n='x' e='' flag='true'/></sss>");
            stor.SelectNode("id", "a");
            // A missing attribute reads as empty text. An empty attribute falls back to the
            // default given to the string overload.
            Assert.Equal("", stor.GetAttrValue("missing"));
            Assert.Equal("def", stor.GetAttrValue("e", "def"));
            Assert.Equal(7, stor.GetAttrValue("n", 7));
            Assert.Equal(7L, stor.GetAttrValue("n", 7L));
            Assert.Equal(1.5, stor.GetAttrValue("n", 1.5));
            Assert.Equal(3m, stor.GetAttrValue("missing", 3m));
            // Only "1" is true; other text is false, not the default.
            Assert.False(stor.GetAttrValue("flag", true));

            // A failed select leaves no current row. SetAttrValue then returns 0, GetAttrValue
            // returns defaults and GetAttrNames returns null.
            Assert.Equal(0, stor.SelectNode("id", "none"));
            Assert.Equal(0, stor.SetAttrValue("x", "y"));
            // With no current row, the default true comes back instead of the earlier false.
            Assert.True(stor.GetAttrValue("flag", true));
            Assert.Null(stor.GetAttrNames());
            // A name containing a quote matches no row and gives 0.
            Assert.Equal(0, stor.HaveNode("id'", "a"));
        }

        [Fact]
        public void SelectNodeCountComparesWithTheSixRelations()
        {
            clsStorage stor = new clsStorage("<sss><row g='1' v='3'/><row g='1' v='5'/><row g='1' v='7'/>"
                + "<row g='1' v='x'/><row g='1'/><row g='2' v='1'/></sss>");
            // Five rows have g=1; the row with g=2 is not counted.
            Assert.Equal(5, stor.GetSelectNodeCount("g", "1"));
            // "x" counts as 0.
            Assert.Equal(1, stor.GetSelectNodeCount("g", "1", "v", ">", 5));
            // Among the g=1 rows v is 3, 5, 7 and x (read as 0), and one row has no v. "<" 5 gives
            // 2 (3 and x), so the row without v is left out rather than read as 0.
            Assert.Equal(2, stor.GetSelectNodeCount("g", "1", "v", "<", 5));
            Assert.Equal(1, stor.GetSelectNodeCount("g", "1", "v", "=", 5));
            Assert.Equal(3, stor.GetSelectNodeCount("g", "1", "v", "<>", 5));
            Assert.Equal(2, stor.GetSelectNodeCount("g", "1", "v", ">=", 5));
            Assert.Equal(3, stor.GetSelectNodeCount("g", "1", "v", "<=", 5));
            // An unknown operator matches nothing.
            Assert.Equal(0, stor.GetSelectNodeCount("g", "1", "v", "!", 5));
        }

        [Fact]
        public void RowsAreInsertedMovedAndDeletedAtTheCursor()
        {
            clsStorage stor = new clsStorage();
            stor.AddNode2("id", "a");
            stor.AddNode2("id", "b");
            stor.AddNode2("id", "c");
            stor.SelectNode("id", "c");
            // InsertBefore(1) moves the current row before the first row, so positions count from
            // 1, giving c,a,b. InsertAfter(3) then moves it after the third row.
            stor.InsertBefore(1);
            Assert.Equal("c,a,b", Ids(stor));
            stor.InsertAfter(3);
            Assert.Equal("a,b,c", Ids(stor));

            stor.SelectNode("id", "b");
            // AddNodeBefore inserts the new row before the given node and makes it current, so x
            // is set on n at index 1.
            Assert.Equal(1, stor.AddNodeBefore("id", "n", stor.GetNowXMLNode()));
            stor.SetAttrValue("x", "1");
            Assert.Equal("a,n,b,c", Ids(stor));
            Assert.Equal("1", ((XmlElement)stor.GetList()[1]).GetAttribute("x"));

            // SelectNode2 creates the row when it is missing; SelectNode3 takes a node.
            Assert.Equal(1, stor.SelectNode2("id", "d"));
            Assert.Equal("a,n,b,c,d", Ids(stor));
            Assert.Equal(1, stor.SelectNode3(stor.GetList()[0]));
            // A null node is refused with 0.
            Assert.Equal(0, stor.SelectNode3(null));

            stor.SelectNode("id", "n");
            // Deleting leaves no current row, so a second DeleteNode has nothing to delete and
            // returns 0.
            Assert.Equal(1, stor.DeleteNode());
            Assert.Equal(0, stor.DeleteNode());
            Assert.Equal("a,b,c,d", Ids(stor));
        }

        [Fact]
        public void SavesAndLoadsFilesAndFallsBackToAnEmptyStore()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                clsStorage stor = new clsStorage();
                stor.AddNode2("id", "a");
                Assert.Equal(1, stor.SaveToFile(path));

                clsStorage loaded = new clsStorage();
                Assert.Equal(1, loaded.LoadFromFile(path));
                Assert.Equal(1, loaded.HaveNode("id", "a"));
                // A failed load returns 0 and leaves the store empty instead of keeping the old
                // rows.
                Assert.Equal(0, loaded.LoadFromFile(path + ".missing"));
                Assert.Equal(0, loaded.GetNodeCount());
                // Saving into a folder that does not exist returns 0.
                Assert.Equal(0, stor.SaveToFile(Path.Combine(path + ".missing", "x.xml")));
            }
            finally
            {
                File.Delete(path);
            }

            // Text that is not XML gives an empty sss root.
            Assert.Equal("<sss></sss>", new clsStorage("<not xml").GetXMLText());
            clsStorage bad = new clsStorage("<sss><row id='a'/></sss>");
            // Loading bad text into a store that has rows empties it as well.
            Assert.Equal(0, bad.LoadFromXMLText("<broken"));
            Assert.Equal(0, bad.GetNodeCount());
        }

        [Fact]
        public void AuthorityKeepsPermissionsInItsStore()
        {
            clsAuthority auth = new clsAuthority();
            // Setting a name that already exists replaces its value.
            Assert.Equal(1, auth.SetAuthority("edit", "1"));
            auth.SetAuthority("view", "0");
            auth.SetAuthority("edit", "2");
            Assert.Equal("2", auth.GetAuthority("edit"));
            // The default is used only when the name is absent.
            Assert.Equal("0", auth.GetAuthority("view", "x"));
            Assert.Equal("x", auth.GetAuthority("none", "x"));

            clsAuthority other = new clsAuthority();
            Assert.Equal(1, other.PutAuthorityText(auth.GetAuthorityText()));
            Assert.Equal("2", other.GetAuthority("edit"));
            // Text that is not the store's XML is refused with 0.
            Assert.Equal(0, other.PutAuthorityText("nonsense"));

            // Clearing removes every permission, so reads then give empty text.
            Assert.Equal(1, auth.ClearAuthority());
            Assert.Equal("", auth.GetAuthority("edit"));
        }

        [Fact]
        public void ObjectItemShowsItsText()
        {
            // ToString shows Text, not Id.
            Assert.Equal("Shown", new ObjectItem { Text = "Shown", Id = "7" }.ToString());
        }
    }
}

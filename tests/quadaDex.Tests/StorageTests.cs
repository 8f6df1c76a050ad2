using quadaDex;
using Xunit;

namespace quadaDex.Tests
{
    public class StorageTests
    {
        [Fact]
        public void RowsAndTypedAttributesRoundTripThroughText()
        {
            clsStorage stor = new clsStorage();
            stor.AddNode2("id", "a");
            stor.SetAttrValue("n", 5);
            stor.SetAttrValue("on", true);

            clsStorage copy = new clsStorage(stor.GetXMLText());
            Assert.Equal(1, copy.SelectNode("id", "a"));
            Assert.Equal(5, copy.GetAttrValue("n", 0));
            Assert.True(copy.GetAttrValue("on", false));
        }
    }
}

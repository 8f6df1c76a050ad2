namespace HtmlAgilityPack
{
    /// <summary>
    /// Specifies the type of node.
    /// </summary>
    public enum HtmlNodeType
    {
        /// <summary>
        /// Document node. 
        /// </summary>
        Document = 0,

        /// <summary>
        /// Element node. 
        /// </summary>
        Element = 1,

        /// <summary>
        /// Comment node. 
        /// </summary>
        Comment = 2,

        /// <summary>
        /// Text node. 
        /// </summary>
        Text = 3,
    }
}

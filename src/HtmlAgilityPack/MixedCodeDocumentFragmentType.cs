namespace HtmlAgilityPack
{
    /// <summary>
    /// The mixed code document fragment type.
    /// </summary>
    public enum MixedCodeDocumentFragmentType
    {
        /// <summary>
        /// Code fragmemt.
        /// </summary>
        Code,

        /// <summary>
        /// Text fragment.
        /// </summary>
        Text
    }
}

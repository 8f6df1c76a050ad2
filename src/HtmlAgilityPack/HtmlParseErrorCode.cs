namespace HtmlAgilityPack
{
    /// <summary>
    /// Represents an error during an HTML parse step.
    /// </summary>
    public enum HtmlParseErrorCode
    {
        /// <summary>
        /// Html tag not closed.
        /// </summary>
        TagNotClosed = 0,

        /// <summary>
        /// Html tag not opened.
        /// </summary>
        TagNotOpened = 1,

        /// <summary>
        /// Detected charset mismatches the internal encoding.
        /// </summary>
        CharsetMismatch = 2,

        /// <summary>
        /// End tag tag does not have a start tag (and won't be output).
        /// </summary>
        EndTagNotRequired = 3,

        /// <summary>
        /// End tag found on inline context (like span).
        /// </summary>
        EndTagInvalidHere = 4,
    }
}

using System;

namespace HtmlAgilityPack
{
    /// <summary>
    /// Specifies node flag.
    /// </summary>
    [Flags]
    public enum HtmlElementFlag
    {
        CData = 1,

        Empty = 2,

        Closed = 4,

        CanOverlap = 8,
    }
}

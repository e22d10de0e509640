namespace ComponentLayer
{
    public enum PageBackgroundStyle
    {
        Lines,
        Grid,

        /// <summary>
        /// Page drawn with no ruling.
        /// </summary>
        None,
        Blank = None,
        Ruled = Lines,
        Gridded = Grid,

        /// <summary>
        /// The style set between two drawing passes, before the page's own style is set again.
        /// </summary>
        Marble = 3
    }
}

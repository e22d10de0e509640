namespace ComponentLayer
{
    public enum PageBackgroundStyle
    {
        Lines,
        Grid,

        /// <summary>
        /// Page drawn with no ruling.
        /// </summary>
        None
    }
}

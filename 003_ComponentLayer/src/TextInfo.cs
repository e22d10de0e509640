namespace ComponentLayer
{
    /// <summary>
    /// A copy of a text element's words and font, kept to undo and redo text edits.
    /// </summary>
    public class TextInfo
    {
        public string Text { get; set; }
        public int PointSize { get; set; }
        public string FontFamily { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }
    }
}

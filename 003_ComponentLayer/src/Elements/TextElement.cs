using System.Xml.Serialization;
using ComponentLayer.Elements.Interface;

namespace ComponentLayer.Elements
{
    public class TextElement : CanvasElement, ITextElement
    {
        public string Text { get; set; }
        public int PointSize { get; set; }
        public string FontFamily { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }

        public TextElement()
        {
            Text = "";
            PointSize = 24;
            FontFamily = "Sans";
        }

        /// <summary>
        /// Reading gives a copy of the text and font; setting copies them back.
        /// </summary>
        [XmlIgnore]
        public TextInfo Info
        {
            get
            {
                return new TextInfo { Text = Text, PointSize = PointSize, FontFamily = FontFamily,
                    IsBold = IsBold, IsItalic = IsItalic, IsUnderline = IsUnderline };
            }
            set
            {
                Text = value.Text;
                PointSize = value.PointSize;
                FontFamily = value.FontFamily;
                IsBold = value.IsBold;
                IsItalic = value.IsItalic;
                IsUnderline = value.IsUnderline;
                NeedsInvalidate = true;
            }
        }
    }
}
